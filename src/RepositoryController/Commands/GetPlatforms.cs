/*
 * Collects the distinct platforms of a list of components, in order of first appearance, into the
 * list handed back through the constructor's ref parameter. Execute reports any exception as an
 * Error status with its message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    class GetPlatforms : Interfaces.Applications.ICommand
    {
        private List<IComponent> m_lstComponents;
        private List<IPlatform> m_lstPlatforms = null;

        public GetPlatforms(List<IComponent> lstComponents, ref List<IPlatform> lstResults)
        {
            lstResults = new List<IPlatform>();
            m_lstPlatforms = lstResults;
            m_lstComponents = lstComponents;
        }

        public IStatus Execute()
        {
            try
            {
                // The platforms are gathered into a separate list first, so the caller's list
                // stays empty if gathering throws.
                m_lstPlatforms.AddRange(GetPlatformsFromComponentList(m_lstComponents));
                return new CommandStatus(eStatus.Success);
            }
            catch (Exception ex)
            {
                return new CommandStatus(eStatus.Error, ex.Message);
            }
        }

        private static List<IPlatform> GetPlatformsFromComponentList(List<IComponent> lstComponents)
        {
            var lstPlatforms = new List<IPlatform>();
            foreach (var entry in lstComponents)
            {
                // A non-Component entry becomes null here and fails on the next line. Declaring
                // the loop variable as Platform also casts every element, so any other IPlatform
                // type throws too.
                var castedComponent = (entry as Component);
                foreach (Platform platform in castedComponent.Platforms)
                {
                    if (!lstPlatforms.Contains(platform))
                    {
                        lstPlatforms.Add(platform);
                    }
                }
            }

            return lstPlatforms;
        }        
    }
}
