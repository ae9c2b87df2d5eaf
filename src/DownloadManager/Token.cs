namespace DownloadManager
{
    /// <summary>
    /// A download: its outcome, message and the full path of the file downloaded.
    /// </summary>
    public class Token
    {
        internal Token(string strDestinationPath)
        {
            DestinationPath = strDestinationPath;
            Message = "";
        }

        public Result Result { get; internal set; }

        public string Message { get; internal set; }

        public string DestinationPath { get; private set; }
    }
}
