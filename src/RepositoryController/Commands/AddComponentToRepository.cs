using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using DownloadManager;
using Utilities;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command to add a component to a repository.
    /// </summary>
    internal class AddComponentToRepository : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="component">The component to add</param>
        /// <param name="destinationRepo">The repository to add the component to</param>
        public AddComponentToRepository(IComponent component, IRepository destinationRepo)
        {
            // The casts throw InvalidCastException when the command is built if the arguments are
            // not the concrete Repository and Component types, so a mismatch fails before Execute
            // runs.
            m_repository = (Repository)destinationRepo;
            m_component = (Component)component;
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Executes the import of a component into a single repository
        /// </summary>
        /// <returns>CommandStatus object reporting on the result of the command.</returns>
        public IStatus Execute()
        {
            // Status starts as failure and is replaced only when the repository reports a
            // successful import.
            IStatus status = new CommandStatus(eStatus.Failed, "Problem importing component");

            if (ImportComponent(m_component))
            {
                status = new CommandStatus(eStatus.Success);
            }


            return status;
        }
        #endregion

        private bool ImportComponent(Component component)
        {
            return m_repository.ImportComponent(component);
        } 

        #region Data

        private Repository m_repository;
        private Component m_component;
        #endregion
    }
}
