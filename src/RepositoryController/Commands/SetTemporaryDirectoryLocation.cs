using Utilities;
using Utilities.PDK;
using RepositoryController.Objects;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class use to set a specified directory as the temporary directory
    /// </summary>
    internal class SetTemporaryDirectoryLocation : ICommand
    {
        private string m_strTarget;

        /// <summary>
        /// Constructor for a set temporary directory command
        /// </summary>
        /// <param name="strTarget">directory to switch temporary directory to</param>
        public SetTemporaryDirectoryLocation(string strTarget)
        {
            // The target is stored unchecked; a null or nonexistent path is passed on as given.
            m_strTarget = strTarget;
        }

        /// <summary>
        /// Method caller to set a specified temporary directory
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            // This sets a static base directory, so it affects every later user of
            // TemporaryDirectory, not only this repository.
            TemporaryDirectory.BaseTempDirectory = m_strTarget;

            return new CommandStatus(eStatus.SUCCESS);
        }
    }
}
