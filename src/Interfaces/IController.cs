using System.Collections.Generic;
using System.IO;
using System.Net;
using Interfaces.Applications.Objects;

namespace Interfaces.Applications
{
    /// <summary>
    /// The calls of the repository manager controller; each builds a command and runs it.
    /// </summary>
    public interface IController
    {
        /// <summary>
        /// Loads the catalog file at strCatalogURI into a new repository.
        /// </summary>
        IStatus LoadRepository(string strCatalogURI, ref IRepository repository);

        /// <summary>
        /// Saves the repository and its files to strTarget with every file beside the catalog.
        /// </summary>
        IStatus SaveAsFlattenedRepository(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager);

        /// <summary>
        /// Saves the repository and its files to the catalog path strTarget.
        /// </summary>
        IStatus SaveRepository(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager);

        /// <summary>
        /// Saves the repository, fetching its files over HTTP.
        /// </summary>
        IStatus SaveRepositoryByHTTP(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager);

        /// <summary>
        /// Saves the repository, fetching its files over FTP.
        /// </summary>
        IStatus SaveRepositoryByFTP(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager);

        /// <summary>
        /// Clears the location of the repository.
        /// </summary>
        IStatus DeleteRepositoryLocation(ref IRepository repository);

        /// <summary>
        /// Creates an empty search.
        /// </summary>
        IStatus CreateSearch(ref ISearch result);

        /// <summary>
        /// Searches the components of a repository.
        /// </summary>
        IStatus SearchRepositoryForComponents(ISearch search, IRepository repository, ref List<IComponent> lstResults);

        /// <summary>
        /// Searches the bundles of a repository.
        /// </summary>
        IStatus SearchRepositoryForBundles(ISearch search, IRepository repository, ref List<IBundle> lstResults);

        /// <summary>
        /// Searches a list of bundles.
        /// </summary>
        IStatus SearchBundlesForBundles(ISearch search, List<IBundle> lstBundles, ref List<IBundle> lstResults);

        /// <summary>
        /// Searches the components of a list of bundles.
        /// </summary>
        IStatus SearchBundlesForComponents(ISearch search, List<IBundle> lstBundles, ref List<IComponent> lstResults);

        /// <summary>
        /// Searches a list of components.
        /// </summary>
        IStatus SearchComponentsForComponents(ISearch search, List<IComponent> lstComponents, ref List<IComponent> lstResults);

        /// <summary>
        /// Lists the devices of the components, each once.
        /// </summary>
        IStatus GetDevicesForComponents(List<IComponent> lstComponents, ref List<IDevice> lstResults);

        /// <summary>
        /// Lists the platforms of the components, each once.
        /// </summary>
        IStatus GetSystemsForComponents(List<IComponent> lstComponents, ref List<IPlatform> lstResults);

        /// <summary>
        /// Lists the operating systems of the components, each once.
        /// </summary>
        IStatus GetOSesForComponents(List<IComponent> lstComponents, ref List<IOperatingSystem> lstResults);

        /// <summary>
        /// Lists the platforms of the bundles, each once.
        /// </summary>
        IStatus GetSystemsForBundles(List<IBundle> lstBundles, ref List<IPlatform> lstResults);

        /// <summary>
        /// Lists the bundles that hold the components, each once.
        /// </summary>
        IStatus GetBundlesForComponents(List<IComponent> lstComponents, ref List<IBundle> lstResults);

        /// <summary>
        /// Loads a search saved with SaveSearch.
        /// </summary>
        IStatus LoadSearch(string strSearchURI, ref ISearch search);

        /// <summary>
        /// Saves a search to a file.
        /// </summary>
        IStatus SaveSearch(string strTarget, ISearch search);

        /// <summary>
        /// Keeps the newest version of each component.
        /// </summary>
        IStatus LatestVersions(List<IComponent> lstComponents, ref List<IComponent> lstResults);

        /// <summary>
        /// Keeps the newest version of each bundle.
        /// </summary>
        IStatus LatestVersions(List<IBundle> lstBundles, ref List<IBundle> lstResults);

