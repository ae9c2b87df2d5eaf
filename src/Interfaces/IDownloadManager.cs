/*
 * Describes the contract for a downloader. It takes a map of file assets to target strings,
 * counters, and error state, and raises DownloadCompleted.
 */
using System.Collections.Generic;

namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// Downloads a list of file assets to their targets and reports on it.
    /// </summary>
    public interface IDownloadManager
    {
        event DownloadCompletedDelegate DownloadCompleted;

        void SetTotalDownloads(int iFilesCount);

        void SetCurrentDownloads(int iFilesCount);

        void SetError(bool bError);

        void SetErrorMessage(string strError);

        /// <summary>
        /// The set of files to download is keyed by IFileAsset, the same key type that Errors uses.
        /// </summary>
        void SetListOfDownloadFiles(Dictionary<IFileAsset, string> hashListOfDownloadFiles);

        void CancelDownload();

        int TotalDownloads { get; }

        int CurrentDownloads { get; }

        bool CheckError { get; }

        string GetLastErrorMessage();

        void DownloadFiles();

        Dictionary<IFileAsset, string> Errors { get; }

        /// <summary>
        /// Retry and Ignore take an asset, as found among the Errors keys.
        /// </summary>
        void Retry(IFileAsset component);

        void Ignore(IFileAsset component);
    }
}
