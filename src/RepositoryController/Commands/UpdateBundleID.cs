using System;
using Interfaces.Applications;
using RepositoryController.Objects;
using Utilities;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class to update the ID of a bundle
    /// </summary>
    internal sealed class UpdateBundleID : ICommand
    {
        private string m_strNewBundleID;
        private RepositoryController.Objects.Bundle m_Bundle;

        /// <summary>
        /// Constructor for an update bundle ID command
        /// </summary>
        /// <param name="strNewBundleID">custom bundle ID to set</param>
        /// <param name="bundle">bundle to update ID for</param>
        public UpdateBundleID(string strNewBundleID, ref Interfaces.Applications.Objects.IBundle bundle)
        {
            // Both values must be non-null. The bundle reference is only read and never
            // reassigned.
            if (strNewBundleID == null || bundle == null)
            {
                throw new ArgumentNullException("strBundleID / bundle");
            }
            m_strNewBundleID = strNewBundleID;

            // A direct cast, so an IBundle of another type throws at construction.
            m_Bundle = (RepositoryController.Objects.Bundle)bundle;
        }

        /// <summary>
        /// Method caller to update the ID of a specified bundle with an unique ID string
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            CommandStatus cmdStatus = new CommandStatus(eStatus.SUCCESS);
            Repository repository = m_Bundle.Repository;
            // Uniqueness is checked against the repository that owns the bundle. For a duplicate,
            // the ID is left unchanged and an error status is returned.
            if (RepositoryControllerUtilities.IsIDUnique(m_strNewBundleID, repository))
            {
                m_Bundle.ID = m_strNewBundleID;
            }
            else
            {
                cmdStatus = new CommandStatus(eStatus.INTERNAL_OPERATION_ERROR, "BundleID not unique in Repository");
            }

            return cmdStatus;
        }
    }
}
