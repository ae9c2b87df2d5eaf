/*
 * Gives the tests one controller, paths to the catalog beside the test binaries, fresh temp
 * folders, and helpers to load, save, look up, search and wait. Load and SaveAndLoad assert
 * success, so a broken catalog fails the calling test at once. The assembly attribute turns off
 * parallel test runs, so tests that share the static controller and the download managers run one
 * at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RepositoryController.Tests
{
    /// <summary>
    /// The tests' catalog (data/catalog.xml with its files) and scratch folders.
    /// </summary>
    internal static class TestData
    {
        /// <summary>
        /// A single controller is created once and shared by every test.
        /// </summary>
        public static readonly IController Controller = RepositoryControllerFactory.CreateController();

        public static string Folder
        {
            // The data folder is expected to be copied next to the test assembly.
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data"); }
        }

        public static string CatalogPath
        {
            get { return Path.Combine(Folder, "catalog.xml"); }
        }

        /// <summary>
        /// A null path loads the default catalog.xml.
        /// </summary>
        public static IRepository Load(string strCatalogPath = null)
        {
            IRepository repository = null;
            Assert.Equal(eStatus.Success, Controller.LoadRepository(strCatalogPath ?? CatalogPath, ref repository).Status);
            return repository;
        }

        /// <summary>
        /// Writes the repository's catalog with SaveRepositoryXML and loads it again.
        /// </summary>
        public static IRepository SaveAndLoad(IRepository repository)
        {
            string strCatalog = Path.Combine(NewFolder(), "saved.xml");
            Assert.Equal(eStatus.Success, Controller.SaveRepositoryXML(strCatalog, null, repository).Status);
            return Load(strCatalog);
        }

        public static string NewFolder()
        {
            // Each call makes a new folder named by a GUID in "N" format, 32 hex digits without
            // hyphens. These helpers never delete it.
            string strFolder = Path.Combine(Path.GetTempPath(), "repository-controller-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(strFolder);
            return strFolder;
        }

        /// <summary>
        /// A copy of the data folder in a new folder.
        /// </summary>
        public static string CopyOfData()
        {
            string strFolder = NewFolder();
            // Files in subfolders are included, and their relative layout is kept below.
            foreach (string strFile in Directory.GetFiles(Folder, "*", SearchOption.AllDirectories))
            {
                // Dropping the folder path and its separator leaves the relative path, so
                // data/sub/a.bin becomes sub/a.bin under the new folder.
                string strTarget = Path.Combine(strFolder, strFile.Substring(Folder.Length + 1));
                // Subfolders must exist before File.Copy can write into them.
                Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
                File.Copy(strFile, strTarget);
            }
            return strFolder;
        }

        public static IComponent Component(IRepository repository, string strFileName)
        {
            // Single throws if the file name matches no component or more than one, which fails
            // the test.
            return repository.Components.Single(component => component.FileName == strFileName);
        }

        public static IBundle Bundle(IRepository repository, string strID)
        {
            return repository.Bundles.Single(bundle => bundle.ID == strID);
        }

        public static List<string> FileNames(IEnumerable<IComponent> colComponents)
        {
            return colComponents.Select(component => component.FileName).OrderBy(strName => strName).ToList();
        }

        public static ISearch Search(eSearchCriteria criteria, string strText)
        {
            ISearch search = null;
            // The status is not checked, so a failed CreateSearch shows up as a null search on the
            // next line.
            Controller.CreateSearch(ref search);
            search.Criteria[criteria] = strText;
            return search;
        }

        /// <summary>
        /// Waits until every download of the manager has ended.
        /// </summary>
        public static void WaitFor(IDownloadManager downloadManager)
        {
            // Polls every 50 ms for up to 60 seconds. The assert below then fails the test if
            // downloads are still running at the deadline.
            DateTime dtEnd = DateTime.Now.AddSeconds(60);
            while (downloadManager.CurrentDownloads < downloadManager.TotalDownloads && DateTime.Now < dtEnd)
            {
                Thread.Sleep(50);
            }
            Assert.Equal(downloadManager.TotalDownloads, downloadManager.CurrentDownloads);
        }
    }
}
