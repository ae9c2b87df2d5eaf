using System.Net;

namespace DownloadManager
{
    /// <summary>
    /// The proxy of HTTP and FTP downloads (null: the system's default).
    /// </summary>
    public static class Proxy
    {
        public static IWebProxy WebProxy { get; set; }
    }
}
