using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command that narrows a copy of the component list by each search criterion in turn and
    /// appends what is left to the caller's result list. Every filter only keeps or drops members
    /// of the current working list, so the final result is always a subset of the input.
    /// </summary>
    internal class SearchComponents : ICommand
    {
        private SearchObject m_search;
        private List<IComponent> m_lstComponents;
        private List<IComponent> m_lstResults;

        /// <summary>
        /// A null search becomes an empty SearchObject, so Execute finds no criteria and returns
        /// every input component. Any non-null search must be a SearchObject; the 'as' cast gives
        /// null for any other ISearch implementation.
        /// </summary>
        public SearchComponents( ISearch search, List<IComponent> lstComponents, ref List<IComponent> lstResults )
        {
            // create the search object if it's still null...no criters
            if ( null == search )
            {
                search = new SearchObject();
            }

            m_search = search as SearchObject;

            // create the working component list....
            m_lstComponents = new List<IComponent>( lstComponents );

            // The caller's list is replaced here and shared with m_lstResults. Whatever list the
            // caller passed in is dropped, and results appear in the new list only once Execute
            // has run.
            lstResults = new List<IComponent>();
            m_lstResults = lstResults;
        }

        /// <summary>
        /// Overloaded - Used to search an IComponent list by its contents
        /// File Criteria - Name, type, Category, EOSI, CCISid, componentID, componentType, Msg, ArchiveName
        /// </summary>
        /// <returns></returns>
        public IStatus Execute()
        {
            // Working copy, so filtering never changes the list given to the constructor. Each
            // criterion replaces it with its own output.
            List<IComponent> lstFoundComponents = new List<IComponent>( m_lstComponents );

            // first check the simple things - Search FileInfo Table for items
            foreach ( KeyValuePair<eSearchCriteria, string> currCriteria in m_search.Criteria )
            {
                // Criteria are chained: each one filters the previous criterion's output, so
                // together they act as an AND. Device and DeviceID are the exception, where two
                // searches are united.
                switch ( currCriteria.Key )
                {
                    // Basic searches every FileInfo column except the fixed exclusions in
                    // SearchFileRows.
                    case eSearchCriteria.Basic:
                        {
                            lstFoundComponents = SearchFileRows( currCriteria.Value, lstFoundComponents );
                        }
                        break;
                    case eSearchCriteria.OS:
                        {
                            // high priority
                            lstFoundComponents = SearchOses( currCriteria.Value, lstFoundComponents );
                        }
                        break;
                    case eSearchCriteria.System:
                        {
                            // priority
                             lstFoundComponents = SearchSystems( currCriteria.Value, lstFoundComponents );
                        }
                        break;
                    // The result is the union of the device-info matches and the FileInfo matches,
                    // both drawn from the same current list. The FileInfo search is limited to
                    // CategoryName, SubCode and LibraryName: GenerateFileTableIgnoreList keeps
                    // every other column, and SearchFileRows then takes those back out of its
                    // column list.
                    case eSearchCriteria.Device:
                    case eSearchCriteria.DeviceID:
                        {
                            // lesser priority
                            var lstDeviceResults = SearchDevices( currCriteria.Value, lstFoundComponents );

                            // create an ignore list for the file info table search
                            List<string> lstIgnore = GenerateFileTableIgnoreList( "CategoryName", "SubCode", "LibraryName" );

                            // search the FileInfo table - take out the stuff that is not seachable in the FileInfo table
                            var fileResults = SearchFileRows( currCriteria.Value, lstFoundComponents, lstIgnore );

                            // add the file table results to the device results
                            lstFoundComponents = lstDeviceResults;
                            // Device results keep their order and come first. File matches are
                            // appended only if Contains does not already find them, so a component
                            // matched by both searches appears once.
                            foreach ( var result in fileResults )
                            {
                                if ( !lstFoundComponents.Contains( result ) )
                                {
                                    lstFoundComponents.Add( result );
                                }
                            }
                        }
                        break;
                    case eSearchCriteria.VendorVersion:
                        {
                            // ignore the vendor version in file search, since that might interfear with the Device === > Vendor Version search
                            List<string> ignoreCols = GenerateFileTableIgnoreList( "VendorVersion" );
                            // The list built here holds every FileInfo column except
                            // VendorVersion. SearchFileRows removes those names from its own
                            // column list, so only VendorVersion reaches TableOperations.Search.
                            lstFoundComponents = SearchFileRows( currCriteria.Value, lstFoundComponents, ignoreCols );
                        }
                        break;
                    case eSearchCriteria.ProjectType:
                    case eSearchCriteria.ComponentType:
                        {
                            // The search reaches only the ProjectTypeDescription column, by the
                            // same inversion as the VendorVersion case.
                            List<string> ignoreCols = GenerateFileTableIgnoreList( "ProjectTypeDescription" );

                            lstFoundComponents = SearchFileRows( currCriteria.Value, lstFoundComponents, ignoreCols );
                        }
                        break;
                    case eSearchCriteria.UrgencyDescription:
                        {
                            // The search reaches only the UrgencyDescription column.
                            List<string> ignoreCols = GenerateFileTableIgnoreList( "UrgencyDescription" );

                            lstFoundComponents = SearchFileRows( currCriteria.Value, lstFoundComponents, ignoreCols );
                        }
                        break;
                    case eSearchCriteria.ComponentLOB:
                        {
                            lstFoundComponents = SearchLineOfBusiness( currCriteria.Value, lstFoundComponents );
                        }
                        break;
                    // Any criterion not handled above empties the result when its value is
                    // non-empty. Every later criterion then works on an empty list. An empty value
                    // leaves the list unchanged.
                    default:
                        if ( currCriteria.Value.Length > 0 )
                            lstFoundComponents = new List<IComponent>();
                        break;
                }

            }// for each search criter

            // Results are appended, not assigned. The constructor starts the list empty, so one
            // Execute yields exactly the matches, but a second Execute would append them again.
            m_lstResults.AddRange( lstFoundComponents );

            // Success is reported in every case; no filter reports a failure.
            return new CommandStatus( eStatus.Success );
        }// EOM

        /// <summary>
        /// Returns the names of all FileInfo columns minus the given ones; names not in the table
        /// are ignored. For example, ("VendorVersion") returns every FileInfo column except
        /// VendorVersion.
        /// </summary>
        private List<string> GenerateFileTableIgnoreList( params string[] strLstParams )
        {
            List<string> lstReturn = new List<string>();

            // remove the stuff we know we want to ignore
            DataTable dataTable = PDKTableRelations.CreateFileInfoTable();

            foreach ( DataColumn col in dataTable.Columns )
            {
                lstReturn.Add( col.ColumnName );
            }

            // remove the stuff we wish to ignore
            foreach ( string strColumnName in strLstParams )
            {
                if ( lstReturn.Contains( strColumnName ) )
                {
                    lstReturn.Remove( strColumnName );
                }
            }

            return lstReturn;
        }// eom

        /// <summary>
        /// Search component rows for OSes
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstComponents"></param>
        /// <returns></returns>
        private List<IComponent> SearchOses( string strSearchString, List<IComponent> lstComponents )
        {
            // An empty or null search string returns the same list object, not a copy.
            if ( string.IsNullOrEmpty( strSearchString ) )
                return lstComponents;

            // Removals go to this copy while the loop walks the original, so the enumerated list
            // is never changed mid-loop.
            List<IComponent> lstReturn = new List<IComponent>( lstComponents );

            // search each row for the os table via a join
            foreach ( IComponent component in lstComponents )
            {
                // don't incorperate the families if search string says to avoid the types...
                if ( strSearchString.Equals( PDKComponents.EnterpriseWindows )
                    || strSearchString.Equals( PDKComponents.EnterpriseLinux )
                    )
                {
                    // this comp doesnt belong to the os type family, I dont want it
                    if ( !OSTypeCheck( component, strSearchString ) )
                    {
                        lstReturn.Remove( component );
                    }
                }// ignore types
                else
                {

                    List<IOperatingSystem> lstOperatingSystems = null;
                    List<IComponent> lstCurrComponent = new List<IComponent>();
                    lstCurrComponent.Add( component );
                    // Operating systems are fetched one component at a time so that a match can be
                    // traced back to its component.
                    ICommand cmd = new GetOperatingSystems( lstCurrComponent, ref lstOperatingSystems );
                    cmd.Execute();

                    // fill this drs list
                    List<DataRow> drs = new List<DataRow>();

                    if ( null != lstOperatingSystems )
                    {
                        foreach ( IOperatingSystem operatingSystem in lstOperatingSystems )
                        {
                            DataRow dr = ( operatingSystem as OperatingSystemData ).GetDataRow();
                            drs.Add( dr );
                        }
                    }// else do nothing, the rows are empty...

                    // A component with no OS rows is kept. A missing OS list never excludes a
                    // component here, unlike SearchDevices.
                    if ( drs.Count > 0 )
                    {
                        // search the BD level of OSes
                        List<string> ignoreCols = new List<string>( PDKTableRelations.strArrReleaseOSesColumnNames );
                        // The list handed to Search holds every ReleaseOSes column except
                        // ReleaseID.
                        ignoreCols.Remove( "ReleaseID" );

                        List<DataRow> lstDRSearch = TableOperations.Search( strSearchString, drs.ToArray(), ignoreCols );


                        // couldn't find it in the OS rows, remove it
                        if ( lstDRSearch.Count == 0 )
                        {
                            lstReturn.Remove( component );
                        }
                    }

                }// else (is type)

            }// for each driver

            return lstReturn;
        }// eom

        /// <summary>
        /// makes sure the given component belongs to a windows/linux family
        /// </summary>
        /// <param name="component"></param>
        /// <param name="strSearchString"></param>
        /// <returns></returns>
        private static bool OSTypeCheck( IComponent component, string strSearchString )
        {
            // Yes I know... ugly.....
            if ( strSearchString.Equals( PDKComponents.EnterpriseWindows ) )
            {
                // get the filetypecode from the driver data;
                var row = ( component as Component ).GetDataRow();
                // Exact, case-sensitive comparison of the component's FileTypeCode with the
                // requested family code. The cast to Component throws if the component is another
                // IComponent type.
                string type = row[ "FileTypeCode" ].ToString();

                if ( type.Equals( PDKComponents.EnterpriseWindows ) )
                {
                    return true;
                }
            }
            else if ( strSearchString.Equals( PDKComponents.EnterpriseLinux ) )
            {
                var row = ( component as Component ).GetDataRow();
                string type = row[ "FileTypeCode" ].ToString();
                if ( type.Equals( PDKComponents.EnterpriseLinux ) )
                {
                    return true;
                }
            }
            else
            {
                // Only reached for a string that is neither family code; SearchOses never passes
                // one.
                return false;
            }

            return false;
        }// EOM

        /// <summary>
        /// Search component rows for systems
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstComponents"></param>
        /// <returns></returns>
        private List<IComponent> SearchSystems( string strSearchString, List<IComponent> lstComponents )
        {
            // Same pattern as SearchOses, using platforms. An empty search string returns the
            // input list itself.
            if ( string.IsNullOrEmpty( strSearchString ) )
                return lstComponents;

            List<IComponent> lstReturn = new List<IComponent>( lstComponents );

            foreach ( IComponent component in lstComponents )
            {
                List<IPlatform> lstPlatforms = null;
                List<IComponent> lstCurrComponent = new List<IComponent>();
                lstCurrComponent.Add( component );

                ICommand cmd = new GetPlatforms( lstCurrComponent, ref lstPlatforms );
                cmd.Execute();

                List<DataRow> drs = new List<DataRow>();
                if ( lstPlatforms != null )
                {
                    foreach ( IPlatform platform in lstPlatforms )
                    {
                        DataRow dr = ( platform as Platform ).GetDataRow();
                        drs.Add( dr );
                    }
                }// else do nothing, rows are null

                // A component with no platform rows is kept.
                if ( drs.Count > 0 )
                {

                    // search the BD level of systems
                    List<string> ignoreCols = new List<string>( PDKTableRelations.strArrReleaseSystemsColumnNames );
                    // The list handed to Search holds every ReleaseSystems column except
                    // ReleaseID.
                    ignoreCols.Remove( "ReleaseID" );

                    List<DataRow> lstDRSearch = TableOperations.Search( strSearchString, drs.ToArray(), ignoreCols );

                    if ( lstDRSearch.Count == 0 )
                    {
                        lstReturn.Remove( component );
                    }
                }
            }// for each driver

            // this is our updated list
            return lstReturn;
        }// eom

        /// <summary>
        /// given a brand name it will search platforms for line of business items using the brandname/systems table
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstComponents"></param>
        /// <returns></returns>
        private List<IComponent> SearchLineOfBusiness( string strSearchString, List<IComponent> lstComponents )
        {
            // Builds a new list, so only matching components survive; an empty search string
            // returns the input list unchanged.
            if ( string.IsNullOrEmpty( strSearchString ) )
                return lstComponents;

            var lstReturn = new List<IComponent>();

            foreach ( IComponent component in lstComponents )
            {
                List<IPlatform> lstPlatforms = null;
                var lstCurrComponent = new List<IComponent>();
                lstCurrComponent.Add( component );

                ICommand cmd = new GetPlatforms( lstCurrComponent, ref lstPlatforms );
                cmd.Execute();

                // Only the brand name is lowercased, and string.Contains is ordinal. So brand
                // "Alpha" matches the search "alpha,beta" but not "Alpha".
                bool found = lstPlatforms.Any( platform => strSearchString.Contains( platform.BrandName.ToLower() ) );

                // A component with no platforms is kept whatever the brand.
                if ( lstPlatforms.Count == 0 || found )
                {
                    lstReturn.Add( component );
                }
            }// for each driver

            // this is our list of search results if it matches the brand
            return lstReturn;
        }// EOM

        /// <summary>
        /// search the device info rows of the components
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstComponents"></param>
        /// <returns></returns>
        private List<IComponent> SearchDevices( string strSearchString, List<IComponent> lstComponents )
        {

            // Unlike the OS and system searches, a component is dropped when it has no device rows
            // or when none of them match.
            if ( string.IsNullOrEmpty( strSearchString ) )
                return lstComponents;

            List<IComponent> lstReturn = new List<IComponent>( lstComponents );

            foreach ( IComponent component in lstComponents )
            {
                List<IDevice> lstDevices = null;
                List<IComponent> lstComponenet = new List<IComponent>();
                lstComponenet.Add( component );
                ICommand cmd = new GetDevices( lstComponenet, ref lstDevices );
                cmd.Execute();

                List<DataRow> drs = new List<DataRow>();
                if ( lstDevices != null )
                {
                    foreach ( IDevice device in lstDevices )
                    {
                        DataRow dr = ( device as Device ).GetDataRow();
                        drs.Add( dr );
                    }
                }// else do nothing, the list is zero...

                if ( drs.Count > 0 )
                {

                    // search the BD level of files
                    List<string> strLstIgnoreCols = new List<string>( PDKTableRelations.strArrComponentInfoColumnNames );

                    List<DataRow> lstDRSearch = TableOperations.Search( strSearchString, drs.ToArray(), strLstIgnoreCols );

                    if ( lstDRSearch.Count == 0 )
                    {
                        lstReturn.Remove( component );
                    }
                }
                else // remove it
                {
                    lstReturn.Remove( component );
                }
            }

            // return our final list
            return lstReturn;
        }// EOM

        /// <summary>
        /// search the file rows of found bundles
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstComponents"></param>
        /// <returns></returns>
        private List<IComponent> SearchFileRows( string strSearchString, List<IComponent> lstComponents )
        {
            // Searches with only the fixed exclusions in the three-argument overload.
            return SearchFileRows( strSearchString, lstComponents, new List<string>() );
        }

        /// <summary>
        /// search the file rows of found bundles
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstComponents"></param>
        /// <param name="strLstUserIgnoreColumns"></param>
        /// <returns></returns>
        private List<IComponent> SearchFileRows( string strSearchString,
                                                 List<IComponent> lstComponents,
                                                 List<string> strLstUserIgnoreColumns )
        {

            // An empty or null search string returns the input list itself.
            if ( string.IsNullOrEmpty( strSearchString ) )
                return lstComponents;

            // create a list of DataRows to search
            List<DataRow> lstDataRowsToSearch = new List<DataRow>();

            // keep a reference to the component for fast return...
            Dictionary<DataRow, IComponent> dictReconnectForReturn = new Dictionary<DataRow, IComponent>();

            foreach ( IComponent component in lstComponents )
            {
                var theDR = ( component as Component ).GetDataRow();

                // do not add duplicates...smash & grab
                if ( !dictReconnectForReturn.ContainsKey( theDR ) )
                {
                    dictReconnectForReturn.Add( theDR, component );
                    lstDataRowsToSearch.Add( theDR );
                }
            }

            // search the BD level of files

            // create an ignore list 
            List<string> lstIgnoreCols = new List<string>();
            // The column list starts as every FileInfo column; caller-given names and the fixed
            // names below are then taken out of it.
            DataTable dt = PDKTableRelations.CreateFileInfoTable();
            foreach ( DataColumn col in dt.Columns )
            {
                lstIgnoreCols.Add( col.ColumnName );
            }

            // Example: passing all columns except VendorVersion leaves only VendorVersion in the
            // list. Passing an empty list leaves every column but the seven fixed ones.
            List<string> lstExcludedCols = new List<string>();
            lstExcludedCols.AddRange( strLstUserIgnoreColumns );

            // these are for the file type search only
            lstExcludedCols.Add( "DirtyFlag" );
            lstExcludedCols.Add( "Urgency" );
            lstExcludedCols.Add( "UrgencyDefinition" );
            lstExcludedCols.Add( "HasSystems" );
            lstExcludedCols.Add( "HasOSes" );
            lstExcludedCols.Add( "baseLocation" );
            lstExcludedCols.Add( "MD5Hash" );

            // Names not present in the column list are skipped, so unknown names have no effect.
            foreach ( string strCol in lstExcludedCols )
            {
                if ( lstIgnoreCols.Contains( strCol ) )
                {
                    lstIgnoreCols.Remove( strCol );
                }
            }

            // conduct search
            var lstDRSearchResults = TableOperations.Search( strSearchString,
                                                             lstDataRowsToSearch.ToArray(),
                                                             lstIgnoreCols );
            // Components not matched are dropped. Order follows the rows Search returns, not the
            // input order.
            var lstCompReturn = new List<IComponent>();

            foreach ( DataRow dataRow in lstDRSearchResults )
            {
                // Relies on Search returning only rows from the array it was given; any other row
                // has no dictionary entry and the indexer throws.
                lstCompReturn.Add( dictReconnectForReturn[ dataRow ] );
            }

            // return the results
            return lstCompReturn;

        }// eom

        /// <summary>
        /// used to develop a list of data rows from teh given component list
        /// </summary>
        /// <param name="lstComponents"></param>
        /// <returns></returns>
        private List<DataRow> ComponentListToDataRowList( List<IComponent> lstComponents )
        {
            // Maps each component to its row in input order, keeping duplicates.
            var lstDataRows = new List<DataRow>();
            foreach ( IComponent component in lstComponents )
            {
                Component driverObj = component as Component;
                DataRow dr = driverObj.GetDataRow();
                lstDataRows.Add( dr );
            }
            return lstDataRows;
        }// EOM

    }// eoc
}
