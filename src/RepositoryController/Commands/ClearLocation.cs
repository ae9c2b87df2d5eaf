using RepositoryController.Objects;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command to clear out the location of a repository
    /// </summary>
    internal sealed class ClearLocation : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="repository">The repository whose location is cleared</param>
        public ClearLocation(ref IRepository repository)
        {
            // The cast throws at construction if the argument is not the concrete Repository type.
            m_repository = (Repository)repository;
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Executes the command 
        /// </summary>
        /// <returns>cmd status</returns>
        public IStatus Execute()
        {
            // The assignment is the whole command, so success is always reported.
            m_repository.Location = "";
            return new CommandStatus(eStatus.Success);
        }

        #endregion

        private Repository m_repository;
    }
}
