namespace DownloadManager
{
    /// <summary>
    /// The outcome of a download.
    /// </summary>
    public enum Result
    {
        OK,
        Fail,
        Error,
        Aborted
    }
}
