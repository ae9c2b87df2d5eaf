/*
 * Saves a repository to a catalog path on disk by downloading every component and inventory file
 * into the catalog's folder and then writing the catalog and bundle XML. Execute works on a copy
 * of the repository data, checks that each destination stays under the catalog directory, and
 * starts asynchronous downloads through a Downloader. The object also serves as the caller's
 * IDownloadManager: completion callbacks count finished files, record failures, and run
 * FinalizeRepository once every download has finished and no failure remains. Retry and Ignore let
 * the caller clear failures, and either may trigger the final write. The counters and dictionaries
 * are shared between these paths and are guarded by locking on this.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Writers;
using DownloadManager;
using TorritixSecurityManager;
using System.Diagnostics;
using System.IO;
using System.Data;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{ 
	class Save : ICommand, IDownloadManager
	{
		private RepositoryController.Objects.Repository m_repository;
		private Downloader m_downloader;
		private string m_strTarget;
		private DataSet m_dsData;
		/// <summary>
		/// Number of downloads expected, including retries; FinalizeRepository waits until
		/// CurrentDownloads reaches it.
		/// </summary>
		private int m_iTotalDownloads;
		private int m_iCurrentDownloads;
		private bool m_bError;
		private string m_strErrorMsg;
		private bool m_bFlattenFileStructure;
		/// <summary>
		/// Maps each file asset to its destination path; also used to delete the written files on
		/// cancel or abort.
		/// </summary>
		private Dictionary<IFileAsset, string> m_hashListOfFiles;
		/// <summary>
		/// Assets whose last download failed, with the token message; finalizing waits until this
		/// is empty.
		/// </summary>
		private Dictionary<IFileAsset, string> m_dicErrors = new Dictionary<IFileAsset, string>();
		/// <summary>
		/// Lets a completed token be traced back to its asset so failures can be recorded per
		/// asset.
		/// </summary>
		private Dictionary<DownloadManager.Token, IFileAsset> m_dicComponentTokens = new Dictionary<DownloadManager.Token, IFileAsset>();
		

		/// <summary>
		/// Hands this object back through downloadManager so the caller can follow progress,
		/// cancel, retry and ignore failures. The event handlers are attached before any download
		/// starts.
		/// </summary>
		public Save(string strTarget, ref IRepository repository, ref IDownloadManager downloadManager, ProtocolPolicy policy, bool bFlattenFileStructure)
		{
			m_repository = (RepositoryController.Objects.Repository)repository;
			m_dsData = null;
			m_downloader = new DownloadManager.Downloader(policy, new TorritixSecurityManager.Secure() as ISecurity);
            m_downloader.FileDownloadCompleted += m_downloadManager_FileDownloadCompleted;
			m_downloader.DownloadStateChangedEvent += m_downloadManager_DownloadCancelled;
			downloadManager = this;
			m_bFlattenFileStructure = bFlattenFileStructure;
			m_strTarget = strTarget;
		}

		// Execution Method
		#region ICommand Members
		Interfaces.Applications.Objects.IStatus ICommand.Execute()
		{
			// Create a clone of iRepository data for the operations which follow
			m_dsData = m_repository.GetDataSetCopy();

			// Set the root URL to empty
			PDKUtilities.SetBaseLocation(String.Empty, m_dsData);

			// Create the base directory in case it does not exist
			string strCatalogBasePath = Path.GetDirectoryName(m_strTarget);
			if (!Directory.Exists(strCatalogBasePath))
			{
				Directory.CreateDirectory(strCatalogBasePath);
			}

			// Points the copied data at the full target path; every later path in this method is
			// derived from this catalog URI.
			PDKUtilities.SetCatalogURI(Path.GetFullPath(m_strTarget), m_dsData);
			// Gives the repository the copied data now, so lookups below and in FinalizeRepository
			// see the new catalog location.
			m_repository.SetData(m_dsData);

			m_hashListOfFiles = new Dictionary<IFileAsset, string>();

			PDKRepositoryWriter writer = new PDKRepositoryWriter(m_dsData);
			Dictionary<DataRow, string> downloadList = GenerateDownloadList(writer);

			Dictionary<string, IComponent> lookupTable = GenerateComponentLookupTable(m_repository.Components);

			string strCatalogRootDirectory = new FileInfo(PDKUtilities.GetCatalogURI(m_dsData)).Directory.FullName;

			Dictionary<IFileAsset, string> dicSourceToDestinationUri = new Dictionary<IFileAsset, string>();
			foreach (var row in downloadList.Keys)
			{
				string FileName = row["FileName"].ToString();

				// A destination outside the catalog folder aborts the save before any download has
				// started.
				if (!IsPathInsideDirectory(downloadList[row], strCatalogRootDirectory))
				{
					return new CommandStatus(eStatus.Error, "Invalid file location: " + FileName);
				}

				// Throws KeyNotFoundException if no repository component has this file name.
				IComponent component = lookupTable[FileName];

				dicSourceToDestinationUri.Add((IFileAsset)component, downloadList[row]);
			}

			// Inventory entries are placed by their own relative path, so "drv/a.inf" under
			// catalog folder C:\out becomes C:\out\drv\a.inf.
			foreach (IInventoryComponent component in m_repository.InventoryCollectorEntries)
			{
				string path = component.Path;
				path = path.Replace("/", "\\");

				string strCatURI = PDKUtilities.GetCatalogURI(m_dsData);
				FileInfo info = new FileInfo(strCatURI);
				string strCatalogDirectory = info.Directory.FullName;

				path = strCatalogDirectory + "\\" + path;
				if (!IsPathInsideDirectory(path, strCatalogDirectory))
				{
					return new CommandStatus(eStatus.Error, "Invalid file location: " + component.Path);
				}
				dicSourceToDestinationUri.Add((IFileAsset)component, path);
			}


            // With nothing to download, the catalog and bundle files are written at once;
            // otherwise writing waits for the download callbacks.
            if (dicSourceToDestinationUri.Count == 0)
            {
				// Write Catalog
                writer.WriteCatalogXml(PDKUtilities.GetCatalogURI(m_dsData));

				// Write Bundle
                writer.WriteBundleXml(PDKUtilities.GetCatalogURI(m_dsData));

                return new CommandStatus(eStatus.OK);
            }
			else
			{
				// The total must be set before downloads start, since a quick completion compares
				// CurrentDownloads with it.
				SetTotalDownloads(dicSourceToDestinationUri.Count);
				SetListOfDownloadFiles(dicSourceToDestinationUri);
				DownloadFiles();
				// OK here only means the downloads were started; their results arrive through
				// DownloadCompleted.
				return new CommandStatus(eStatus.OK);
			}

		}

		#endregion

        // generate the download target path for each component row of the catalog
        private Dictionary<DataRow, string> GenerateDownloadList(PDKRepositoryWriter writer)
        {
            String strUri = PDKUtilities.GetCatalogURI(m_dsData);

			FileInfo catalogDir = new FileInfo(strUri);
			string strCatalogDirectory = catalogDir.Directory.FullName;

            Dictionary<DataRow, string> downloadList = writer.GenerateDownloadList(strUri, m_dsData);

			// if flattening files, remove the relative paths from the file names and store them at the root catalog location
			if (m_bFlattenFileStructure)
			{
				List<DataRow> list = new List<DataRow>(downloadList.Keys);
				
				foreach (DataRow row in list)
				{
					// Flattening drops any folder taken from the writer, so FileName "a.cab" with
					// catalog folder C:\out maps to C:\out\a.cab.
					downloadList[row] = strCatalogDirectory + Path.DirectorySeparatorChar + row["FileName"].ToString();
				}

			}

			return downloadList;

        }
		/// <summary>
		/// Both paths are normalised, so ".." segments are resolved first; the trailing separator
		/// keeps C:\out2\x from counting as inside C:\out. The check ignores case.
		/// </summary>
		private static bool IsPathInsideDirectory(string strPath, string strDirectory)
		{
			string strFullPath = Path.GetFullPath(strPath);
			string strBase = Path.GetFullPath(strDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
			return strFullPath.StartsWith(strBase, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if two components share a FileName.
		/// </summary>
		private static Dictionary<string, IComponent> GenerateComponentLookupTable(ICollection<IComponent> colComponents)
		{
			Dictionary<string, IComponent> hash = new Dictionary<string, IComponent>();

			foreach (IComponent component in colComponents)
			{
				hash.Add(component.FileName, component);
			}
			return hash;
		}

		/// <summary>
		/// Picks the first of dest, dest(1), dest(2) and so on that either does not exist yet or
		/// already holds this catalog's file. For example, if "repository" exists without the
		/// catalog file and "repository(1)" is missing, the result is "repository(1)". With no
		/// catalog name, "repository" is used.
		/// </summary>
		public static string GenerateRepositoryDirectory(string strTargetDirectory, System.Data.DataSet dsRepository)
		{
			string strCatalogName = PDKUtilities.GetCatalogName(dsRepository);

			if (string.IsNullOrEmpty(strCatalogName))
				strCatalogName = "repository";

			String strDest = strTargetDirectory + Path.DirectorySeparatorChar + strCatalogName;

			String strTest = strDest;

			int iCount = 0;
			while (true)
			{
				String strFinalDest = new DirectoryInfo(strTest).FullName;

				// Test if directory doesn't exist
				// Test if directory contains a catalog file (signs a previously downloaded repository
				if (!Directory.Exists(strFinalDest))
				{
					return strFinalDest;
				}
				else
				{
					String strFileName = PDKUtilities.GetCatalogFileName(dsRepository);
					String strFile = strFinalDest + Path.DirectorySeparatorChar + strFileName;
					if (File.Exists(strFile))
					{
						return strFinalDest;
					}
				}

				iCount++;
				strTest = strDest + "(" + iCount.ToString() + ")";
			}
		}

		#region IDownloadManager Members
		public event DownloadCompletedDelegate DownloadCompleted;

		/// <summary>
		/// Only an Aborted token triggers cleanup, and it deletes every destination file in the
		/// list, not just the aborted one.
		/// </summary>
		void m_downloadManager_DownloadCancelled(DownloadManager.Token token)
		{
			lock (this)
			{
				//DELETE all downloaded files
				if (token.Result == Result.Aborted)
				{
					try
					{
						PDKRepositoryWriter.DeleteFiles(m_hashListOfFiles.Values);
					}
					catch(Exception ex)
					{
						Logger.WriteLine(ex.Message);
					}
				}
			}
		}

		/// <summary>
		/// Keys are the component's full web path computed from its data row, and values are
		/// carried over from the input; Add throws on a repeated path.
		/// </summary>
		public static Dictionary<string, string> ComponentToFullPathDictionary(Dictionary<IComponent, string> dicInput)
		{
			Dictionary<string, string> dicComponentToFullPath = new Dictionary<string, string>();
			foreach (IComponent component in dicInput.Keys)
			{
				DataRow row = ((Component)component).GetDataRow();
				string strWebPath = PDKUtilities.ComputeFullFilePathForComponentRow(row);
				dicComponentToFullPath.Add(strWebPath, dicInput[component]);
			}
			return dicComponentToFullPath;
		}

		/// <summary>
		/// Runs for every finished token. Because DownloadFiles and Retry hold the same lock while
		/// registering tokens, a token is in m_dicComponentTokens before its callback can read it.
		/// </summary>
		void m_downloadManager_FileDownloadCompleted(Token token)
		{
			lock (this)
			{
				// Process token to display Error or other messages
				IStatus status = GetTokenStatus(token);

				Trace.Write(status.Status.ToString() + " : " + status.Message);

				// Increment Current Downloads
				SetCurrentDownloads(CurrentDownloads + 1);


				// Only tokens registered here are put into m_dicErrors; an unknown failed token
				// only sets the error flag.
				if (status.Status == eStatus.Error)
				{
					// Test for error and set the error flag accordingly
					m_bError = true;
					m_strErrorMsg = token.Message;

					// add the token and the error message to the collection of ERROR downloads
					if (m_dicComponentTokens.ContainsKey(token))
					{
						IFileAsset component = m_dicComponentTokens[token];
						m_dicErrors.Add(component, token.Message);
					}
				}
				else if (m_dicErrors.Count == 0)
				{
					m_bError = false;
					m_strErrorMsg = "";
				}

				//  End the download after all downloads are complete
				if (CurrentDownloads == TotalDownloads && m_dicErrors.Count == 0)
				{
					// Save CTLGX file
					FinalizeRepository();
				}

				if (DownloadCompleted != null)
					DownloadCompleted.BeginInvoke(status, null, null);

			}
		}

		/// <summary>
		/// Rewrites base locations in the copied data, stores it on the repository, resyncs
		/// inventory locations and optionally flattens the files. Only then does it write the
		/// catalog at its URI and the bundles file in the catalog's folder.
		/// </summary>
		private void FinalizeRepository()
		{
			// update the base location
			String strURI = PDKUtilities.GetCatalogURI(m_dsData);
			DirectoryInfo parentDir = new DirectoryInfo(strURI);
			// The catalog URI names a file, so its Parent is the folder that holds the catalog.
			string strBundlesBasePath = parentDir.Parent.FullName;

			PDKRepositoryWriter.UpdateBaseLocations(m_dsData);

			// Set the data on the repository
			m_repository.SetData(m_dsData);

			// All downloads are complete, but the inventory collector components need their locations replaced
			m_repository.SyncInventoryComponentBaseLocations();

			// if flattening the filestructure for the repository, do it now
			if (m_bFlattenFileStructure)
			{
				RepositoryControllerUtilities.FlattenRepositoryFileStructure(ref m_repository);
			}

			// Save the CTLG again
			PDKRepositoryWriter writer = new PDKRepositoryWriter(m_dsData);
			writer.WriteCatalogXml(strURI);



			// Save the Bundles file
			writer.WriteBundleXml(strBundlesBasePath);
		
		}

		/// <summary>
		/// Fail and Error results take the token's message; any other result counts as OK only if
		/// the destination file is now on disk.
		/// </summary>
		public IStatus GetTokenStatus(Token token)
		{
			IStatus status = null;

			if (token.Result == Result.Fail || token.Result == Result.Error)
			{
				status = new RepositoryController.Objects.CommandStatus(eStatus.Error, token.Message);
			}
			else
			{
				if (!File.Exists(token.DestinationPath))
				{
					status = new RepositoryController.Objects.CommandStatus(eStatus.Error, "Error, file not found.");
				}
				else
				{

					status = new RepositoryController.Objects.CommandStatus(eStatus.OK, token.Message);
				}
			}


			return status;
		}

		public void SetTotalDownloads(int iFilesCount)
		{
			m_iTotalDownloads = iFilesCount;
		}

		public void SetCurrentDownloads(int iFilesCount)
		{
			m_iCurrentDownloads = iFilesCount;
		}

		public void SetError(bool bError)
		{
			m_bError = bError;
		}

		public void SetErrorMessage(string strError)
		{
			m_strErrorMsg = strError;
		}

		public void SetListOfDownloadFiles(Dictionary<IFileAsset, string> hashListOfDownloadFiles)
		{
			m_hashListOfFiles = hashListOfDownloadFiles;
		}

        /// <summary>
        /// Deletes every destination file after cancelling, whether it finished or not.
        /// </summary>
        public void CancelDownload()
        {
            m_downloader.Cancel();

            // Call delete function...
            PDKRepositoryWriter.DeleteFiles(m_hashListOfFiles.Values);	
        }

		public int TotalDownloads
		{
			get { 
				// Monitor locks are re-entrant, so the handlers may read these properties while
				// already holding the lock.
				lock (this)
				{
					return m_iTotalDownloads;
				}
			}
		}

		public int CurrentDownloads
		{
			get
			{
				lock (this)
				{
					return m_iCurrentDownloads;
				}
			}
		}

		public bool CheckError
		{
			get { return m_bError; }
		}

		public string GetLastErrorMessage()
		{
			return m_strErrorMsg;
		}

		public void DownloadFiles()
		{
			lock (this)
			foreach (KeyValuePair<IFileAsset, string> pair in m_hashListOfFiles)
			{
				Token token = null;

				string strFile = Path.GetFileName(pair.Key.FullPath);
				strFile = strFile.Replace("/", "\\");
				String strTarget = pair.Value;
				// A destination that does not already end with the file name is treated as a
				// folder. For example, C:\out\drv with a.cab becomes C:\out\drv\a.cab.
				if (!strTarget.ToLower().EndsWith(strFile.ToLower()))
				{
					strTarget = strTarget + Path.DirectorySeparatorChar + strFile;
				} 
				
				string strSourcePath = pair.Key.FullPath;
				strSourcePath = strSourcePath.Replace("/", "\\");
				token = m_downloader.DownloadFileAsync(strSourcePath, strTarget);

				m_dicComponentTokens.Add(token, pair.Key);
			}
		}

		/// <summary>
		/// Contains the component that failed to get downloaded
		/// </summary>
		public Dictionary<IFileAsset, string> Errors
		{
			get { return m_dicErrors; }
		}

		/// <summary>
		/// Retries downloading the Component that has previously fail to download
		/// </summary>
		/// <param name="component"></param>
		public void Retry(IFileAsset component)
		{
			lock(this)
			{
				// The failed attempt was already counted in CurrentDownloads, so the total grows
				// by one to make room for the new attempt.
				SetTotalDownloads(TotalDownloads + 1);
				
				string strSourcePath = component.FullPath;
				strSourcePath = strSourcePath.Replace("/", "\\");
				// Reuses the destination stored at the start, and throws KeyNotFoundException for
				// an asset that was never queued.
				string strTarget = m_hashListOfFiles[component];
				
				DownloadManager.Token token = m_downloader.DownloadFileAsync(strSourcePath, strTarget);

				m_dicComponentTokens.Add(token, component);

				m_dicErrors.Remove(component);
			}
			

		}

		/// <summary>
		/// Removes the Component from the Repository
		/// </summary>
		/// <param name="component"></param>
		public void Ignore(IFileAsset component)
		{
			lock (this)
			{
				// Remove the component from the Repository
				if (m_dicErrors.ContainsKey(component))
				{
					m_dicErrors.Remove(component);

					// if the asset is a component, delete it from the repository
					IComponent comp = component as IComponent;
					if (comp != null)
					{
						// Only assets that are IComponent are deleted from the repository; other
						// assets only lose their error entry.
						DeleteComponentFromRepository cmd = new DeleteComponentFromRepository(comp, m_repository);
						CommandUtilities.RunCommand(cmd, "", "");
					}

					// Ignoring the last remaining failure after all downloads have reported
					// finalises the save here, since no later callback will.
					if (m_dicErrors.Count == 0 && CurrentDownloads >= TotalDownloads)
					{
						FinalizeRepository();
					}
				}

			}
		}

		#endregion

	}
}
