/*
 * Removes a set of operating systems from a bundle when the command is executed.
 */
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    sealed class RemoveOperatingSystemsFromBundle: ICommand
    {
        Bundle m_bundle;
        List<IOperatingSystem> m_lstOperatingSystemsToRemove;

        public RemoveOperatingSystemsFromBundle(IBundle bundleToModify, List<IOperatingSystem> lstOperatingSystemsToRemove)
        {
            // A direct cast, so a bundle that is not a Bundle throws here at construction.
            m_bundle = (Bundle)bundleToModify;
            // The list is copied at construction, so later changes to the caller's list do not
            // alter what Execute removes.
            m_lstOperatingSystemsToRemove = new List<IOperatingSystem>(lstOperatingSystemsToRemove);
        }

        #region ICommand Members

        public IStatus Execute()
        {
            m_bundle.RemoveOperatingSystems(m_lstOperatingSystemsToRemove);
            return new CommandStatus(eStatus.Success);
        }

        #endregion
    }
}
