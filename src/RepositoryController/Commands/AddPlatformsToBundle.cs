using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using DownloadManager;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command to add a set of platforms to a bundle from the repository.
    /// </summary>
    internal sealed class AddPlatformsToBundle : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="bundleToModify">Reference to the bundle to add platforms to</param>
        /// <param name="lstPlatformsToAdd">The list of platforms to add.</param>
        public AddPlatformsToBundle(IBundle bundleToModify, List<IPlatform> lstPlatformsToAdd)
        {
            m_bundle = (Bundle)bundleToModify;
            // The copy decouples this command from later edits to the caller's list. A null list
            // throws ArgumentNullException at construction.
            m_lstPlatformsToAdd = new List<IPlatform>(lstPlatformsToAdd);
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Executes the command to add platforms to a bundle in the repository.
        /// </summary>
        /// <returns>Command status reporting the result of the operation</returns>
        public IStatus Execute()
        {
            // Always reports success, because AddPlatforms returns nothing to inspect.
            m_bundle.AddPlatforms(m_lstPlatformsToAdd);
            return new CommandStatus(eStatus.Success);
        }

        #endregion

        #region Data

        private Bundle m_bundle;                    // reference to the bundle to be modified
        private List<IPlatform> m_lstPlatformsToAdd;   //List of platforms to add once the command is run

        #endregion
    }
}
