/*
 * Holds the catalog schema as static tables of names: twelve tables, each with string columns, and
 * keys for some of them. It builds DataSets from that schema. Every table is created through
 * CreateTable, so tables start without keys; AddDefaultPrimaryKeysToDataSet adds them afterwards.
 * GenerateDeepComponentCopy starts at a FileInfo row, follows its ReleaseID into the release
 * tables, and then follows DeviceGenID into the device tables. GenerateDeepBundleCopy collects a
 * bundle's rows and merges in one component copy per BundleContents row. Both copies use CopyRows
 * as their matching step.
 */
using System.Collections.Generic;
using System.Data;

namespace Utilities.PDK
{
    /// <summary>
    /// The catalog's schema: its tables, their columns in a fixed order, their keys, and deep copies
    /// of a component's or a bundle's rows.
    /// </summary>
    public static class PDKTableRelations
    {
        public const string CatalogInfoTableName = "CatalogInfo";
        public const string FileInfoTableName = "FileInfo";
        public const string BundlesTableName = "Bundles";
        public const string BundleContentsTableName = "BundleContents";
        public const string ReleaseSystemTableName = "ReleaseSystem";
        public const string ReleaseOSesTableName = "ReleaseOSes";
        public const string ReleaseOSLanguagesTableName = "ReleaseOSLanguages";
        public const string ReleaseServicePacksTableName = "ReleaseServicePacks";
        public const string ComponentInfoTableName = "ComponentInfo";
        public const string ReleaseComponentsTableName = "ReleaseComponents";
        public const string PCIDataTableName = "PCIData";
        public const string InvColTableName = "InvCol";

        /// <summary>
        /// Each key below names columns from the column lists that follow. ReleaseOSes uses three
        /// columns, so one release can list an OS code under more than one vendor.
        /// </summary>
        public static readonly string[] strArrFileInfoPrimaryKeyColumnNames = new string[] { "FileName" };
        public static readonly string[] strArrBundlePrimaryKeyColumnNames = new string[] { "BundleID" };
        public static readonly string[] strArrInventoryCollectorPrimaryKeyColumnNames = new string[] { "OSCode" };
        public static readonly string[] strArrComponentInfoPrimaryKeyColumnNames = new string[] { "DeviceGenID" };
        public static readonly string[] strArrReleaseSystemsPrimaryKeyColumnNames = new string[] { "ReleaseID", "BIOSID" };
        public static readonly string[] strArrReleaseOSesPrimaryKeyColumnNames = new string[] { "ReleaseID", "OSCode", "OSVendor" };

        /// <summary>
        /// These public arrays are the same instances stored in s_dicTableColumns, so they give the
        /// exact column order that CreateTable uses.
        /// </summary>
        public static readonly string[] strArrReleaseOSesColumnNames = new string[] { "ReleaseID", "OSCode", "OSVendor", "OSDescription", "MajorVersion", "MinorVersion", "OSArch" };
        public static readonly string[] strArrReleaseSystemsColumnNames = new string[] { "ReleaseID", "BIOSID", "BrandName", "ModelName" };
        public static readonly string[] strArrComponentInfoColumnNames = new string[] { "DeviceGenID", "DeviceName" };

        /// <summary>
        /// Eighteen columns. FileName comes first and is the key, and ReleaseID links a file to the
        /// release tables.
        /// </summary>
        private static readonly string[] s_strArrFileInfoColumnNames = new string[] { "FileName", "ReleaseID", "FileTypeCode", "ShortName",
            "BriefDescription", "UrgencyDescription", "ProjectTypeDescription", "TypeCode", "CategoryName", "PluginDescription", "SubCode",
            "LibraryName", "VendorVersion", "TorritixVersion", "ExternalPromoDate", "MD5Hash", "baseLocation", "SubFileLibDir" };

        // every table of the catalog with its columns, in the order a catalog DataSet holds them
        private static readonly Dictionary<string, string[]> s_dicTableColumns = new Dictionary<string, string[]>
        {
            { CatalogInfoTableName, new string[] { "name", "Description", "DateTime", "baseLocation", "FullPath", "ID" } },
            { FileInfoTableName, s_strArrFileInfoColumnNames },
            { BundlesTableName, new string[] { "BundleID", "BIOSID", "OS", "dateTime", "path", "Display", "BundleVersion", "Description" } },
            { BundleContentsTableName, new string[] { "BundleID", "FileName" } },
            { ReleaseSystemTableName, strArrReleaseSystemsColumnNames },
            { ReleaseOSesTableName, strArrReleaseOSesColumnNames },
            { ReleaseOSLanguagesTableName, new string[] { "ReleaseID", "OSCode", "Language" } },
            { ReleaseServicePacksTableName, new string[] { "ReleaseID", "OSCode", "ServicePack" } },
            { ComponentInfoTableName, strArrComponentInfoColumnNames },
            { ReleaseComponentsTableName, new string[] { "ReleaseID", "DeviceGenID" } },
            { PCIDataTableName, new string[] { "DeviceGenId", "PCIDeviceID", "PCIVendorID", "PCISubsystemID", "PCISubsystemVendorID" } },
            { InvColTableName, new string[] { "OSCode", "ReleaseID", "Path", "MD5Hash", "DateTime", "ReleaseDate", "VendorVersion", "TorritixVersion" } }
        };