        /// <summary>
        /// Unpacks the Windows driver packages of the bundles into strOutTarget.
        /// </summary>
        IStatus ExportDrivers(string strOutTarget, List<IBundle> lstBundles, ref List<IComponent> lstResults);

        /// <summary>
        /// Adds the component of an update package to the repository.
        /// </summary>
        IStatus ImportComponent(string strInputFile, ref IRepository repository);

        /// <summary>
        /// Lists the components of lstCompareTo whose file has another hash in lstComponents.
        /// </summary>
        IStatus DiffComponentsByHashCode(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref List<IComponent> lstResult);

        /// <summary>
        /// Lists the components added in lstCompareTo and those removed from lstComponents.
        /// </summary>
        IStatus DiffComponentsByAddedAndRemoved(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref List<IComponent> lstAdded, ref List<IComponent> lstRemoved);

        /// <summary>
        /// Maps each newer component of lstCompareTo to the versions of lstComponents it supersedes.
        /// </summary>
        IStatus DiffComponentsByVersion(List<IComponent> lstComponents, List<IComponent> lstCompareTo, ref Dictionary<IComponent, List<IComponent>> dicResult);

        /// <summary>
        /// Writes the differences of two repositories as an HTML file.
        /// </summary>
        IStatus OuptutDiffAsHTML(string strBaseRepositoryName, string strComparisonRepositoryName, List<IComponent> lstAddedResult, List<IComponent> lstRemovedResult, List<IComponent> lstHashDiffResult, Dictionary<IComponent, List<IComponent>> dicVersionDiffResult, string strOutFilePath);

        /// <summary>
        /// Loads a catalog from a path or URL.
        /// </summary>
        IStatus LoadRemoteRepository(string strTarget, ref IRepository repository);

        /// <summary>
        /// Adds operating systems to a bundle.
        /// </summary>
        IStatus AddOperatingSystemsToBundle(IBundle bundle, List<IOperatingSystem> lstOperatingSystems);

        /// <summary>
        /// Adds platforms to a bundle.
        /// </summary>
        IStatus AddPlatformsToBundle(IBundle bundle, List<IPlatform> lstPlatforms);

        /// <summary>
        /// Removes operating systems from a bundle.
        /// </summary>
        IStatus RemoveOperatingSystemsFromBundle(IBundle bundle, List<IOperatingSystem> lstOperatingSystems);

        /// <summary>
        /// Removes platforms from a bundle.
        /// </summary>
        IStatus RemovePlatformsFromBundle(IBundle bundle, List<IPlatform> lstPlatforms);

        /// <summary>
        /// Lists the inventory collectors of a repository.
        /// </summary>
        IStatus GetInventoryCollectorData(IRepository repository, ref List<IInventoryComponent> lstResults);

        /// <summary>
        /// Writes a deployment pack (scripts, readme, package files) for each bundle.
        /// </summary>
        IStatus ExportDeploymentPackForRepository(string strOutputDir, List<IBundle> lstBundles, ref IDownloadManager downloadManager, string strLogFilePath);

        /// <summary>
        /// Removes a component from a bundle.
        /// </summary>
        IStatus RemoveComponentFromBundle(IComponent component, IBundle bundle);

        /// <summary>
        /// Adds a new Windows bundle to the repository.
        /// </summary>
        IStatus AddNewWindowsBundle(IRepository repository, ref IBundle bundle);

        /// <summary>
        /// Adds a new Linux bundle to the repository.
        /// </summary>
        IStatus AddNewLinuxBundle(IRepository repository, ref IBundle bundle);

        /// <summary>
        /// Gives the repository that holds the component.
        /// </summary>
        IStatus GetRepositoryForComponent(IComponent component, ref IRepository componentRepository);

        /// <summary>
        /// Gives the repository that holds the bundle.
        /// </summary>
        IStatus GetRepositoryForBundle(IBundle bundle, ref IRepository bundleRepository);

