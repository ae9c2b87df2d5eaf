using System.Collections.Generic;
using System.Linq;
using Interfaces.Applications;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class to remove a list of platforms from a bundle
    /// </summary>
    internal sealed class RemovePlatformsFromBundle : ICommand
    {
        /// <summary>
        /// Member variable for the bundle to remove platforms from
        /// </summary>
        private RepositoryController.Objects.Bundle m_bundle;
        private List<IPlatform> m_lstPlatformsToRemove;

        /// <summary>
        /// Constructor for a command to remove a list of platforms from a bundle
        /// </summary>
        /// <param name="bundleToModify">bundle to remove platforms from</param>
        /// <param name="lstPlatformsToRemove">list of platforms to remove from the bundle</param>
        public RemovePlatformsFromBundle(Interfaces.Applications.Objects.IBundle bundleToModify, List<IPlatform> lstPlatformsToRemove)
        {
            // A direct cast, so an IBundle of another type throws InvalidCastException at
            // construction.
            m_bundle = (RepositoryController.Objects.Bundle)bundleToModify;
            // The platform list is copied, so later changes to the caller's list do not affect
            // what Execute removes.
            m_lstPlatformsToRemove = new List<IPlatform>(lstPlatformsToRemove);
        }

        /// <summary>
        /// Method caller to remove the specified platforms from the bundle
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            // Always reports success; the bundle is modified in place.
            m_bundle.RemovePlatforms(m_lstPlatformsToRemove);
            return new CommandStatus(eStatus.SUCCESS);
        }
    }
}