        /// <summary>
        /// Only seven tables have a key. CatalogInfo, ReleaseOSLanguages, ReleaseServicePacks,
        /// ReleaseComponents and PCIData have none, so duplicate rows are allowed in them.
        /// </summary>
        private static readonly Dictionary<string, string[]> s_dicTablePrimaryKeys = new Dictionary<string, string[]>
        {
            { FileInfoTableName, strArrFileInfoPrimaryKeyColumnNames },
            { BundlesTableName, strArrBundlePrimaryKeyColumnNames },
            { BundleContentsTableName, new string[] { "BundleID", "FileName" } },
            { ReleaseSystemTableName, strArrReleaseSystemsPrimaryKeyColumnNames },
            { ReleaseOSesTableName, strArrReleaseOSesPrimaryKeyColumnNames },
            { ComponentInfoTableName, strArrComponentInfoPrimaryKeyColumnNames },
            { InvColTableName, strArrInventoryCollectorPrimaryKeyColumnNames }
        };

        /// <summary>
        /// These are the release tables a bundle uses, matched on ReleaseID. ReleaseComponents is
        /// left out because bundles have no device links.
        /// </summary>
        private static readonly string[] s_strArrBundleReleaseTables = new string[] { ReleaseOSesTableName, ReleaseSystemTableName, ReleaseOSLanguagesTableName, ReleaseServicePacksTableName };

        /// <summary>
        /// These are the release tables a component uses. ReleaseComponents is included, and its
        /// DeviceGenID values lead on to ComponentInfo and PCIData.
        /// </summary>
        private static readonly string[] s_strArrComponentReleaseTables = new string[] { ReleaseOSesTableName, ReleaseOSLanguagesTableName, ReleaseServicePacksTableName, ReleaseSystemTableName, ReleaseComponentsTableName };

        /// <summary>
        /// A new FileInfo table with every column.
        /// </summary>
        public static DataTable CreateFileInfoTable()
        {
            // The schema name and the table name are the same here, unlike in the custom-named
            // overloads.
            return CreateTable(FileInfoTableName, FileInfoTableName);
        }

        /// <summary>
        /// A new catalog DataSet holding every table, empty and without keys.
        /// </summary>
        public static DataSet CreateDefaultDataSet()
        {
            DataSet dsData = new DataSet();
            // Builds one table per schema entry, twelve in all, with every column typed as string.
            foreach (string strTableName in s_dicTableColumns.Keys)
            {
                AddTablesIfMissing(dsData, strTableName);
            }
            return dsData;
        }

        /// <summary>
        /// The columns of a table's key, or null for a table without one.
        /// </summary>
        public static string[] GetPrimaryKeyColumnNames(string strTableName)
        {
            string[] strArrKeys = null;
            // TryGetValue sets strArrKeys to null when the name is not a key table, so unknown
            // names also return null. A null name throws.
            s_dicTablePrimaryKeys.TryGetValue(strTableName, out strArrKeys);
            return strArrKeys;
        }

        /// <summary>
        /// Adds the component tables that the DataSet lacks; the file info table under fileInfoTableName.
        /// </summary>
        public static void AddDefaultComponentTablesToDataSet(string strFileInfoTableName, ref DataSet dsData)
        {
            // Only the FileInfo table can take another name. It gets the FileInfo columns, so for
            // example "FileInfo2" ends up with the 18 FileInfo columns.
            if (!dsData.Tables.Contains(strFileInfoTableName))
            {
                dsData.Tables.Add(CreateTable(FileInfoTableName, strFileInfoTableName));
            }
            // Tables that already exist are kept as they are, even if their columns differ from
            // the schema.
            AddTablesIfMissing(dsData, s_strArrComponentReleaseTables);
            AddTablesIfMissing(dsData, ComponentInfoTableName, PCIDataTableName);
        }

        /// <summary>
        /// Adds the bundle tables that the DataSet lacks.
        /// </summary>
        public static void AddDefaultBundleTablesToDataSet(ref DataSet dsData)
        {
            // Uses the schema name "Bundles" for the bundles table.
            AddDefaultBundleTablesToDataSet(BundlesTableName, ref dsData);
        }

