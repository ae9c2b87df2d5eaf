// Stand-in for Windows' Shell32 COM library (Folder), for systems without it.
using System.IO;
using System.IO.Compression;

namespace Shell32
{
    /// <summary>
    /// A folder or zip archive of the shell.
    /// </summary>
    public class Folder
    {
        private string m_strPath;

        public Folder(string strPath)
        {
            m_strPath = strPath;
        }

        /// <summary>
        /// The items of this folder or archive.
        /// </summary>
        public FolderItems Items()
        {
            return new FolderItems(m_strPath);
        }

        /// <summary>
        /// Copies the items into this folder; the items of a zip archive are extracted.
        /// </summary>
        /// <param name="vItem">the FolderItems to copy</param>
        /// <param name="vOptions">the shell's copy options (no dialogs are shown here)</param>
        public void CopyHere(object vItem, object vOptions)
        {
            ZipFile.ExtractToDirectory(((FolderItems)vItem).Path, m_strPath);
        }
    }
}
