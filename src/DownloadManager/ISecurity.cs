namespace DownloadManager
{
    /// <summary>
    /// The security manager handed to a downloader.
    /// </summary>
    public interface ISecurity
    {
    }
}
