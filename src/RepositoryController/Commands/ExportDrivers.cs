/*
 * Exports the Windows driver components of each bundle into a folder per bundle under the output
 * target, together with a batch file that installs them. For each Windows bundle, Execute deletes
 * any batch file left from an earlier run and looks up the bundle's components. It extracts each
 * enterprise Windows driver component, then appends closing commands to the batch file. Extraction
 * downloads the component into a temporary directory and opens it as a zip archive through the
 * Windows shell. It then writes one driver folder per target operating system. The two static
 * tables turn an "architecture_version" key into source subfolder names and a destination folder
 * name. Exported components are collected in the list handed back through the constructor's ref
 * parameter.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using DownloadManager;
using RepositoryController.Objects;
using DriverInstallPack;
using Shell32;
using Interfaces.Applications.Objects;
using TorritixSecurityManager;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    class ExportDrivers : Interfaces.Applications.ICommand
    {
        private List<IBundle> m_lstBundles;
        private List<IComponent> m_lstResults = null;
        private string m_strOutTarget;
        /// <summary>
        /// Maps an "architecture_version" key to the subfolder names inside the extracted component
        /// that hold that OS's drivers. A key can list more than one subfolder.
        /// </summary>
        private static readonly Dictionary<string, string[]> s_dicOSSourceListingForExtractHack;
        /// <summary>
        /// Maps the same key to the name of the folder the drivers are written to; keys not in the
        /// table fall back to the OS description.
        /// </summary>
        private static readonly Dictionary<string, string> s_dicOSDestinationListingForExtractHack;

        /// <summary>
        /// The static constructor runs once per application domain, so the tables are filled before
        /// any instance reads them.
        /// </summary>
        static ExportDrivers()
        {
            s_dicOSSourceListingForExtractHack = new Dictionary<string, string[]>();
            s_dicOSDestinationListingForExtractHack = new Dictionary<string, string>();
            InitializeOSHackDictionaries();
        }

        private static void InitializeOSHackDictionaries()
        {
            // Clearing first lets this method be called again without Add throwing on keys that
            // already exist.
            s_dicOSSourceListingForExtractHack.Clear();
            s_dicOSDestinationListingForExtractHack.Clear();

            // OS ARCHITECTURE  OS VERSION   DIRECTORY NAME
            // ------------------------------------------------
            //   x86              5.0        win200032
            //   x86              5.1        win200032
            //   x86              5.2        win200332
            //   x64              5.2        win200364
            //   x86              6.0        win200832
            //   x64              6.0        win200864
            //   x64              6.1        win764, win200864
            // ------------------------------------------------

            string szOS = "x86_5.0";
            string[] szOSSourceFolder = new[] {"win200032"};
            s_dicOSSourceListingForExtractHack.Add(szOS, szOSSourceFolder);
            s_dicOSDestinationListingForExtractHack.Add(szOS, "Windows Server 2000(32 bit)");

            // Windows XP shares the Windows 2000 destination since the drivers themselves are the same for both
            szOS = "x86_5.1";
            // Reuses the array created for "x86_5.0", so both keys point at the same array
            // instance.
            s_dicOSSourceListingForExtractHack.Add(szOS, szOSSourceFolder);
            s_dicOSDestinationListingForExtractHack.Add(szOS, "Windows Server 2000(32 bit)");

            szOS = "x86_5.2";
            szOSSourceFolder = new[] {"win200332"};
            s_dicOSSourceListingForExtractHack.Add(szOS, szOSSourceFolder);
            s_dicOSDestinationListingForExtractHack.Add(szOS, "Windows Server 2003(32 bit)");

            szOS = "x64_5.2";
            szOSSourceFolder = new[] {"win200364"};
            s_dicOSSourceListingForExtractHack.Add(szOS, szOSSourceFolder);
            s_dicOSDestinationListingForExtractHack.Add(szOS, "Windows Server 2003(64 bit)");

            szOS = "x86_6.0";
            szOSSourceFolder = new[] { "win200832" };
            s_dicOSSourceListingForExtractHack.Add(szOS, szOSSourceFolder);
            s_dicOSDestinationListingForExtractHack.Add(szOS, "Windows Server 2008(32 bit)");

            szOS = "x64_6.0";
            szOSSourceFolder = new[] { "win200864" };
            s_dicOSSourceListingForExtractHack.Add(szOS, szOSSourceFolder);
            s_dicOSDestinationListingForExtractHack.Add(szOS, "Windows Server 2008(64 bit)");

            szOS = "x64_6.1";
            // Lists two source folders for this key, one for each directory name in the table
            // above.
            szOSSourceFolder = new[] { "win764", "win200864" };
            s_dicOSSourceListingForExtractHack.Add(szOS, szOSSourceFolder);
            s_dicOSDestinationListingForExtractHack.Add(szOS, "Windows Server 2008 R2(64 bit)");
        }

        /// <summary>
        /// The ref parameter receives the instance that ExtractComponentContents fills, so the
        /// caller sees every exported component after Execute.
        /// </summary>
        public ExportDrivers(string strOutTarget, List<IBundle> lstBundles, ref List<IComponent> lstResults)
        {
            m_lstBundles = lstBundles;
            m_strOutTarget = strOutTarget;
            m_lstResults = new List<IComponent>();
            lstResults = m_lstResults;
        }
        
        public IStatus Execute()
        {
            IStatus result = new CommandStatus(eStatus.Success);
            foreach (IBundle bundle in m_lstBundles)
            {
                // Bundles of any other OS type are skipped entirely and get no folder or batch
                // file.
                if (bundle.OSType == PDKBundles.WindowsBundle)
                {
                    string strBundleName = bundle.Name;
                    // The bundle name becomes a folder name, so illegal file-name characters are
                    // replaced with "_" before it is joined to the output target.
                    strBundleName = FileIOOperations.ReplaceIllegalCharactersInFileName(strBundleName, "_");
                    string strBundleFolderName = m_strOutTarget + Path.DirectorySeparatorChar + strBundleName;
                    string strBatchFileName = DriverInstall.MakeBatchFileURI(DriverInstall.GetBatchFileContainingFolder(strBundleFolderName));
                    if (File.Exists(strBatchFileName))
                    {
                        // Clears attributes such as read-only before deleting. The batch file is
                        // rebuilt by appending, so an old file would otherwise collect a second
                        // set of commands.
                        File.SetAttributes(strBatchFileName, FileAttributes.Normal);
                        File.Delete(strBatchFileName);
                    }

                    //Actually this probably doesn't need to be a list, but keeping it this way in case things
                    // change later where only a certain set of components are wanted instead of all in the bundle
                    List<IBundle> lstParams = new List<IBundle>();
                    lstParams.Add(bundle);

                    List<IComponent> lstComponents = null;
                    SearchBundlesForComponents searchForComponentsCmd = new SearchBundlesForComponents(null, lstParams, ref lstComponents);
                    IStatus status = CommandUtilities.RunCommand(searchForComponentsCmd);
                    // A successful search with no components leaves result unchanged. A failed
                    // search overwrites result, so when several bundles fail, the status of the
                    // last one is returned.
                    if(lstComponents != null && status.Status == eStatus.Success && lstComponents.Count > 0)
                    {
                        foreach(IComponent comp in lstComponents)
                        {
                            //iterate over each IComponent, if its a valid driver component, extract it to the target
                            Component castedComponent = (Component)comp;
                            string szFileTypeCodeTrimmed = castedComponent.FileTypeCode.Trim();
                            // Both checks must pass: the update type must be exactly "Driver"
                            // (case-sensitive), and the trimmed file type code must equal the
                            // enterprise Windows code.
                            if(comp.UpdateType.Equals("Driver") && szFileTypeCodeTrimmed.Equals(PDKComponents.EnterpriseWindows))
                            {
                                ExtractComponentContents(strBundleFolderName, castedComponent);
                            }
                        }

                        // The trailer is written only when at least one extraction created the
                        // batch file. It returns to the directory held in OLDDIR, ends the local
                        // environment scope, points the user to the installer log and pauses.
                        if (File.Exists(strBatchFileName))
                        {
                            StreamWriter writer = File.AppendText(strBatchFileName);
                            writer.WriteLine(@"cd /D ""%OLDDIR%""");
                            writer.WriteLine(@"ENDLOCAL");
                            writer.WriteLine(@"echo Please see the log at ""%windir%""\DPINST.LOG for driver application details");
                            writer.WriteLine(@"pause");
                            writer.Close();
                        }
                    }
                    else if (status.Status != eStatus.Success)
                    {
                        result = status;
                    }
                }
            }
            // Clears the temporary directories left behind by extraction. This runs even when a
            // bundle's search failed.
            TemporaryDirectory.ClearTempDirectories();
            return result;
        }

        /// <summary>
        /// Creates a string made up of (architecture_version).
        /// </summary>
        /// <param name="componentOS"></param>
        /// <returns></returns>
        private string MakeHackDictionaryKey(IOperatingSystem componentOS)
        {
            // Both parts are trimmed, so " x64 " and "6.1 " give the key "x64_6.1", matching the
            // tables filled in the static constructor.
            string szOsArchitecture = componentOS.Architecture.Trim();
            string szOsVersion = componentOS.Version.Trim();
            string szHackDictionaryKey = szOsArchitecture + "_" + szOsVersion; // see dictionary at top of file for format
            return szHackDictionaryKey;
        }

        private string[] GetOSSpecificSourcePath(IOperatingSystem componentOS)
        {
            string szHackDictionaryKey = MakeHackDictionaryKey(componentOS);

            // determine source path info from known listing
            string[] szDriverSubDirName = null;
            // For an OS not in the table this returns null, and that null is passed on to
            // DriverInstall.
            s_dicOSSourceListingForExtractHack.TryGetValue(szHackDictionaryKey, out szDriverSubDirName);
            return szDriverSubDirName;
        }

        private string GetOSSpecificDestinationPath(IOperatingSystem componentOS)
        {
            // determine destination path info from known listing
            string szDestDriverName = null;
            string szHackDictionaryKey = MakeHackDictionaryKey(componentOS);

            s_dicOSDestinationListingForExtractHack.TryGetValue(szHackDictionaryKey, out szDestDriverName);
            // For example, an OS with key "x64_6.2" has no table entry, so its trimmed Description
            // is used as the destination folder name.
            if (string.IsNullOrEmpty(szDestDriverName))
            {
                szDestDriverName = componentOS.Description.Trim();
            }
            return szDestDriverName;
        }

        /// <summary>
        /// Writes the drivers of one component into the bundle folder for each of its operating
        /// systems and records the component in the results when at least one batch file is
        /// written. A failed download makes it return without writing anything.
        /// </summary>
        private void ExtractComponentContents(string strBundleFolderFullPath, Component castedComponent)
        {
            // by defintion, if we're extracting, it means we want to make a batch file too
            string szBatchFileName = null;

            List<string> lstCreatedFolders = new List<string>(); // list of created folders.

            // if do not already have an extracted component (.exe) in the desired folder, copy (and force the download if necessary)
            String szComponentFolderName = Path.GetFileNameWithoutExtension(castedComponent.FullPath);
            // A FullPath ending in "abc.exe" gives the folder name "abc" and the archive name
            // "abc.zip". Both live inside the temporary directory.
            String szComponentZipfile = Path.ChangeExtension(szComponentFolderName, ".zip");

            // The using block disposes the temporary directory when extraction and writing are
            // finished, including on the early return after a failed download.
            using (TemporaryDirectory tempDir = new TemporaryDirectory())
            {
                String szSource = tempDir.TempDirectoryString;

                // component folder should be: tempFolder\<component file name without extension>
                String szComponentDestination = szSource + Path.DirectorySeparatorChar + szComponentFolderName;
                String szZipFileDest = szSource + Path.DirectorySeparatorChar + szComponentZipfile;

                // ensure the component folder is indeed there, so don't need to check for the existence of the files in the component folder
                DirectoryInfo componentDir = new DirectoryInfo(szComponentDestination);
                // Recreates an empty component folder; any failure to delete or create it is
                // swallowed, and processing goes on.
                try
                {
                    if (Directory.Exists(componentDir.FullName))
                    {
                        Directory.Delete(componentDir.FullName, true);
                    }
                    Directory.CreateDirectory(componentDir.FullName);
                }
                catch (Exception)
                {
                    //Do nothing, exception is probably related to having no write permissions for an existing folder
                }

                if (!File.Exists(szComponentDestination))
                {
                    DownloadManager.Downloader oDownloader = new Downloader(new Secure());
                    // The component folder is passed as the download destination. The file then
                    // lands inside it under its original name, which the move below depends on.
                    Token oDownloadToken = oDownloader.DownloadFile(castedComponent.FullPath, szComponentDestination);
                    if (oDownloadToken.Result != Result.OK)
                    {
                        // skip
                        return;
                    }
                    // Get the name of the file that was just downloaded
                    String szDownloadedFileName = Path.GetFileName(castedComponent.FullPath);

                    // Move the download to the .zip name so that it can be opened as an archive below
                    File.Move(szComponentDestination + Path.DirectorySeparatorChar + szDownloadedFileName, szZipFileDest);
                }

                // The extraction location is a folder in the system temp path named after the
                // archive; it is deleted before and after extraction.
                string szExtractLocation = System.IO.Path.GetTempPath() + "Temporary Directory 1 for " + szComponentZipfile;

                if (System.IO.Directory.Exists(szExtractLocation))
                    FileIOOperations.DeleteDirectory(szExtractLocation);

                Shell32.Shell shell = new ShellClass();
                Shell32.Folder componentFolder = shell.NameSpace(szZipFileDest);

                //Extract archive
                if (System.IO.Directory.Exists(szComponentDestination))
                {
                    FileIOOperations.DeleteDirectory(szComponentDestination);
                    System.IO.Directory.CreateDirectory(szComponentDestination);
                }

                Folder uncompressedFolder = shell.NameSpace(szComponentDestination);
                FolderItems componentItems = componentFolder.Items();

                // Copies every item of the archive into the component folder through the shell's
                // copy operation.
                uncompressedFolder.CopyHere(componentItems, 20);

                if (System.IO.Directory.Exists(szExtractLocation))
                    FileIOOperations.DeleteDirectory(szExtractLocation);

                // get destination OSes
                foreach (IOperatingSystem os in castedComponent.OperatingSystems)
                {
                    string[] szDriverSubDirName = GetOSSpecificSourcePath(os);
                    string szDestDriverName = GetOSSpecificDestinationPath(os);

                    // lstCreatedFolders is local to this component, so two OSes that map to the
                    // same destination are written only once. For example, x86_5.0 and x86_5.1
                    // both map to the Windows Server 2000 (32-bit) folder.
                    if (!lstCreatedFolders.Contains(szDestDriverName))
                    {
                        // create drivers and components based on the OS
                        var driverInstall = new DriverInstall(szComponentDestination, szDriverSubDirName, szDestDriverName);
                        szBatchFileName = driverInstall.Write(strBundleFolderFullPath);
                        // The destination is marked as done, and the component recorded, only when
                        // Write returns a batch file name; an empty result lets a later OS with
                        // the same destination try again.
                        if(!string.IsNullOrEmpty(szBatchFileName))
                        {
                            lstCreatedFolders.Add(szDestDriverName);
                            if (!m_lstResults.Contains(castedComponent))
                            {
                                m_lstResults.Add(castedComponent);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the target unchanged when it does not exist or has no subdirectories. Otherwise
        /// it tries _1, _2 and so on: if "Export" and "Export_1" both contain subfolders and
        /// "Export_2" does not exist, the result is "Export_2".
        /// </summary>
        public static string GenerateOutputDirectory(string strOutTarget)
        {
            int nNumber = 0;
            string strNewOutTarget = strOutTarget;
            while (Directory.Exists(strNewOutTarget) && Directory.GetDirectories(strNewOutTarget).Count<string>() > 0)
            {
                nNumber++;
                strNewOutTarget = strOutTarget + "_" + nNumber.ToString();
            }
            return strNewOutTarget;
        }
    }
}
