using System;
using System.Collections.Generic;
using System.IO;

namespace Utilities
{
    /// <summary>
    /// A new unique folder under BaseTempDirectory, deleted on Dispose.
    /// </summary>
    public class TemporaryDirectory : IDisposable
    {
        private static readonly List<string> s_lstTempDirectories = new List<string>();

        /// <summary>
        /// The folder in which temporary folders are made; the system's temp folder by default.
        /// </summary>
        public static string BaseTempDirectory { get; set; } = Path.GetTempPath();

        public TemporaryDirectory()
        {
            TempDirectoryString = Path.Combine(BaseTempDirectory, Guid.NewGuid().ToString());
            Directory.CreateDirectory(TempDirectoryString);
            lock (s_lstTempDirectories)
            {
                s_lstTempDirectories.Add(TempDirectoryString);
            }
        }

        /// <summary>
        /// The full path of the folder.
        /// </summary>
        public string TempDirectoryString { get; private set; }

        public void Dispose()
        {
            FileIOOperations.DeleteDirectory(TempDirectoryString);
            lock (s_lstTempDirectories)
            {
                s_lstTempDirectories.Remove(TempDirectoryString);
            }
        }

        /// <summary>
        /// Deletes every temporary folder that is still there.
        /// </summary>
        public static void ClearTempDirectories()
        {
            lock (s_lstTempDirectories)
            {
                foreach (string strDirectory in s_lstTempDirectories)
                {
                    FileIOOperations.DeleteDirectory(strDirectory);
                }
                s_lstTempDirectories.Clear();
            }
        }
    }
}
