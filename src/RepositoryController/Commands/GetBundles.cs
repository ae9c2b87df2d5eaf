/*
 * Collects the distinct bundles that contain any of the given components, in order of first
 * appearance. The result list is created in the constructor and returned through its ref
 * parameter. Duplicates are detected with List.Contains, so they depend on how IBundle instances
 * compare for equality.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    class GetBundles : Interfaces.Applications.ICommand
    {
        private List<IComponent> m_lstComponents;
        private List<IBundle> m_lstBundles = null;

        public GetBundles(List<IComponent> lstComponents, ref List<IBundle> lstResults)
        {
            lstResults = new List<IBundle>();
            m_lstBundles = lstResults;
            m_lstComponents = lstComponents;
        }
        
        public IStatus Execute()
        {
            // Execute has no try/catch and always reports Success when it returns; an exception
            // from a cast or a null list reaches the caller instead.
            foreach (IComponent component in m_lstComponents)
            {
                var entries = GetBundlesForComponent(component);
                foreach (var entry in entries)
                {
                    if (!m_lstBundles.Contains(entry))
                    {
                        m_lstBundles.Add(entry);
                    }
                }
            }
            return new CommandStatus(eStatus.Success);
        }

        private static ICollection<IBundle> GetBundlesForComponent(IComponent component)
        {
            // The direct cast throws InvalidCastException for an IComponent that is not a
            // Component.
            var castedComponent = (Component)component;
            return castedComponent.Bundles;
        }
    }
}
