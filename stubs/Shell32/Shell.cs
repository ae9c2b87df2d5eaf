// Stand-in for Windows' Shell32 COM library (the Shell object), for systems without it.
namespace Shell32
{
    /// <summary>
    /// The shell: opens a folder or a zip archive as a namespace.
    /// </summary>
    public interface Shell
    {
        /// <summary>
        /// Opens the folder or zip archive at vDir.
        /// </summary>
        Folder NameSpace(object vDir);
    }
}
