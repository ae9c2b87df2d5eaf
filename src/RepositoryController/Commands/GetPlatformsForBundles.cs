using System;
using System.Collections.Generic;
using System.Linq;
using Interfaces.Applications;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class to get platforms within a list of bundles
    /// </summary>
    internal class GetPlatformsForBundles : ICommand
    {
        List<IBundle> m_lstBundles;
        List<IPlatform> m_lstResults;

        /// <summary>
        /// Constructor for a command to get list of platforms for a list of bundles
        /// </summary>
        /// <param name="lstBundles">list of bundles to gather platfomrs for</param>
        /// <param name="lstResults">list of platfomrs gathered from the bundles</param>
        public GetPlatformsForBundles(List<IBundle> lstBundles, ref List<IPlatform> lstResults)
        {
            m_lstBundles = lstBundles;
            // The result list is created here and handed back through the reference. Any list the
            // caller passed is replaced, and it is filled only when Execute runs.
            lstResults = new List<IPlatform>();
            m_lstResults = lstResults;
        }

        /// <summary>
        /// Method caller to gather all platforms in a list of bundles
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            foreach (IBundle bundle in m_lstBundles)
            {
                Objects.Bundle rcBundleObject = ((Objects.Bundle)bundle);
                // Each platform is added once, in order of first appearance. Contains uses the
                // platform's equality, so a platform shared by several bundles appears once. An
                // empty bundle list yields an empty result and success.
                foreach (IPlatform platform in rcBundleObject.Platforms)
                {
                    if (!m_lstResults.Contains(platform))
                    {
                        m_lstResults.Add(platform);
                    }
                }
            }
            return new CommandStatus(eStatus.SUCCESS);
        }
    }
}