        /// <summary>
        /// Copies components into a repository.
        /// </summary>
        IStatus AddComponentsToRepository(List<IComponent> components, IRepository desintationRepository);

        /// <summary>
        /// Copies bundles, with their components, into a repository.
        /// </summary>
        IStatus AddBundlesToRepository(List<IBundle> bundles, IRepository destinationRepo);

        /// <summary>
        /// Copies bundles under new IDs into a repository.
        /// </summary>
        IStatus CloneBundlesInRepository(List<IBundle> bundles, IRepository repo);

        /// <summary>
        /// Creates an empty repository named strRepoName.
        /// </summary>
        IStatus CreateEmptyRepository(ref IRepository repository, string strRepoName);

        /// <summary>
        /// Removes a bundle from a repository.
        /// </summary>
        IStatus RemoveBundleFromRepository(IBundle bundle, IRepository repository);

        /// <summary>
        /// Removes a component from a repository and its bundles.
        /// </summary>
        IStatus RemoveComponentFromRepository(IComponent component, IRepository repository);

        /// <summary>
        /// Checks components against a bundle.
        /// </summary>
        IStatus ValidateComponentsAsBundle(List<IComponent> lstComponents, IBundle bundle, ref IBundleValidation result);

        /// <summary>
        /// Copies the components that pass validation into a bundle.
        /// </summary>
        IStatus CopyComponentsToBundle(List<IComponent> lstComponents, IBundle bundle, ref IBundleValidation result);

        /// <summary>
        /// Lists the operating systems of the bundles, each once.
        /// </summary>
        IStatus GetOSesForBundles(List<IBundle> lstBundles, ref List<IOperatingSystem> lstResults);

        /// <summary>
        /// Writes an HTML readme of the repository's devices, platforms, OSes and bundles.
        /// </summary>
        IStatus PDKReadme(IRepository repository, string strOutFile);

        /// <summary>
        /// Sets the folder in which temporary folders are made.
        /// </summary>
        IStatus SetTemporaryDirectoryLocation(string strTarget);

        /// <summary>
        /// Sets the proxy of HTTP and FTP downloads.
        /// </summary>
        IStatus SetProxy(IWebProxy proxy);

        /// <summary>
        /// Gives the proxy of HTTP and FTP downloads.
        /// </summary>
        IStatus GetProxy(ref IWebProxy proxy);

        /// <summary>
        /// Writes the repository's catalog file only.
        /// </summary>
        IStatus SaveRepositoryXML(string strTarget, string strBaseLocation, IRepository repository);

        /// <summary>
        /// Copies the files of inventory collectors into a folder.
        /// </summary>
        IStatus SaveInventoryCollectors(string strOutTarget, List<IInventoryComponent> lstInventoryComponents, ref IDownloadManager downloadManager);

        /// <summary>
        /// Replaces the repository's inventory collectors of the same OS.
        /// </summary>
        IStatus UpdateInventoryCollectors(IRepository repo, List<IInventoryComponent> lstInventoryComponents);

        /// <summary>
        /// Copies the files of components into a folder.
        /// </summary>
        IStatus SaveComponentsToDisc(string strOutTarget, List<IComponent> lstComponents, ref IDownloadManager downloadManager);

        /// <summary>
        /// Checks each bundle for an SUU export.
        /// </summary>
        IStatus ValidateBundlesAreSuitableForSUUExport(List<IBundle> lstBundles, ref Dictionary<IBundle, IBundleValidation> dicValidationResults);

        /// <summary>
        /// Creates an SUU repository of one bundle per OS type and platform.
        /// </summary>
        IStatus CreateSUURepository(List<IBundle> lstBundles, ref IRepository outputRepository, ref Dictionary<IBundle, IBundleValidation> dicValidationReports);

        /// <summary>
        /// Sends the log to a writer.
        /// </summary>
        IStatus SetLogOutputFilePath(TextWriter twLogWriter);

        /// <summary>
        /// Gives a bundle a new ID.
        /// </summary>
        IStatus UpdateBundleID(string strNewBundleID, ref IBundle bundle);
    }
}
