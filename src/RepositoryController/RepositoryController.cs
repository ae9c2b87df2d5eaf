/*
 * Implements IController as a thin facade in which nearly every operation asks CommandFactory for
 * an ICommand and runs it through the private Execute helper. Execute hands the command to
 * CommandUtilities.RunCommand and passes back the resulting IStatus unchanged. Results reach the
 * caller through ref parameters that are passed into the factory, so the command fills them in
 * when it runs. The four public save methods differ only in the ProtocolPolicy and the flatten
 * flag they give the shared private overload. A few methods skip commands and work directly on
 * concrete types: search creation, new-bundle creation and repository lookup. The batch add and
 * clone methods run one command per item and stop at the first status that is not Success.
 */
using System;
using RepositoryController.Objects;
using System.Collections.Generic;
using Utilities;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using Utilities.PDK;
using System.IO;
using System.Net;

namespace RepositoryController
{
    /// <summary>
    /// Declares no fields, so a call's result depends on its arguments and on what the commands it
    /// runs do, not on earlier calls to this instance.
    /// </summary>
    class RepositoryControllerImpl : IController
    {
        /// <summary>
        /// Every command-based method ends here. It passes the command, a failure message about an
        /// unavailable command and an empty second string to RunCommand, and returns that status
        /// unchanged.
        /// </summary>
        private IStatus Execute(ICommand command)
        {
            return CommandUtilities.RunCommand(command, "Controller failed creating the command, command is unavailable", "");
        }

        /// <summary>
        /// The repository goes into the factory by ref, so the loaded object reaches the caller
        /// only if the command writes to that reference. What the variable holds after a failed
        /// status depends on the command.
        /// </summary>
        public IStatus LoadRepository(string strCatalogURI, ref IRepository repository)
        {
            ICommand command = CommandFactory.CreateLoadCommand(strCatalogURI, ref repository);

            return Execute(command);
        }

        /// <summary>
        /// Uses a default-constructed ProtocolPolicy and passes true as the flatten flag. In every
        /// other respect it matches the plain SaveRepository.
        /// </summary>
        public IStatus SaveAsFlattenedRepository(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager)
        {
            DownloadManager.ProtocolPolicy policy = new DownloadManager.ProtocolPolicy();

            return SaveRepository(strTarget, ref repository, ref downloadManager, policy, true);
        }

        /// <summary>
        /// Uses the same default policy as the flattened save but passes false, so the private
        /// overload keeps the file structure unflattened.
        /// </summary>
        public IStatus SaveRepository(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager)
        {
            DownloadManager.ProtocolPolicy policy = new DownloadManager.ProtocolPolicy();

            return SaveRepository(strTarget, ref repository, ref downloadManager, policy, false);
        }

        /// <summary>
        /// The policy is built with HTTP and the default retry count, then FILE is added to the
        /// same policy object before the shared save runs.
        /// </summary>
        public IStatus SaveRepositoryByHTTP(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager)
        {
            DownloadManager.ProtocolPolicy policy = new DownloadManager.ProtocolPolicy(DownloadManager.Protocol.HTTP, DownloadManager.Defaults.DEFAULT_RETRY_COUNT);
            policy.AddProtocol(DownloadManager.Protocol.FILE);
            return SaveRepository(strTarget, ref repository, ref downloadManager, policy, false);
        }

        /// <summary>
        /// Same pattern as the HTTP save, with FTP as the protocol given to the constructor and
        /// FILE added afterwards.
        /// </summary>
        public IStatus SaveRepositoryByFTP(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager)
        {
            DownloadManager.ProtocolPolicy policy = new DownloadManager.ProtocolPolicy(DownloadManager.Protocol.FTP, DownloadManager.Defaults.DEFAULT_RETRY_COUNT);
            policy.AddProtocol(DownloadManager.Protocol.FILE);
            return SaveRepository(strTarget, ref repository, ref downloadManager, policy, false);
        }

        /// <summary>
        /// The only place save commands are built. All four public save methods end up here and
        /// differ only in the policy and flag they pass.
        /// </summary>
        private IStatus SaveRepository(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager, DownloadManager.ProtocolPolicy policy, bool bFlattenFileStructure)
        {
            ICommand command = CommandFactory.CreateSaveCommand(strTarget, ref repository, ref downloadManager, policy, bFlattenFileStructure);

            return Execute(command); 
        }

