/*
 * Keeps a catalog's own values (name, base location, ID, path) as columns of the first row of its
 * catalog-info table, and reads and writes them through two private helpers. A read gives null
 * when the DataSet, the table or that row is absent. A write first adds the row when the table is
 * empty, so all setters share that one row. The other members derive the file name from the stored
 * path, format the current time and resolve a component row's full path.
 */
using System;
using System.Data;
using System.Globalization;
using System.IO;

namespace Utilities.PDK
{
    /// <summary>
    /// Reads and writes the catalog's information row (CatalogInfo) of a catalog DataSet.
    /// </summary>
    public static class PDKUtilities
    {
        public static string GetCatalogName(DataSet dsData)
        {
            return GetCatalogInfoValue(dsData, "name");
        }

        public static void SetCatalogName(string strName, DataSet dsData)
        {
            SetCatalogInfoValue(dsData, "name", strName);
        }

        public static string GetBaseLocation(DataSet dsData)
        {
            return GetCatalogInfoValue(dsData, "baseLocation");
        }

        public static void SetBaseLocation(string strBaseLocation, DataSet dsData)
        {
            SetCatalogInfoValue(dsData, "baseLocation", strBaseLocation);
        }

        public static string GetCatalogID(DataSet dsData)
        {
            return GetCatalogInfoValue(dsData, "ID");
        }

        /// <summary>
        /// The catalog's own path.
        /// </summary>
        public static string GetCatalogURI(DataSet dsData)
        {
            return GetCatalogInfoValue(dsData, "FullPath");
        }

        public static void SetCatalogURI(string strURI, DataSet dsData)
        {
            SetCatalogInfoValue(dsData, "FullPath", strURI);
        }

        /// <summary>
        /// The file name of the catalog's own path.
        /// </summary>
        public static string GetCatalogFileName(DataSet dsData)
        {
            // With no stored path, the URI getter gives null, and Path.GetFileName returns null
            // for a null path.
            return Path.GetFileName(GetCatalogURI(dsData));
        }

        /// <summary>
        /// The current time in the catalog's format.
        /// </summary>
        public static string GetPdkFormattedCurrentTime()
        {
            // Local clock time with no zone offset and no fraction of a second; the invariant
            // culture keeps the digits and separators independent of the user's locale.
            return DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The full path of a FileInfo row's file, as the component gives it.
        /// </summary>
        public static string ComputeFullFilePathForComponentRow(DataRow drComponent)
        {
            return new RepositoryController.Objects.Component(drComponent).FullPath;
        }

        private static string GetCatalogInfoValue(DataSet dsData, string strColumnName)
        {
            if (dsData == null || !dsData.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
            {
                return null;
            }
            DataTable dtCatalogInfo = dsData.Tables[PDKTableRelations.CatalogInfoTableName];
            if (dtCatalogInfo.Rows.Count == 0)
            {
                return null;
            }
            // Only row 0 is read. A DBNull cell gives an empty string, so null means no table or
            // row, while empty means an unset value. A column the table lacks makes the DataRow
            // indexer throw.
            return dtCatalogInfo.Rows[0][strColumnName].ToString();
        }

        private static void SetCatalogInfoValue(DataSet dsData, string strColumnName, string strValue)
        {
            if (dsData == null)
            {
                return;
            }
            DataTable dtCatalogInfo = dsData.Tables[PDKTableRelations.CatalogInfoTableName];
            if (dtCatalogInfo.Rows.Count == 0)
            {
                // The first write creates row 0; later writes only overwrite columns of that same
                // row.
                dtCatalogInfo.Rows.Add(dtCatalogInfo.NewRow());
            }
            dtCatalogInfo.Rows[0][strColumnName] = strValue;
        }
    }
}
