/*
 * Collects the distinct devices referenced by a list of components into the list handed back
 * through the constructor's ref parameter. Execute turns any exception into an Error status that
 * carries the exception message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    class GetDevices : Interfaces.Applications.ICommand
    {
        private List<IComponent> m_lstComponents;
        private List<IDevice> m_lstDevices = null;

        public GetDevices(List<IComponent> lstComponents, ref List<IDevice> lstResults)
        {
            lstResults = new List<IDevice>();
            m_lstDevices = lstResults;
            m_lstComponents = lstComponents;
        }
        
        public IStatus Execute()
        {
            try
            {
                // The whole device list is built before AddRange, so an exception while building
                // it leaves the result list empty instead of partly filled.
                m_lstDevices.AddRange(GetDevicesFromComponents(m_lstComponents));

                return new CommandStatus(eStatus.Success);
            }
            catch(Exception ex)
            {
                return new CommandStatus(eStatus.Error, ex.Message);
            }
        }
        
        private static List<IDevice> GetDevicesFromComponents(List<IComponent> lstComponents)
        {
            var lstDevices = new List<IDevice>();            
            // The foreach variable is typed Component, so each element is cast and a non-Component
            // throws; Execute catches this and reports it as an Error.
            foreach (Component component in lstComponents)
            {
                foreach (var device in component.Devices)
                {
                    // Contains uses the devices' equality, and the check makes a device shared by
                    // several components appear once, at its first position.
                    if (!lstDevices.Contains(device))
                    {
                        lstDevices.Add(device);
                    }
                }
            }

            return lstDevices;
        }        
    }
}
