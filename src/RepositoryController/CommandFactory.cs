/*
 * Builds command objects for repository, bundle, search, diff, export and settings operations.
 * Each static method passes its arguments unchanged to the constructor of one class in the
 * Commands namespace and returns it as an ICommand. The factory holds no state and runs nothing
 * beyond those constructors, so each operation's work and error handling live in the command
 * class. ref parameters are forwarded by ref, so a value the constructor assigns to them reaches
 * the caller. A command object cannot keep the caller's variable, so output produced later must
 * travel through the object that variable already refers to.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using DownloadManager;
using System.IO;
using System.Net;

namespace RepositoryController
{
  /// <summary>
  /// Every member is static and is called on the type; no instance is needed.
  /// </summary>
  class CommandFactory
  {
    #region Class Methods
    /// <summary>
    /// repository is ref, so a repository the Load constructor assigns reaches the caller's
    /// variable. An assignment made later, when the command runs, does not.
    /// </summary>
    public static ICommand CreateLoadCommand(
        string strCatalogURI,
        ref IRepository repository)
    {
      ICommand cmd = new Commands.Load(
        strCatalogURI,
        ref repository);

      return cmd;
    }


    /// <summary>
    /// Repository and download manager both go by ref. bFlattenFileStructure is copied into the
    /// call, so changing the caller's variable afterwards does not affect the command.
    /// </summary>
    public static ICommand CreateSaveCommand(
        string strTarget,
        ref IRepository repository,
        ref IDownloadManager downloadManager,
        ProtocolPolicy policy,
        bool bFlattenFileStructure)
    {
      ICommand cmd = new Commands.Save(
        strTarget,
        ref repository,
        ref downloadManager,
        policy,
        bFlattenFileStructure);

      return cmd;
    }


    /// <summary>
    /// Builds a ClearLocation command; the method name differs from the class it constructs.
    /// </summary>
    public static ICommand DeleteRepositoryLocation(
        ref IRepository repository)
    {
      ICommand cmd = new Commands.ClearLocation(
        ref repository);

      return cmd;
    }


    /// <summary>
    /// repository goes by value while the result list is ref. Results added after construction can
    /// reach the caller only through the list instance passed in, so a null list is filled only if
    /// the constructor itself assigns one.
    /// </summary>
    public static ICommand CreateSearchCommand(
        ISearch search, 
        IRepository repository,
        ref List<IComponent> lstResults)
    {
      ICommand cmd = new Commands.SearchCommand(
        search,
        repository,
        ref lstResults);

      return cmd;
    }


    /// <summary>
    /// Searches within a given component list rather than a whole repository; the same ref rule for
    /// lstResults applies.
    /// </summary>
    public static ICommand CreateSearchComponentsCommand(
        ISearch search,
        List<IComponent> lstComponents,
        ref List<IComponent> lstResults)
    {
      ICommand cmd = new Commands.SearchComponents(
        search,
        lstComponents,
        ref lstResults);

      return cmd;
    }

    public static ICommand CreateSearchBundlesForBundlesCommand(
        ISearch search,
        List<IBundle> lstBundles,
        ref List<IBundle> lstResults)
    {
      ICommand cmd = new Commands.SearchBundlesForBundles(
        search,
        lstBundles,
        ref lstResults);

      return cmd;
    }

    /// <summary>
    /// Takes bundles but yields components, so the input is a bundle list and the result a
    /// component list.
    /// </summary>
    public static ICommand CreateSearchBundlesForComponentsCommand(
        ISearch search,
        List<IBundle> lstBundles,
        ref List<IComponent> lstResults)
    {
      ICommand cmd = new Commands.SearchBundlesForComponents(
        search,
        lstBundles,
        ref lstResults);

      return cmd;
    }

    /// <summary>
    /// Repository form of the bundle search: the repository goes by value and only the result list
    /// is ref.
    /// </summary>
    public static ICommand CreateSearchRepositoryForBundlesCommand(
        ISearch search,
        IRepository repository,
        ref List<IBundle> lstResults)
    {
      ICommand cmd = new Commands.SearchRepositoryForBundles(
        search,
        repository,
        ref lstResults);

      return cmd;
    }

    /// <summary>
    /// Only the result list is ref; the repository reference is passed as a value.
    /// </summary>
    public static ICommand CreateGetInventoryCollectorDataCommand(
      IRepository repository,
      ref List<IInventoryComponent> lstResults)
    {
      ICommand cmd = new Commands.GetInventoryCollectorData(
        repository,
        ref lstResults);

      return cmd;
    }

    /// <summary>
    /// Has no output parameter, so nothing comes back to the caller through this factory besides
    /// the command.
    /// </summary>
    public static ICommand CreateUpdateInventoryCollectorsCommand(
      IRepository repository,
      List<IInventoryComponent> lstInvCols)
    {
      ICommand cmd = new Commands.UpdateInventoryCollectors(
        repository,
        lstInvCols);

      return cmd;
    }


    public static ICommand CreateGetDevicesCommand(
       List<IComponent> lstComponents,
       ref List<IDevice> lstResults)
    {
      ICommand cmd = new Commands.GetDevices(
        lstComponents,
        ref lstResults);

      return cmd;
    }


    public static ICommand CreateGetPlatformsCommand(
        List<IComponent> lstComponents,
        ref List<IPlatform> lstResults)
    {
      ICommand cmd = new Commands.GetPlatforms(
        lstComponents,
        ref lstResults);

      return cmd;
    }

    public static ICommand CreateGetOperatingSystemsCommand(
        List<IComponent> lstComponents,
        ref List<IOperatingSystem> lstResults)
    {
      ICommand cmd = new Commands.GetOperatingSystems(
        lstComponents,
        ref lstResults);

      return cmd;
    }

    /// <summary>
    /// Builds GetPlatformsForBundles; the method name says systems, but the result type is a list
    /// of IPlatform.
    /// </summary>
    public static ICommand CreateGetSystemsForBundlesCommand(
        List<IBundle> lstBundles,
        ref List<IPlatform> lstResults)
    {
      ICommand cmd = new Commands.GetPlatformsForBundles(
        lstBundles,
        ref lstResults);

      return cmd;
    }


    public static ICommand CreateGetBundlesCommand(
        List<IComponent> lstComponents,
        ref List<IBundle> lstResults)
    {
      ICommand cmd = new Commands.GetBundles(
        lstComponents,
        ref lstResults);

      return cmd;
    }


    public static ICommand CreateLoadSearchCommand(
        string strSearchURI,
        ref ISearch search)
    {
      ICommand cmd = new Commands.LoadSearch(
        strSearchURI,
        ref search);

      return cmd;
    }


    public static ICommand CreateSaveSearchCommand(
        string strSearchURI,
        ISearch search)
    {
      ICommand cmd = new Commands.SaveSearch(
        strSearchURI,
        search);

      return cmd;
    }


    /// <summary>
    /// Overload for components. The compile-time list type picks between this and the bundle
    /// overload below, both of which build SelectLatest, so a List&lt;IComponent&gt; cannot reach
    /// the bundle form.
    /// </summary>
    public static ICommand CreateSelectLatestCommand(
        List<IComponent> lstComponents,
        ref List<IComponent> lstResults)
    {
      ICommand cmd = new Commands.SelectLatest(
        lstComponents,
        ref lstResults);

      return cmd;
    }

    /// <summary>
    /// Bundle overload of SelectLatest, chosen when the arguments are typed List&lt;IBundle&gt;.
    /// </summary>
    public static ICommand CreateSelectLatestCommand(
        List<IBundle> lstBundles,
        ref List<IBundle> lstResults)
    {
      ICommand cmd = new Commands.SelectLatest(
        lstBundles,
        ref lstResults);

      return cmd;

    }

    public static ICommand CreateExportDriversCommand(
        string strOutTarget,
        List<IBundle> lstBundles,
        ref List<IComponent> lstResults)
    {
      ICommand cmd = new Commands.ExportDrivers(
        strOutTarget,
        lstBundles,
        ref lstResults);

      return cmd;
    }


    /// <summary>
    /// Despite its name, the list holds IFileAsset items; the download manager goes by ref, as in
    /// the save command.
    /// </summary>
    public static ICommand CreateExportFileAssetsToDiscCommand(
        string strOutTarget,
        List<IFileAsset> lstInventoryComponents,
        ref IDownloadManager downloadManager)
    {
      ICommand cmd = new Commands.ExportFileAssetsToDisc(
        strOutTarget,
        lstInventoryComponents,
        ref downloadManager);

      return cmd;
    }


    public static ICommand CreateImportComponentCommand(
       String strInputFile,
       ref IRepository repository)
    {
      ICommand cmd = new Commands.ImportComponent(
        strInputFile,
        ref repository);

      return cmd;
    }


    /// <summary>
    /// Diff commands take two component lists by value and only their result containers by ref.
    /// </summary>
    public static ICommand CreateDiffComponentsByHashCodeCommand(
       List<IComponent> lstComponents,
       List<IComponent> lstCompareTo,
       ref List<IComponent> lstResult)
    {
      ICommand cmd = new Commands.DiffComponentsByHashCode(
        lstComponents,
        lstCompareTo,
        ref lstResult);

      return cmd;
    }

    /// <summary>
    /// Two separate ref results, one for added components and one for removed ones, each bound at
    /// construction.
    /// </summary>
    public static ICommand CreateDiffComponentsByAddedAndRemovedCommand(
      List<IComponent> lstComponents,
      List<IComponent> lstCompareTo,
      ref List<IComponent> lstAdded,
      ref List<IComponent> lstRemoved)
    {
      ICommand cmd = new Commands.DiffComponentsByAddedAndRemoved(
        lstComponents,
        lstCompareTo,
        ref lstAdded,
        ref lstRemoved);

      return cmd;
    }

    /// <summary>
    /// The result is a dictionary keyed by component with a list of components per key, the same
    /// shape DiffToHTML accepts.
    /// </summary>
    public static ICommand CreateDiffComponentsByVersionCommand(
      List<IComponent> lstComponents,
      List<IComponent> lstCompareTo,
      ref Dictionary<IComponent, List<IComponent>> dicResult)
    {
      ICommand cmd = new Commands.DiffComponentsByVersion(
        lstComponents,
        lstCompareTo,
        ref dicResult);

      return cmd;
    }


    /// <summary>
    /// Takes the same list and dictionary types the diff factories above produce, so their outputs
    /// can be passed in unchanged. Nothing here is by ref, so the command gets the containers as
    /// they are at construction.
    /// </summary>
    public static ICommand CreateDiffToHTMLCommand(
        string strBaseRepositoryName,
        string strComparisonRepositoryName,
        List<IComponent> lstAddedResult,
        List<IComponent> lstRemovedResult,
        List<IComponent> lstHashDiffResult,
        Dictionary<IComponent, List<IComponent>> dicVersionDiffResult,
        string strOutFilePath)
    {
      ICommand cmd = new Commands.DiffToHTML(
        strBaseRepositoryName,
        strComparisonRepositoryName,
        lstAddedResult,
        lstRemovedResult,
        lstHashDiffResult,
        dicVersionDiffResult,
        strOutFilePath);

      return cmd;
    }


    public static ICommand CreateLoadRemoteRepositoryCommand(
        string strTarget,
        ref IRepository repository)
    {
      ICommand cmd = new Commands.LoadRemoteRepository(
        strTarget,
        ref repository);

      return cmd;
    }



    /// <summary>
    /// The download manager goes by ref; the output directory and log file path are plain strings.
    /// </summary>
    public static ICommand CreateExportDeploymentPackForRepositoryCommand(
       string strOutputDir,
       List<IBundle> lstBundles,
       ref IDownloadManager downloadManager,
       string strLogFilePath)
    {
      ICommand cmd = new Commands.ExportDeploymentPackForRepository(
        strOutputDir,
        lstBundles,
        ref downloadManager,
        strLogFilePath);

      return cmd;
    }

    public static ICommand CreateRemoveComponentFromBundleCommand(IComponent component, IBundle bundle)
    {
      ICommand cmd = new Commands.RemoveComponentFromBundle(
        component,
        bundle);

      return cmd;
    }

    public static ICommand AddComponentToRepositoryCommand(
        IComponent component,
        IRepository destinationRepository)
    {
      ICommand cmd = new Commands.AddComponentToRepository(
        component,
        destinationRepository);

      return cmd;
    }


    /// <summary>
    /// bCreateNewBundleIdOnImport is copied into the command at construction.
    /// </summary>
    public static ICommand AddExistingBundleToRepositoryCommand(
        IBundle bundle,
        IRepository destinationRepo,
        bool bCreateNewBundleIdOnImport)
    {
      ICommand cmd = new Commands.AddExistingBundleToRepository(
        bundle,
        destinationRepo,
        bCreateNewBundleIdOnImport);

      return cmd;
    }


    /// <summary>
    /// The add and remove factories for operating systems and platforms take the bundle and list by
    /// value and return no result parameter.
    /// </summary>
    public static ICommand CreateAddOperatingSystemsToBundleCommand(
        IBundle bundle,
        List<IOperatingSystem> lstOperatingSystems)
    {
      ICommand cmd = new Commands.AddOperatingSystemsToBundle(
        bundle,
        lstOperatingSystems);

      return cmd;
    }

    public static ICommand CreateAddPlatformsToBundleCommand(
        IBundle bundle,
        List<IPlatform> lstPlatforms)
    {
      ICommand cmd = new Commands.AddPlatformsToBundle(
        bundle,
        lstPlatforms);

      return cmd;
    }

    public static ICommand CreateRemoveOperatingSystemsFromBundleCommand(
        IBundle bundle,
        List<IOperatingSystem> lstOperatingSystems)
    {
      ICommand cmd = new Commands.RemoveOperatingSystemsFromBundle(
        bundle,
        lstOperatingSystems);

      return cmd;
    }

    public static ICommand CreateRemovePlatformsFromBundleCommand(
        IBundle bundle,
        List<IPlatform> lstPlatforms)
    {
      ICommand cmd = new Commands.RemovePlatformsFromBundle(
        bundle,
        lstPlatforms);

      return cmd;
    }


    /// <summary>
    /// repository is ref, so a repository the constructor assigns reaches the caller; strRepoName
    /// is passed as a value.
    /// </summary>
    public static ICommand CreateEmptyRepositoryCommand(
        ref IRepository repository,
        string strRepoName)
    {
      ICommand cmd = new Commands.CreateEmptyRepository(
        ref repository,
        strRepoName);

      return cmd;
    }

    public static ICommand CreateRemoveBundleFromRepostiory(
        IBundle bundle,
        IRepository repository)
    {
      ICommand cmd = new Commands.RemoveBundleFromRepository(
        bundle,
        repository);

      return cmd;
    }

    public static ICommand CreateDeleteComponentFromRepository(
        IComponent component,
        IRepository repository)
    {
      ICommand cmd = new Commands.DeleteComponentFromRepository(
        component,
        repository);

      return cmd;
    }


    /// <summary>
    /// Same ref IBundleValidation shape as
    /// BundleValidationUtilities.ValidateComponentsAgainstBundle, which replaces a null report with
    /// a new one.
    /// </summary>
    public static ICommand CreateValidateComponentsAsBundle(
        List<IComponent> lstComponents,
        IBundle bundle,
        ref IBundleValidation validationResult)
    {
      ICommand cmd = new Commands.ValidateComponentsAsBundle(
        lstComponents,
        bundle,
        ref validationResult);

      return cmd;
    }

    /// <summary>
    /// The report is ref here too, so a report assigned during construction reaches the caller's
    /// variable.
    /// </summary>
    public static ICommand CreateCopyComponentsToBundle(
        List<IComponent> lstComponents,
        IBundle bundle,
        ref IBundleValidation report)
    {
      ICommand cmd = new Commands.CopyComponentsToBundle(
        lstComponents,
        bundle,
        ref report);

      return cmd;
    }

    public static ICommand CreateGetOSesForBundles(
        List<IBundle> lstBundles,
        ref List<IOperatingSystem> lstResults)
    {
      ICommand cmd = new Commands.GetOSesForBundles(
        lstBundles,
        ref lstResults);

      return cmd;
    }

    public static ICommand CreatePDKReadme(
        IRepository repository,
        string strOutFile)
    {
      ICommand cmd = new Commands.PDKReadme(
        repository,
          strOutFile);

      return cmd;
    }

    public static ICommand CreateSetTemporaryDirectoryLocation(string strTarget)
    {
      ICommand cmd = new Commands.SetTemporaryDirectoryLocation(strTarget);

      return cmd;
    }

    /// <summary>
    /// The proxy goes by value, so the command receives the caller's current proxy reference.
    /// </summary>
    public static ICommand CreateSetProxyCommand(IWebProxy proxy)
    {
      ICommand cmd = new Commands.SetProxy(proxy);

      return cmd;
    }

    /// <summary>
    /// The proxy is ref, so only a proxy assigned while constructing reaches the caller's variable;
    /// one obtained when the command runs cannot come back through it.
    /// </summary>
    public static ICommand CreateGetProxyCommand(ref IWebProxy proxy)
    {
      ICommand cmd = new Commands.GetProxy(ref proxy);

      return cmd;
    }

    public static ICommand CreateSaveRepositoryXMLCommand(
      string strTarget, 
      string strBaseLocation,
      IRepository repository)
    {
      ICommand cmd = new Commands.SaveRepositoryXML(strTarget, strBaseLocation, repository);

      return cmd;
    }

    /// <summary>
    /// The dictionary of validation results per bundle is ref, following the same rule as other ref
    /// outputs.
    /// </summary>
    public static ICommand CreateValidateBundlesAreSuitableForSUUExportCommand(
        List<IBundle> lstBundles, 
        ref Dictionary<IBundle, IBundleValidation> dicValidationResults)
    {
      ICommand cmd = new Commands.ValidateBundlesAreSuitableForSUUExport(
        lstBundles,
        ref dicValidationResults);

      return cmd;
    }

    /// <summary>
    /// Both the output repository and the per-bundle report dictionary are ref, so each is bound at
    /// construction.
    /// </summary>
    public static ICommand CreateCreateSUURepositoryCommand(
      List<IBundle> lstBundles,
      ref IRepository outputRepository,
      ref Dictionary<IBundle, IBundleValidation> dicValidationReports)
    {
      ICommand cmd = new Commands.CreateSUURepository(
        lstBundles,
        ref outputRepository,
        ref dicValidationReports);

      return cmd;
    }

    /// <summary>
    /// Takes an already created TextWriter, not a path, even though the method name mentions a file
    /// path.
    /// </summary>
    public static ICommand CreateSetLogOutputFilePathCommand(
      TextWriter twLogWriter)
    {
      ICommand cmd = new Commands.SetLogOutputFilePath(
        twLogWriter);

      return cmd;
    }

    /// <summary>
    /// bundle is ref, so a bundle the constructor assigns replaces the caller's reference;
    /// strNewBundleID is passed as a value.
    /// </summary>
    public static ICommand CreateUpdateBundleIDCommand(
      string strNewBundleID,
      ref IBundle bundle)
    {
      ICommand cmd = new Commands.UpdateBundleID(
        strNewBundleID,
        ref bundle);

      return cmd;
    }
    #endregion // Class MEthods
  }
}
