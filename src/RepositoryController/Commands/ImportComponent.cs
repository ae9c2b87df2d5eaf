using System.Collections.Generic;
using System.Linq;
using RepositoryController.Objects;
using Interfaces.Applications;
using Utilities;
using Writers;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class to import a new componet into a repository
    /// </summary>
    internal class ImportComponent : ICommand
    {
        private string m_strInputFile;
        private IRepository m_repository;

        /// <summary>
        /// Constructor for an import new componenet command
        /// </summary>
        /// <param name="strInputFile">file to import from</param>
        /// <param name="repository">repository to import into</param>
        public ImportComponent(string strInputFile, ref IRepository repository)
        {
            m_strInputFile = strInputFile;
            // The reference is only read; the component is added into that repository, which is
            // never replaced.
            m_repository = repository;
        }

        /// <summary>
        /// Method caller to import a new component into a repository
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            DUPAddition dupAdditionWriter = new DUPAddition();
            // A null data set means the file could not be read, and this is reported as a user
            // input failure.
            System.Data.DataSet data = dupAdditionWriter.Read(m_strInputFile);

            if (data != null)
            {
                // The data is wrapped in its own repository only to enumerate the components it
                // contains.
                Repository importComponentRepo = new Repository(data);
                ICollection<IComponent> allComponents = importComponentRepo.Components;
                // Exactly one component is required. A count of zero also takes this path and
                // returns the same message.
                if (allComponents.Count != 1)
                {
                    return new CommandStatus(eStatus.USER_INPUT_FILE_FAILURE, "More than one component found");
                }

                ICommand cmdAddComponent = new AddComponentToRepository(allComponents.ElementAt(0), m_repository);
                // Any failure detail from the add command is replaced by a generic message.
                IStatus status = CommandUtilities.RunCommand(cmdAddComponent,"","");
                if (status.Status == eStatus.SUCCESS)
                {
                    return new CommandStatus(eStatus.SUCCESS);
                }
                return new CommandStatus(eStatus.USER_INPUT_FILE_FAILURE, "The adding new component to repository failed");
            }

            return new CommandStatus(eStatus.USER_INPUT_FILE_FAILURE, "The DUP file could not be added to the repository");
        }
    }
}
