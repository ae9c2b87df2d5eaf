using System.Data;
using Interfaces.Applications;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command to create an empty repository
    /// </summary>
    internal class CreateEmptyRepository : ICommand
    {
        private Repository m_repository;
        private string m_strRepoName;

        /// <summary>
        /// Constructor for an create empty repository command
        /// </summary>
        /// <param name="repository">output parameter of the created repository</param>
        /// <param name="strRepoName">input paramter of the name of the repository to create</param>
        public CreateEmptyRepository(ref IRepository repository, string strRepoName)
        {
            // The repository is handed back to the caller here, before Execute runs, so the caller
            // holds an instance whose data is set only once Execute succeeds.
            m_repository = new Repository();
            repository = m_repository;
            m_strRepoName = strRepoName;
        }

        /// <summary>
        /// Method caller to create an empty repository
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            // Status starts as an error and is replaced only when a data set was created; a null
            // data set leaves the repository without data.
            IStatus status = new CommandStatus(eStatus.INTERNAL_OPERATION_ERROR, "problem creating empty repository");
            DataSet repositoryDataSet = RepositoryControllerUtilities.CreateNewEmptyRepositoryDataSet(m_strRepoName);
            if (repositoryDataSet != null)
            {
                m_repository.SetData(repositoryDataSet);
                status = new CommandStatus(eStatus.SUCCESS);
            }

            return status;
        }
    }
}
