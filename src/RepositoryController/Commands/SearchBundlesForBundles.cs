using System;
using System.Collections.Generic;
using System.Data;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Two passes: bundle-level criteria first, then component-level criteria on the bundles that
    /// did not match. Results contain no duplicates.
    /// </summary>
    internal class SearchBundlesForBundles : ICommand
    {
        private ISearch m_search;
        private List<IBundle> m_lstBundles;
        private List<IBundle> m_lstSearchResults;

        /// <summary>
        /// A null search becomes an empty SearchObject. The input list is copied, and the new
        /// results list is handed back through ref, so the caller sees it fill during Execute.
        /// </summary>
        public SearchBundlesForBundles( ISearch search, List<IBundle> lstBundles, ref List<IBundle> lstResults )
        {
            // create the search object if it's still null...no criters
            if ( null == search )
            {
                search = new SearchObject();
            }

            m_search = search;

            // create the working bundle list....
            m_lstBundles = new List<IBundle>( lstBundles );

            lstResults = new List<IBundle>();
            m_lstSearchResults = lstResults;
        }

        ///<summary>
        /// Overloaded, used to find bundles by their properties.
        /// This is a search of only the bundles themselves
        /// Bundle Criteria - ID, Name, DBName, DateCreated, DateUpdate, deployabile, type, OS, prdocut version,
        /// system, device, device ID
        /// 
        ///</summary>
        /// <returns></returns>
        public IStatus Execute()
        {
            // now go through the list of bundles and get the ones we need
            List<IBundle> lstBuns = SearchBundles( m_search, m_lstBundles );
            // SearchBundles starts from the full list, so with no criteria every bundle passes
            // this first pass.
            m_lstSearchResults.AddRange( lstBuns );
            var lstWorkingBundles = new List<IBundle>();

            // Only bundles that missed the bundle-level pass are checked again against their
            // components.
            foreach ( IBundle bun in m_lstBundles )
            {
                if ( !m_lstSearchResults.Contains( bun ) )
                {
                    lstWorkingBundles.Add( bun );
                }

            }

            {
                // at this point we have a list of bundles that didn't pass the Metadata level search
                // next we will use the search criteria to find those bundles whose properties
                // match the search criteria
                List<IBundle> lstComponentResults = SearchBundleComponents( lstWorkingBundles, m_search );

                foreach ( IBundle bun in lstComponentResults )
                {
                    // Bundle-level matches come first in the results, followed by component
                    // matches not already present.
                    if ( !m_lstSearchResults.Contains( bun ) )
                    {
                        m_lstSearchResults.Add( bun );
                    }

                }

                return new CommandStatus( eStatus.Success );
            }
        }// EOM

        /// <summary>
        /// Each criterion filters the output of the previous one, so a bundle must satisfy all of
        /// them.
        /// </summary>
        private static List<IBundle> SearchBundles( ISearch search, List<IBundle> lstBundles )
        {

            List<IBundle> lstResults = new List<IBundle>( lstBundles );

            foreach ( KeyValuePair<eSearchCriteria, string> currCriteria in search.Criteria )
            {
                switch ( currCriteria.Key )
                {
                    case eSearchCriteria.Basic:
                        lstResults = BasicBundleSearch( currCriteria.Value, lstResults );
                        break;
                    case eSearchCriteria.System:
                        lstResults = BundleSystemSearch( currCriteria.Value, lstResults );
                        break;
                    case eSearchCriteria.OS:
                        lstResults = BundleOSSearch( currCriteria.Value, lstResults );
                        break;
                    default:
                        // An unhandled criterion with a non-empty value empties the result, and it
                        // stays empty for the rest of the criteria. An empty value is ignored.
                        if ( currCriteria.Value.Length > 0 )
                            lstResults = new List<IBundle>();
                        break;
                }
            }

            return lstResults;
        }// EOM

        /// <summary>
        /// searches the os table of bundles
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstBundles"></param>
        /// <returns></returns>
        public static List<IBundle> BundleOSSearch( string strSearchString, List<IBundle> lstBundles )
        {
            // Starts from the full list and removes non-matches; an empty search string keeps
            // every bundle.
            List<IBundle> lstReturn = new List<IBundle>( lstBundles );

            // check for an empty search string
            if ( string.IsNullOrEmpty( strSearchString ) )
                return lstReturn;

            foreach ( IBundle bund in lstBundles )
            {
                // don't incorperate the families if search string says to avoid the types...
                if ( strSearchString.Equals( PDKComponents.EnterpriseWindows )
                     || strSearchString.Equals( PDKComponents.EnterpriseLinux )
                     )
                {
                    // this bundle doesnt belong to the os type family, I dont want it
                    if ( !MatchesOSTypeSearch( bund, strSearchString ) )
                    {
                        lstReturn.Remove( bund );
                    }
                }//ignore types
                else if ( BundleOSSearch( strSearchString, bund ) == false )
                {
                    lstReturn.Remove( bund );
                }
            }// EOL


            return lstReturn;
        }

        /// <summary>
        /// special case for ostype search
        /// </summary>
        /// <param name="bundle"></param>
        /// <param name="strSearchString"></param>
        /// <returns></returns>
        private static bool MatchesOSTypeSearch( IBundle bundle, string strSearchString )
        {
            // Yes I know... ugly.....
            if ( strSearchString.Equals( PDKComponents.EnterpriseWindows ) )
            {
                // "as Bundle" yields null for other IBundle types, and GetDataRow then throws.
                DataRow drCurr = ( bundle as Bundle ).GetDataRow();
                string strOs = drCurr[ "OS" ].ToString();
                // we found one
                if ( strOs.Equals( PDKBundles.WindowsBundle ) )
                {
                    return true;
                }
            }
            else if ( strSearchString.Equals( PDKComponents.EnterpriseLinux ) )
            {
                DataRow drCurr = ( bundle as Bundle ).GetDataRow();
                string strOs = drCurr[ "OS" ].ToString();

                if ( strOs.Equals( PDKBundles.LinuxBundle ) )
                {
                    return true;
                }
            }
            else
            {
                return false;
            }

            // True only when the search string names a family and the "OS" column equals that
            // family's bundle value.
            return false;
        }
        /// <summary>
        /// search assigned OS rows for a string
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="bundle"></param>
        /// <returns></returns>
        public static bool BundleOSSearch( string strSearchString, IBundle bundle )
        {

            var lstBundles = new List<IBundle>();
            lstBundles.Add( bundle );

            List<IOperatingSystem> lstOSes = null;
            ICommand cmd = new GetOSesForBundles( lstBundles, ref lstOSes );
            // Errors from GetOSesForBundles are swallowed; a null OS list means no match.
            CommandUtilities.RunCommand( cmd );

            // test for null...
            if ( null != lstOSes )
            {
                foreach ( IOperatingSystem operatingSystem in lstOSes )
                {
                    DataRow drCurr = ( operatingSystem as OperatingSystemData ).GetDataRow();

                    List<DataRow> searchRowList = new List<DataRow>();
                    searchRowList.Add( drCurr );
                    // Same column pattern as BundleSystemSearch: every release-OS column name
                    // except ReleaseID.
                    List<string> ignoreCols = new List<string>( PDKTableRelations.strArrReleaseOSesColumnNames );
                    ignoreCols.Remove( "ReleaseID" );

                    List<DataRow> lstDRSearch = TableOperations.Search( strSearchString, searchRowList.ToArray(), ignoreCols );
                    if ( lstDRSearch.Count > 0 )
                    {
                        // The first matching OS row ends the search.
                        return true;
                    }
                }
            }// else do nothing..its null

            return false;
        }


        /// <summary>
        /// basic search
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstBundles"></param>
        /// <returns></returns>
        public static List<IBundle> BasicBundleSearch( string strSearchString, List<IBundle> lstBundles )
        {
            // create a list for our working
            List<IBundle> lstResults = new List<IBundle>();

            // check for an empty search string
            if ( string.IsNullOrEmpty( strSearchString ) )
                return new List<IBundle>( lstBundles );

            foreach ( IBundle bund in lstBundles )
            {
                // The Contains check means a bundle listed twice appears once in the results.
                if ( BasicBundleSearch( strSearchString, bund ) && !lstResults.Contains( bund ) )
                {
                    lstResults.Add( bund );
                }
            }

            return lstResults;
        }

        /// <summary>
        /// this method will search a single IBundle for a string
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="bundle"></param>
        /// <returns></returns>
        public static bool BasicBundleSearch( string strSearchString, IBundle bundle )
        {
            // The column list passed on is every column of the bundle's own row.
            DataRow drCurr = ( bundle as Bundle ).GetDataRow();
            List<string> lstStrIgnoreCols = new List<string>();
            foreach ( DataColumn col in drCurr.Table.Columns ){
                lstStrIgnoreCols.Add( col.ColumnName );
            }

            // search just this one bundle
            return TableOperations.SearchDataRow( strSearchString, drCurr, lstStrIgnoreCols );

        }

        /// <summary>
        /// search bundle for system rows
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="lstBundles"></param>
        /// <returns></returns>
        public static List<IBundle> BundleSystemSearch( string strSearchString, List<IBundle> lstBundles )
        {
            // create a list for our working
            List<IBundle> lstResults = new List<IBundle>();

            // check for an empty search string
            if ( string.IsNullOrEmpty( strSearchString ) )
            {
                return new List<IBundle>( lstBundles );
            }

            foreach ( IBundle bundle in lstBundles )
            {
                if ( BundleSystemSearch( strSearchString, bundle ) && !lstResults.Contains( bundle ) )
                {
                    lstResults.Add( bundle );
                }
            }

            return lstResults;
        }
        /// <summary>
        /// searches system rows for a string
        /// </summary>
        /// <param name="strSearchString"></param>
        /// <param name="bundle"></param>
        /// <returns></returns>
        public static bool BundleSystemSearch( string strSearchString, IBundle bundle )
        {
            // The direct cast throws for a non-Bundle. Platforms that are not Platform are
            // skipped, and found stays false if none match.
            Bundle tempBun = (Bundle)bundle;
            bool found = false;
            foreach ( IPlatform platform in tempBun.Platforms )
            {
                Platform plat = platform as Platform;
                if ( plat != null )
                {
                    DataRow drCurr = plat.GetDataRow();
                    List<string> ignoreCols = new List<string>();
                    foreach ( DataColumn col in drCurr.Table.Columns )
                    {
                        ignoreCols.Add( col.ColumnName );
                    }
                    if ( ignoreCols.Contains( "ReleaseID" ) )
                    {
                        ignoreCols.Remove( "ReleaseID" );
                    }

                    found = TableOperations.SearchDataRow( strSearchString, drCurr, ignoreCols );

                    if ( found )
                    {
                        break;
                    }
                }
            }

            return found;
        }


        /// <summary>
        /// SearchBundleComponents - the helper method used to search all the TABLES of components in a list of bundles
        /// </summary>
        /// <param name="lstBundles"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        public static List<IBundle> SearchBundleComponents( List<IBundle> lstBundles, ISearch search )
        {

            // System and OS were already applied at bundle level, so only the remaining criteria
            // are matched against components. "as SearchObject" yields null for other ISearch
            // types.
            ISearch workingSearch = new SearchObject( search as SearchObject );

            // we are only interested in other searches at this point
            if ( workingSearch.Criteria.ContainsKey( eSearchCriteria.System ) )
            {
                workingSearch.Criteria.Remove( eSearchCriteria.System );
            }
            if ( workingSearch.Criteria.ContainsKey( eSearchCriteria.OS ) )
            {
                workingSearch.Criteria.Remove( eSearchCriteria.OS );
            }

            // we have nothing to search with now, return the empty list
            if ( workingSearch.Criteria.Count == 0 )
                return new List<IBundle>();


            var lstBunResults = new List<IBundle>( lstBundles.Count );

            // The loop variable is typed Bundle, so a non-Bundle element throws
            // InvalidCastException.
            foreach ( Bundle bundle in lstBundles )
            {
                foreach ( IComponent component in bundle.Components )
                {
                    var lstComponent = new List<IComponent>();
                    lstComponent.Add( component );               
                    List<IComponent> lstComponentResults = null;
                    ICommand cmd = new SearchComponents( workingSearch,
                                                                 lstComponent,
                                                                 ref lstComponentResults );

                    // Failures are swallowed, which is why the results are checked for null.
                    CommandUtilities.RunCommand(cmd);

                    if ( lstComponentResults != null &&
                         lstComponentResults.Count > 0 &&
                         !lstBunResults.Contains( bundle ) )
                    {
                        // One matching component is enough, so the rest of this bundle's
                        // components are skipped.
                        lstBunResults.Add( bundle );
                        break;
                        // we have a winner!
                    }
                }// for each component

            }// for each bundle

            // now we have some bundles...
            return lstBunResults;
        }

    }// eom
}
