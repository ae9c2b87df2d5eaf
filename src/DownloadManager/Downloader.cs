/*
 * Copies files from web, FTP or file sources to destination paths, either at once through
 * DownloadFile or on thread-pool threads through DownloadFileAsync. Each download is a Token that
 * carries its outcome. Asynchronous downloads are tracked in m_lstPendingTokens, which Cancel
 * shares under a lock on that list: a token still listed when its transfer ends counts as a
 * completion, and one removed by Cancel counts as aborted. Transfer picks the protocol from the
 * source, checks it against the policy and tries a failed copy again up to the policy's retry
 * count.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using Utilities;

namespace DownloadManager
{
    /// <summary>
    /// Copies files from http(s), ftp or file URIs and local paths (written with '\' or '/').
    /// </summary>
    public class Downloader
    {
        private ProtocolPolicy m_policy;
        /// <summary>
        /// Holds the tokens of asynchronous downloads that are neither finished nor cancelled.
        /// Whoever removes a token decides whether it completes or counts as aborted.
        /// </summary>
        private List<Token> m_lstPendingTokens = new List<Token>();

        /// <summary>
        /// Raised once for each download of DownloadFileAsync that was not cancelled.
        /// </summary>
        public event Action<Token> FileDownloadCompleted;

        /// <summary>
        /// Raised for each pending download that Cancel aborts.
        /// </summary>
        public event Action<Token> DownloadStateChangedEvent;

        public Downloader(ISecurity security)
            : this(new ProtocolPolicy(), security)
        {
        }

        public Downloader(ProtocolPolicy policy, ISecurity security)
        {
            m_policy = policy;
        }

        /// <summary>
        /// Downloads a file into a folder, under its own name, and waits for it.
        /// </summary>
        public Token DownloadFile(string strSource, string strFolder)
        {
            // Example: a source of \\host\dir\a.zip becomes //host/dir/a.zip and is saved as a.zip
            // in strFolder. This call is never listed as pending, so Cancel does not affect it.
            string strSourceUri = strSource.Replace('\\', '/');
            Token token = new Token(Path.Combine(strFolder, Path.GetFileName(strSourceUri)));
            Transfer(strSourceUri, token);
            return token;
        }

        /// <summary>
        /// Starts downloading a file to strFile; FileDownloadCompleted tells when it ends.
        /// </summary>
        public Token DownloadFileAsync(string strSource, string strFile)
        {
            string strSourceUri = strSource.Replace('\\', '/');
            Token token = new Token(strFile);
            lock (m_lstPendingTokens)
            {
                // The token is listed before the work is queued, so a Cancel that comes before the
                // worker starts removes it and the transfer is skipped.
                m_lstPendingTokens.Add(token);
            }

            ThreadPool.QueueUserWorkItem(delegate
            {
                bool bTransferred = IsPending(token);
                if (bTransferred)
                {
                    Transfer(strSourceUri, token);
                }
                bool bCompleted;
                lock (m_lstPendingTokens)
                {
                    // Remove returns false when Cancel cleared the token during the transfer; in
                    // that case no completion is raised.
                    bCompleted = m_lstPendingTokens.Remove(token);
                }
                if (bTransferred && !bCompleted && File.Exists(token.DestinationPath))
                {
                    // cancelled while it ran: the file it wrote is no download
                    File.Delete(token.DestinationPath);
                }
                if (bCompleted && FileDownloadCompleted != null)
                {
                    // Raised on the thread-pool thread, for successful and failed transfers alike.
                    FileDownloadCompleted(token);
                }
            });
            return token;
        }

        /// <summary>
        /// Aborts the pending downloads; a transfer that is running deletes its file when it ends.
        /// </summary>
        public void Cancel()
        {
            List<Token> lstAborted;
            lock (m_lstPendingTokens)
            {
                // The list is copied and cleared under the lock, then reported outside it, so
                // event handlers run without holding the list's lock.
                lstAborted = new List<Token>(m_lstPendingTokens);
                m_lstPendingTokens.Clear();
            }
            foreach (Token token in lstAborted)
            {
                token.Result = Result.Aborted;
                token.Message = "Download cancelled";
                if (DownloadStateChangedEvent != null)
                {
                    DownloadStateChangedEvent(token);
                }
            }
        }

        private bool IsPending(Token token)
        {
            lock (m_lstPendingTokens)
            {
                return m_lstPendingTokens.Contains(token);
            }
        }

        private void Transfer(string strSourceUri, Token token)
        {
            Uri uri = null;
            // A source that does not parse as an absolute URI, such as a relative path, leaves uri
            // null and is treated as a plain file path.
            Uri.TryCreate(strSourceUri, UriKind.Absolute, out uri);
            Protocol protocol = Protocol.FILE;
            // StartsWith matches both the http and the https scheme.
            if (uri != null && uri.Scheme.StartsWith(Uri.UriSchemeHttp))
            {
                protocol = Protocol.HTTP;
            }
            else if (uri != null && uri.Scheme == Uri.UriSchemeFtp)
            {
                protocol = Protocol.FTP;
            }

            // A protocol the policy does not allow fails at once, without any attempt.
            if (!m_policy.Allows(protocol))
            {
                token.Result = Result.Fail;
                token.Message = "The " + protocol + " protocol is not allowed for " + strSourceUri;
                Logger.WriteLine(token.Message);
                return;
            }

            // Attempts run until one succeeds or iTry reaches RetryCount, so a retry count of 3
            // allows 4 attempts.
            for (int iTry = 0; ; iTry++)
            {
                try
                {
                    // This call sits inside the try, so a failure while preparing the folder also
                    // counts as a failed attempt.
                    FileIOOperations.ConstructNestedFoldersIfNeeded(Path.GetDirectoryName(token.DestinationPath));
                    if (protocol == Protocol.FILE)
                    {
                        // File URIs are copied from their local path, and other sources from the
                        // string itself. An existing destination is overwritten.
                        File.Copy(uri != null && uri.IsFile ? uri.LocalPath : strSourceUri, token.DestinationPath, true);
                    }
                    else
                    {
                        CopyFromWeb(uri, token.DestinationPath);
                    }
                    token.Result = Result.OK;
                    token.Message = "";
                    return;
                }
                catch (Exception ex)
                {
                    // A missing file or folder, or a protocol error such as an HTTP error status,
                    // gives Fail; any other exception gives Error. Both kinds are tried again
                    // alike.
                    bool bMissing = ex is FileNotFoundException || ex is DirectoryNotFoundException
                        || (ex is WebException && ((WebException)ex).Status == WebExceptionStatus.ProtocolError);
                    token.Result = bMissing ? Result.Fail : Result.Error;
                    token.Message = "Download of " + strSourceUri + " failed: " + ex.Message;
                    if (iTry >= m_policy.RetryCount)
                    {
                        Logger.WriteLine(token.Message);
                        return;
                    }
                }
            }
        }

        private static void CopyFromWeb(Uri uri, string strDestinationPath)
        {
            WebRequest request = WebRequest.Create(uri);
            // Without a proxy set here, the request keeps its own default proxy.
            if (Proxy.WebProxy != null)
            {
                request.Proxy = Proxy.WebProxy;
            }
            using (WebResponse response = request.GetResponse())
            using (Stream stream = response.GetResponseStream())
            using (FileStream fsDestination = File.Create(strDestinationPath))
            {
                stream.CopyTo(fsDestination);
            }
        }
    }
}