        /// <summary>
        /// Adds the bundle tables that the DataSet lacks; the bundles table under bundlesTableName.
        /// </summary>
        public static void AddDefaultBundleTablesToDataSet(string strBundlesTableName, ref DataSet dsData)
        {
            if (!dsData.Tables.Contains(strBundlesTableName))
            {
                // The table has the Bundles columns, under whatever name the caller passed in.
                dsData.Tables.Add(CreateTable(BundlesTableName, strBundlesTableName));
            }
            AddTablesIfMissing(dsData, BundleContentsTableName);
            AddTablesIfMissing(dsData, s_strArrBundleReleaseTables);
        }

        /// <summary>
        /// Adds the inventory collector table if the DataSet lacks it.
        /// </summary>
        public static void AddDefaultInvColTableToDataSet(ref DataSet dsData)
        {
            AddTablesIfMissing(dsData, InvColTableName);
        }

        /// <summary>
        /// Adds the catalog's information row (and the bundle and file info tables it names); a null value is left empty.
        /// </summary>
        public static void AddCatalogInfoToDataSet(string strName, string strDescription, string strBundlesTableName, string strFileInfoTableName,
            string strID, string strBaseLocation, string strDateTime, string strFullPath, ref DataSet dsData)
        {
            // The tables are added first so that the CatalogInfo table exists before it is indexed
            // below.
            AddDefaultBundleTablesToDataSet(strBundlesTableName, ref dsData);
            AddDefaultComponentTablesToDataSet(strFileInfoTableName, ref dsData);
            AddTablesIfMissing(dsData, CatalogInfoTableName);

            DataTable dtCatalogInfo = dsData.Tables[CatalogInfoTableName];
            // Each call appends a new row. CatalogInfo has no key, so calling this twice leaves
            // two information rows.
            DataRow drCatalogInfo = dtCatalogInfo.NewRow();
            drCatalogInfo["name"] = strName;
            drCatalogInfo["Description"] = strDescription;
            drCatalogInfo["DateTime"] = strDateTime;
            drCatalogInfo["baseLocation"] = strBaseLocation;
            drCatalogInfo["FullPath"] = strFullPath;
            drCatalogInfo["ID"] = strID;
            dtCatalogInfo.Rows.Add(drCatalogInfo);
        }

        /// <summary>
        /// Removes the keys and constraints of every table.
        /// </summary>
        public static void RemoveAllPrimaryKeys(ref DataSet dsData)
        {
            // A null DataSet is ignored.
            if (dsData != null)
            {
                foreach (DataTable dtTable in dsData.Tables)
                {
                    // The key is cleared before the constraints so that its unique constraint goes
                    // along with the others.
                    dtTable.PrimaryKey = null;
                    dtTable.Constraints.Clear();
                }
            }
        }

        /// <summary>
        /// Gives every table of the schema its default key.
        /// </summary>
        public static void AddDefaultPrimaryKeysToDataSet(ref DataSet dsData)
        {
            if (dsData != null)
            {
                // Tables are looked up only by their schema names, so a FileInfo or Bundles table
                // stored under a custom name gets no key.
                foreach (KeyValuePair<string, string[]> pair in s_dicTablePrimaryKeys)
                {
                    DataTable dtTable = dsData.Tables[pair.Key];
                    // The DataSet's name indexer returns null for a missing table, and that table
                    // is skipped.
                    if (dtTable != null)
                    {
                        // Setting PrimaryKey adds a unique constraint, so existing rows with
                        // duplicate key values make this assignment throw.
                        dtTable.PrimaryKey = System.Array.ConvertAll(pair.Value, strColumn => dtTable.Columns[strColumn]);
                    }
                }
            }
        }

        /// <summary>
        /// A new DataSet holding the FileInfo row of fileName and every row about its release:
        /// OSes, languages, service packs, systems, device links, devices and PCI lines.
        /// </summary>
        public static DataSet GenerateDeepComponentCopy(string strFileName, DataSet dsSource)
        {
            // The copy comes from CreateDefaultDataSet, so it has no keys and ImportRow never
            // rejects duplicates.
            DataSet dsCopy = CreateDefaultDataSet();
            foreach (DataRow drFileInfo in dsSource.Tables[FileInfoTableName].Rows)
            {
                // The comparison uses ToString, so a DBNull cell matches an empty file name. Every
                // matching row is copied, not only the first one.
                if (drFileInfo["FileName"].ToString() == strFileName)
                {
                    dsCopy.Tables[FileInfoTableName].ImportRow(drFileInfo);
                    string strReleaseID = drFileInfo["ReleaseID"].ToString();
                    // For example, a row with ReleaseID R1 brings every ReleaseOSes,
                    // ReleaseOSLanguages, ReleaseServicePacks, ReleaseSystem and ReleaseComponents
                    // row of R1.
                    CopyRows(dsSource, dsCopy, s_strArrComponentReleaseTables, "ReleaseID", strReleaseID);
                    // The loop walks the ReleaseComponents rows already in the copy. It only
                    // imports into ComponentInfo and PCIData, so the collection being walked never
                    // changes.
                    foreach (DataRow drReleaseComponent in dsCopy.Tables[ReleaseComponentsTableName].Rows)
                    {
                        string strDeviceGenID = drReleaseComponent["DeviceGenID"].ToString();
                        // PCIData spells its column DeviceGenId. DataRow lookup by name falls back
                        // to a case-insensitive match, so "DeviceGenID" still finds it.
                        CopyRows(dsSource, dsCopy, new string[] { ComponentInfoTableName, PCIDataTableName }, "DeviceGenID", strDeviceGenID);
                    }
                }
            }
            return dsCopy;
        }

