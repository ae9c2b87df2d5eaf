/*
 * Runs the controller's jobs that load, save, import and configure repositories against the test
 * data folder, its copies and a loopback HTTP server. Saves hand back a download manager through a
 * ref parameter. The tests wait on it with TestData.WaitFor, then check the files on disk, its
 * Errors map, Ignore and Retry. RemoveTheDrivers and AssertRetryOfOneOfTwoFailuresLeavesTheError
 * build a shared two-failure case. PublishOverHttp writes a catalog whose components resolve to
 * server URLs. Proxy and temporary folder settings live on the shared TestData.Controller, so
 * those tests restore them in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Threading;
using Interfaces.Applications.Objects;
using Xunit;

namespace RepositoryController.Tests
{
    /// <summary>
    /// Jobs that load, save and set up repositories.
    /// </summary>
    public class RepositoryJobTests
    {
        [Fact]
        public void LoadRepository_ReadsTheCatalogAndPointsComponentsAtTheirFiles()
        {
            IRepository repository = TestData.Load();

            Assert.Equal("Test Catalog", repository.Name);
            // The test catalog has five components, three bundles, three devices, and platforms
            // carrying two distinct BIOS IDs.
            Assert.Equal(5, repository.Components.Count);
            Assert.Equal(new[] { "B-LIN-1", "B-WIN-1", "B-WIN-2" }, repository.Bundles.Select(bundle => bundle.ID).OrderBy(strID => strID));
            Assert.Equal(new[] { "NIC_DRV_WIN_1.9.2.exe", "NIC_FW_WIN_3.0.1.exe" }, TestData.FileNames(TestData.Bundle(repository, "B-WIN-1").Components));
            Assert.Equal(new[] { "0x0100", "0x0300" }, repository.Platforms.Select(platform => platform.BiosID).Distinct().OrderBy(strID => strID));
            Assert.Contains(repository.OperatingSystems, os => os.Description == "Red Hat Enterprise Linux 5");
            Assert.Equal(3, repository.Devices.Count);
            Assert.All(repository.Components, component => Assert.True(File.Exists(component.FullPath), component.FullPath));
            // FullPath joins the catalog's folder, the component's subfolder and its file name.
            Assert.Equal(Path.Combine(TestData.Folder, "drivers", "NIC_DRV_WIN_1.9.2.exe"), TestData.Component(repository, "NIC_DRV_WIN_1.9.2.exe").FullPath);

            IRepository missing = null;
            // A missing catalog is reported through the status, with Error and a message, rather
            // than thrown.
            IStatus status = TestData.Controller.LoadRepository(Path.Combine(TestData.Folder, "missing.xml"), ref missing);
            Assert.Equal(eStatus.Error, status.Status);
            Assert.False(string.IsNullOrEmpty(status.Message));
        }

        [Fact]
        public void LoadRemoteRepository_LoadsFromAnotherFolderAndOverHttp()
        {
            string strFolder = TestData.CopyOfData();
            string strCatalog = Path.Combine(strFolder, "catalog.xml");
            IRepository repository = null;
            Assert.Equal(eStatus.Success, TestData.Controller.LoadRemoteRepository(strCatalog, ref repository).Status);
            // When loading from a path, Location is the catalog path and FullPath resolves against
            // that catalog's folder.
            Assert.Equal(strCatalog, repository.Location);
            Assert.Equal(Path.Combine(strFolder, "linux", "RAID_DRV_LIN_5.2.0.bin"), TestData.Component(repository, "RAID_DRV_LIN_5.2.0.bin").FullPath);

            using (LoopbackHttpServer server = new LoopbackHttpServer(strFolder))
            {
                string strUrl = PublishOverHttp(server, strFolder);
                IRepository remote = null;
                Assert.Equal(eStatus.Success, TestData.Controller.LoadRemoteRepository(strUrl, ref remote).Status);
                Assert.Equal(strUrl, remote.Location);
                // Over HTTP, FullPath is built from the server URL, the subfolder and the file
                // name joined with '/'.
                Assert.Equal(server.BaseUrl + "/linux/RAID_DRV_LIN_5.2.0.bin", TestData.Component(remote, "RAID_DRV_LIN_5.2.0.bin").FullPath);
            }
        }

        [Fact]
        public void SaveRepository_CopiesTheCatalogWithEveryFile()
        {
            IRepository repository = TestData.Load();
            string strTarget = Path.Combine(TestData.NewFolder(), "saved", "catalog.xml");
            IDownloadManager downloadManager = null;
            Assert.Equal(eStatus.Success, TestData.Controller.SaveRepository(strTarget, ref repository, ref downloadManager).Status);
            // File copies go through the returned download manager, so the new folder is checked
            // only after waiting on it.
            TestData.WaitFor(downloadManager);

            string strFolder = Path.GetDirectoryName(strTarget);
            Assert.True(File.Exists(Path.Combine(strFolder, "drivers", "NIC_DRV_WIN_1.9.2.exe")));
            Assert.True(File.Exists(Path.Combine(strFolder, "invcol", "invcol_win.exe")));
            // Bundle files are written at their relative Path under the new folder, alongside the
            // packages and the inventory collector.
            Assert.All(repository.Bundles, bundle => Assert.True(File.Exists(Path.Combine(strFolder, bundle.Path)), bundle.Path));
            IRepository saved = TestData.Load(strTarget);
            Assert.Equal(5, saved.Components.Count);
            // After reloading, every FullPath points into the new folder, so the saved catalog no
            // longer refers to the source folder.
            Assert.All(saved.Components, component => Assert.Equal(Path.Combine(strFolder, component.SubFileLibDir, component.FileName), component.FullPath));
            Assert.All(saved.Components, component => Assert.True(File.Exists(component.FullPath)));
        }

        [Fact]
        public void SaveAsFlattenedRepository_PutsEveryFileBesideTheCatalog()
        {
            IRepository repository = TestData.Load();
            string strFolder = TestData.NewFolder();
            string strTarget = Path.Combine(strFolder, "catalog.xml");
            IDownloadManager downloadManager = null;
            Assert.Equal(eStatus.Success, TestData.Controller.SaveAsFlattenedRepository(strTarget, ref repository, ref downloadManager).Status);
            TestData.WaitFor(downloadManager);

            IRepository saved = TestData.Load(strTarget);
            // A flattened save empties every SubFileLibDir, so each package lies directly beside
            // the catalog.
            Assert.All(saved.Components, component => Assert.Equal("", component.SubFileLibDir));
            Assert.All(saved.Components, component => Assert.Equal(Path.Combine(strFolder, component.FileName), component.FullPath));
            Assert.All(saved.Components, component => Assert.True(File.Exists(component.FullPath)));
        }

        [Fact]
        public void SaveRepositoryByHTTP_FetchesTheFilesOverHttp()
        {
            string strFolder = TestData.CopyOfData();
            using (LoopbackHttpServer server = new LoopbackHttpServer(strFolder))
            {
                IRepository repository = null;
                TestData.Controller.LoadRemoteRepository(PublishOverHttp(server, strFolder), ref repository);
                string strTarget = Path.Combine(TestData.NewFolder(), "catalog.xml");
                IDownloadManager downloadManager = null;
                Assert.Equal(eStatus.Success, TestData.Controller.SaveRepositoryByHTTP(strTarget, ref repository, ref downloadManager).Status);
                TestData.WaitFor(downloadManager);

                // No errors and identical bytes show that each package was fetched from the server
                // and stored under its subfolder.
                Assert.Empty(downloadManager.Errors);
                Assert.Equal(File.ReadAllBytes(Path.Combine(strFolder, "drivers", "NIC_DRV_WIN_1.9.2.exe")),
                    File.ReadAllBytes(Path.Combine(Path.GetDirectoryName(strTarget), "drivers", "NIC_DRV_WIN_1.9.2.exe")));
                Assert.Equal(5, TestData.Load(strTarget).Components.Count);
            }
        }

        [Fact]
        public void SaveRepository_ReportsAMissingFileAndIgnoreFinishesTheSave()
        {
            string strFolder = TestData.CopyOfData();
            // Deleting the video package makes exactly one copy fail during the save.
            File.Delete(Path.Combine(strFolder, "video", "VIDEO_DRV_WIN_2.0.exe"));
            IRepository repository = TestData.Load(Path.Combine(strFolder, "catalog.xml"));
            string strTarget = Path.Combine(TestData.NewFolder(), "catalog.xml");
            IDownloadManager downloadManager = null;
            TestData.Controller.SaveRepository(strTarget, ref repository, ref downloadManager);
            TestData.WaitFor(downloadManager);

            IFileAsset failed = Assert.Single(downloadManager.Errors.Keys);
            Assert.Equal("VIDEO_DRV_WIN_2.0.exe", ((IComponent)failed).FileName);
            Assert.Contains("VIDEO_DRV_WIN_2.0.exe", downloadManager.Errors[failed]);
            // While that error is pending, the catalog itself has not been written.
            Assert.False(File.Exists(strTarget));

            // Ignore drops the failed component from the repository and lets the save finish,
            // writing a catalog with the remaining four.
            downloadManager.Ignore(failed);
            Assert.DoesNotContain(repository.Components, component => component.FileName == "VIDEO_DRV_WIN_2.0.exe");
            Assert.Equal(4, TestData.Load(strTarget).Components.Count);

            // The same manager variable is reused for a second save whose two driver packages are
            // missing.
            repository = TestData.Load(Path.Combine(RemoveTheDrivers(), "catalog.xml"));
            TestData.Controller.SaveRepository(Path.Combine(TestData.NewFolder(), "catalog.xml"), ref repository, ref downloadManager);
            AssertRetryOfOneOfTwoFailuresLeavesTheError(downloadManager);
        }

        /// <summary>
        /// A copy of the data folder without the files of the two Windows drivers.
        /// </summary>
        private static string RemoveTheDrivers()
        {
            string strFolder = TestData.CopyOfData();
            foreach (string strFile in Directory.GetFiles(Path.Combine(strFolder, "drivers")))
            {
                File.Delete(strFile);
            }
            return strFolder;
        }

        /// <summary>
        /// Waits for the two drivers' failed downloads, puts the first one's file back and retries it.
        /// </summary>
        private static void AssertRetryOfOneOfTwoFailuresLeavesTheError(IDownloadManager downloadManager)
        {
            TestData.WaitFor(downloadManager);
            // Errors is read while holding a lock on the manager object itself.
            lock (downloadManager)
            {
                Assert.Equal(2, downloadManager.Errors.Count);
            }
            IFileAsset retried = downloadManager.Errors.Keys.First();
            // Writing placeholder text at the first failed asset's FullPath gives the retry a file
            // to copy; its content is never checked.
            File.WriteAllText(retried.FullPath, "restored");
            downloadManager.Retry(retried);
            TestData.WaitFor(downloadManager);
            lock (downloadManager)
            {
                // CheckError stays set and one error is left, because the other driver's file is
                // still missing.
                Assert.True(downloadManager.CheckError);
                Assert.Single(downloadManager.Errors);
            }
        }

        [Fact]
        public void SaveRepositoryXML_WritesOnlyTheCatalogWithTheBaseLocation()
        {
            IRepository repository = TestData.Load();
            string strFolder = TestData.NewFolder();
            string strTarget = Path.Combine(strFolder, "catalog.xml");
            // Only the catalog is written, and the given string becomes every component's
            // BaseLocation in place of the source folder.
            Assert.Equal(eStatus.Success, TestData.Controller.SaveRepositoryXML(strTarget, "/srv/updates", repository).Status);

            // Listing the folder recursively proves that no package or subfolder was created
            // beside the catalog.
            Assert.Equal(new[] { strTarget }, Directory.GetFiles(strFolder, "*", SearchOption.AllDirectories));
            Assert.All(TestData.Load(strTarget).Components, component => Assert.Equal("/srv/updates", component.BaseLocation));
        }

        [Fact]
        public void DeleteRepositoryLocation_EmptiesTheLocation()
        {
            IRepository repository = TestData.Load();
            Assert.Equal(eStatus.Success, TestData.Controller.DeleteRepositoryLocation(ref repository).Status);
            // The location ends as an empty string, not null.
            Assert.Equal("", repository.Location);
        }

        [Fact]
        public void CreateEmptyRepository_IsNamedAndEmpty()
        {
            IRepository repository = null;
            Assert.Equal(eStatus.Success, TestData.Controller.CreateEmptyRepository(ref repository, "New Repository").Status);
            Assert.Equal("New Repository", repository.Name);
            Assert.Empty(repository.Components);
            Assert.Empty(repository.Bundles);
            // A new repository still gets a non-empty ID although it has no content.
            Assert.False(string.IsNullOrEmpty(repository.ID));
        }

        [Fact]
        public void ImportComponent_AddsThePackagesComponentAndRefusesOtherFiles()
        {
            IRepository repository = TestData.Load();
            string strPackage = Path.Combine(TestData.Folder, "packages", "STORAGE_DRV_WIN_4.1.exe");
            Assert.Equal(eStatus.Success, TestData.Controller.ImportComponent(strPackage, ref repository).Status);

            IComponent component = TestData.Component(repository, "STORAGE_DRV_WIN_4.1.exe");
            using (MD5 md5 = MD5.Create())
            {
                // The stored hash is the package's MD5 as lowercase hex, two digits per byte.
                Assert.Equal(string.Concat(md5.ComputeHash(File.ReadAllBytes(strPackage)).Select(b => b.ToString("x2"))), component.MD5Hash);
            }
            Assert.Equal(strPackage, component.FullPath);
            Assert.Equal("RAID Controller", Assert.Single(component.Devices).Name);
            Assert.Equal("W2K8R2", Assert.Single(component.OperatingSystems).OSCode);
            Assert.Equal("R710", Assert.Single(component.Platforms).ModelName);
            // The device count stays at three, so the import's RAID Controller matches a device
            // the repository already has rather than adding one.
            Assert.Equal(3, repository.Devices.Count);

            IStatus status = TestData.Controller.ImportComponent(Path.Combine(TestData.Folder, "firmware", "NIC_FW_WIN_3.0.1.exe"), ref repository);
            Assert.Equal(eStatus.USER_INPUT_FILE_FAILURE, status.Status);
            Assert.Equal("The DUP file could not be added to the repository", status.Message);
            // A package that declares two components is refused as a whole.
            status = TestData.Controller.ImportComponent(Path.Combine(TestData.Folder, "packages", "TWO_COMPONENTS.exe"), ref repository);
            Assert.Equal(eStatus.USER_INPUT_FILE_FAILURE, status.Status);
            Assert.Equal("More than one component found", status.Message);
            // Of the three imports only the first added a component, taking the count from five to
            // six.
            Assert.Equal(6, repository.Components.Count);
        }

        [Fact]
        public void InventoryCollectors_AreListedReplacedBySameOSAndSaved()
        {
            IRepository repository = TestData.Load();
            List<IInventoryComponent> lstCollectors = null;
            Assert.Equal(eStatus.Success, TestData.Controller.GetInventoryCollectorData(repository, ref lstCollectors).Status);
            Assert.Equal("WIN", Assert.Single(lstCollectors).OSCode);

            string strFolder = TestData.CopyOfData();
            string strCatalog = Path.Combine(strFolder, "catalog.xml");
            // The catalog copy renames the Windows collector's file and appends a Linux collector,
            // so the update has to both replace and add.
            File.WriteAllText(strCatalog, File.ReadAllText(strCatalog)
                .Replace("<Path>invcol/invcol_win.exe</Path>", "<Path>invcol/invcol_win2.exe</Path>")
                .Replace("</Catalog>", "<InvCol><OSCode>LIN</OSCode><ReleaseID>IC2</ReleaseID><Path>invcol/invcol_lin.bin</Path></InvCol></Catalog>"));
            File.WriteAllText(Path.Combine(strFolder, "invcol", "invcol_win2.exe"), "Windows inventory collector 2.0");
            File.WriteAllText(Path.Combine(strFolder, "invcol", "invcol_lin.bin"), "Linux inventory collector 1.0");
            List<IInventoryComponent> lstNewCollectors = null;
            TestData.Controller.GetInventoryCollectorData(TestData.Load(strCatalog), ref lstNewCollectors);
            // The WIN collector is replaced by the one with the same OS code and the LIN one is
            // added, leaving two paths.
            Assert.Equal(eStatus.Success, TestData.Controller.UpdateInventoryCollectors(repository, lstNewCollectors).Status);
            Assert.Equal(new[] { "invcol/invcol_lin.bin", "invcol/invcol_win2.exe" }, repository.InventoryCollectorEntries.Select(collector => collector.Path).OrderBy(strPath => strPath));

            string strOutput = TestData.NewFolder();
            IDownloadManager downloadManager = null;
            TestData.Controller.SaveInventoryCollectors(strOutput, new List<IInventoryComponent>(repository.InventoryCollectorEntries), ref downloadManager);
            TestData.WaitFor(downloadManager);
            // Collectors are saved flat into the output folder, by file name only.
            Assert.Equal(new[] { "invcol_lin.bin", "invcol_win2.exe" }, Directory.GetFiles(strOutput).Select(Path.GetFileName).OrderBy(strName => strName));
        }

        [Fact]
        public void SaveComponentsToDisc_CopiesTheFilesFlat()
        {
            IRepository repository = TestData.Load();
            string strOutput = TestData.NewFolder();
            IDownloadManager downloadManager = null;
            List<IComponent> lstComponents = new List<IComponent>(TestData.Bundle(repository, "B-WIN-1").Components);
            Assert.Equal(eStatus.Success, TestData.Controller.SaveComponentsToDisc(strOutput, lstComponents, ref downloadManager).Status);
            TestData.WaitFor(downloadManager);
            // Packages from the bundle's subfolders land directly in the output folder.
            Assert.Equal(TestData.FileNames(lstComponents), Directory.GetFiles(strOutput).Select(Path.GetFileName).OrderBy(strName => strName));

            repository = TestData.Load(Path.Combine(RemoveTheDrivers(), "catalog.xml"));
            // Both NIC driver versions have lost their files, which sets up the two failures the
            // helper expects.
            lstComponents = repository.Components.Where(component => component.FileName.StartsWith("NIC_DRV")).ToList();
            TestData.Controller.SaveComponentsToDisc(TestData.NewFolder(), lstComponents, ref downloadManager);
            AssertRetryOfOneOfTwoFailuresLeavesTheError(downloadManager);
        }

        [Fact]
        public void SaveComponentsToDisc_CancelledDuringATransfer_LeavesNoFile()
        {
            string strFolder = TestData.CopyOfData();
            using (LoopbackHttpServer server = new LoopbackHttpServer(strFolder))
            {
                IRepository repository = null;
                TestData.Controller.LoadRemoteRepository(PublishOverHttp(server, strFolder), ref repository);
                string strOutput = TestData.NewFolder();
                IDownloadManager downloadManager = null;
                // Requests made while loading the remote catalog are counted first, so the wait
                // below reacts only to the new download's request.
                int iRequests = server.RequestCount;
                // With Answering reset, the server holds every new request and keeps the transfer
                // open until the cancel has been issued.
                server.Answering.Reset();
                Assert.Equal(eStatus.Success, TestData.Controller.SaveComponentsToDisc(strOutput, new List<IComponent> { TestData.Component(repository, "NIC_DRV_WIN_1.9.2.exe") }, ref downloadManager).Status);
                // A higher count proves that the request reached the server before the cancel.
                Assert.True(SpinWait.SpinUntil(() => server.RequestCount > iRequests, 30000));

                downloadManager.CancelDownload();
                // Releasing the server lets the held response go out after the cancel, and the
                // pause gives time for a file to appear if the download were still live.
                server.Answering.Set();
                Thread.Sleep(1000);
                Assert.Empty(Directory.GetFiles(strOutput));
            }
        }

        [Fact]
        public void SetTemporaryDirectoryLocation_PutsLaterTemporaryFoldersThere()
        {
            string strTemp = TestData.NewFolder();
            try
            {
                // The controller keeps this location for later jobs, so the finally block resets
                // it to the system temporary folder for the other tests.
                TestData.Controller.SetTemporaryDirectoryLocation(strTemp);
                IRepository repository = null;
                Assert.Equal(eStatus.Success, TestData.Controller.LoadRemoteRepository(TestData.CatalogPath, ref repository).Status);
                // Loading a remote catalog copies it into a folder under the temporary location,
                // and exactly one copy is expected there.
                Assert.Single(Directory.GetFiles(strTemp, "catalog.xml", SearchOption.AllDirectories));
            }
            finally
            {
                TestData.Controller.SetTemporaryDirectoryLocation(Path.GetTempPath());
            }
        }

        [Fact]
        public void SetLogOutputFilePath_SendsAFailedDownloadsLineToTheWriter()
        {
            StringWriter writer = new StringWriter();
            // The log target here is a StringWriter, though the method's name speaks of a file
            // path.
            Assert.Equal(eStatus.Success, TestData.Controller.SetLogOutputFilePath(writer).Status);
            IRepository repository = null;
            // A missing remote catalog yields Failure here, while LoadRepository reports Error for
            // the same case.
            Assert.Equal(eStatus.Failure, TestData.Controller.LoadRemoteRepository(Path.Combine(TestData.Folder, "missing.xml"), ref repository).Status);
            Assert.Contains("missing.xml", writer.ToString());
        }

        [Fact]
        public void SetProxy_SendsHttpDownloadsThroughTheProxy()
        {
            string strFolder = TestData.CopyOfData();
            using (LoopbackHttpServer server = new LoopbackHttpServer(strFolder))
            using (LoopbackHttpServer stopped = new LoopbackHttpServer(strFolder))
            {
                IWebProxy original = null;
                TestData.Controller.GetProxy(ref original);
                // The second server's URL supplies a free loopback port; disposing that server
                // leaves nothing listening there, so the proxy cannot be reached.
                IWebProxy unreachable = new LoopbackProxy(stopped.BaseUrl);
                stopped.Dispose();
                IRepository repository = null;
                try
                {
                    Assert.Equal(eStatus.Success, TestData.Controller.SetProxy(unreachable).Status);
                    IWebProxy proxy = null;
                    Assert.Equal(eStatus.Success, TestData.Controller.GetProxy(ref proxy).Status);
                    // GetProxy hands back the very instance that was passed to SetProxy.
                    Assert.Same(unreachable, proxy);
                    // Every request goes to the dead proxy, so loading from the running server
                    // fails.
                    Assert.Equal(eStatus.Failure, TestData.Controller.LoadRemoteRepository(server.BaseUrl + "/catalog.xml", ref repository).Status);
                }
                finally
                {
                    // The original proxy is restored even if an assertion fails, so the last load
                    // and later tests reach servers directly.
                    TestData.Controller.SetProxy(original);
                }
                // Succeeding after the restore shows that the failure came from the proxy and not
                // from the server.
                Assert.Equal(eStatus.Success, TestData.Controller.LoadRemoteRepository(server.BaseUrl + "/catalog.xml", ref repository).Status);
            }
        }

        /// <summary>
        /// A proxy that loopback requests go through too (WebProxy bypasses them).
        /// </summary>
        private sealed class LoopbackProxy : IWebProxy
        {
            private Uri m_uriProxy;

            public LoopbackProxy(string strUrl)
            {
                m_uriProxy = new Uri(strUrl);
            }

            public ICredentials Credentials { get; set; }

            /// <summary>
            /// Every destination maps to the same proxy address.
            /// </summary>
            public Uri GetProxy(Uri destination)
            {
                return m_uriProxy;
            }

            public bool IsBypassed(Uri host)
            {
                // Never bypassing means loopback addresses go through the proxy too.
                return false;
            }
        }

        /// <summary>
        /// Writes a catalog of the folder whose baseLocation is the server; returns its URL.
        /// </summary>
        private static string PublishOverHttp(LoopbackHttpServer server, string strFolder)
        {
            IRepository repository = TestData.Load(Path.Combine(strFolder, "catalog.xml"));
            // The catalog is written into the served folder itself, so the server can return it as
            // /remote.xml, and its base location points component paths at the server.
            TestData.Controller.SaveRepositoryXML(Path.Combine(strFolder, "remote.xml"), server.BaseUrl, repository);
            return server.BaseUrl + "/remote.xml";
        }
    }
}