        /// <summary>
        /// The repository is passed by ref, so the delete command can change or clear the caller's
        /// reference.
        /// </summary>
        public IStatus DeleteRepositoryLocation(ref IRepository repository)
        {
            ICommand command = CommandFactory.DeleteRepositoryLocation(ref repository);

            return Execute(command); 
        }

        /// <summary>
        /// Builds the search object directly instead of through a command. If the constructor
        /// throws, result keeps whatever the caller passed in. The exception's full text is
        /// returned in an Error status instead of being rethrown.
        /// </summary>
        public IStatus CreateSearch(ref ISearch result)
        {
            try
            {
                result = new SearchObject();
                return new CommandStatus(eStatus.Success, "");
            }
            catch (Exception exp)
            {
                return new CommandStatus(eStatus.Error, "Exception while creating search object:\n" + exp.ToString());
            }
        }

        /// <summary>
        /// The search and repository are passed by value; only the result list is by ref, so the
        /// command may fill the caller's list or replace it.
        /// </summary>
        public IStatus SearchRepositoryForComponents(ISearch search, IRepository repository, ref List<IComponent> lstResults)
        {
            ICommand command = CommandFactory.CreateSearchCommand(search, repository, ref lstResults);

            return Execute(command); 
        }

        /// <summary>
        /// Same shape as the component search, but the command collects matching bundles from the
        /// repository.
        /// </summary>
        public IStatus SearchRepositoryForBundles(ISearch search, IRepository repository, ref List<IBundle> lstResults)
        {
            ICommand command = CommandFactory.CreateSearchRepositoryForBundlesCommand(search, repository, ref lstResults);

            return Execute(command); 
        }

        /// <summary>
        /// Searches within a list of bundles the caller already holds rather than a whole
        /// repository, such as the results of an earlier search.
        /// </summary>
        public IStatus SearchBundlesForBundles(ISearch search, List<IBundle> lstBundles, ref List<IBundle> lstResults)
        {
            ICommand command = CommandFactory.CreateSearchBundlesForBundlesCommand(search, lstBundles, ref lstResults);

            return Execute(command); 
        }

        /// <summary>
        /// Goes from a list of bundles to matching components, writing them to the ref list.
        /// </summary>
        public IStatus SearchBundlesForComponents(ISearch search, List<IBundle> lstBundles, ref List<IComponent> lstResults)
        {
            ICommand command = CommandFactory.CreateSearchBundlesForComponentsCommand(search, lstBundles, ref lstResults);

            return Execute(command); 
        }

        /// <summary>
        /// Narrows a component list the caller already holds, so searches can be chained on earlier
        /// results.
        /// </summary>
        public IStatus SearchComponentsForComponents(ISearch search, List<IComponent> lstComponents, ref List<IComponent> lstResults)
        {
            ICommand command = CommandFactory.CreateSearchComponentsCommand(search, lstComponents, ref lstResults);

            return Execute(command); 
        }

        /// <summary>
        /// Unlike most methods here, checks for a null command itself. In that case it returns
        /// InvalidArguments with the same message Execute passes on, without calling Execute at
        /// all.
        /// </summary>
        public IStatus GetDevicesForComponents(List<IComponent> lstComponents, ref List<IDevice> lstResults)
        {
            IStatus status;

            ICommand command = CommandFactory.CreateGetDevicesCommand(lstComponents, ref lstResults);

            if (command != null)
            {

                status = Execute(command);
            }
            else
            {
                status = new CommandStatus(eStatus.InvalidArguments, "Controller failed creating the command, command is unavailable");
            }
            return status;
        }

        /// <summary>
        /// Same null-command guard and InvalidArguments result as GetDevicesForComponents, with
        /// platforms as the result type.
        /// </summary>
        public IStatus GetSystemsForComponents(List<IComponent> lstComponents, ref List<IPlatform> lstResults)
        {
            IStatus status;

            ICommand command = CommandFactory.CreateGetPlatformsCommand(lstComponents, ref lstResults);

            if (command != null)
            {

                status = Execute(command);
            }
            else
            {
                status = new CommandStatus(eStatus.InvalidArguments, "Controller failed creating the command, command is unavailable");
            }
            return status;
        }

