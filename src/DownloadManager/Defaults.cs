namespace DownloadManager
{
    /// <summary>
    /// Default settings of downloads.
    /// </summary>
    public static class Defaults
    {
        /// <summary>
        /// How often a failed transfer is tried again.
        /// </summary>
        public const int DEFAULT_RETRY_COUNT = 3;
    }
}
