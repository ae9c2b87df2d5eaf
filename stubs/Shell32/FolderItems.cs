// Stand-in for Windows' Shell32 COM library (FolderItems), for systems without it.
namespace Shell32
{
    /// <summary>
    /// The items of a folder or zip archive.
    /// </summary>
    public class FolderItems
    {
        /// <summary>
        /// This stub keeps only the path. Shell32's real FolderItems also has Count and Item, which
        /// this stub lacks.
        /// </summary>
        internal FolderItems(string strPath)
        {
            Path = strPath;
        }

        /// <summary>
        /// The folder or zip archive that holds the items.
        /// </summary>
        internal string Path { get; private set; }
    }
}