        /// <summary>
        /// Third copy of the null-command guard, here for operating systems. A change to that
        /// pattern has to be repeated in all three.
        /// </summary>
        public IStatus GetOSesForComponents(List<IComponent> lstComponents, ref List<IOperatingSystem> lstResults)
        {
            IStatus status;

            ICommand command = CommandFactory.CreateGetOperatingSystemsCommand(lstComponents, ref lstResults);

            if (command != null)
            {

                status = Execute(command);
            }
            else
            {
                status = new CommandStatus(eStatus.InvalidArguments, "Controller failed creating the command, command is unavailable");
            }
            return status;
        }

        /// <summary>
        /// Has no null-command guard of its own, so a null command goes straight to Execute.
        /// </summary>
        public IStatus GetSystemsForBundles(List<IBundle> lstBundles, ref List<IPlatform> lstResults)
        {
            ICommand command = CommandFactory.CreateGetSystemsForBundlesCommand(lstBundles, ref lstResults);
            
            return Execute(command);
        }

        /// <summary>
        /// Goes from components to the bundles that the command reports for them, through the ref
        /// list.
        /// </summary>
        public IStatus GetBundlesForComponents(List<IComponent> lstComponents, ref List<IBundle> lstResults)
        {
            ICommand command = CommandFactory.CreateGetBundlesCommand(lstComponents, ref lstResults);

            return Execute(command); 
        }

        /// <summary>
        /// Like LoadRepository, the loaded search reaches the caller only through the ref parameter
        /// the command writes.
        /// </summary>
        public IStatus LoadSearch(string strSearchURI, ref ISearch search)
        {
            ICommand command = CommandFactory.CreateLoadSearchCommand(strSearchURI, ref search);
            
            return Execute(command);
        }

        /// <summary>
        /// The search is passed by value, since saving only reads it.
        /// </summary>
        public IStatus SaveSearch(string strTarget, ISearch search)
        {
            ICommand command = CommandFactory.CreateSaveSearchCommand(strTarget, search);

            return Execute(command);
        }

        /// <summary>
        /// Overloaded by element type. C# picks this overload or the bundle one from the static
        /// type of the list argument.
        /// </summary>
        public IStatus LatestVersions(List<IComponent> lstComponents, ref List<IComponent> lstResults)
        {
            ICommand command = CommandFactory.CreateSelectLatestCommand(lstComponents, ref lstResults);

            return Execute(command); 

        }

        /// <summary>
        /// Bundle counterpart of the component overload, built by the same factory method name with
        /// a different argument type.
        /// </summary>
        public IStatus LatestVersions(List<IBundle> lstBundles, ref List<IBundle> lstResults)
        {
            ICommand command = CommandFactory.CreateSelectLatestCommand(lstBundles, ref lstResults);

            return Execute(command); 
        }

        /// <summary>
        /// Reads the given bundles, exports to strOutTarget, and returns the affected components
        /// through the ref list.
        /// </summary>
        public IStatus ExportDrivers(string strOutTarget, List<IBundle> lstBundles, ref List<IComponent> lstResults)
        {
           ICommand command = CommandFactory.CreateExportDriversCommand(strOutTarget, lstBundles, ref lstResults);

           return Execute(command);
        }

        public IStatus ImportComponent(string strInputFile, ref IRepository repository)
        {
            ICommand command = CommandFactory.CreateImportComponentCommand(strInputFile, ref repository);

            return Execute(command);
        }

        /// <summary>
        /// Compares two component lists and returns one result list. The other two diff methods
        /// below return added/removed lists and a version map.
        /// </summary>
        public IStatus DiffComponentsByHashCode(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref List<IComponent> lstResult)
        {
            ICommand command = CommandFactory.CreateDiffComponentsByHashCodeCommand(lstComponents, lstCompareTo, ref lstResult);

            return Execute(command);
        }

        /// <summary>
        /// Two separate ref outputs, so one command call fills both the added and the removed list.
        /// </summary>
        public IStatus DiffComponentsByAddedAndRemoved(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref List<IComponent> lstAdded, ref List<IComponent> lstRemoved)
        {
            ICommand command = CommandFactory.CreateDiffComponentsByAddedAndRemovedCommand(lstComponents, lstCompareTo, ref lstAdded, ref lstRemoved);

            return Execute(command);
        }

