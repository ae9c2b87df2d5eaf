/*
 * Collects the distinct operating systems supported by a list of components, in order of first
 * appearance, into the list handed back through the constructor's ref parameter. Execute catches
 * any exception and returns it as an Error status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    class GetOperatingSystems : Interfaces.Applications.ICommand
    {
        private List<IComponent> m_lstComponents;
        private List<IOperatingSystem> m_lstOperatingSystems = null;

        public GetOperatingSystems(List<IComponent> lstComponents, ref List<IOperatingSystem> lstResults)
        {
            lstResults = new List<IOperatingSystem>();
            m_lstOperatingSystems = lstResults;
            m_lstComponents = lstComponents;
        }
        
        public IStatus Execute()
        {
            try
            {
                // Nothing is appended until the whole list is built, so a failure partway through
                // leaves the caller's list empty.
                m_lstOperatingSystems.AddRange(GetOSesFromComponents(m_lstComponents));

                return new CommandStatus(eStatus.Success);
            }
            catch(Exception ex)
            {
                return new CommandStatus(eStatus.Error, ex.Message);
            }
        }

        private static List<IOperatingSystem> GetOSesFromComponents(List<IComponent> lstComponents)
        {
            var lstOperatingSystems = new List<IOperatingSystem>();
            foreach(var entry in lstComponents)
            {
                // The as cast gives null for an entry that is not a Component. Reading
                // OperatingSystems on it then throws, and Execute reports that as an Error.
                var castedComponent = (entry as Component);
                foreach (var os in castedComponent.OperatingSystems)
                {
                    // Contains relies on IOperatingSystem equality, so an OS listed by two
                    // components is added only once.
                    if (!lstOperatingSystems.Contains(os))
                    {
                        lstOperatingSystems.Add(os);
                    }
                }
            }

            return lstOperatingSystems;
        }
    }
}
