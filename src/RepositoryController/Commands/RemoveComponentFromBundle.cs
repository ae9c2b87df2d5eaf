/*
 * Removes one component from a bundle, first checking that the bundle's data row belongs to a
 * repository DataSet and that this DataSet still has the bundle contents table. Either check
 * failing returns an Error status and leaves the bundle unchanged.
 */
using System;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using System.Diagnostics;
using System.Data;
using Utilities.PDK;
    
namespace RepositoryController.Commands
{
	internal class RemoveComponentFromBundle : ICommand
	{
		private IComponent m_component;
		private RepositoryController.Objects.Bundle m_bundle;

		public RemoveComponentFromBundle(IComponent component, IBundle bundle)
		{
			m_component = component;
			m_bundle = (RepositoryController.Objects.Bundle)bundle;
		}

		public IStatus Execute()
		{
			DataRow RequestedBundle = m_bundle.GetDataRow();
			// A bundle whose row table is not part of a DataSet has no repository, and its
			// contents cannot be looked up.
			DataSet dsRepository = RequestedBundle.Table.DataSet;
			if (dsRepository == null)
			{
				Debug.WriteLine("Bundle Doesn't been attached to any Repository!!!");
				return new RepositoryController.Objects.CommandStatus(eStatus.Error, "Bundle isn't attached to a Repository, cannot perform operations on it");
			}

			if (!dsRepository.Tables.Contains(PDKTableRelations.BundleContentsTableName))
			{
				Debug.WriteLine("BundleContentsTable no longer exists, please contact your Administrator!!!");
				return new RepositoryController.Objects.CommandStatus(eStatus.Error, "Repository is malformed, cannot locate Bundle Contents");
			}

			// Runs only once both checks pass, so the removal always has a bundle contents table
			// to act on.
			m_bundle.RemoveComponent(m_component);

			return new RepositoryController.Objects.CommandStatus(eStatus.OK);
		}
	}
}
