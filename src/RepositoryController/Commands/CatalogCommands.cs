/*
 * Copies components into a bundle in two stages. The constructor validates first: it takes the
 * bundle's current components, appends candidates not already there, runs
 * ValidateComponentsAsBundle and returns the report through the ref parameter, so the caller can
 * inspect it before running the command. Execute then adds each candidate that is absent from
 * every report category, importing it into the owning repository when no repository component has
 * the same file name, and removes components the report marks as older versions.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{
    class CopyComponentsToBundle : ICommand
    {
        Bundle m_bundle;
        BundleValidation m_report;
        List<Component> m_lstComponents = new List<Component>();

		public CopyComponentsToBundle(List<IComponent> lstComponents, IBundle bundle, ref IBundleValidation result)
        {

            m_bundle = bundle as Bundle;

			// Search within the target bundle for components
            List<IComponent> lstBundleComponents = null;
            List<IBundle> lstBundle = new List<IBundle>();
            lstBundle.Add(bundle);
            ICommand searchCommand = new SearchBundlesForComponents(null, lstBundle, ref lstBundleComponents);
			CommandUtilities.RunCommand(searchCommand, string.Empty, string.Empty);

			// Add components to be copied to the list to be validated
            foreach (IComponent aComponent in lstComponents)
            {
                Component objComponent = aComponent as Component;
                // When the bundle search leaves the list null, no candidates are appended and the
                // null list is passed on to validation.
                if ((lstBundleComponents != null) && (!lstBundleComponents.Contains(objComponent)))
                {
                    lstBundleComponents.Add(objComponent);
                }
            }

			// Validate components, and save result into the report
            IBundleValidation report = null;
            ICommand objCommand = new ValidateComponentsAsBundle(lstBundleComponents, bundle, ref report);
            CommandUtilities.RunCommand(objCommand, string.Empty, string.Empty);

            result = report;
            m_report = report as BundleValidation;
            // Execute works through every candidate, including ones already in the bundle, and
            // relies on IsValidToCopy to skip those named in the report.
            m_lstComponents = lstComponents.ConvertAll<Component>(TypeConverter.ArbitraryCast<IComponent, Component>());
        }

        #region ICommand Members

		/// <summary>
		/// Components are inserted before older versions are removed, and nothing is written to
		/// disk here; the repository's data set is only reset from its own copy.
		/// </summary>
		public IStatus Execute()
        {
			// Get repository owning the bundle
            Repository repository = m_bundle.Repository;

			// Add valid components to the target bundle (but not the repository)
            foreach (Component component in m_lstComponents)
            {
                if (!IsValidToCopy(component, m_report))
                {
                    continue;
                }
                InsertComponentIntoBundle(component, m_bundle);
            }

			// Remove all older version from the target bundle (but not the repository)
            BundleValidationUtilities.RemoveAllOldVersions(m_bundle, m_report);

			// Update repository data set with the bundle changes (but not the actual file)
            repository.SetData(repository.GetDataSetCopy());

			// YES, we're done.  Feel free to save the repository any old time.  No biggy.
            return new CommandStatus(eStatus.Success);
        }

		/// <summary>
		/// Removes every component listed under OlderVersionInBundle from the bundle; does nothing
		/// when the report has no such key.
		/// </summary>
		private static void RemoveAllOldVersions(Bundle bundle, IBundleValidation report)
        {
            if (report.ValidationResults.ContainsKey(eValidationState.OlderVersionInBundle))
            {
                List<IComponent> lstOldOneesInBundle = report.ValidationResults[eValidationState.OlderVersionInBundle];
                foreach (IComponent component in lstOldOneesInBundle)
                {
                    bundle.RemoveComponent(component);
                }
            }
        }


		/// <summary>
		/// Reuses a repository component with the same file name, so the bundle refers to the
		/// repository's instance rather than the candidate. When none exists, the candidate is
		/// imported and looked up again, and the method throws if it still cannot be found.
		/// </summary>
		private static void InsertComponentIntoBundle(Component component, Bundle bundle)
        {
            Repository oRepository = bundle.Repository;
            string strFileName = component.FileName;
            IComponent existingComponent = FindComponentByName(strFileName, oRepository);
            if (existingComponent == null)
            {
                oRepository.ImportComponent(component);
                existingComponent = FindComponentByName(strFileName, oRepository);
                if (existingComponent == null)
                {
                    throw new Exception("Failed to import component");
                }
            }
            bundle.AddComponent(existingComponent);
        }

		/// <summary>
		/// True when any component in the repository has the given file name.
		/// </summary>
		private static bool FileExistsInRepository(string strFileName, Repository repository)
		{
			IComponent component = FindComponentByName(strFileName, repository);
			bool result = (component != null);
			return result;
		}


		/// <summary>
		/// Linear scan with an exact, case-sensitive comparison on FileName; the first match wins,
		/// and null means no match.
		/// </summary>
		private static IComponent FindComponentByName(string strFileName, Repository repository)
        {
            foreach (IComponent componentInRepo in repository.Components)
            {
                if (componentInRepo.FileName == strFileName)
                {
                    return componentInRepo;
                }
            }

            return null;
        }

		/// <summary>
		/// A component listed in any validation category is rejected, not just in error categories;
		/// Contains uses the component's equality.
		/// </summary>
		private static bool IsValidToCopy(Component component, IBundleValidation report)
        {
            Dictionary<eValidationState, List<IComponent>> result = report.ValidationResults;
            foreach (eValidationState state in result.Keys)
            {
                List<IComponent> lstComponentInReportCategory = result[state];
                if (lstComponentInReportCategory.Contains(component))
                {
                    return false;
                }
            }
            return true;
        }

        #endregion
    }
}