        /// <summary>
        /// A new DataSet holding a bundle's row, every row of any table whose BundleID or ReleaseID is
        /// the bundle's ID, and the deep copy of each component it holds.
        /// </summary>
        public static DataSet GenerateDeepBundleCopy(DataRow drBundle, DataSet dsSource)
        {
            DataSet dsCopy = CreateDefaultDataSet();
            // The bundle row is not imported directly. It arrives through the loop below, because
            // Bundles has a BundleID column.
            string strBundleID = drBundle["BundleID"].ToString();
            foreach (DataTable dtSource in dsSource.Tables)
            {
                // BundleID is checked before ReleaseID, and the break means a table with both
                // columns is matched only on BundleID. Tables without a BundleID column, such as
                // ReleaseOSes, ReleaseSystem and FileInfo, are matched on ReleaseID equal to the
                // bundle's ID.
                foreach (string strColumn in new string[] { "BundleID", "ReleaseID" })
                {
                    if (dtSource.Columns.Contains(strColumn))
                    {
                        // The target table is found by the source table's name, so only tables
                        // named as in the schema have somewhere to go.
                        CopyRows(dsSource, dsCopy, new string[] { dtSource.TableName }, strColumn, strBundleID);
                        break;
                    }
                }
            }

            // Select() returns an array of the rows, so merges into dsCopy during the loop do not
            // change what is being iterated.
            foreach (DataRow drContents in dsCopy.Tables[BundleContentsTableName].Select())
            {
                // Each file listed for the bundle gets its own deep component copy, with its
                // release and device rows. That copy is then merged into the bundle copy.
                DataSet dsComponent = GenerateDeepComponentCopy(drContents["FileName"].ToString(), dsSource);
                TableOperations.MergeDataSet(dsCopy, dsComponent, true);
            }
            return dsCopy;
        }

        /// <summary>
        /// Copies the rows of the named tables whose column holds the value into the target's tables of the same names.
        /// </summary>
        public static void CopyRows(DataSet dsSource, DataSet dsTarget, string[] strArrTableNames, string strColumn, string strValue)
        {
            foreach (string strTableName in strArrTableNames)
            {
                // Each named table must exist in both DataSets. A missing table yields null, and
                // the Rows or ImportRow call then throws.
                DataTable dtSource = dsSource.Tables[strTableName];
                DataTable dtTarget = dsTarget.Tables[strTableName];
                foreach (DataRow drRow in dtSource.Rows)
                {
                    // Values are compared as text through ToString, which fits the schema because
                    // every column is a string. The column must exist in each table.
                    if (drRow[strColumn].ToString() == strValue)
                    {
                        // ImportRow copies the row's values and its row state into the target
                        // table.
                        dtTarget.ImportRow(drRow);
                    }
                }
            }
        }

        /// <summary>
        /// params lets callers pass a single name, several names, or an existing array such as
        /// s_strArrComponentReleaseTables.
        /// </summary>
        private static void AddTablesIfMissing(DataSet dsData, params string[] strArrTableNames)
        {
            foreach (string strTableName in strArrTableNames)
            {
                if (!dsData.Tables.Contains(strTableName))
                {
                    dsData.Tables.Add(CreateTable(strTableName, strTableName));
                }
            }
        }

        /// <summary>
        /// The schema name selects the column list, and the table can carry a different name. A
        /// schema name not in s_dicTableColumns throws KeyNotFoundException.
        /// </summary>
        private static DataTable CreateTable(string strSchemaTableName, string strTableName)
        {
            DataTable dtTable = new DataTable(strTableName);
            // Columns are added in the schema order, so the column index matches the order of the
            // array.
            foreach (string strColumn in s_dicTableColumns[strSchemaTableName])
            {
                dtTable.Columns.Add(strColumn, typeof(string));
            }
            return dtTable;
        }
    }
}
