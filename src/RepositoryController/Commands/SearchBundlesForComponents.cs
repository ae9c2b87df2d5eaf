/*
 * Searches the components inside a set of bundles. The constructor flattens the bundles into one
 * component list and builds a component-search command through the factory. Execute runs that
 * command and copies its matches into the list handed back to the caller.
 */
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;

namespace RepositoryController.Commands
{
    internal class SearchBundlesForComponents : ICommand
    {
        private List<IComponent> m_lstResults;
        private List<IComponent> m_lstSearchComponentResults;
        private SearchComponents m_SearchComponentsCommand;


        public SearchBundlesForComponents( ISearch search,
                                           List<IBundle> lstBundles,
                                           ref List<IComponent> lstResults )
        {
            // The caller's ref list is replaced with a new empty list and kept in m_lstResults, so
            // the caller sees no results until Execute runs.
            lstResults = new List<IComponent>();
            m_lstResults = lstResults;

            List<IComponent> lstComponents = RepositoryControllerUtilities.BundlesListToComponentList( lstBundles );

            // now create the search info
            m_SearchComponentsCommand = CommandFactory.CreateSearchComponentsCommand( search,
                                                                                      lstComponents,
                                                                          ref m_lstSearchComponentResults ) as SearchComponents;

        }

        ///<summary>
        /// Searches the components of the given bundles.
        ///</summary>
        /// <returns></returns>
        public IStatus Execute()
        {
            IStatus stat = m_SearchComponentsCommand.Execute();

            // The results are appended rather than assigned, because m_lstResults is the same list
            // object the caller holds.
            m_lstResults.AddRange( m_lstSearchComponentResults );

            return stat;
        }// EOM
    }// eom
}
