using DownloadManager;

namespace TorritixSecurityManager
{
    /// <summary>
    /// The security manager of downloads.
    /// </summary>
    public class Secure : ISecurity
    {
    }
}
