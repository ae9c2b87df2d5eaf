namespace DownloadManager
{
    /// <summary>
    /// The transfer protocols of a download.
    /// </summary>
    public enum Protocol
    {
        HTTP,
        FTP,
        FILE
    }
}