        /// <summary>
        /// The result maps each component to a list of components, so one key can have several
        /// matches.
        /// </summary>
        public IStatus DiffComponentsByVersion(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref Dictionary<IComponent, List<IComponent>> dicResult)
        {
            ICommand command = CommandFactory.CreateDiffComponentsByVersionCommand(lstComponents, lstCompareTo, ref dicResult);

            return Execute(command);
        }

        /// <summary>
        /// Its list and dictionary parameters have the same types as the results of the three diff
        /// methods above, so their outputs can be passed straight in.
        /// </summary>
        public IStatus OuptutDiffAsHTML(string strBaseRepositoryName, string strComparisonRepositoryName, List<IComponent> lstAddedResult, List<IComponent> lstRemovedResult, List<IComponent> lstHashDiffResult, Dictionary<IComponent, List<IComponent>> dicVersionDiffResult, string strOutFilePath)
        {
            ICommand command = CommandFactory.CreateDiffToHTMLCommand(strBaseRepositoryName, strComparisonRepositoryName, lstAddedResult, lstRemovedResult, lstHashDiffResult, dicVersionDiffResult, strOutFilePath);

            return Execute(command);
        }

        /// <summary>
        /// Same ref pattern as LoadRepository, built by a separate factory method for remote
        /// targets.
        /// </summary>
        public IStatus LoadRemoteRepository(string strTarget, ref IRepository repository)
        {
            ICommand command = CommandFactory.CreateLoadRemoteRepositoryCommand(strTarget, ref repository);

            return Execute(command);
        }

        /// <summary>
        /// The bundle is passed by value, so any change the command makes must be to the bundle
        /// object itself.
        /// </summary>
        public IStatus AddOperatingSystemsToBundle(IBundle bundle, List<IOperatingSystem> lstOperatingSystems)
        {
            ICommand command = CommandFactory.CreateAddOperatingSystemsToBundleCommand(bundle, lstOperatingSystems);

            return Execute(command);
        }

        /// <summary>
        /// Platform counterpart of AddOperatingSystemsToBundle.
        /// </summary>
        public IStatus AddPlatformsToBundle(IBundle bundle, List<IPlatform> lstPlatforms)
        {
            ICommand command = CommandFactory.CreateAddPlatformsToBundleCommand(bundle, lstPlatforms);

            return Execute(command);
        }

        /// <summary>
        /// Reverse of AddOperatingSystemsToBundle, with the same arguments.
        /// </summary>
        public IStatus RemoveOperatingSystemsFromBundle(IBundle bundle, List<IOperatingSystem> lstOperatingSystems)
        {
            ICommand command = CommandFactory.CreateRemoveOperatingSystemsFromBundleCommand(bundle, lstOperatingSystems);

            return Execute(command);
        }

        /// <summary>
        /// Reverse of AddPlatformsToBundle.
        /// </summary>
        public IStatus RemovePlatformsFromBundle(IBundle bundle, List<IPlatform> lstPlatforms)
        {
            ICommand command = CommandFactory.CreateRemovePlatformsFromBundleCommand(bundle, lstPlatforms);

            return Execute(command);
        }


        /// <summary>
        /// Reads the repository and returns the collectors found through the ref list. Those
        /// results can then be passed to SaveInventoryCollectors or UpdateInventoryCollectors.
        /// </summary>
        public IStatus GetInventoryCollectorData(IRepository repository, ref List<IInventoryComponent> lstResults)
        {
            ICommand command = CommandFactory.CreateGetInventoryCollectorDataCommand(repository, ref lstResults);

            return Execute(command);
        }


        /// <summary>
        /// Takes the download manager by ref, as the save methods do, along with a log file path
        /// for the command.
        /// </summary>
        public IStatus ExportDeploymentPackForRepository(string strOutputDir, List<IBundle> lstBundles, ref IDownloadManager downloadManager, string strLogFilePath)
        {
            ICommand command = CommandFactory.CreateExportDeploymentPackForRepositoryCommand(strOutputDir, lstBundles, ref downloadManager, strLogFilePath);

            return Execute(command);
        }

