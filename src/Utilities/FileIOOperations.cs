using System;
using System.IO;
using System.Text;

namespace Utilities
{
    /// <summary>
    /// File and folder helpers.
    /// </summary>
    public static class FileIOOperations
    {
        private static readonly char[] s_arrIllegalFileNameCharacters = new char[] { '<', '>', ':', '"', '/', '\\', '|', '?', '*' };

        /// <summary>
        /// Replaces each character that a Windows file name can't hold.
        /// </summary>
        public static string ReplaceIllegalCharactersInFileName(string strFileName, string strReplacement)
        {
            StringBuilder sbFileName = new StringBuilder();
            foreach (char chCurrent in strFileName)
            {
                if (chCurrent < ' ' || Array.IndexOf(s_arrIllegalFileNameCharacters, chCurrent) >= 0)
                {
                    sbFileName.Append(strReplacement);
                }
                else
                {
                    sbFileName.Append(chCurrent);
                }
            }
            return sbFileName.ToString();
        }

        /// <summary>
        /// Deletes a folder and everything in it.
        /// </summary>
        public static void DeleteDirectory(string strPath)
        {
            if (Directory.Exists(strPath))
            {
                Directory.Delete(strPath, true);
            }
        }

        /// <summary>
        /// Creates a folder and the folders above it that are missing.
        /// </summary>
        public static void ConstructNestedFoldersIfNeeded(string strPath)
        {
            if (!Directory.Exists(strPath))
            {
                Directory.CreateDirectory(strPath);
            }
        }
    }
}
