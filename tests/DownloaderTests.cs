/*
 * Checks the downloader against a loopback HTTP server and against local paths. A protocol policy
 * that leaves out HTTP must stop a request before it is sent. An HTTP address written with
 * backslashes must still download asynchronously. A missing file must fail with a message naming
 * it, both over HTTP after retries and from disk. The server counts requests, so each test can
 * tell whether a transfer was attempted.
 */
using System.IO;
using System.Threading;
using DownloadManager;
using TorritixSecurityManager;
using Utilities;
using Xunit;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Rules of the downloader: its protocol policy, the sources it reads and its failures.
    /// </summary>
    public class DownloaderTests
    {
        [Fact]
        public void ASourceOutsideThePolicy_FailsWithoutATransfer()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer(TestData.Folder))
            {
                string strFolder = TestData.NewFolder();
                // The policy admits only FILE while the source is an HTTP URL, so the call must
                // return a failed token rather than throw.
                Token token = new Downloader(new ProtocolPolicy(Protocol.FILE, 0), new Secure()).DownloadFile(server.BaseUrl + "/catalog.xml", strFolder);

                Assert.Equal(Result.Fail, token.Result);
                Assert.Contains("HTTP", token.Message);
                // Zero requests and an empty folder show that the policy is applied before any
                // connection is opened or any file is created.
                Assert.Equal(0, server.RequestCount);
                Assert.Empty(Directory.GetFiles(strFolder));
            }
        }

        [Fact]
        public void AnHttpSourceWrittenWithBackslashes_IsDownloadedAsync()
        {
            using (LoopbackHttpServer server = new LoopbackHttpServer(TestData.Folder))
            {
                // The test never creates the copy subfolder of the target, so the download has to
                // end up in a folder that did not exist before.
                string strTarget = Path.Combine(TestData.NewFolder(), "copy", "NIC_DRV_WIN_1.9.2.exe");
                Downloader downloader = new Downloader(new Secure());
                int iCompleted = 0;
                downloader.FileDownloadCompleted += delegate(Token completed)
                {
                    Interlocked.Increment(ref iCompleted);
                };
                Token token = downloader.DownloadFileAsync(server.BaseUrl.Replace('/', '\\') + @"\drivers\NIC_DRV_WIN_1.9.2.exe", strTarget);
                SpinWait.SpinUntil(() => iCompleted > 0, 30000);
                // The short pause after the first completion lets a second raise of
                // FileDownloadCompleted be counted, so the check below proves it fired exactly
                // once.
                Thread.Sleep(100);

                Assert.Equal(1, iCompleted);
                Assert.Equal(Result.OK, token.Result);
                Assert.Equal(strTarget, token.DestinationPath);
                Assert.Equal(File.ReadAllBytes(Path.Combine(TestData.Folder, "drivers", "NIC_DRV_WIN_1.9.2.exe")), File.ReadAllBytes(strTarget));
            }
        }

        [Fact]
        public void AMissingSource_FailsAfterTheRetriesWithAMessageAndALogLine()
        {
            StringWriter writer = new StringWriter();
            // The logger writes into the StringWriter, so the failure message can be looked for in
            // the log afterwards.
            Logger.SetLogOutput(writer);
            using (LoopbackHttpServer server = new LoopbackHttpServer(TestData.Folder))
            {
                Token token = new Downloader(new ProtocolPolicy(Protocol.HTTP, 2), new Secure()).DownloadFile(server.BaseUrl + "/missing.exe", TestData.NewFolder());

                Assert.Equal(Result.Fail, token.Result);
                Assert.Contains("missing.exe", token.Message);
                // One first attempt plus the two retries allowed by ProtocolPolicy(Protocol.HTTP,
                // 2) gives the three requests expected here.
                Assert.Equal(3, server.RequestCount);
                Assert.Contains(token.Message, writer.ToString());
            }

            // The same failure, with the file name in the message, is expected for a local path
            // where no server is involved.
            Token local = new Downloader(new Secure()).DownloadFile(Path.Combine(TestData.Folder, "missing.exe"), TestData.NewFolder());
            Assert.Equal(Result.Fail, local.Result);
            Assert.Contains("missing.exe", local.Message);
        }
    }
}