        /// <summary>
        /// Removes a component from a single bundle. RemoveComponentFromRepository below works on a
        /// whole repository instead.
        /// </summary>
        public IStatus RemoveComponentFromBundle(IComponent component, IBundle bundle)
        {
            ICommand command = CommandFactory.CreateRemoveComponentFromBundleCommand(component, bundle);

            return Execute(command);
        }

        /// <summary>
        /// Skips the command layer and casts the interface to the concrete Repository. An
        /// IRepository of any other class throws InvalidCastException, and a null repository throws
        /// NullReferenceException at the CreateNewBundle call. The starting Error status is always
        /// replaced, so the method returns Success whenever CreateNewBundle returns without
        /// throwing.
        /// </summary>
        public IStatus AddNewWindowsBundle(IRepository repository, ref IBundle bundle)
        {
            IStatus status = new CommandStatus(eStatus.Error, "Problem creating new bundle");

            string systemType = PDKBundles.WindowsBundle;

            // Declared as the concrete Bundle because a ref argument must match the parameter type
            // exactly. Only after the call is it assigned to the IBundle out-value.
            Bundle tmpBundle = null;

            Repository newRepository = (Repository)repository;

            newRepository.CreateNewBundle(systemType, ref tmpBundle );

            bundle = tmpBundle;

            status = new CommandStatus(eStatus.Success);

            return status;
        }

        /// <summary>
        /// Identical to AddNewWindowsBundle except for the system type string passed to
        /// CreateNewBundle.
        /// </summary>
        public IStatus AddNewLinuxBundle(IRepository repository, ref IBundle bundle)
        {
            IStatus status = new CommandStatus(eStatus.Error, "Problem creating new bundle");

            string systemType = PDKBundles.LinuxBundle;

            Bundle tmpBundle = null;

            Repository newRepository = (Repository)repository;

            newRepository.CreateNewBundle(systemType, ref tmpBundle);

            bundle = tmpBundle;

            status = new CommandStatus(eStatus.Success);

            return status;

        }

        /// <summary>
        /// Reads the Repository property of the concrete Component, so the same cast rules as the
        /// bundle methods apply. If that property is null, null is returned with a Success status.
        /// </summary>
        public IStatus GetRepositoryForComponent(IComponent component, ref IRepository componentRepository)
        {
            IStatus status = new CommandStatus(eStatus.Error, "Problem creating new bundle");

            Component cmp =(Component)component;

            componentRepository = cmp.Repository;

            status = new CommandStatus(eStatus.Success);

            return status;
        }

        /// <summary>
        /// Bundle counterpart of GetRepositoryForComponent, with the same cast behaviour and the
        /// same unconditional Success.
        /// </summary>
        public IStatus GetRepositoryForBundle(IBundle bundle, ref IRepository bundleRepository)
        {
            IStatus status = new CommandStatus(eStatus.Error, "Problem creating new bundle");

            Bundle b =(Bundle)bundle;

            bundleRepository = b.Repository;

            status = new CommandStatus(eStatus.Success);

            return status;
        }

        /// <summary>
        /// Runs one command per component in list order and stops at the first status that is not
        /// Success. Commands already run are not undone here. For example, with three components
        /// where the second fails, the first has been processed, the third is never tried, and the
        /// second's status is returned. An empty list returns Success.
        /// </summary>
        public IStatus AddComponentsToRepository(List<IComponent> components,  IRepository desintationRepository)
        {
            IStatus status = new CommandStatus(eStatus.Success);

            foreach (IComponent cmp in components)
            {
                ICommand cmd = CommandFactory.AddComponentToRepositoryCommand(cmp, desintationRepository);

                status = Execute(cmd);

                if (status.Status != eStatus.Success)
                    break;
            }

            return status;
        }

        /// <summary>
        /// Same stop-at-first-failure loop as AddComponentsToRepository, passing false as the
        /// factory's third argument.
        /// </summary>
        public IStatus AddBundlesToRepository(List<IBundle> bundles, IRepository destinationRepo)
        {
            IStatus status = new CommandStatus(eStatus.Success);

            foreach (IBundle bundle in bundles)
            {
                ICommand cmd = CommandFactory.AddExistingBundleToRepositoryCommand(bundle, destinationRepo, false);

                status = Execute(cmd);

                if (status.Status != eStatus.Success)
                    break;
            }

            return status;
        }

