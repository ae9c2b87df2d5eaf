/*
 * Presents a DataSet of catalog tables as linked objects: bundles, components, platforms, devices,
 * operating systems and inventory entries, each wrapping one DataRow. SetData is the hub. It
 * forces default primary keys into the set, then RegenerateObjectStructure invalidates the old
 * links, repopulates one dictionary per table (reusing wrappers whose key still exists) and
 * rebuilds the component and bundle associations. Import and create methods edit the rows and then
 * either call SetData again or patch the dictionaries directly. The nested BundleImpl edits a
 * bundle's link tables and regenerates the whole repository when its platform or OS rules change.
 * InventoryComponent exposes inventory rows read-only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Utilities.PDK;

using Utilities;

namespace RepositoryController.Objects
{

    /// <summary>
    /// Class for the Repository object. This object represents a node within a Controller
    /// </summary>
    internal sealed class Repository 
        :   Interfaces.Applications.Objects.IRepository
    {

        /// <summary>
        /// Bundle wrappers keyed by the string that BuildDictionaryKeyFromPrimaryKeys makes from
        /// BundleImpl.PrimaryKeys. PopulateBundleCollection fills it, and CreateNewBundle and
        /// BundleImpl.UpdateID also add and remove entries directly.
        /// </summary>
        private Dictionary<string, BundleImpl>  m_dicBundles;

        /// <summary>
        /// Each read builds a new read-only snapshot of the current wrappers. A caller holding the
        /// result will not see bundles added or removed later, and cannot add to it.
        /// </summary>
        public ICollection<Interfaces.Applications.Objects.IBundle> Bundles
        {
            get
            {
                return ConvertKeysToInterfaceList<Interfaces.Applications.Objects.IBundle, BundleImpl>(m_dicBundles.Values);
            }
        }

        /// <summary>
        /// Copies every element of collection into a new List&lt;T&gt;; the U : T constraint lets
        /// each element be added as a T with no cast. AsReadOnly wraps that private list, so the
        /// caller gets a snapshot it cannot modify. An empty collection gives an empty list, not
        /// null.
        /// </summary>
        private IList<T> ConvertKeysToInterfaceList<T, U>(ICollection<U> collection) where U : T
        {
            List<T> lst = new List<T>();
            foreach (U key in collection)
            {
                lst.Add(key);
            }
            return lst.AsReadOnly();
        }


        /// <summary>
        /// Component wrappers, one per FileInfo row, keyed with Component.PrimaryKeys.
        /// FindComponentByFilename, ImportComponent, RemoveComponent and
        /// AssociateComponentWithBundle all look entries up with this same key format.
        /// </summary>
        private Dictionary<string, Component>   m_dicComponents;

        /// <summary>
        /// Reads m_dicInventoryCollectorData, declared further down, not m_dicComponents.
        /// SyncInventoryComponentBaseLocations iterates this snapshot.
        /// </summary>
        public ICollection<Interfaces.Applications.Objects.IInventoryComponent> InventoryCollectorEntries
        {
            get
            {
                return ConvertKeysToInterfaceList<Interfaces.Applications.Objects.IInventoryComponent, InventoryComponent>(m_dicInventoryCollectorData.Values);
            }
        }

        public ICollection<Interfaces.Applications.Objects.IComponent> Components
        {
            get
            {
                return ConvertKeysToInterfaceList<Interfaces.Applications.Objects.IComponent, Component>(m_dicComponents.Values);
            }
        }
        
        /// <summary>
        /// Platform wrappers built from the release-system table, keyed with Platform.PrimaryKeys.
        /// Bundles and components share the same instances through the association methods.
        /// </summary>
        private Dictionary<string, Platform>    m_dicPlatforms;

        public ICollection<Interfaces.Applications.Objects.IPlatform> Platforms
        {
            get
            {
                return ConvertKeysToInterfaceList<Interfaces.Applications.Objects.IPlatform, Platform>(m_dicPlatforms.Values);
            }
        }

        /// <summary>
        /// Device wrappers built from the component-info table. PopulateDeviceCollection also
        /// attaches PCI description strings to each one.
        /// </summary>
        private Dictionary<string, Device>      m_dicDevices;

        public ICollection<Interfaces.Applications.Objects.IDevice> Devices
        {
            get
            {
                return ConvertKeysToInterfaceList<Interfaces.Applications.Objects.IDevice, Device>(m_dicDevices.Values);
            }
        }

        /// <summary>
        /// Operating-system wrappers built from the release-OS table. CreateDefaultOSDataRow adds
        /// to it directly when a new bundle is created.
        /// </summary>
        private Dictionary<string, OperatingSystemData>    m_dicOperatingSystems;

        public ICollection<Interfaces.Applications.Objects.IOperatingSystem> OperatingSystems
        {
            get
            {
                return ConvertKeysToInterfaceList<Interfaces.Applications.Objects.IOperatingSystem, OperatingSystemData>(m_dicOperatingSystems.Values);
            }
        }

        /// <summary>
        /// Inventory wrappers keyed with InventoryComponent.PrimaryKeys. UpdateInventoryComponent
        /// adds to it outside of regeneration.
        /// </summary>
        private Dictionary<string, InventoryComponent> m_dicInventoryCollectorData;

        

        /// <summary>
        /// The live DataSet from which every dictionary is derived. It stays null until SetData
        /// receives a non-null set. GetData returns this same reference, so edits made through it
        /// change the repository's data directly.
        /// </summary>
        private DataSet m_dsData = null;

        public Dictionary<DataSet, Repository> DataSetMap = new Dictionary<DataSet, Repository>(); 
        

        /// <summary>
        /// Starts with empty dictionaries and no data. Catalog getters such as Name and ID return
        /// null until SetData supplies a DataSet.
        /// </summary>
        public Repository() 
        {
            InitRepo(null);
        }


        /// <summary>
        /// Keeps the passed DataSet itself, not a copy. SetData adds default primary keys to that
        /// set in place, so the caller's object is altered.
        /// </summary>
        public Repository(DataSet dsData)
        {
            InitRepo(dsData);
        }

        /// <summary>
        /// Builds from a DataSet.Copy of the other repository's data, so the two share neither rows
        /// nor wrapper objects. A source with no data gives a repository with none.
        /// </summary>
        public Repository(Repository copy)
        {
            InitRepo(copy.GetDataSetCopy());
        }



        /// <summary>
        /// Appends the '_' that BuildDictionaryKeyFromPrimaryKeys writes after every key column, so
        /// this matches a key built from a single column. For example, 'a.exe' is looked up as
        /// 'a.exe_'. It returns null when nothing matches.
        /// </summary>
        public Component FindComponentByFilename(string strName)
        {
            Component existingComponent = null;
            m_dicComponents.TryGetValue(strName + "_", out existingComponent);

            return existingComponent;
        }

        

        /// <summary>
        /// Returns false when the component is null, has no row, or its key already exists.
        /// Otherwise it merges a deep copy of the component's rows into the repository and rebuilds
        /// every wrapper through SetData.
        /// </summary>
        public bool ImportComponent(Component componentToImport)
        {
            bool success = false;
            if (componentToImport != null)
            {
                DataRow componentRow = componentToImport.GetDataRow();
                // This runs before the null check on componentRow. That is harmless, because a
                // null row makes the key an empty string, and the null check then stops the
                // import.
                string strKey = BuildDictionaryKeyFromPrimaryKeys(Component.PrimaryKeys, componentRow);
                if (componentRow != null && !m_dicComponents.ContainsKey(strKey))
                {
                    
                    // Primary keys are stripped from the source set, so no key constraint applies
                    // while GenerateDeepComponentCopy gathers the rows tied to this file name.
                    DataSet dsComponentBeingImp = componentRow.Table.DataSet;
                    PDKTableRelations.RemoveAllPrimaryKeys(ref dsComponentBeingImp);

                    string strFileName = componentToImport.FileName;
                    DataSet dsNewDataSetContent = PDKTableRelations.GenerateDeepComponentCopy(strFileName, dsComponentBeingImp);
                    
                    // The current data also loses its keys before MergeRepoDataSets combines the
                    // two sets into a new one.
                    DataSet dsExistingData = GetData();
                    PDKTableRelations.RemoveAllPrimaryKeys(ref dsExistingData);

                    DataSet dsDataMerged = RepositoryControllerUtilities.MergeRepoDataSets(dsExistingData, dsNewDataSetContent);

                    // SetData re-adds default keys to the merged set and regenerates all
                    // dictionaries. That is how the imported component appears in Components.
                    SetData(dsDataMerged);

                    // Add default primary keys back to dataset
                    PDKTableRelations.AddDefaultPrimaryKeysToDataSet(ref dsComponentBeingImp);
                    // Restores keys on the source set and on the previous data set. By now SetData
                    // has replaced the previous set with dsDataMerged as the repository's data.
                    PDKTableRelations.AddDefaultPrimaryKeysToDataSet(ref dsExistingData);

                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Replaces the stored inventory row that has invCom's key with a fresh row copied from
        /// invCom. It reuses the existing wrapper when there is one, so references held elsewhere
        /// stay valid. It does not call RegenerateObjectStructure; only this entry and its
        /// dictionary slot change.
        /// </summary>
        public void UpdateInventoryComponent(InventoryComponent invCom)
        {
            string dictionaryKey = BuildDictionaryKeyFromPrimaryKeys(Repository.InventoryComponent.PrimaryKeys, 
                                                                     invCom.GetDataRow());
            InventoryComponent existingComponent = null;
            // When an entry exists, its old row is deleted from whatever table holds it before the
            // replacement row is added. This avoids two rows with the same key.
            if (m_dicInventoryCollectorData.TryGetValue(dictionaryKey, out existingComponent))
            {
                DataRow drExistingInventoryEntry = existingComponent.GetDataRow();
                if (drExistingInventoryEntry != null)
                {
                    drExistingInventoryEntry.Table.Rows.Remove(drExistingInventoryEntry);
                }
            }

            DataRow drNewInvColRow = null;
            // Without data no new row is built. The wrapper is then rebound to a null row at the
            // end.
            if (m_dsData != null)
            {
                DataTable dtInventoryCollectorData = m_dsData.Tables[PDKTableRelations.InvColTableName];
                drNewInvColRow = dtInventoryCollectorData.NewRow();
                DataRow drNewComponentData = invCom.GetDataRow();
                if (drNewComponentData != null)
                {
                    foreach (DataColumn dcColumn in dtInventoryCollectorData.Columns)
                    {
                        // Copies value by column name for every column of the inventory table.
                        // invCom's row must have each of those columns, or the DataRow indexer
                        // throws ArgumentException.
                        drNewInvColRow[dcColumn.ColumnName] = drNewComponentData[dcColumn.ColumnName];
                    }
                    dtInventoryCollectorData.Rows.Add(drNewInvColRow);

                    // A new wrapper is created and registered only when no entry had this key. Its
                    // Repository is set here because it did not come through
                    // PopulateMemberCollection.
                    if (existingComponent == null)
                    {
                        existingComponent = new InventoryComponent();
                        m_dicInventoryCollectorData.Add(dictionaryKey, existingComponent);
                        existingComponent.Repository = this;
                    }
                    
                }
            }
            existingComponent.SetDataRow(drNewInvColRow);
            // BaseLocation is not stored in the row, so it has to be copied separately onto the
            // kept wrapper.
            existingComponent.BaseLocation = invCom.BaseLocation;
        }


        /// <summary>
        /// Imports with the bundle's original ID kept, by passing false to the overload below.
        /// </summary>
        public bool ImportBundle(Bundle bundleToImport)
        {
            return ImportBundle(bundleToImport, false);
        }

        /// <summary>
        /// Copies the bundle's rows into the repository. It optionally gives the copy a new GUID
        /// first and skips FileInfo rows whose file names are already present. It returns false
        /// only when the bundle is null or has no row; otherwise the data is merged and rebuilt
        /// through SetData.
        /// </summary>
        public bool ImportBundle(Bundle bundleToImport, bool bMakeUniqueBundleID)
        {
            bool success = false;
            if (bundleToImport != null)
            {
                DataRow bundleRow = bundleToImport.GetDataRow();
                if (bundleRow != null)
                {
                    // The old ID is read before any copy is made, so ReplaceBundleIDInDataSet
                    // knows which value to rewrite.
                    string strOldID = bundleToImport.ID;
                    DataSet dsBundleBeingImp = bundleRow.Table.DataSet;
                    PDKTableRelations.RemoveAllPrimaryKeys(ref dsBundleBeingImp);
                    
                    DataSet dsNewBundleDataSet = PDKTableRelations.GenerateDeepBundleCopy(bundleRow, dsBundleBeingImp);
                    
                    // With a new ID requested, every BundleID or ReleaseID equal to the old ID in
                    // the copied set is rewritten. For example, a copy of bundle 'B1' has its
                    // bundle row, content rows, OS rows and platform rows all moved to the fresh
                    // GUID, so the original 'B1' rows in the repository are not touched.
                    if (bMakeUniqueBundleID)
                    {
                        string strNewGuid = Guid.NewGuid().ToString();
                        ReplaceBundleIDInDataSet(ref dsNewBundleDataSet, strOldID, strNewGuid);
                    }
                    
                    DataSet dsExistingData = GetData();
                    PDKTableRelations.RemoveAllPrimaryKeys(ref dsExistingData);

                    // Runs on key-less copies. It drops any new FileInfo row whose FileName
                    // already exists in the repository, so the merge keeps the existing file rows.
                    RemoveDuplicateFilesFromDataSet(dsExistingData, ref dsNewBundleDataSet);
                    DataSet dsDataMerged = RepositoryControllerUtilities.MergeRepoDataSets(dsExistingData, dsNewBundleDataSet);

                    // SetData adds keys back to the merged set and regenerates, after which the
                    // imported bundle appears in Bundles.
                    SetData(dsDataMerged);

                    // Add default primary keys back to dataset
                    PDKTableRelations.AddDefaultPrimaryKeysToDataSet(ref dsBundleBeingImp);
                    PDKTableRelations.AddDefaultPrimaryKeysToDataSet(ref dsExistingData);
                    success = true;
                }
            }

            return success;
        }

        /// <summary>
        /// Removes duplicate rows from dsNewBundleDataSet if there are corresponding like rows in dsData.
        /// Checks for duplication based on primary key values.
        /// </summary>
        /// <param name="dsData"></param>
        /// <param name="dsNewBundleDataSet"></param>
        private void RemoveDuplicateFilesFromDataSet(DataSet dsData, ref DataSet dsNewBundleDataSet)
        {
            // Compares by FileName only, not by all key columns.
            DataTable dtExistingFileInfo = dsData.Tables[PDKTableRelations.FileInfoTableName];
            DataTable dtNewFileInfo = dsNewBundleDataSet.Tables[PDKTableRelations.FileInfoTableName];
            // Iterates from the last row down, so removing row i does not shift the rows still to
            // be visited.
            for (int i = dtNewFileInfo.Rows.Count - 1; i >= 0; i--)
            {
                DataRow currentNewFileInfoRow = dtNewFileInfo.Rows[i];
                // Doubles each single quote, as DataTable.Select expression syntax needs. For
                // example, the name O'Brien.sys becomes the filter FileName='O''Brien.sys'.
                DataRow[] existingRowSubset = dtExistingFileInfo.Select("FileName='" + currentNewFileInfoRow["FileName"].ToString().Replace("'", "''") + "'");
                if (existingRowSubset.Length > 0)
                {
                    dtNewFileInfo.Rows.Remove(currentNewFileInfoRow);
                }
            }
        }

        /// <summary>
        /// Walks every row of every table in dsData. It rewrites the BundleID and ReleaseID cells
        /// whose string form equals the old ID exactly. Tables without those columns are left
        /// alone. BundleImpl.UpdateID relies on this to move a bundle and its related rows to a new
        /// ID in one pass.
        /// </summary>
        private static void ReplaceBundleIDInDataSet(ref DataSet dsData, string strOldBundleID, string strNewBundleID)
        {
            foreach (DataTable dtDataTable in dsData.Tables)
            {
                foreach (DataRow drRow in dtDataTable.Rows)
                {
                    if (dtDataTable.Columns.Contains("BundleID") && drRow["BundleID"].ToString().Equals(strOldBundleID))
                    {
                        drRow["BundleID"] = strNewBundleID;
                    }
                    if (dtDataTable.Columns.Contains("ReleaseID") && drRow["ReleaseID"].ToString().Equals(strOldBundleID))
                    {
                        drRow["ReleaseID"] = strNewBundleID;
                    }
                }
            }
        }

        /// <summary>
        /// Gives every inventory wrapper the repository's BaseLocation. When that is empty, it uses
        /// the folder of the catalog Location instead. For example, Location C:\repo\catalog.xml
        /// gives C:\repo. When both are empty, the wrappers keep their current value.
        /// </summary>
        public void SyncInventoryComponentBaseLocations()
        {
            foreach (var invComponentAsInterface in InventoryCollectorEntries)
            {
                InventoryComponent invComponent = invComponentAsInterface as InventoryComponent;
                if (invComponent != null)
                {
                    // BaseLocation is read once per entry through the catalog getters. It is null
                    // when there is no data, and IsNullOrEmpty treats that like an empty string.
                    if (string.IsNullOrEmpty(BaseLocation))
                    {
                        string strRepoPath = Location;
                        if (!string.IsNullOrEmpty(strRepoPath))
                        {
                            string strRepoFolderPath = System.IO.Path.GetDirectoryName(strRepoPath);
                            invComponent.BaseLocation = strRepoFolderPath;
                        }
                    }
                    else
                    {
                        invComponent.BaseLocation = BaseLocation;
                    }
                }
            }
        }

        /// <summary>
        /// Remove a Component from the Repository
        /// </summary>
        public bool RemoveComponent(ref Component componentToRemove)
        {
            bool success = false;
            if (componentToRemove != null)
            {
                DataRow componentRow = componentToRemove.GetDataRow();
                string strKey = BuildDictionaryKeyFromPrimaryKeys(Component.PrimaryKeys, componentRow);
                Component repoComponent = null;
                if (!string.IsNullOrEmpty(strKey) && m_dicComponents.TryGetValue(strKey, out repoComponent) && repoComponent == componentToRemove )
                {
                    m_dicComponents.Remove(strKey);
                    componentToRemove.Repository = null;
                    // The bundle list is copied first, because each DisassociateComponent call
                    // calls back into the component's DisassociateBundle while this loop is
                    // running.
                    List<Interfaces.Applications.Objects.IBundle> lstRemovedBundles = new List<Interfaces.Applications.Objects.IBundle>(componentToRemove.Bundles);
                    foreach (Interfaces.Applications.Objects.IBundle bundle in lstRemovedBundles)
                    {
                        ((RepositoryController.Objects.Repository.BundleImpl)bundle).DisassociateComponent(componentToRemove);
                    }

                    {
                        DataSet dsCurrent = GetData();
                        {
                            DataTable dtFileInfo = dsCurrent.Tables[PDKTableRelations.FileInfoTableName];
                            // The FileInfo row is deleted last, after its key has been read and
                            // the bundles have been unlinked by file name.
                            dtFileInfo.Rows.Remove(componentRow);
                            componentToRemove = null;
                        }
                    }
                    success = true;
                }
            }
            return success;
        }

        /// <summary>
        /// Remove a Bundle from the Repository
        /// </summary>
        public void RemoveBundle(ref Bundle bundleToRemove)
        {
            if (bundleToRemove != null)
            {
                DataRow bundleRow = bundleToRemove.GetDataRow();
                string strKey = BuildDictionaryKeyFromPrimaryKeys(BundleImpl.PrimaryKeys, bundleRow);
                BundleImpl repoBundle = null;
                if (!string.IsNullOrEmpty(strKey) && m_dicBundles.TryGetValue(strKey, out repoBundle) && repoBundle == bundleToRemove)
                {
                    m_dicBundles.Remove(strKey);
                    bundleToRemove.Repository = null;
                    DataSet dsCurrent = GetData();

                    foreach (Component component in bundleToRemove.Components)
                    {
                        component.DisassociateBundle(bundleToRemove);
                    }

                    {
                        DataTable dtBundle = dsCurrent.Tables[PDKTableRelations.BundlesTableName];
                        dtBundle.Rows.Remove(bundleRow);
                        // The wrapper's row is cleared here, while the caller's variable is left
                        // unchanged.
                        bundleToRemove.SetDataRow(null);
                    }
                }

            }
        }

        /// <summary>
        /// The dictionaries must exist before SetData runs, because RegenerateObjectStructure
        /// enumerates and fills them.
        /// </summary>
        private void InitRepo(DataSet dsData)
        {
            m_dicBundles = new Dictionary<string, BundleImpl>();
            m_dicComponents = new Dictionary<string, Component>();
            m_dicPlatforms = new Dictionary<string, Platform>();
            m_dicDevices = new Dictionary<string, Device>();
            m_dicOperatingSystems = new Dictionary<string, OperatingSystemData>();
            m_dicInventoryCollectorData = new Dictionary<string, InventoryComponent>();

            SetData(dsData);
        }


        /// <summary>
        /// Returns null when there is no data. It returns "none" when the catalog-info table is
        /// missing or has no row or name column. Otherwise it returns the name from the first
        /// catalog row.
        /// </summary>
        public string Name
        {
            get
            {
                DataSet ds = GetData();
                if (ds == null)
                {
                    return null;
                }

                    if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                    {
                        DataTable dtCatalogInfo = ds.Tables[PDKTableRelations.CatalogInfoTableName];
                        if (dtCatalogInfo.Rows.Count > 0 && dtCatalogInfo.Columns.Contains("name"))
                        {
                            return dtCatalogInfo.Rows[0]["name"].ToString();
                        }
                        else
                        {
                            return "none";
                        }
                    }
                    else
                    {
                        return "none";
                    }
                
            }
            set
            {
                DataSet ds = GetData();
                    // Passes the value and the current set to PDKUtilities.SetCatalogName. No null
                    // check is made here.
                    PDKUtilities.SetCatalogName(value, ds);
            }
        }

        /// <summary>
        /// Returns null with no data, and "" when the catalog-info table is missing or
        /// PDKUtilities.GetBaseLocation gives null. SyncInventoryComponentBaseLocations uses the
        /// empty case to fall back to Location.
        /// </summary>
        public string BaseLocation
        {
            get 
            { 
                DataSet ds = GetData();
                if (ds == null)
                {
                    return null;
                }

                if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                {
                    string BaseLocation = PDKUtilities.GetBaseLocation(ds);
                    if (BaseLocation != null)
                    {
                        return BaseLocation;
                    }
                    else
                    {
                        return "";
                    }
                    
                }
                else
                {
                    return "";
                }
            }
            set
            {
                DataSet ds = GetData();
                PDKUtilities.SetBaseLocation(value, ds);
            }
        }

        /// <summary>
        /// Uses three different fallbacks: null with no data, "unknown" when the table exists but
        /// lacks a row or DateTime column, and "" when the catalog-info table is absent.
        /// </summary>
        public string DateTime
        {
            get
            {
                DataSet ds = GetData();
                if (ds == null)
                {
                    return null;
                }

                    if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                    {
                        DataTable dtCatalogInfo = ds.Tables[PDKTableRelations.CatalogInfoTableName];
                        string strColumnName = "DateTime";
                        if (dtCatalogInfo.Rows.Count > 0 && dtCatalogInfo.Columns.Contains(strColumnName))
                        {
                            return dtCatalogInfo.Rows[0][strColumnName].ToString();
                        }
                        else
                        {
                            return "unknown";
                        }
                    }
                    else
                    {
                        return "";
                    }
                
            }
        }

        /// <summary>
        /// Returns the catalog ID from PDKUtilities.GetCatalogID. It is null with no data and ""
        /// when the table or the ID is missing.
        /// </summary>
        public string ID
        {
            get
            {
                DataSet ds = GetData();
                if (ds == null)
                {
                    return null;
                }

                    if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                    {
                        string catalogID = PDKUtilities.GetCatalogID(ds);
                        if (catalogID != null)
                        {
                            return catalogID;
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                
            }
        }

        /// <summary>
        /// Returns the catalog URI, or "" when the catalog-info table or the URI is missing, and
        /// null with no data. SyncInventoryComponentBaseLocations takes its folder from this value.
        /// </summary>
        public string Location
        {
            get
            {
                DataSet ds = GetData();
                if (ds == null)
                {
                    return null;
                }
                    if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                    {
                        string catalogURI = PDKUtilities.GetCatalogURI(ds);
                        if (catalogURI != null)
                        {
                            return catalogURI;
                        }
                        else
                        {
                            return "";
                        }
                    }
                    else
                    {
                        return "";
                    }
                
            }
            set
            {
                    // Writes straight to m_dsData instead of going through GetData; both refer to
                    // the same set.
                    PDKUtilities.SetCatalogURI(value, m_dsData);
            }
        }

        /// <summary>
        /// Reads Description from the first catalog row. The catch turns a missing row or missing
        /// column into an empty string instead of an exception.
        /// </summary>
        public string Description
        {
            get
            {
                DataSet ds = GetData();
                if (ds == null)
                {
                    return null;
                }
                    if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                    {
                        string strCatalogDescription = "";
                        try
                        {
                            strCatalogDescription = ds.Tables[PDKTableRelations.CatalogInfoTableName].Rows[0]["Description"].ToString();
                        }
                        catch (Exception)
                        {
                            strCatalogDescription = "";
                        }

                        return strCatalogDescription;
                    }
                    else
                    {
                        return "";
                    }

                
            }
            // Writes Description into the first catalog row. When there is no data, no catalog
            // table, no row or no such column, it returns quietly and the value is not stored.
            set
            {
                DataSet ds = GetData();
                if (ds == null)
                {
                    return;
                }

                    if (ds.Tables.Contains(PDKTableRelations.CatalogInfoTableName))
                    {
                        try
                        {
                            ds.Tables[PDKTableRelations.CatalogInfoTableName].Rows[0]["Description"] = value;
                        }
                        catch (Exception )
                        {
                        }
                    }

                
            }
        }

        /// <summary>
        /// DataSet.Copy duplicates schema and rows, so changes to the result do not reach the
        /// repository. It returns null when there is no data.
        /// </summary>
        public DataSet GetDataSetCopy()
        {
            DataSet dataSetCopy = GetData();
            DataSet returnValue = null;
            if (dataSetCopy != null)
            {
                returnValue = dataSetCopy.Copy();
            }
            return returnValue;
        }

        /// <summary>
        /// Replaces the data and rebuilds every wrapper and link from it. A null set empties all
        /// dictionaries through PopulateMemberCollection.
        /// </summary>
        public void SetData(DataSet dsData)
        {
            // Serializes SetData calls against each other, so two regenerations do not fill the
            // dictionaries at the same time.
            lock (this)
            {
                if (dsData != null)
                {
                    // Force the new primary keys into the dataset, overwriting any that the user may have potentially added
                    PDKTableRelations.AddDefaultPrimaryKeysToDataSet(ref dsData);
                }
                m_dsData = dsData;
                RegenerateObjectStructure();
            }
        }

        /// <summary>
        /// The order matters. Old bundle and component links are invalidated first, then every
        /// dictionary is refilled, and only then are links rebuilt, because the association methods
        /// look up platforms, devices, OSes and components in the refilled dictionaries.
        /// </summary>
        private void RegenerateObjectStructure()
        {
            RemoveTopLevelAssociations();

            PopulateRepoLevelCollections();
            BuildRepoDataAssociations();
        }

        /// <summary>
        /// Invalidates the wrappers themselves; BundleImpl's DoInvalidate clears its OS, platform
        /// and component lists. The dictionaries are left filled so that PopulateMemberCollection
        /// can reuse the same instances.
        /// </summary>
        private void RemoveTopLevelAssociations()
        {
            foreach (BundleImpl bundle in m_dicBundles.Values)
            {
                bundle.Invalidate();
            }

            foreach (Component component in m_dicComponents.Values)
            {
                component.Invalidate();
            }
        }

        /// <summary>
        /// Components are linked to devices, OSes and platforms before bundles are processed. The
        /// bundle step then links bundles and components in both directions.
        /// </summary>
        private void BuildRepoDataAssociations()
        {
            BuildAdditionalComponentAssociations();
            BuildAdditionalBundleAssociations();
        }

        private void BuildAdditionalComponentAssociations()
        {
            Component componentParam;
            foreach (Component component in m_dicComponents.Values)
            {
                // A foreach iteration variable cannot be passed by ref in C#, so each component is
                // first copied into a local.
                componentParam = component;
                AssociateDevicesWithComponent(ref componentParam);
                AssociateOperatingSystemsWithComponent(ref componentParam);
                AssociatePlatformsWithComponent(ref componentParam);
            }
        }



        private void BuildAdditionalBundleAssociations()
        {
            BundleImpl bundleFromInterface;

            foreach (Bundle bundle in m_dicBundles.Values)
            {
                // Every value in m_dicBundles is a BundleImpl, so this cast succeeds. The local is
                // needed for the ref arguments below.
                bundleFromInterface = bundle as BundleImpl;
                AssociateOperatingSystemWithBundle(ref bundleFromInterface);
                AssociateComponentWithBundle(ref bundleFromInterface);
                AssociatePlatformsWithBundle(ref bundleFromInterface);
            }
        }

        /// <summary>
        /// Makes the bundle's component links match its bundle-contents rows. Every row that names
        /// a file gets a two-way link to that file's component. Components still listed that no row
        /// names are unlinked.
        /// </summary>
        private void AssociateComponentWithBundle(ref BundleImpl bundleParam)
        {
            if (bundleParam == null)
            {
                throw new ArgumentNullException("bundleParam");
            }
            // A snapshot of the bundle's current components. Whatever is not matched by a contents
            // row stays in this list and is unlinked at the end.
            List<Interfaces.Applications.Objects.IComponent> lstComponentsBeingRemoved = new List<Interfaces.Applications.Objects.IComponent>(bundleParam.Components);
            DataRow drBundle = bundleParam.GetDataRow();
            DataSet dsData = drBundle.Table.DataSet;
            string strBundleID = drBundle["BundleID"].ToString();

            DataTable dtBundleContents = dsData.Tables[PDKTableRelations.BundleContentsTableName];
            DataTable dtFileInfo = dsData.Tables[PDKTableRelations.FileInfoTableName];
            DataRow[] drBundleContentsEntries = dtBundleContents.Select("BundleID='" + strBundleID + "'");
            foreach (DataRow drContentsEntry in drBundleContentsEntries)
            {
                string strFileName = drContentsEntry["FileName"].ToString();
                // Rows.Find needs a primary key on the FileInfo table; without one it throws
                // MissingPrimaryKeyException. When the file is absent, Find returns null, the key
                // becomes "", and the lookup below fails.
                DataRow drFileInfoForContentsEntry = dtFileInfo.Rows.Find(strFileName);
                string strKey = BuildDictionaryKeyFromPrimaryKeys(Component.PrimaryKeys, drFileInfoForContentsEntry);
                Component componentEntry = null;
                m_dicComponents.TryGetValue(strKey, out componentEntry);
                if (componentEntry == null)
                {
                    // A contents row that names a file with no component wrapper stops the whole
                    // regeneration with this exception.
                    throw new Exception("No component found corresponding to bundle content entry");
                }
                lstComponentsBeingRemoved.Remove(componentEntry);
                bundleParam.AssociateComponent(componentEntry);
                componentEntry.AssociateBundle(bundleParam);
            }

            // DisassociateComponent also deletes the bundle-contents row for each leftover
            // component, if one exists.
            foreach (var componentBeingRemoved in lstComponentsBeingRemoved)
            {
                bundleParam.DisassociateComponent(componentBeingRemoved);
            }

            
        }

        /// <summary>
        /// Links the bundle to every platform row whose ReleaseID equals the bundle ID. It reads
        /// m_dsData directly, while the neighbouring methods read the data set of the bundle's own
        /// row.
        /// </summary>
        private void AssociatePlatformsWithBundle(ref BundleImpl bundleParam)
        {
            DataTable dtPlatforms = m_dsData.Tables[PDKTableRelations.ReleaseSystemTableName];
            DataRow[] drPlatforms = dtPlatforms.Select("ReleaseID='" + bundleParam.ID + "'");
            foreach (DataRow drPlatform in drPlatforms)
            {
                string strKey = BuildDictionaryKeyFromPrimaryKeys(Platform.PrimaryKeys, drPlatform);
                Platform platformEntry = null;
                m_dicPlatforms.TryGetValue(strKey, out platformEntry);
                // PopulatePlatformCollection reads the same table, so the entry is normally found
                // and only rebound. A missing one gets a new wrapper here.
                if (platformEntry == null)
                {
                    platformEntry = new Platform(drPlatform);
                    m_dicPlatforms.Add(strKey, platformEntry);
                }
                else
                {
                    platformEntry.SetDataRow(drPlatform);
                }

                bundleParam.AssociatePlatform(platformEntry);
            }
        }

        /// <summary>
        /// Links the bundle to every release-OS row with its ReleaseID. A row not already in
        /// m_dicOperatingSystems gets a new wrapper and is added; a found one is rebound to the
        /// row.
        /// </summary>
        private void AssociateOperatingSystemWithBundle(ref BundleImpl repoBundle)
        {
            if (repoBundle != null)
            {
                DataRow drBundle = repoBundle.GetDataRow();
                DataSet dsData = drBundle.Table.DataSet;
                string strBundleID = repoBundle.ID;

                DataTable dtReleaseOses = dsData.Tables[PDKTableRelations.ReleaseOSesTableName];
                DataRow[] drReleaseOses = dtReleaseOses.Select("ReleaseID='" + strBundleID + "'");
                foreach (DataRow drReleaseOs in drReleaseOses)
                {
                    string strKey = BuildDictionaryKeyFromPrimaryKeys(OperatingSystemData.PrimaryKeys, drReleaseOs);
                    OperatingSystemData operatingSystemEntry = null;
                    m_dicOperatingSystems.TryGetValue(strKey, out operatingSystemEntry);
                    if (operatingSystemEntry == null)
                    {
                        operatingSystemEntry = new OperatingSystemData(drReleaseOs);
                        m_dicOperatingSystems.Add(strKey, operatingSystemEntry);
                    }
                    else
                    {
                        operatingSystemEntry.SetDataRow(drReleaseOs);
                    }

                    repoBundle.AssociateOperatingSystem(operatingSystemEntry);
                }
            }
        }

        /// <summary>
        /// Finds the release-component rows that share the component's ReleaseID. For each
        /// DeviceGenID it takes the first matching component-info row as the device. IDs with no
        /// such row are skipped.
        /// </summary>
        private void AssociateDevicesWithComponent(ref Component componentParam)
        {
            DataRow drComponent = componentParam.GetDataRow();
            DataSet dsData = drComponent.Table.DataSet;
            DataTable dtComponentInfo = dsData.Tables[PDKTableRelations.ComponentInfoTableName];
            DataTable dtComponentRelease = dsData.Tables[PDKTableRelations.ReleaseComponentsTableName];
            string strReleaseID = drComponent["ReleaseID"].ToString();
            DataRow[] drComponentReleases = dtComponentRelease.Select("ReleaseID='" + strReleaseID + "'");

            foreach (DataRow drComponentRelease in drComponentReleases)
            {
                string strDeviceGenID = drComponentRelease["DeviceGenID"].ToString();
                DataRow[] drDataForDevices = dtComponentInfo.Select("DeviceGenID='" + strDeviceGenID + "'");
                if (drDataForDevices.Length > 0)
                {
                    // Only the first of several matching rows is used, both for the key and for
                    // the wrapper's row.
                    string strKey = BuildDictionaryKeyFromPrimaryKeys(Device.PrimaryKeys, drDataForDevices[0]);
                    Device deviceEntry = null;
                    m_dicDevices.TryGetValue(strKey, out deviceEntry);
                    if (deviceEntry == null)
                    {
                        deviceEntry = new Device(drDataForDevices[0]);
                        m_dicDevices.Add(strKey, deviceEntry);
                    }
                    else
                    {
                        deviceEntry.SetDataRow(drDataForDevices[0]);
                    }
                    componentParam.AssociateDevice(deviceEntry);
                }
            }
        }

        /// <summary>
        /// Links a component to each release-OS row whose ReleaseID equals the component's. A null
        /// component is skipped; the other two component association methods do not check for null.
        /// </summary>
        private void AssociateOperatingSystemsWithComponent(ref Component repoComponent)
        {
            
            if (repoComponent != null)
            {
                DataRow drComponent = repoComponent.GetDataRow();
                DataSet dsData = drComponent.Table.DataSet;
                string strReleaseID = drComponent["ReleaseID"].ToString();

                DataTable dtReleaseOses = dsData.Tables[PDKTableRelations.ReleaseOSesTableName];
                DataRow[] drReleaseOses = dtReleaseOses.Select("ReleaseID='" + strReleaseID + "'");
                foreach (DataRow drReleaseOs in drReleaseOses)
                {
                    string strKey = BuildDictionaryKeyFromPrimaryKeys(OperatingSystemData.PrimaryKeys, drReleaseOs);
                    OperatingSystemData operatingSystemEntry = null;
                    m_dicOperatingSystems.TryGetValue(strKey, out operatingSystemEntry);
                    if (operatingSystemEntry == null)
                    {
                        operatingSystemEntry = new OperatingSystemData(drReleaseOs);
                        m_dicOperatingSystems.Add(strKey, operatingSystemEntry);
                    }
                    else
                    {
                        operatingSystemEntry.SetDataRow(drReleaseOs);
                    }
                    repoComponent.AssociateOperatingSystem(operatingSystemEntry);
                }
            }
        }

        /// <summary>
        /// Links a component to every platform row with its ReleaseID. New wrappers are created for
        /// rows not yet in m_dicPlatforms.
        /// </summary>
        private void AssociatePlatformsWithComponent(ref Component repoComponent)
        {
            DataRow drComponent = repoComponent.GetDataRow();
            DataSet dsData = drComponent.Table.DataSet;
            string strReleaseID = drComponent["ReleaseID"].ToString();

            DataTable dtPlatforms = dsData.Tables[PDKTableRelations.ReleaseSystemTableName];
            DataRow[] drPlatforms = dtPlatforms.Select("ReleaseID='" + strReleaseID + "'");
            foreach (DataRow drPlatform in drPlatforms)
            {
                string strKey = BuildDictionaryKeyFromPrimaryKeys(Platform.PrimaryKeys, drPlatform);
                Platform platformEntry = null;
                m_dicPlatforms.TryGetValue(strKey, out platformEntry);
                if (platformEntry == null)
                {
                    platformEntry = new Platform(drPlatform);
                    m_dicPlatforms.Add(strKey, platformEntry);
                }
                else
                {
                    platformEntry.SetDataRow(drPlatform);
                }
                repoComponent.AssociatePlatform(platformEntry);
            }
        }

        /// <summary>
        /// Inventory, platforms, devices and OSes are filled before components and bundles, and all
        /// six dictionaries are full before BuildRepoDataAssociations runs.
        /// </summary>
        private void PopulateRepoLevelCollections()
        {
            PopulateInventoryCollectorDataCollection();
            PopulatePlatformCollection();
            PopulateDeviceCollection();
            PopulateOperatingSystemCollection();
            PopulateComponentCollection();
            PopulateBundleCollection();
        }

        private void PopulateInventoryCollectorDataCollection()
        {
            PopulateMemberCollection<InventoryComponent>(ref m_dicInventoryCollectorData, PDKTableRelations.InvColTableName, InventoryComponent.PrimaryKeys);
        }

        private void PopulateBundleCollection()
        {
            PopulateMemberCollection<BundleImpl>(ref m_dicBundles, PDKTableRelations.BundlesTableName, BundleImpl.PrimaryKeys);
        }

        /// <summary>
        /// Syncs one dictionary with one table. A row whose key exists reuses that wrapper and
        /// rebinds its row. A new key gets a new T with Repository set to this. Keys that no row
        /// produced are invalidated and removed. For example, if the dictionary holds A_ and B_ and
        /// the table has B and C, then B is rebound, C is created, and A is dropped. A missing
        /// table or null data removes every entry.
        /// </summary>
        private void PopulateMemberCollection<T>(ref Dictionary<string, T> memberCollection, string strTableName, string[] strArrPrimaryKeys) where T : DataRowWrapper, new()
        {
            DataSet dataSetCopy = GetData();
            List<string> currentKeys = new List<string>(memberCollection.Keys);

            if (dataSetCopy != null)
            {
                DataTable dtMember = dataSetCopy.Tables[strTableName];
                if (dtMember != null)
                {
                    foreach (DataRow drMember in dtMember.Rows)
                    {
                        string strKey = BuildDictionaryKeyFromPrimaryKeys(strArrPrimaryKeys, drMember);

                        T currentEntry;
                        if (!memberCollection.TryGetValue(strKey, out currentEntry))
                        {
                            currentEntry = new T();
                            currentEntry.Repository = this;
                            memberCollection.Add(strKey, currentEntry);
                        }
                        // When two rows build the same key, both rebind the same wrapper, and the
                        // later row wins.
                        currentEntry.SetDataRow(drMember);
                        currentKeys.Remove(strKey);
                    }
                }
            }

            foreach (string strKey in currentKeys)
            {
                T memberFromDict;
                if (memberCollection.TryGetValue(strKey, out memberFromDict))
                {
                    memberFromDict.Invalidate();

                    memberCollection.Remove(strKey);
                }
            }
        }

        private void PopulateComponentCollection()
        {            
            PopulateMemberCollection<Component>(ref m_dicComponents, PDKTableRelations.FileInfoTableName, Component.PrimaryKeys);
        }

        private void PopulatePlatformCollection()
        {
            PopulateMemberCollection<Platform>(ref m_dicPlatforms, PDKTableRelations.ReleaseSystemTableName, Platform.PrimaryKeys);
        }

        /// <summary>
        /// After the device dictionary is refilled, each device's PCI strings are cleared and
        /// rebuilt from the PCI table rows that carry its DeviceGenId. Every device gets a fresh
        /// list on each regeneration.
        /// </summary>
        private void PopulateDeviceCollection()
        {
            PopulateMemberCollection<Device>(ref m_dicDevices, PDKTableRelations.ComponentInfoTableName, Device.PrimaryKeys);
            DataSet ds = GetData();
            foreach (var device in m_dicDevices.Values)
            {
                device.ClearPCIInfo();
                DataTable dtDevicePCI = ds.Tables[PDKTableRelations.PCIDataTableName];
                DataRow[] drPCILines = dtDevicePCI.Select("DeviceGenId='" + device.ID + "'");

                foreach (DataRow drPCILine in drPCILines)
                {
                    string strDeviceId = "deviceID=" + drPCILine["PCIDeviceID"].ToString();
                    string strVendorId = "vendorID=" + drPCILine["PCIVendorID"].ToString();
                    string strSubsystemId = drPCILine["PCISubsystemID"].ToString();
                    string strSubsystemVendorId = drPCILine["PCISubsystemVendorID"].ToString();
                    // Empty subsystem IDs become the wildcard '*'. For example, device 00AA,
                    // vendor 00BB and no subsystem values give "deviceID=00AA vendorID=00BB
                    // subDeviceID=* subVendorID=*".
                    if (string.IsNullOrEmpty(strSubsystemId))
                    {
                        strSubsystemId = "*";
                    }
                    strSubsystemId = "subDeviceID=" + strSubsystemId;
                    if (string.IsNullOrEmpty(strSubsystemVendorId))
                    {
                        strSubsystemVendorId = "*";
                    }
                    strSubsystemVendorId = "subVendorID=" + strSubsystemVendorId;
                    device.AddPCIInfo(String.Join(" ", new String[] { strDeviceId, strVendorId, strSubsystemId, strSubsystemVendorId}));
                }
            }
        }

        private void PopulateOperatingSystemCollection()
        {
            PopulateMemberCollection<OperatingSystemData>(ref m_dicOperatingSystems, PDKTableRelations.ReleaseOSesTableName, OperatingSystemData.PrimaryKeys);
        }

        /// <summary>
        /// Joins each key column's value, each followed by '_'. For example, the columns
        /// {ReleaseID, OSCode} with values R1 and WIN give "R1_WIN_". A null row, or one that
        /// throws RowNotInTableException, gives "". A column missing from the row's table is not
        /// caught, and the DataRow indexer throws.
        /// </summary>
        private static string BuildDictionaryKeyFromPrimaryKeys(string[] strArrPrimaryKeys, DataRow drRow)
        {
            string returnValue = string.Empty;
            if (drRow != null)
            {
                try
                {
                    StringBuilder sbPrimaryKey = new StringBuilder();

                    string strDelimiter = "_";
                    foreach (string strColumnName in strArrPrimaryKeys)
                    {
                        sbPrimaryKey.Append(drRow[strColumnName].ToString());
                        sbPrimaryKey.Append(strDelimiter);
                    }

                    returnValue = sbPrimaryKey.ToString();
                }
                catch (RowNotInTableException)
                {
                }
            }
            return returnValue;
        }

        /// <summary>
        /// Adds a bundle row with a new GUID as both BundleID and BIOSID. It also adds default OS
        /// rows for the OS type and registers the wrappers directly instead of regenerating. The
        /// result comes back through the ref parameter. With no data, nothing is added and bundle
        /// is left as it was.
        /// </summary>
        public void CreateNewBundle(string strOSType, ref Bundle bundle)
        {
            DataSet ds = GetData();
            PDKTableRelations.RemoveAllPrimaryKeys(ref ds);

            if (ds != null)
            {
                // Bundle tables are added only when the Bundles table itself is absent.
                if (!ds.Tables.Contains(PDKTableRelations.BundlesTableName))
                {
                    PDKTableRelations.AddDefaultBundleTablesToDataSet(ref ds);
                }
                
                DataTable dtBundles = ds.Tables[PDKTableRelations.BundlesTableName];
                DataRow drBundleRow = dtBundles.NewRow();
                
                string newGuid = Guid.NewGuid().ToString();
                drBundleRow["BundleID"] = newGuid;

                // We'll also need to seed the BIOS ID with this GUID... at least for now.  This may need to change,
                // but for now we don't have an appropriate UI to prompt for this and put the right value in.
                drBundleRow["BIOSID"] = newGuid;

                // Used to be set to RDB...  now set to either WIN or LIN
                drBundleRow["OS"] = strOSType;
                drBundleRow["dateTime"] = PDKUtilities.GetPdkFormattedCurrentTime();
                // The path separator follows the bundle OS. For example, with GUID g a Windows
                // bundle gets sysman\g.xml and any other type gets sysman/g.xml.
                if (strOSType.Equals(PDKBundles.WindowsBundle))
                {
                    drBundleRow["path"] = "sysman\\" + newGuid + ".xml";
                }
                else
                {
                    drBundleRow["path"] = "sysman/" + newGuid + ".xml";
                }

                dtBundles.Rows.Add(drBundleRow);

                BundleImpl newEntry = new BundleImpl(drBundleRow);
                bundle = newEntry;

                string strKey = BuildDictionaryKeyFromPrimaryKeys(BundleImpl.PrimaryKeys, drBundleRow);
                // Dictionary.Add throws if the key already exists; a fresh GUID in the key keeps
                // it unique in practice.
                m_dicBundles.Add(strKey, newEntry);

                // Add the generic OS entries
                if (strOSType.Equals(PDKBundles.WindowsBundle))
                {
                    AddGenericWindowsOSReference(ref newEntry);
                }
                else
                {
                    AddGenericLinuxOSReference(ref newEntry);
                }
                // finally, mark the new object as associated with this repository by the repository member
                newEntry.Repository = this;
                // Default keys are put back on the set whose keys were removed at the start of
                // this method.
                PDKTableRelations.AddDefaultPrimaryKeysToDataSet(ref ds);
            }
        }

        /// <summary>
        /// Adds one OS row with code WIN for the new bundle, using the bundle row's data set. It
        /// also creates the OS tables if that set lacks the release-OS table.
        /// </summary>
        private void AddGenericWindowsOSReference(ref BundleImpl newBundle)
        {

            DataRow drBundle = newBundle.GetDataRow();
            DataSet ds = drBundle.Table.DataSet;
            if (ds == null)
            {
                return;
            }
            if (!ds.Tables.Contains(PDKTableRelations.ReleaseOSesTableName))
            {
                PDKTableRelations.AddDefaultBundleTablesToDataSet(ref ds);
            }

            string strReleaseID = drBundle["BundleID"].ToString();

            CreateDefaultOSDataRow(newBundle, ref ds, strReleaseID, "WIN", "Microsoft Windows", "Microsoft");
            
        }

        /// <summary>
        /// Adds four default OS rows with code LIN for the new bundle, using the bundle row's data
        /// set. It also creates the OS tables if they are missing.
        /// </summary>
        private void AddGenericLinuxOSReference(ref BundleImpl newBundle)
        {

            DataRow drBundle = newBundle.GetDataRow();
            DataSet ds = drBundle.Table.DataSet;
            if (ds == null)
            {
                return;
            }
            if (!ds.Tables.Contains(PDKTableRelations.ReleaseOSesTableName))
            {
                PDKTableRelations.AddDefaultBundleTablesToDataSet(ref ds);
            }

            string strReleaseID = drBundle["BundleID"].ToString();

            CreateDefaultOSDataRow(newBundle, ref ds, strReleaseID, "LIN", "Red Hat Linux", "Red Hat");
            CreateDefaultOSDataRow(newBundle, ref ds, strReleaseID, "LIN", "Embedded Linux", "Torritix");
            CreateDefaultOSDataRow(newBundle, ref ds, strReleaseID, "LIN", "VMware ESX Server", "VMware");
            CreateDefaultOSDataRow(newBundle, ref ds, strReleaseID, "LIN", "SuSE Linux", "Novell");
        }

        /// <summary>
        /// Builds one release-OS row with an empty MajorVersion and adds it to the table. It then
        /// wraps it, registers it in m_dicOperatingSystems and links it to the bundle.
        /// Dictionary.Add throws if a row with the same key was already registered.
        /// </summary>
        private void CreateDefaultOSDataRow(BundleImpl newBundle, ref DataSet dsData, string strBundleID, string strOSCode, string strOSDescription, string strOSVendor)
        {
            DataTable dtOSes = dsData.Tables[PDKTableRelations.ReleaseOSesTableName];
            DataRow osDataRow = dtOSes.NewRow();
            TableOperations.AddValueToDataRow(ref osDataRow, "ReleaseID", strBundleID);
            TableOperations.AddValueToDataRow(ref osDataRow, "OSCode", strOSCode);
            TableOperations.AddValueToDataRow(ref osDataRow, "OSDescription", strOSDescription);
            TableOperations.AddValueToDataRow(ref osDataRow, "OSVendor", strOSVendor);
            TableOperations.AddValueToDataRow(ref osDataRow, "MajorVersion", "");

            dtOSes.Rows.Add(osDataRow);
            OperatingSystemData osData = new OperatingSystemData(osDataRow);

            string strKey = BuildDictionaryKeyFromPrimaryKeys(OperatingSystemData.PrimaryKeys, osDataRow);
            m_dicOperatingSystems.Add(strKey, osData);
            newBundle.AssociateOperatingSystem(osData);
            osData.Repository = this;
        }

        /// <summary>
        /// Returns the live set, not a copy; GetDataSetCopy is the copying version.
        /// </summary>
        private DataSet GetData()
        {
            return m_dsData;
        }



        /// <summary>
        /// The concrete Bundle that the repository stores. It keeps in-memory lists of linked OSes,
        /// platforms and components, which RegenerateObjectStructure rebuilds. Its add and remove
        /// methods edit the link tables in the repository's data set and then ask the repository to
        /// regenerate.
        /// </summary>
        private class BundleImpl : Bundle
        {
            /// <summary>
            /// Callback that writes a source row into a target table for this bundle. It is either
            /// CreateUniqueAssociation or CreateAssociatedOperatingSystemEntry.
            /// </summary>
            private delegate void SubDataRowWrapperCreationDelegate(string strTableName, DataRow drRow);

            public BundleImpl()
            {
                Init(null);
            }

            public BundleImpl(DataRow drBundleRow)
            {
                Init(drBundleRow);
            }

            /// <summary>
            /// Binds the row first, then creates the three empty link lists that DoInvalidate later
            /// clears.
            /// </summary>
            private void Init(DataRow drBundleRow)
            {
                SetDataRow(drBundleRow);
                m_lstOperatingSystems = new List<Interfaces.Applications.Objects.IOperatingSystem>();
                m_lstPlatforms = new List<Interfaces.Applications.Objects.IPlatform>();
                m_lstComponents = new List<Interfaces.Applications.Objects.IComponent>();
            }

            /// <summary>
            /// Removes only the link and the bundle-contents row. The component's own FileInfo row
            /// stays in the repository.
            /// </summary>
            public override bool RemoveComponent(Interfaces.Applications.Objects.IComponent componentToRemove)
            {
                return DisassociateComponent(componentToRemove);
            }

            /// <summary>
            /// Returns false when the bundle's row has no data set, when the contents table is
            /// missing, or when the component is not listed. Otherwise it unlinks both directions
            /// and deletes the contents row that pairs this bundle with the file.
            /// </summary>
            public bool DisassociateComponent(Interfaces.Applications.Objects.IComponent componentToRemove)
            {
                DataRow drBundle = GetDataRow();
                DataSet dsData = drBundle.Table.DataSet;
                bool success = false;
                if (dsData != null)
                {
                    if (dsData.Tables.Contains(PDKTableRelations.BundleContentsTableName) && m_lstComponents.Contains(componentToRemove))
                    {
                        ((Component)componentToRemove).DisassociateBundle(this);
                        m_lstComponents.Remove(componentToRemove);
                        DataTable dtBundleContents = dsData.Tables[PDKTableRelations.BundleContentsTableName];
                        // A composite key in the order {bundle ID, file name}. Rows.Find needs the
                        // contents table's primary key to have these two columns in this order.
                        string[] strArrPrimaryKeys = new string[] { ID, componentToRemove.FileName };
                        DataRow drContentsRow = dtBundleContents.Rows.Find(strArrPrimaryKeys);
                        if (drContentsRow != null)
                        {
                            dtBundleContents.Rows.Remove(drContentsRow);
                        }
                        success = true;
                    }
                }
                return success;
            }

            /// <summary>
            /// Read-only view over the live list, so it changes when the bundle's links are
            /// rebuilt.
            /// </summary>
            public override ICollection<Interfaces.Applications.Objects.IOperatingSystem> OperatingSystems
            {
                get
                {
                    return m_lstOperatingSystems.AsReadOnly();
                }
            }

            /// <summary>
            /// Deletes the platform's row when it is linked to this bundle, then regenerates the
            /// repository. Unlike AddPlatform, it does not revalidate the bundle's components.
            /// </summary>
            public override bool RemovePlatform(Interfaces.Applications.Objects.IPlatform platformToRemove)
            {
                bool success = DeleteUniqueInstanceAndAssociation<Platform, Interfaces.Applications.Objects.IPlatform>(platformToRemove, m_lstPlatforms, PDKTableRelations.ReleaseSystemTableName);
                if (success)
                {
                    Repository.RegenerateObjectStructure();
                }
                return success;
            }

            /// <summary>
            /// Same as RemovePlatform, but for an OS row in the release-OS table.
            /// </summary>
            public override bool RemoveOperatingSystem(Interfaces.Applications.Objects.IOperatingSystem operatingSystemToRemove)
            {
                bool success = DeleteUniqueInstanceAndAssociation<OperatingSystemData, Interfaces.Applications.Objects.IOperatingSystem>(operatingSystemToRemove, m_lstOperatingSystems, PDKTableRelations.ReleaseOSesTableName);
                if (success)
                {
                    Repository.RegenerateObjectStructure();
                }
                return success;
            }

            /// <summary>
            /// Copies each platform's row into the release-system table under this bundle's ID. If
            /// any was added, it regenerates once and removes components that no longer validate.
            /// </summary>
            public override void AddPlatforms(ICollection<Interfaces.Applications.Objects.IPlatform> platformsToAdd)
            {
                CreateMultipleUniqueInstancesAndAssociations<Platform, Interfaces.Applications.Objects.IPlatform>(platformsToAdd, 
                    m_lstPlatforms, 
                    CreateUniqueAssociation, 
                    PDKTableRelations.ReleaseSystemTableName);
            }

            /// <summary>
            /// Like AddPlatforms, but each OS row also brings its language and service-pack rows.
            /// </summary>
            public override void AddOperatingSystems(ICollection<Interfaces.Applications.Objects.IOperatingSystem> operatingSystemsToAdd)
            {
                CreateMultipleUniqueInstancesAndAssociations<OperatingSystemData, Interfaces.Applications.Objects.IOperatingSystem>(operatingSystemsToAdd, 
                    m_lstOperatingSystems, 
                    CreateAssociatedOperatingSystemEntry,
                    PDKTableRelations.ReleaseOSesTableName);
            }

            /// <summary>
            /// Deletes each linked platform's row. If any was deleted, it regenerates once and
            /// drops components that are now invalid.
            /// </summary>
            public override void RemovePlatforms(ICollection<Interfaces.Applications.Objects.IPlatform> platformsToRemove)
            {
                DeleteMultipleUniqueInstancesAndAssociations<Platform, Interfaces.Applications.Objects.IPlatform>(platformsToRemove, 
                    m_lstPlatforms,
                    PDKTableRelations.ReleaseSystemTableName);
            }

            /// <summary>
            /// The OS version of RemovePlatforms, working on the release-OS table.
            /// </summary>
            public override void RemoveOperatingSystems(ICollection<Interfaces.Applications.Objects.IOperatingSystem> operatingSystemsToRemove)
            {
                DeleteMultipleUniqueInstancesAndAssociations<OperatingSystemData, Interfaces.Applications.Objects.IOperatingSystem>(operatingSystemsToRemove, 
                    m_lstOperatingSystems,
                    PDKTableRelations.ReleaseOSesTableName);
            }

            /// <summary>
            /// On success, the new platform row changes what components must match, so the bundle
            /// regenerates and revalidates its components.
            /// </summary>
            public override bool AddPlatform(Interfaces.Applications.Objects.IPlatform platformToAdd)
            {
                bool success = CreateUniqueInstanceAndAssociation<Platform, Interfaces.Applications.Objects.IPlatform>(platformToAdd,
                    m_lstPlatforms,
                    CreateUniqueAssociation,
                    PDKTableRelations.ReleaseSystemTableName);
                if (success)
                {
                    HandleComponentValidityCriteriaChanged();
                }
                return success;
            }

            /// <summary>
            /// The OS version of AddPlatform. The language and service-pack rows are copied by
            /// CreateAssociatedOperatingSystemEntry.
            /// </summary>
            public override bool AddOperatingSystem(Interfaces.Applications.Objects.IOperatingSystem operatingSystemToAdd)
            {
                bool success = CreateUniqueInstanceAndAssociation<OperatingSystemData, Interfaces.Applications.Objects.IOperatingSystem>(operatingSystemToAdd,
                    m_lstOperatingSystems,
                    CreateAssociatedOperatingSystemEntry,
                    PDKTableRelations.ReleaseOSesTableName);
                if (success)
                {
                    HandleComponentValidityCriteriaChanged();
                }
                return success;
            }

            /// <summary>
            /// Regenerates first, so that this bundle's platform and OS lists reflect the rows just
            /// written, before its components are validated against them.
            /// </summary>
            private void HandleComponentValidityCriteriaChanged()
            {
                Repository.RegenerateObjectStructure();
                RemoveInvalidComponents();
            }

            /// <summary>
            /// Validates the current components against this bundle. When the bundle is not valid,
            /// it removes every component reported in the three states below through
            /// RemoveComponent, which deletes the link and the contents row but not the file.
            /// </summary>
            private void RemoveInvalidComponents()
            {
                Interfaces.Applications.Objects.IBundleValidation validationResults = null;
                List<Component> lstComponentsToValidate = m_lstComponents.ConvertAll<Component>(TypeConverter.ArbitraryCast<Interfaces.Applications.Objects.IComponent, Component>());
                BundleValidationUtilities.ValidateComponentsAgainstBundle(lstComponentsToValidate, this, ref validationResults);
                if (!validationResults.BundleIsValid)
                {
                    // Components in these states are removed; components reported in any other
                    // state are kept.
                    Interfaces.Applications.Objects.eValidationState[] arrInvalidStates = new Interfaces.Applications.Objects.eValidationState[]
                    {
                        Interfaces.Applications.Objects.eValidationState.Invalid,
                        Interfaces.Applications.Objects.eValidationState.ValidBIOSVersionButMissingBIOS,
                        Interfaces.Applications.Objects.eValidationState.NotValidated
                    };
                    foreach (Interfaces.Applications.Objects.eValidationState invalidState in arrInvalidStates)
                    {
                        List<Interfaces.Applications.Objects.IComponent> lstInvalidComponents = null;
                        validationResults.ValidationResults.TryGetValue(invalidState, out lstInvalidComponents);
                        if (lstInvalidComponents != null)
                        {
                            foreach (Interfaces.Applications.Objects.IComponent invalidComponent in lstInvalidComponents)
                            {
                                RemoveComponent(invalidComponent);
                            }
                        }
                    }
                }
            }

            /// <summary>
            /// Copies the OS row first. The OS's language and service-pack rows are then copied
            /// from the source set.
            /// </summary>
            private void CreateAssociatedOperatingSystemEntry(string strTargetTableName, DataRow drEntryDataRow)
            {
                CreateUniqueAssociation(strTargetTableName, drEntryDataRow);
                ImportOperatingSystemsRelatedRows(drEntryDataRow);
            }

            /// <summary>
            /// Selects language and service-pack rows that match the source row's trimmed ReleaseID
            /// and OSCode. CreateUniqueAssociation then rewrites their ReleaseID to this bundle.
            /// </summary>
            private void ImportOperatingSystemsRelatedRows(DataRow operatingSystemEntry)
            {
                DataSet dsSourceData = operatingSystemEntry.Table.DataSet;
                string strOSCode = operatingSystemEntry["OSCode"].ToString().Trim();
                string strReleaseID = operatingSystemEntry["ReleaseID"].ToString().Trim();

                DataTable dtOSLanguages = dsSourceData.Tables[PDKTableRelations.ReleaseOSLanguagesTableName];
                DataRow[] drOSLanguages = dtOSLanguages.Select("ReleaseID='" + strReleaseID + "' and OSCode='" + strOSCode + "'");
                foreach (DataRow drOSLanguage in drOSLanguages)
                {
                    CreateUniqueAssociation(PDKTableRelations.ReleaseOSLanguagesTableName, drOSLanguage);
                }

                DataTable dtServicePacks = dsSourceData.Tables[PDKTableRelations.ReleaseServicePacksTableName];
                DataRow[] drServicePacks = dtServicePacks.Select("ReleaseID='" + strReleaseID + "' and OSCode='" + strOSCode + "'");
                foreach (DataRow drServicePack in drServicePacks)
                {
                    CreateUniqueAssociation(PDKTableRelations.ReleaseServicePacksTableName, drServicePack);
                }
            }

            /// <summary>
            /// Runs the single-item add for each object. It tracks whether any row was written, so
            /// the costly regeneration and revalidation run once at the end instead of once per
            /// item.
            /// </summary>
            private void CreateMultipleUniqueInstancesAndAssociations<T, U>(ICollection<U> objectsToAdd,
                List<U> m_lstAssociation,
                SubDataRowWrapperCreationDelegate creationDelegate,
                string strTargetTableName) where T : DataRowWrapper, U
            {
                bool atLeastOneBoundaryConditionEncountered = false;
                foreach (U objectToAdd in objectsToAdd)
                {
                    bool boundaryConditionEncountered = CreateUniqueInstanceAndAssociation<T, U>(objectToAdd, m_lstAssociation, creationDelegate, strTargetTableName);
                    if (boundaryConditionEncountered)
                    {
                        atLeastOneBoundaryConditionEncountered = true;
                    }
                }
                if (atLeastOneBoundaryConditionEncountered)
                {
                    HandleComponentValidityCriteriaChanged();
                }
            }

            private void DeleteMultipleUniqueInstancesAndAssociations<T, U>(ICollection<U> objectsToRemove,
                List<U> m_lstAssociation,
                string strTargetTableName) where T : DataRowWrapper, U
            {
                bool atLeastOneBoundaryConditionEncountered = false;

                // The input is copied first. That lets a caller pass this bundle's own Platforms
                // or OperatingSystems view, whose underlying list shrinks during the loop.
                List<U> lstObjectsToRemove = new List<U>(objectsToRemove);
                foreach (U objectToRemove in lstObjectsToRemove)
                {
                    bool boundaryConditionEncountered = DeleteUniqueInstanceAndAssociation<T, U>(objectToRemove, m_lstAssociation, strTargetTableName);
                    if (boundaryConditionEncountered)
                    {
                        atLeastOneBoundaryConditionEncountered = true;
                    }
                }
                if (atLeastOneBoundaryConditionEncountered)
                {
                    HandleComponentValidityCriteriaChanged();
                }
            }

            /// <summary>
            /// returns true if the association was removed, indicating that we should regenerate the underlying objects
            /// </summary>
            /// <param name="objectToRemove"></param>
            /// <param name="m_lstAssociation"></param>
            /// <param name="strTargetTableName"></param>
            /// <returns></returns>
            private bool DeleteUniqueInstanceAndAssociation<T, U>(U objectToRemove, List<U> m_lstAssociation, string strTargetTableName) where T : DataRowWrapper, U
            {
                // Removes the object only when this bundle has an ID, the object belongs to the
                // same repository, and the object is in the list. The object's row is deleted from
                // the target table of the row's own data set. The (T) cast throws
                // InvalidCastException for other implementations of U.
                bool boundaryConditionExists = false;

                T castObjectToRemove = (T)objectToRemove;
                if (!string.IsNullOrEmpty(ID) && castObjectToRemove.Repository == Repository && m_lstAssociation.Contains(castObjectToRemove))
                {
                    m_lstAssociation.Remove(castObjectToRemove);
                    DataRow drRow = castObjectToRemove.GetDataRow();
                    DataSet dsData = drRow.Table.DataSet;
                    DataTable dtTargetTable = dsData.Tables[strTargetTableName];
                    dtTargetTable.Rows.Remove(drRow);

                    boundaryConditionExists = true;
                }

                return boundaryConditionExists;
            }

            /// <summary>
            /// returns true if the association was created, indicating that we should regenerate the underlying objects
            /// </summary>
            /// <param name="objectToAdd"></param>
            /// <param name="m_lstAssociation"></param>
            /// <param name="creationDelegate"></param>
            /// <param name="strTargetTableName"></param>
            /// <returns></returns>
            private bool CreateUniqueInstanceAndAssociation<T, U>(U objectToAdd, List<U> m_lstAssociation, SubDataRowWrapperCreationDelegate creationDelegate, string strTargetTableName) where T : DataRowWrapper, U
            {
                
                bool boundaryConditionExists = false;

                T castObjectToadd = (T)objectToAdd;
                {
                    // The list itself is not updated here. The new row shows up in the list only
                    // after the caller triggers RegenerateObjectStructure.
                    if (!string.IsNullOrEmpty(ID) && !m_lstAssociation.Contains(castObjectToadd))
                    {
                        DataRow drRow = castObjectToadd.GetDataRow();

                        creationDelegate(strTargetTableName, drRow);

                        boundaryConditionExists = true;
                    }
                }

                return boundaryConditionExists;
            }

            /// <summary>
            /// Copies the source row into the target table of the repository's data set, column by
            /// column. The source row must have at least as many columns as the target, in the same
            /// order. ReleaseID is then set to this bundle's ID; for example, a platform row from
            /// bundle R1 becomes a new row for bundle R2. Rows.Add throws if the new row breaks a
            /// key constraint.
            /// </summary>
            private void CreateUniqueAssociation(string strTargetTableName, DataRow drEntryDataRow)
            {
                DataSet dsBundleData = Repository.m_dsData;
                DataTable dtTarget = dsBundleData.Tables[strTargetTableName];
                {
                    DataRow drNewRow = dtTarget.NewRow();
                    for (int i = 0, n = dtTarget.Columns.Count; i < n; i++)
                    {
                        drNewRow[i] = drEntryDataRow[i];
                    }
                    drNewRow["ReleaseID"] = ID;
                    dtTarget.Rows.Add(drNewRow);
                }
            }


            /// <summary>
            /// Validates the current components plus the new one against this bundle. Only when the
            /// result is valid does it add a contents row for the file and link both sides. It
            /// returns false when the ID is empty, the component belongs to another repository, the
            /// component is already listed, or validation fails.
            /// </summary>
            public override bool AddComponent(Interfaces.Applications.Objects.IComponent componentToAdd)
            {
                bool success = false;
                Component asComponent = (Component)componentToAdd;
                if (!string.IsNullOrEmpty(ID) && asComponent.Repository == Repository && !m_lstComponents.Contains(asComponent))
                {
                    // Create a list including the new component
                    List<Component> lstComponentsToValidate = m_lstComponents.ConvertAll<Component>(TypeConverter.ArbitraryCast<Interfaces.Applications.Objects.IComponent, Component>());
                    lstComponentsToValidate.Add(asComponent);

                    // Validate
                    Interfaces.Applications.Objects.IBundleValidation validationResults = null;

                    
                    BundleValidationUtilities.ValidateComponentsAgainstBundle(lstComponentsToValidate, this, ref validationResults);

                    if (validationResults.BundleIsValid)
                    {


                        string strNewEntrysFileName = asComponent.FileName;

                        DataRow drBundle = GetDataRow();
                        DataSet dsData = drBundle.Table.DataSet;
                        DataTable dtBundleContents = dsData.Tables[PDKTableRelations.BundleContentsTableName];
                        DataRow drContentsRow = dtBundleContents.NewRow();

                        drContentsRow["BundleID"] = ID;
                        drContentsRow["FileName"] = strNewEntrysFileName;

                        dtBundleContents.Rows.Add(drContentsRow);
                        m_lstComponents.Add(componentToAdd);
                        asComponent.AssociateBundle(this);

                        success = true;
                    }
                }

                return success;
            }

            /// <summary>
            /// Changes only the in-memory list and rejects duplicates; no row is written. The
            /// regeneration code uses this to rebuild links from existing rows.
            /// </summary>
            public bool AssociateOperatingSystem(Interfaces.Applications.Objects.IOperatingSystem osObject)
            {
                bool success = false;
                if (!m_lstOperatingSystems.Contains(osObject))
                {
                    m_lstOperatingSystems.Add(osObject);
                    success = true;
                }
                return success;
            }

            public override ICollection<Interfaces.Applications.Objects.IPlatform> Platforms
            {
                get
                {
                    return m_lstPlatforms.AsReadOnly();
                }
            }

            /// <summary>
            /// In-memory link only, with duplicates ignored. It returns true when the platform was
            /// added.
            /// </summary>
            public bool AssociatePlatform(Interfaces.Applications.Objects.IPlatform platformObject)
            {
                bool success = false;
                if (!m_lstPlatforms.Contains(platformObject))
                {
                    m_lstPlatforms.Add(platformObject);
                    success = true;
                }
                return success;
            }

            private List<Interfaces.Applications.Objects.IComponent> m_lstComponents;

            public override ICollection<Interfaces.Applications.Objects.IComponent> Components
            {
                get 
                {
                    return m_lstComponents.AsReadOnly();
                }
            }

            /// <summary>
            /// In-memory link only. AssociateComponentWithBundle pairs it with the component's
            /// AssociateBundle.
            /// </summary>
            public bool AssociateComponent(Interfaces.Applications.Objects.IComponent componentObject)
            {
                bool success = false;
                if (!m_lstComponents.Contains(componentObject))
                {
                    m_lstComponents.Add(componentObject);
                    success = true;
                }
                return success;
            }

            private List<Interfaces.Applications.Objects.IOperatingSystem> m_lstOperatingSystems;

            private List<Interfaces.Applications.Objects.IPlatform> m_lstPlatforms;

            /// <summary>
            /// Key columns for bundle rows, used to build m_dicBundles keys.
            /// </summary>
            public static string[] PrimaryKeys = PDKTableRelations.strArrBundlePrimaryKeyColumnNames;

            public override string ID
            {
                get
                {
                    return GetDataRowProperty("BundleID");
                }
                set
                {
                    UpdateID(value);
                }
            }

            /// <summary>
            /// Re-keys the dictionary entry around the rename. The old key is removed,
            /// ReplaceBundleIDInDataSet rewrites the ID in every table, including this bundle's own
            /// row, and the entry is added again under the key built from the updated row.
            /// </summary>
            private void UpdateID(string newID)
            {
                DataSet dsData = Repository.GetData();

                string strKey = BuildDictionaryKeyFromPrimaryKeys(PrimaryKeys, GetDataRow());
                Repository.m_dicBundles.Remove(strKey);

                // we gotta manually change the ID everywhere in the repo...
                ReplaceBundleIDInDataSet(ref dsData, ID, newID);

                string strKeyAfterChange = BuildDictionaryKeyFromPrimaryKeys(PrimaryKeys, GetDataRow());
                Repository.m_dicBundles.Add(strKeyAfterChange, this);

            }

            /// <summary>
            /// Maps to the Display column. The setters here and below ignore values when the
            /// wrapper has no row.
            /// </summary>
            public override string Name
            {
                get
                {
                    return GetDataRowProperty("Display");
                }
                set
                {
                    DataRow drBundleRow = GetDataRow();
                    if (drBundleRow != null)
                    {
                        drBundleRow["Display"] = value;
                    }
                }
            }

            public override string Date
            {
                get
                {
                    return GetDataRowProperty("dateTime");
                }
            }

            public override string Version
            {
                get
                {
                    return GetDataRowProperty("BundleVersion");
                }
                set
                {
                    DataRow drBundleRow = GetDataRow();
                    if (drBundleRow != null)
                    {
                        drBundleRow["BundleVersion"] = value;
                    }
                }
            }

            public override string Description
            {
                get
                {
                    return GetDataRowProperty("Description");
                }
                set
                {
                    DataRow drBundleRow = GetDataRow();
                    if (drBundleRow != null)
                    {
                        drBundleRow["Description"] = value;
                    }
                }
            }

            public override string OSType
            {
                get
                {
                    return GetDataRowProperty("OS");
                }
            }

            /// <summary>
            /// Uses SetDataRowProperty, unlike the other setters, which write the column directly.
            /// </summary>
            public override string Path
            {
                get
                {
                    return GetDataRowProperty("path");
                }
                set
                {
                    SetDataRowProperty("path", value);
                }
            }

            /// <summary>
            /// Clears all three link lists, so they can be refilled by BuildRepoDataAssociations.
            /// </summary>
            protected override void DoInvalidate()
            {
                m_lstOperatingSystems.Clear();
                m_lstPlatforms.Clear();

                m_lstComponents.Clear();
            }
        }




        /// <summary>
        /// Read-only view of one inventory row. The row columns are exposed as strings, and
        /// BaseLocation is kept outside the row; the repository sets it in UpdateInventoryComponent
        /// and SyncInventoryComponentBaseLocations.
        /// </summary>
        public class InventoryComponent : DataRowWrapper, Interfaces.Applications.Objects.IInventoryComponent, Interfaces.Applications.Objects.IFileAsset
        {
            public InventoryComponent()
            {
            }

            public InventoryComponent(DataRow drRow)
                : base(drRow)
            {
                
            }

            public static string[] PrimaryKeys = PDKTableRelations.strArrInventoryCollectorPrimaryKeyColumnNames;

            public string ReleaseID
            {
                get { return GetDataRowProperty("ReleaseID"); }
            }
            public string MD5Hash
            {
                get { return GetDataRowProperty("MD5Hash"); }
            }
            /// <summary>
            /// Joins BaseLocation and Path with '/' (AltDirectorySeparatorChar). For example,
            /// C:\repo and drivers\x.exe give C:\repo/drivers\x.exe. An empty Path gives
            /// BaseLocation alone. With no repository or no row, the result is "".
            /// </summary>
            public string FullPath
            {
                get
                {
                    StringBuilder sbFullPath = new StringBuilder();
                    if (Repository != null && GetDataRow() != null)
                    {
                        sbFullPath.Append(BaseLocation);
                        string path = GetDataRowProperty("Path");
                        if (!string.IsNullOrEmpty(path))
                        {
                            sbFullPath.Append(System.IO.Path.AltDirectorySeparatorChar);
                            sbFullPath.Append(path);
                        }
                    }
                    return sbFullPath.ToString();
                }
            }

            /// <summary>
            /// Kept only in memory, so it is lost if a new wrapper is created for the row.
            /// </summary>
            public string BaseLocation { get; set; }

            public string Path
            {
                get { return GetDataRowProperty("Path"); }
            }
            public string DateTime
            {
                get { return GetDataRowProperty("DateTime"); }
            }
            public string ReleaseDate
            {
                get { return GetDataRowProperty("ReleaseDate"); }
            }
            public string VendorVersion
            {
                get { return GetDataRowProperty("VendorVersion"); }
            }
            public string TorritixVersion
            {
                get { return GetDataRowProperty("TorritixVersion"); }
            }
            public string OSCode
            {
                get { return GetDataRowProperty("OSCode"); }
            }

            /// <summary>
            /// Holds no links, so invalidating it has nothing to clear.
            /// </summary>
            override protected void DoInvalidate()
            {
            }

        }
    }
}
