/*
 * Builds a deployment pack on disk with one subfolder per bundle, then downloads every collected
 * file asset in a single batch. For each bundle, it copies the bundle into a temporary repository
 * and searches that copy for components. If components are found, it writes a Linux script, a
 * Windows script and an HTML readme into the bundle's folder, and adds the bundle's file assets to
 * a shared download list. The constructor creates the download manager and hands it back through
 * the ref parameter. Execute stops at the first bundle whose step fails, and in that case nothing
 * is downloaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Utilities;
using RepositoryController.Objects;
using DownloadManager;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class to export a deployment pack
    /// </summary>
    internal sealed class ExportDeploymentPackForRepository : ICommand
    {
        private List<IBundle> m_lstBundles;
        private string m_strOutputFolder;
        /// <summary>
        /// Passed to the Linux script writer; it falls back to a relative default when the caller
        /// gives null or an empty string.
        /// </summary>
        private string m_strLinuxLogPath;
        private DownloadManager.DownloadManager m_downloadManager;

        

        /// <summary>
        /// Constructor for an export deployment pack for repository command 
        /// </summary>
        /// <param name="strOutputFolder">folder to output deployment pack too</param>
        /// <param name="lstBundles">list of bundles in repo</param>
        public ExportDeploymentPackForRepository(string strOutputFolder, List<IBundle> lstBundles, ref IDownloadManager downloadManager, string strLinuxLogPath)
        {
            m_lstBundles = lstBundles;
            m_strOutputFolder = strOutputFolder;
            ProtocolPolicy policy = new ProtocolPolicy();
            // Any value the caller passed in the ref argument is overwritten, and the cast below
            // relies on it being this concrete type.
            downloadManager = new DownloadManager.DownloadManager(policy); 
            m_downloadManager = (DownloadManager.DownloadManager)downloadManager;
            m_strLinuxLogPath = strLinuxLogPath;
            if (String.IsNullOrEmpty(strLinuxLogPath))
            {
                m_strLinuxLogPath = "./apply_components.log";
            }
        }

        /// <summary>
        /// Method caller to export a deployment pack based on constructor constraints
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute() 
        {
            IStatus status = new CommandStatus(eStatus.SUCCESS);
            
            // Shared by all bundles: each bundle adds its file assets here with their target
            // paths, and everything is downloaded once after the loop.
            Dictionary<IFileAsset, String> dicDownloadList = new Dictionary<IFileAsset,String>();

            foreach (IBundle bundle in m_lstBundles)
            {
                List<IComponent> lstComponents = new List<IComponent>();
                // Components are searched in a copy of the bundle held in its own temporary
                // repository, not in the original bundle.
                IBundle clone = CloneBundle(bundle);
                List<IBundle> lstBundles = new List<IBundle>(1);
                lstBundles.Add(clone);
                SearchBundlesForComponents cmdSearchBundlesForComponents = new SearchBundlesForComponents(null, lstBundles, ref lstComponents);
                // Status is reassigned on every iteration, so an earlier bundle's success does not
                // carry over.
                status = CommandUtilities.RunCommand(cmdSearchBundlesForComponents, "Unable to create command to find components in bundle", "Unable to execute command to find components in bundle");

                // A bundle with no components gets no folder or scripts, but the loop continues
                // because status stays SUCCESS.
                if (status.Status == eStatus.SUCCESS && lstComponents.Count > 0)
                {
                    

                    string strBundleName = bundle.Name;
                    strBundleName = Utilities.FileIOOperations.ReplaceIllegalCharactersInFileName(strBundleName, "_");                    
                    // Each bundle writes into its own subfolder, named from the bundle name after
                    // illegal file-name characters are replaced with "_".
                    string strOutputFolder = m_strOutputFolder + System.IO.Path.DirectorySeparatorChar + strBundleName;

                    // The readme's repository is built from the original bundle together with the
                    // components found in its copy.
                    IRepository repository = CreateRepoFromBundleAndComponents((Objects.Bundle)bundle, lstComponents);
                    IDownloadManager dManager = null;
                    // This command is never executed here; it is used only to add this bundle's
                    // entries to the shared download list, so its download manager stays null.
                    ExportFileAssetsToDisc cmdExportLocalFilesToDisc = new ExportFileAssetsToDisc(strOutputFolder, lstComponents, ref dManager);
                    cmdExportLocalFilesToDisc.GenerateFlatDirectoryStructureDownloadList(strOutputFolder, lstComponents, ref dicDownloadList);
                    WriteLinuxComponentApplicationScript cmdWriteLinuxAppScript = new WriteLinuxComponentApplicationScript(strOutputFolder, lstComponents, m_strLinuxLogPath);
                    WriteWindowsComponentApplicationScript cmdWriteWindowsAppScript = new WriteWindowsComponentApplicationScript(strOutputFolder, lstComponents);
                    PDKReadme cmdWriteReadme = new PDKReadme(repository, strOutputFolder + System.IO.Path.DirectorySeparatorChar + "ReadMe.html", "Summarized Information of the devices, OS, and platforms in your deployment pack.");

                    // The folder must exist before the script and readme commands write files into
                    // it.
                    if (!System.IO.Directory.Exists(strOutputFolder))
                    {
                        Utilities.FileIOOperations.ConstructNestedFoldersIfNeeded(strOutputFolder);
                    }

                    // Linux script, Windows script and readme run in that order, and each runs
                    // only if the previous one succeeded.
                    status = CommandUtilities.RunCommand(cmdWriteLinuxAppScript, "Unable to create command to write linux scripts to disc", "Unable to write linux scripts to disc");
                    if(status.Status == eStatus.SUCCESS)
                    {
                         status = CommandUtilities.RunCommand(cmdWriteWindowsAppScript, "Unable to create command to write windows scripts to disc", "Unable to write windows scripts to disc");
                    }
                    if (status.Status == eStatus.SUCCESS)
                    {
                         status = CommandUtilities.RunCommand(cmdWriteReadme, "Unable to create command to write PDK readme to file", "Unable to write write PDK readme to file");
                    }
                }

                // The first failing bundle ends the loop, and its status is what Execute returns.
                if (status.Status != eStatus.SUCCESS)
                {
                    break;
                }
            }

            // Downloads start only when every bundle succeeded and at least one asset was listed.
            if (status.Status == eStatus.SUCCESS && dicDownloadList.Count > 0)
            {
                // The total is set before the list is handed over and the download starts.
                m_downloadManager.SetTotalDownloads(dicDownloadList.Count);
                m_downloadManager.SetListOfDownloadFiles(dicDownloadList);
                m_downloadManager.DownloadFiles();
            }

            return status;
        }

        /// <summary>
        /// Method caller to create an in-memory repository based on a list of components in a bundle
        /// </summary>
        /// <param name="bundle">bundle to pull componens and metadata from</param>
        /// <param name="lstComponents">list of componens to add to repo</param>
        /// <returns>created repository</returns>
        private IRepository CreateRepoFromBundleAndComponents(Objects.Bundle bundle, List<IComponent> lstComponents)
        {
            Objects.Repository repository = new Repository();
            // The repository needs a base data set before any component or bundle can be imported
            // into it.
            System.Data.DataSet tempData = RepositoryControllerUtilities.CreateNewEmptyRepositoryDataSet("temp");
            repository.SetData(tempData);

            foreach (IComponent component in lstComponents)
            {
                Component nextComponent = (Component)component;
                repository.ImportComponent(nextComponent);
            }

            // The bundle is imported after all of its components are already in the repository.
            repository.ImportBundle(bundle);

            return repository;
        }

        /// <summary>
        /// Copies a bundle by creating an empty repository, adding the bundle to it, and reading
        /// the bundle back out; it returns null if any of these three commands fails.
        /// </summary>
        private IBundle CloneBundle(IBundle bundle)
        {
            IRepository tempRepo = null;
            IBundle clone = null;

            CreateEmptyRepository cmdCreateEmptyRepository = new CreateEmptyRepository(ref tempRepo, "temp");
            IStatus status = CommandUtilities.RunCommand(cmdCreateEmptyRepository,"","");
            if (status.Status == eStatus.SUCCESS)
            {
                AddExistingBundleToRepository cmdAddExistingBundleToRepository = new AddExistingBundleToRepository(bundle, tempRepo, false);
                status = CommandUtilities.RunCommand(cmdAddExistingBundleToRepository, "", "");
                if (status.Status == eStatus.SUCCESS)
                {
                    List<IBundle> lstBundles = null;
                    SearchRepositoryForBundles cmdSearchRepositoryForBundles = new SearchRepositoryForBundles(null, tempRepo,ref lstBundles);
                    status = CommandUtilities.RunCommand(cmdSearchRepositoryForBundles,"","");
                    if (status.Status == eStatus.SUCCESS)
                    {
                        // The temporary repository started empty and received only this bundle, so
                        // the first search result is taken as the copy.
                        clone = lstBundles[0];
                    }
                }
            }
            return clone;
        }
    }
}
