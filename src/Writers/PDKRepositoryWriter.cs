using System.Collections.Generic;
using System.Data;
using System.IO;
using Utilities;
using Utilities.PDK;

namespace Writers
{
    /// <summary>
    /// Reads and writes catalog files (the XML of a catalog DataSet) and bundle files.
    /// </summary>
    public class PDKRepositoryWriter
    {
        private DataSet m_dsData;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dsData">the catalog to write; null when only reading</param>
        public PDKRepositoryWriter(DataSet dsData)
        {
            m_dsData = dsData;
        }

        /// <summary>
        /// Reads a catalog file into the default schema. The catalog's FullPath is the full path read;
        /// a FileInfo row without a baseLocation gets the catalog's, else the catalog file's folder.
        /// </summary>
        public DataSet Read(string strPath)
        {
            DataSet dsData = PDKTableRelations.CreateDefaultDataSet();
            dsData.ReadXml(strPath, XmlReadMode.IgnoreSchema);
            PDKUtilities.SetCatalogURI(Path.GetFullPath(strPath), dsData);

            string strBaseLocation = GetCatalogBaseLocation(dsData);
            foreach (DataRow drFileInfo in dsData.Tables[PDKTableRelations.FileInfoTableName].Rows)
            {
                if (string.IsNullOrEmpty(drFileInfo["baseLocation"].ToString()))
                {
                    drFileInfo["baseLocation"] = strBaseLocation;
                }
            }
            return dsData;
        }

        /// <summary>
        /// Writes the catalog file.
        /// </summary>
        public bool WriteCatalogXml(string strPath)
        {
            FileIOOperations.ConstructNestedFoldersIfNeeded(Path.GetDirectoryName(Path.GetFullPath(strPath)));
            m_dsData.WriteXml(strPath, XmlWriteMode.IgnoreSchema);
            return true;
        }

        /// <summary>
        /// Writes each bundle (its row, contents, OS and system rows) to its path below the catalog's folder.
        /// </summary>
        /// <param name="strLocation">the catalog's folder, or the catalog file</param>
        public void WriteBundleXml(string strLocation)
        {
            string strFolder = Directory.Exists(strLocation) ? strLocation : Path.GetDirectoryName(strLocation);
            foreach (DataRow drBundle in m_dsData.Tables[PDKTableRelations.BundlesTableName].Rows)
            {
                string strBundleID = drBundle["BundleID"].ToString();
                DataSet dsBundle = m_dsData.Clone();
                dsBundle.Tables[PDKTableRelations.BundlesTableName].ImportRow(drBundle);
                PDKTableRelations.CopyRows(m_dsData, dsBundle, new string[] { PDKTableRelations.BundleContentsTableName }, "BundleID", strBundleID);
                PDKTableRelations.CopyRows(m_dsData, dsBundle, new string[] { PDKTableRelations.ReleaseOSesTableName, PDKTableRelations.ReleaseSystemTableName }, "ReleaseID", strBundleID);

                string strBundleFile = Path.Combine(strFolder, drBundle["path"].ToString());
                FileIOOperations.ConstructNestedFoldersIfNeeded(Path.GetDirectoryName(strBundleFile));
                dsBundle.WriteXml(strBundleFile, XmlWriteMode.IgnoreSchema);
            }
        }

        /// <summary>
        /// Each FileInfo row -> the file it is saved to: the catalog's folder, its SubFileLibDir, its FileName.
        /// </summary>
        public Dictionary<DataRow, string> GenerateDownloadList(string strCatalogPath, DataSet dsData)
        {
            string strFolder = Path.GetDirectoryName(Path.GetFullPath(strCatalogPath));
            Dictionary<DataRow, string> dicDownloadList = new Dictionary<DataRow, string>();
            foreach (DataRow drFileInfo in dsData.Tables[PDKTableRelations.FileInfoTableName].Rows)
            {
                dicDownloadList.Add(drFileInfo, Path.Combine(strFolder, drFileInfo["SubFileLibDir"].ToString(), drFileInfo["FileName"].ToString()));
            }
            return dicDownloadList;
        }

        /// <summary>
        /// Deletes the files that exist.
        /// </summary>
        public static void DeleteFiles(ICollection<string> colFiles)
        {
            foreach (string strFile in colFiles)
            {
                if (File.Exists(strFile))
                {
                    File.Delete(strFile);
                }
            }
        }

        /// <summary>
        /// Sets every FileInfo baseLocation to the catalog's baseLocation, else to the catalog file's folder;
        /// a catalog with neither (never saved) leaves them as they are.
        /// </summary>
        public static void UpdateBaseLocations(DataSet dsData)
        {
            string strBaseLocation = GetCatalogBaseLocation(dsData);
            if (!string.IsNullOrEmpty(strBaseLocation))
            {
                foreach (DataRow drFileInfo in dsData.Tables[PDKTableRelations.FileInfoTableName].Rows)
                {
                    drFileInfo["baseLocation"] = strBaseLocation;
                }
            }
        }

        private static string GetCatalogBaseLocation(DataSet dsData)
        {
            string strBaseLocation = PDKUtilities.GetBaseLocation(dsData);
            string strCatalogURI = PDKUtilities.GetCatalogURI(dsData);
            if (string.IsNullOrEmpty(strBaseLocation) && !string.IsNullOrEmpty(strCatalogURI))
            {
                strBaseLocation = Path.GetDirectoryName(strCatalogURI);
            }
            return strBaseLocation;
        }
    }
}