        /// <summary>
        /// Identical loop to AddBundlesToRepository except that it passes true as the third
        /// argument, and the target is the repository named as repo.
        /// </summary>
        public IStatus CloneBundlesInRepository(List<IBundle> bundles, IRepository repo)
        {
            IStatus status = new CommandStatus(eStatus.Success);

            foreach (IBundle bundle in bundles)
            {
                ICommand cmd = CommandFactory.AddExistingBundleToRepositoryCommand(bundle, repo, true);

                status = Execute(cmd);

                if (status.Status != eStatus.Success)
                    break;
            }

            return status;
        }

        /// <summary>
        /// The new repository reaches the caller only through the ref parameter the command writes.
        /// </summary>
        public IStatus CreateEmptyRepository(ref IRepository repository, string strRepoName)
        {
            ICommand command = CommandFactory.CreateEmptyRepositoryCommand(ref repository, strRepoName);

            return Execute(command); 
        }

        /// <summary>
        /// Repository-level removal of a bundle, built by its own factory method.
        /// </summary>
        public IStatus RemoveBundleFromRepository(IBundle bundle, IRepository repository)
        {
            ICommand command = CommandFactory.CreateRemoveBundleFromRepostiory(bundle, repository);

            return Execute(command);
        }

        /// <summary>
        /// Repository-level counterpart of RemoveComponentFromBundle.
        /// </summary>
        public IStatus RemoveComponentFromRepository(IComponent component, IRepository repository)
        {
            ICommand command = CommandFactory.CreateDeleteComponentFromRepository(component, repository);

            return Execute(command);
        }

        /// <summary>
        /// Returns its findings through the ref validation object; it does not attach the
        /// components to the bundle.
        /// </summary>
        public IStatus ValidateComponentsAsBundle(List<IComponent> lstComponents, IBundle bundle, ref IBundleValidation result)
        {
            ICommand command = CommandFactory.CreateValidateComponentsAsBundle(lstComponents, bundle, ref result);

            return Execute(command);
        }

        /// <summary>
        /// Takes the same arguments as ValidateComponentsAsBundle and also returns an
        /// IBundleValidation, but runs the copy command.
        /// </summary>
        public IStatus CopyComponentsToBundle(List<IComponent> lstComponents, IBundle bundle, ref IBundleValidation result)
        {
            ICommand command = CommandFactory.CreateCopyComponentsToBundle(lstComponents, bundle, ref result);

            return Execute(command); 
        }

        /// <summary>
        /// Bundle-based counterpart of GetOSesForComponents, but with no null-command guard.
        /// </summary>
        public IStatus GetOSesForBundles(List<IBundle> lstBundles, ref List<IOperatingSystem> lstResults)
        {
            ICommand command = CommandFactory.CreateGetOSesForBundles(lstBundles, ref lstResults);

            return Execute(command);
        }

        /// <summary>
        /// Writes output for the given repository to strOutFile through the command.
        /// </summary>
        public IStatus PDKReadme(IRepository repository, string strOutFile)
        {
            ICommand command = CommandFactory.CreatePDKReadme(repository, strOutFile);

            return Execute(command);
        }

        /// <summary>
        /// Settings such as the temporary directory also go through commands, so any error surfaces
        /// as an IStatus rather than an exception from this class.
        /// </summary>
        public IStatus SetTemporaryDirectoryLocation(string strTarget)
        {
            ICommand command = CommandFactory.CreateSetTemporaryDirectoryLocation(strTarget);

            return Execute(command);
        }

        /// <summary>
        /// The proxy is handed to a command. This class keeps no copy of it.
        /// </summary>
        public IStatus SetProxy(IWebProxy proxy)
        {
            ICommand command = CommandFactory.CreateSetProxyCommand(proxy);

            return Execute(command); 
        }

        /// <summary>
        /// Returns the current proxy through the ref parameter, filled in by the command.
        /// </summary>
        public IStatus GetProxy(ref IWebProxy proxy)
        {
            ICommand command = CommandFactory.CreateGetProxyCommand(ref proxy);

            return Execute(command); 
        }

