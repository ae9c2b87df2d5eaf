/*
 * Tracks a batch of file-asset downloads run by a Downloader. SetListOfDownloadFiles maps each
 * asset to its target path, and DownloadFiles starts one asynchronous transfer per entry.
 * OnFileDownloadCompleted runs on a worker thread for each transfer that ends: it counts it,
 * records a failure under its asset and raises DownloadCompleted with an OK or Error status.
 * m_dicTokens links each finished transfer back to its asset. Counters, errors and tokens are
 * shared between the caller and worker threads under lock(this), and failed assets can be retried,
 * which grows the total, or ignored.
 */
using System.Collections.Generic;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using TorritixSecurityManager;
using Writers;

namespace DownloadManager
{
    /// <summary>
    /// Downloads a list of file assets to their target files and reports on it.
    /// </summary>
    public class DownloadManager : IDownloadManager
    {
        private Downloader m_downloader;
        private int m_iTotalDownloads;
        private int m_iCurrentDownloads;
        private bool m_bError;
        private string m_strErrorMsg = "";
        /// <summary>
        /// Maps each asset to its target file path. StartDownload looks the target up here, so an
        /// asset passed to Retry must still be a key of this map.
        /// </summary>
        private Dictionary<IFileAsset, string> m_hashListOfFiles = new Dictionary<IFileAsset, string>();
        private Dictionary<IFileAsset, string> m_dicErrors = new Dictionary<IFileAsset, string>();
        /// <summary>
        /// Maps each started transfer's token to its asset. Entries are never removed, so every
        /// retry adds one more token.
        /// </summary>
        private Dictionary<Token, IFileAsset> m_dicTokens = new Dictionary<Token, IFileAsset>();

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="policy">the protocols allowed; null: every protocol</param>
        public DownloadManager(ProtocolPolicy policy)
        {
            // A null policy becomes the default one: all protocols and the default retry count.
            m_downloader = new Downloader(policy ?? new ProtocolPolicy(), new Secure());
            m_downloader.FileDownloadCompleted += OnFileDownloadCompleted;
        }

        public event DownloadCompletedDelegate DownloadCompleted;

        public void SetTotalDownloads(int iFilesCount)
        {
            m_iTotalDownloads = iFilesCount;
        }

        public void SetCurrentDownloads(int iFilesCount)
        {
            m_iCurrentDownloads = iFilesCount;
        }

        public void SetError(bool bError)
        {
            m_bError = bError;
        }

        public void SetErrorMessage(string strError)
        {
            m_strErrorMsg = strError;
        }

        /// <summary>
        /// Sets the file assets to download, each to its target file.
        /// </summary>
        public void SetListOfDownloadFiles(Dictionary<IFileAsset, string> hashListOfDownloadFiles)
        {
            m_hashListOfFiles = hashListOfDownloadFiles;
        }

        /// <summary>
        /// Aborts the pending downloads and deletes the target files.
        /// </summary>
        public void CancelDownload()
        {
            m_downloader.Cancel();
            // Only pending transfers are aborted, and they raise no FileDownloadCompleted, so
            // CurrentDownloads stops short of TotalDownloads. Every target path of the list is
            // handed over for deletion, whether its transfer finished or not.
            PDKRepositoryWriter.DeleteFiles(m_hashListOfFiles.Values);
        }

        public int TotalDownloads
        {
            get
            {
                lock (this)
                {
                    return m_iTotalDownloads;
                }
            }
        }

        public int CurrentDownloads
        {
            get
            {
                lock (this)
                {
                    return m_iCurrentDownloads;
                }
            }
        }

        public bool CheckError
        {
            get { return m_bError; }
        }

        public string GetLastErrorMessage()
        {
            return m_strErrorMsg;
        }

        /// <summary>
        /// Starts downloading every file asset of the list.
        /// </summary>
        public void DownloadFiles()
        {
            // Holding the lock while starting makes a fast completion wait in
            // OnFileDownloadCompleted until its token is in m_dicTokens. Without the lock, the
            // lookup there could miss the key.
            lock (this)
            {
                foreach (KeyValuePair<IFileAsset, string> pair in m_hashListOfFiles)
                {
                    StartDownload(pair.Key);
                }
            }
        }

        /// <summary>
        /// The file assets that failed to download, with the message of each.
        /// </summary>
        public Dictionary<IFileAsset, string> Errors
        {
            get { return m_dicErrors; }
        }

        /// <summary>
        /// Downloads a failed file asset again.
        /// </summary>
        public void Retry(IFileAsset component)
        {
            lock (this)
            {
                // A retry counts as one more download. With 3 files and one failure retried,
                // TotalDownloads becomes 4, and CurrentDownloads reaches 4 when the retry ends.
                m_iTotalDownloads++;
                m_dicErrors.Remove(component);
                StartDownload(component);
            }
        }

        /// <summary>
        /// Drops a failed file asset from the errors.
        /// </summary>
        public void Ignore(IFileAsset component)
        {
            lock (this)
            {
                m_dicErrors.Remove(component);
            }
        }

        private void StartDownload(IFileAsset asset)
        {
            Token token = m_downloader.DownloadFileAsync(asset.FullPath, m_hashListOfFiles[asset]);
            m_dicTokens.Add(token, asset);
        }

        private void OnFileDownloadCompleted(Token token)
        {
            lock (this)
            {
                // Counts every finished transfer, whether it failed or not.
                m_iCurrentDownloads++;
                IStatus status = new CommandStatus(eStatus.OK, token.Message);
                if (token.Result != Result.OK)
                {
                    m_dicErrors[m_dicTokens[token]] = token.Message;
                    m_strErrorMsg = token.Message;
                    status = new CommandStatus(eStatus.Error, token.Message);
                }
                // Recomputed from the error map on each completion, so a later success leaves the
                // flag set while earlier failures remain in the map.
                m_bError = m_dicErrors.Count > 0;

                if (DownloadCompleted != null)
                {
                    // BeginInvoke runs the handlers asynchronously, so subscribers do not run
                    // inside this lock.
                    DownloadCompleted.BeginInvoke(status, null, null);
                }
            }
        }
    }
}
