using System.Linq;

using Interfaces.Applications;
using RepositoryController.Objects;
using Utilities;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class to delete a component from an in-memory repository
    /// </summary>
    internal class DeleteComponentFromRepository : ICommand
    {
        private Component m_component;
        private Repository m_repository;

        /// <summary>
        /// Constructor for a delete componenet from repository command
        /// </summary>
        /// <param name="component">component to remove</param>
        /// <param name="repository">repository to remove componenet from</param>
        public DeleteComponentFromRepository(IComponent component, IRepository repository)
        {
            // Both arguments are converted with 'as', so any other implementation becomes null
            // here and fails only when Execute uses it.
            m_component = component as Component;
            m_repository = repository as Repository;
        }


        /// <summary>
        /// Method caller to remove a component from a repository
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            m_repository.RemoveComponent(ref m_component);

            // Success is reported unconditionally; Execute has no failure path of its own.
            IStatus status = new CommandStatus(eStatus.SUCCESS);
            return status;
        }
    }
}
