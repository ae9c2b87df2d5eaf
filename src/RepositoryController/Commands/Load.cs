/*
 * Reads a repository catalog from a URI into a new Repository that the caller receives through the
 * constructor's ref parameter. It then syncs the components' base locations.
 */
using RepositoryController.Objects;
using Writers;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    class Load : Interfaces.Applications.ICommand
    {
        private IRepository m_Repository;
        private string m_strCatalogURI = "";

        public Load(string strCatalogURI, ref IRepository repository)
        {
            // The caller gets the new, still empty Repository right away; it is filled only when
            // Execute runs.
            repository = new Repository();
            m_Repository = repository;
            m_strCatalogURI = strCatalogURI;
        }

        /// <summary>
        /// Has no exception handling, so a failed read reaches the caller. The casts hold because
        /// the constructor always creates a Repository.
        /// </summary>
        public IStatus Execute()
        {
            var writer = new PDKRepositoryWriter(null);
            var ds = writer.Read(m_strCatalogURI);
            ((Repository)m_Repository).SetData(ds);
            ((Repository)m_Repository).SyncInventoryComponentBaseLocations();
            return new CommandStatus(eStatus.Success);
        }        
    }
}
