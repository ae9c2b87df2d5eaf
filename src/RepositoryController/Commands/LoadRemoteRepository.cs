/*
 * Loads a repository catalog from a remote or local target by downloading it into a temporary
 * directory and running Load on the downloaded file. It then rewrites location data so the
 * repository refers to the original target. The catalog's FullPath is set to the target. When the
 * catalog has no base location, each file-info row is given the folder that contains the target.
 * The adjusted dataset goes into the Repository handed back through the constructor's ref
 * parameter. The caller has that instance before Execute runs, and it stays empty if the download
 * or the load fails.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DownloadManager;
using RepositoryController.Objects;
using Utilities;
using DriverInstallPack;
using Shell32;
using Interfaces.Applications.Objects;
using TorritixSecurityManager;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    class LoadRemoteRepository : Interfaces.Applications.ICommand
    {
        private Repository m_Repository;
        private string m_strTarget = "";
        private Downloader m_downloader;

        public LoadRemoteRepository(string strTarget, ref Interfaces.Applications.Objects.IRepository repository)
        {
            m_Repository = new Repository();
            repository = m_Repository;
            m_strTarget = strTarget;
        }

        public IStatus Execute()
        {
            m_downloader = new Downloader(new Secure());
            Token oRepositoryToken = null;

            var szDownloadeAbsoluteUri = m_strTarget;
            var tempDir = new TemporaryDirectory();
            var szDestination = tempDir.TempDirectoryString;
            // Get the name of the file that will be downloaded
            String szDownloadedFileName = System.IO.Path.GetFileName(m_strTarget);

            // The downloader saves the file inside the destination folder under its original name,
            // so this joined path is where Load finds it.
            var szMoveSource = szDestination + Path.DirectorySeparatorChar + szDownloadedFileName;

            oRepositoryToken = m_downloader.DownloadFile(szDownloadeAbsoluteUri, szDestination);
            
            if (oRepositoryToken.Result == DownloadManager.Result.OK)
            {
                IRepository repository = null;
                var load = new Load(szMoveSource, ref repository);
                var status = CommandUtilities.RunCommand(load);
                if (status.Status != eStatus.Success)
                {
                    // A failed Load is returned as is, leaving this command's repository without
                    // data.
                    return status;
                }
                // Works on a copy of the loaded dataset, which is then given to this command's own
                // repository; the Repository that Load created is discarded.
                var ds = (repository as RepositoryController.Objects.Repository).GetDataSetCopy();

                if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                {
                    // Requires at least one row in the catalog info table; only the first row is
                    // read and updated.
                    var drRepoInfo = ds.Tables[PDKTableRelations.CatalogInfoTableName].Rows[0];
                    // Replaces the temporary download path with the original target, so the
                    // repository records where it came from.
                    drRepoInfo["FullPath"] = m_strTarget;
                    var baseLocation = drRepoInfo["baseLocation"].ToString();
                    // Base locations are filled in only when the catalog leaves its own
                    // baseLocation empty, and only when the file-info table has a baseLocation
                    // column.
                    if (string.IsNullOrEmpty(baseLocation))
                    {
                        if (ds.Tables.Contains(PDKTableRelations.FileInfoTableName))
                        {
                            var dtFileInfo = ds.Tables[PDKTableRelations.FileInfoTableName];
                            if (dtFileInfo.Columns.Contains("baseLocation"))
                            {
                                foreach (DataRow drFileinfo in dtFileInfo.Rows)
                                {
                                    var oFileInfo = new System.IO.FileInfo(m_strTarget);
                                    // Every file-info row gets the folder that contains the
                                    // target. For example, a target "repo\Catalog.xml" gives the
                                    // full path of the "repo" folder, so component files are
                                    // resolved next to the catalog.
                                    drFileinfo["baseLocation"] = oFileInfo.DirectoryName;
                                }
                            }
                        }
                    }
                }
                m_Repository.SetData(ds);
                m_Repository.SyncInventoryComponentBaseLocations();
                return new CommandStatus(eStatus.Success);
            }
            else
            {
                // A failed download is reported as Failure, not Error, and carries the download
                // token's message.
                return new CommandStatus(eStatus.Failure, oRepositoryToken.Message);
            }
        }
    }
}
