using System;
using System.Collections.Generic;

using System.IO;
using System.Web;
using System.Web.UI;
using System.Xml.Serialization;
using DownloadManager;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Download the remote file assets to the specified local target directory
    /// </summary>
    class ExportFileAssetsToDisc : ICommand
    {
        /// <summary>
        /// The collection of file assets to be downloaded
        /// </summary>
        ICollection<IFileAsset> m_lstFileAssets;

        /// <summary>
        /// The download manager instance
        /// </summary>
        DownloadManager.DownloadManager m_downloadManager;

        /// <summary>
        /// the local disk target local disk location to dump the remote fiiles to
        /// </summary>
        string m_strTarget;

        /// <summary>
        /// Hash of all files passed to the download manager
        /// </summary>
        Dictionary<IFileAsset, String> m_hashListOfFiles;


        /// <summary>
        /// Each constructor turns its input into file assets and hands back, through the ref
        /// parameter, the same manager that Execute later fills and starts.
        /// </summary>
        public ExportFileAssetsToDisc(string strTargetDir, List<IInventoryComponent> lstComponents, ref IDownloadManager downloadManager)
        {
            ICollection<IFileAsset> lstFileAssets = lstComponents.ConvertAll<IFileAsset>(TypeConverter.ArbitraryCast<IInventoryComponent, IFileAsset>());
            downloadManager = CreateDownloadManager(strTargetDir, lstFileAssets);
        }


        public ExportFileAssetsToDisc(string strTargetDir, List<IComponent> lstComponents, ref IDownloadManager downloadManager)
        {
            ICollection<IFileAsset> lstFileAssets = lstComponents.ConvertAll<IFileAsset>(TypeConverter.ArbitraryCast<IComponent, IFileAsset>());
            downloadManager = CreateDownloadManager(strTargetDir, lstFileAssets);
        }


        public ExportFileAssetsToDisc(string strTargetDir, ICollection<IFileAsset> lstFileAssets, ref IDownloadManager downloadManager)
        {
            downloadManager = CreateDownloadManager(strTargetDir, lstFileAssets);
        }



        /// <summary>
        /// Only stores the target and the assets. The returned instance is the one Execute drives,
        /// so the caller holds it before any download begins.
        /// </summary>
        private IDownloadManager CreateDownloadManager(string strTargetDir, ICollection<IFileAsset> lstFileAssets)
        {
            m_lstFileAssets = lstFileAssets;
            m_downloadManager = new DownloadManager.DownloadManager(null);
            m_strTarget = strTargetDir; // this code requries that location variable already be set
            return m_downloadManager;
        }

        #region ICommand Members


        /// <summary>
        /// Creates the target directory if it is missing, maps every asset to a flat path, and
        /// starts downloading only when there is at least one file. Always returns Success.
        /// </summary>
        IStatus ICommand.Execute()
        {
			// Create target directory
			string strTargetDir = m_strTarget;
			if (!Directory.Exists(strTargetDir))
				Directory.CreateDirectory(strTargetDir);

			// Create mapping of Fileassets -> disk paths 
			m_hashListOfFiles = new Dictionary<IFileAsset, string>();
			GenerateFlatDirectoryStructureDownloadList(strTargetDir, m_lstFileAssets, ref m_hashListOfFiles);

			// Do the file copy...
			if (m_hashListOfFiles.Count > 0)
			{
				m_downloadManager.SetTotalDownloads(m_hashListOfFiles.Count);
				m_downloadManager.SetListOfDownloadFiles(m_hashListOfFiles);
				m_downloadManager.DownloadFiles();
			}
			
			// YES, we're done with our copying... feel free to save the repository whenever.  No biggy.
            return new CommandStatus(eStatus.Success);
        }

        #endregion

        #region File export utility methods

        public void GenerateFlatDirectoryStructureDownloadList(string strTarget, List<IComponent> lstComponents, ref Dictionary<IFileAsset, string> hashLstFiles)
        {
            ICollection<IFileAsset> lstFileAssets = lstComponents.ConvertAll<IFileAsset>(TypeConverter.ArbitraryCast<IComponent, IFileAsset>());
            GenerateFlatDirectoryStructureDownloadList(strTarget, lstFileAssets, ref hashLstFiles);
        }


        public void GenerateFlatDirectoryStructureDownloadList(string strTarget, List<IInventoryComponent> lstComponents, ref Dictionary<IFileAsset, string> hashLstFiles)
        {
            ICollection<IFileAsset> lstFileAssets = lstComponents.ConvertAll<IFileAsset>(TypeConverter.ArbitraryCast<IInventoryComponent, IFileAsset>());
            GenerateFlatDirectoryStructureDownloadList(strTarget, lstFileAssets, ref hashLstFiles);
        }


        /// <summary>
        /// Flattens everything into strTarget using only each file name. For example, "a\b\x.exe"
        /// with target "C:\out" maps to "C:\out\x.exe". Assets from different folders with the same
        /// file name share one path. An asset already in the dictionary keeps its first mapping.
        /// </summary>
        public void GenerateFlatDirectoryStructureDownloadList(string strTarget, ICollection<IFileAsset> lstFileAssets, ref Dictionary<IFileAsset, string> hashLstFiles)
        {
            foreach (IFileAsset aComponent in lstFileAssets)
            {
                string strFileName = Path.GetFileName(aComponent.FullPath);
                // The separator is a hard-coded backslash rather than Path.Combine.
                string strCopyTarget = string.Format(@"{0}\{1}", strTarget, strFileName);
				FileInfo fileInfo = new FileInfo(strCopyTarget);

				if (!hashLstFiles.ContainsKey(aComponent))
				{
					hashLstFiles.Add(aComponent, strCopyTarget);
				}
            }
        }

        #endregion
    }
}
