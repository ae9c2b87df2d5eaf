/*
 * Command that checks a list of components against a bundle through BundleValidationUtilities. It
 * records the outcome in a BundleValidation that the constructor creates and returns to the caller
 * by ref. Execute itself always reports success.
 */
using System.Collections.Generic;

using Interfaces;
using Interfaces.Applications;
using Utilities;
using RepositoryController.Objects;
using Interfaces.Applications.Objects;
using RepositoryController;

namespace RepositoryController.Commands
{
    internal class ValidateComponentsAsBundle : ICommand
    {
        private List<Component> m_lstComponents;
        private Bundle m_bundle;

        private IBundleValidation m_result;
        
        public ValidateComponentsAsBundle(List<IComponent> lstComponents, IBundle bundle, ref IBundleValidation result)
        {
            m_lstComponents = lstComponents.ConvertAll<Component>(Utilities.TypeConverter.ArbitraryCast<IComponent, Component>());
            result = new BundleValidation();
            m_result = result as BundleValidation;
            // A bundle not derived from Bundle becomes null here.
            m_bundle = bundle as Bundle;


        }

        public IStatus Execute()
        {

            BundleValidationUtilities.ValidateComponentsAgainstBundle(m_lstComponents, m_bundle, ref m_result);


            return new CommandStatus(eStatus.Success);
        }
    }
}
