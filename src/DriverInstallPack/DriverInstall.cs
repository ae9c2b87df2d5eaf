using System.IO;

namespace DriverInstallPack
{
    /// <summary>
    /// Copies the drivers of an extracted package for one OS into a bundle's export folder and adds the
    /// lines that install them with dpinst to the bundle's batch file.
    /// </summary>
    public class DriverInstall
    {
        private const string BATCH_FILE_NAME = "InstallDrivers.bat";

        private string m_strPackageFolder;
        private string[] m_strArrOSSubfolders;
        private string m_strDestinationName;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="strPackageFolder">the folder of the extracted package</param>
        /// <param name="strArrOSSubfolders">the package's subfolders for the OS, in order of preference; null: the whole package</param>
        /// <param name="strDestinationName">the folder of the OS in the bundle's export folder</param>
        public DriverInstall(string strPackageFolder, string[] strArrOSSubfolders, string strDestinationName)
        {
            m_strPackageFolder = strPackageFolder;
            m_strArrOSSubfolders = strArrOSSubfolders;
            m_strDestinationName = strDestinationName;
        }

        /// <summary>
        /// The folder that holds a bundle's batch file.
        /// </summary>
        public static string GetBatchFileContainingFolder(string strBundleFolder)
        {
            return strBundleFolder;
        }

        /// <summary>
        /// The batch file of a folder.
        /// </summary>
        public static string MakeBatchFileURI(string strFolder)
        {
            return Path.Combine(strFolder, BATCH_FILE_NAME);
        }

        /// <summary>
        /// Copies the first OS subfolder that exists to bundleFolder/destination/package and adds its
        /// install lines to the batch file.
        /// </summary>
        /// <returns>the batch file; null when nothing was copied</returns>
        public string Write(string strBundleFolder)
        {
            string strSource = null;
            if (m_strArrOSSubfolders == null)
            {
                strSource = m_strPackageFolder;
            }
            else
            {
                foreach (string strSubfolder in m_strArrOSSubfolders)
                {
                    string strOSFolder = Path.Combine(m_strPackageFolder, strSubfolder);
                    if (Directory.Exists(strOSFolder))
                    {
                        strSource = strOSFolder;
                        break;
                    }
                }
            }
            if (strSource == null)
            {
                return null;
            }

            string strPackageName = Path.GetFileName(m_strPackageFolder);
            CopyFolder(strSource, Path.Combine(strBundleFolder, m_strDestinationName, strPackageName));

            string strBatchFile = MakeBatchFileURI(GetBatchFileContainingFolder(strBundleFolder));
            bool bNewBatchFile = !File.Exists(strBatchFile);
            using (StreamWriter swBatchFile = File.AppendText(strBatchFile))
            {
                if (bNewBatchFile)
                {
                    swBatchFile.WriteLine("@echo off");
                    swBatchFile.WriteLine("SETLOCAL");
                    swBatchFile.WriteLine("set OLDDIR=%CD%");
                }
                swBatchFile.WriteLine(@"echo Installing {0} drivers of {1}", m_strDestinationName, strPackageName);
                swBatchFile.WriteLine(@"cd /D ""%~dp0{0}\{1}""", m_strDestinationName, strPackageName);
                swBatchFile.WriteLine(@"dpinst.exe /S /SE /SW");
            }
            return strBatchFile;
        }

        private static void CopyFolder(string strSource, string strTarget)
        {
            Directory.CreateDirectory(strTarget);
            foreach (string strFile in Directory.GetFiles(strSource))
            {
                File.Copy(strFile, Path.Combine(strTarget, Path.GetFileName(strFile)), true);
            }
            foreach (string strFolder in Directory.GetDirectories(strSource))
            {
                CopyFolder(strFolder, Path.Combine(strTarget, Path.GetFileName(strFolder)));
            }
        }
    }
}
