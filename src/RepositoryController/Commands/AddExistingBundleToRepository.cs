using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using DownloadManager;
using Utilities;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command to import a bundle into another repository.
    /// </summary>
    internal class AddExistingBundleToRepository : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bundle">The bundle to import into a repo</param>
        /// <param name="destinationRepo">The repository to import the bundle into</param>
        /// <param name="bCreateNewBundleIdOnImport">Whether the imported bundle gets a new id</param>
        public AddExistingBundleToRepository(IBundle bundle, IRepository destinationRepo, bool bCreateNewBundleIdOnImport)
        {
            // The casts mean an IRepository or IBundle that is not the concrete type fails when
            // the command is constructed rather than when it runs.
            m_repository = (Repository)destinationRepo;
            m_bundle = (Bundle)bundle;
            m_bCreateNewBundleIdOnImport = bCreateNewBundleIdOnImport;
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Executes the import of a bundle into a single repository
        /// </summary>
        /// <returns>CommandStatus object reporting on the result of the command.</returns>
        public IStatus Execute()
        {
            // Defaults to failure; only a true result from the repository import turns it into
            // success.
            IStatus status = new CommandStatus(eStatus.Failed, "Problem importing bundle");

            bool bImportCompleted = ImportBundle();

            if (bImportCompleted)
            {
                status = new CommandStatus(eStatus.Success);
            }


            return status;
        }
        #endregion

        private bool ImportBundle()
        {
            // The flag is passed through unchanged; the repository decides whether the imported
            // bundle receives a new id.
            return m_repository.ImportBundle(m_bundle,m_bCreateNewBundleIdOnImport);
        }

        #region Data

        private Repository m_repository;
        private Bundle m_bundle;
        private bool m_bCreateNewBundleIdOnImport = false;
        #endregion
    }
}
