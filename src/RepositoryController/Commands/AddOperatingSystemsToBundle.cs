using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using DownloadManager;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command to add a set of OperatingSystems to a bundle from the repository.
    /// </summary>
    internal sealed class AddOperatingSystemsToBundle : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bundleToModify">Reference to the bundle to add operating systems to</param>
        /// <param name="lstOperatingSystemsToAdd">The list of os's to add.</param>
        public AddOperatingSystemsToBundle(IBundle bundleToModify, List<IOperatingSystem> lstOperatingSystemsToAdd)
        {
            m_bundle = (Bundle)bundleToModify;
            // The list is copied, so later changes to the caller's list do not change what this
            // command adds. A null list throws ArgumentNullException here.
            m_lstOperatingSystemsToAdd = new List<IOperatingSystem>(lstOperatingSystemsToAdd);
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Executes the command to add operating systems to a bundle in the repository.
        /// </summary>
        /// <returns>Command status reporting the result of the operation</returns>
        public IStatus Execute()
        {
            // Success is reported unconditionally, because the bundle call returns no result to
            // check.
            m_bundle.AddOperatingSystems(m_lstOperatingSystemsToAdd);
            return new CommandStatus(eStatus.Success);
        }

        #endregion

        #region Data

        private Bundle m_bundle;                    // reference to the bundle to be modified
        private List<IOperatingSystem> m_lstOperatingSystemsToAdd;   //List of operating systems to add once the command is run

        #endregion
    }
}