        /// <summary>
        /// Writes the repository's XML to strTarget, with strBaseLocation passed separately to the
        /// command.
        /// </summary>
        public IStatus SaveRepositoryXML(string strTarget, string strBaseLocation, IRepository repository)
        {
            ICommand command = CommandFactory.CreateSaveRepositoryXMLCommand(strTarget, strBaseLocation, repository);

            return Execute(command);
        }

        /// <summary>
        /// List&lt;T&gt; is invariant, so a List&lt;IInventoryComponent&gt; cannot be passed where
        /// a List&lt;IFileAsset&gt; is expected. ConvertAll with ArbitraryCast builds a new list of
        /// the other type, which lets one export command serve both inventory collectors and
        /// components. A null input list throws NullReferenceException before any command is built.
        /// </summary>
        public IStatus SaveInventoryCollectors(string strOutTarget, List<IInventoryComponent> lstInventoryComponents, ref IDownloadManager downloadManager)
        {
            List<IFileAsset> lstConvertedInventoryComponents = lstInventoryComponents.ConvertAll<IFileAsset>(TypeConverter.ArbitraryCast<IInventoryComponent, IFileAsset>());

            ICommand command = CommandFactory.CreateExportFileAssetsToDiscCommand(strOutTarget, lstConvertedInventoryComponents, ref downloadManager);

            return Execute(command); 
        }

        /// <summary>
        /// Passes the collectors straight through; the conversion to file assets is needed only for
        /// the disc export.
        /// </summary>
        public IStatus UpdateInventoryCollectors(IRepository repo, List<IInventoryComponent> lstInventoryComponents)
        {
            
            ICommand command = CommandFactory.CreateUpdateInventoryCollectorsCommand(repo, lstInventoryComponents);

            return Execute(command);
        }

        /// <summary>
        /// Same conversion and export command as SaveInventoryCollectors, applied to components.
        /// </summary>
        public IStatus SaveComponentsToDisc(string strOutTarget, List<IComponent> lstComponents, ref IDownloadManager downloadManager)
        {
            List<IFileAsset> lstConvertedComponents = lstComponents.ConvertAll<IFileAsset>(TypeConverter.ArbitraryCast<IComponent, IFileAsset>());

            ICommand command = CommandFactory.CreateExportFileAssetsToDiscCommand(strOutTarget, lstConvertedComponents, ref downloadManager);

            return Execute(command); 
        }

        /// <summary>
        /// Fills a dictionary with one validation result per bundle through the ref parameter.
        /// </summary>
        public IStatus ValidateBundlesAreSuitableForSUUExport(List<IBundle> lstBundles, ref Dictionary<IBundle, IBundleValidation> dicValidationResults)
        {
            ICommand command = CommandFactory.CreateValidateBundlesAreSuitableForSUUExportCommand(lstBundles, ref dicValidationResults);

            return Execute(command); 
        }

        /// <summary>
        /// Returns both the new repository and the per-bundle validation reports by ref, so one
        /// call both builds the repository and reports on each bundle.
        /// </summary>
        public IStatus CreateSUURepository(List<IBundle> lstBundles, ref IRepository outputRepository, ref Dictionary<IBundle, IBundleValidation> dicValidationReports) 
        {
            ICommand command = CommandFactory.CreateCreateSUURepositoryCommand(lstBundles, ref outputRepository, ref dicValidationReports);

            return Execute(command);

        }

        /// <summary>
        /// Takes a TextWriter rather than a path, despite the method name, and hands it to the
        /// command unchanged.
        /// </summary>
        public IStatus SetLogOutputFilePath(TextWriter twLogWriter)
        {
            ICommand command = CommandFactory.CreateSetLogOutputFilePathCommand(twLogWriter);

            return Execute(command);
        }

        /// <summary>
        /// The bundle is passed by ref, so the command can replace the caller's reference as well
        /// as change the bundle's ID.
        /// </summary>
        public IStatus UpdateBundleID(string strNewBundleID, ref IBundle bundle)
        {
            ICommand command = CommandFactory.CreateUpdateBundleIDCommand(strNewBundleID, ref bundle);

            return Execute(command); 
        }

    }
}
