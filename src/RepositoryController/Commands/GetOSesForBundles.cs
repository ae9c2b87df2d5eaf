/*
 * Collects the distinct operating systems of a set of bundles into a list the caller receives
 * through the constructor's ref parameter.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities.PDK;

namespace RepositoryController.Commands
{
	class GetOSesForBundles : ICommand
	{
		List<IBundle> m_lstBundles;
		List<IOperatingSystem> m_lstResults;

		public GetOSesForBundles(List<IBundle> bundles, ref List<IOperatingSystem> results)
		{
			m_lstBundles = bundles;
			// The caller's variable is replaced with a new empty list, and the same list is kept
			// here, so items added by Execute appear in the caller's list.
			results = new List<IOperatingSystem>();
			m_lstResults = results;
		}

		#region ICommand Members

		public IStatus Execute()
		{
			foreach (IBundle aBundle in m_lstBundles)
			{
				// A direct cast, so an IBundle that is not a Bundle throws InvalidCastException.
				Bundle bundle = (Bundle)aBundle;
				foreach (IOperatingSystem operatingSystem in bundle.OperatingSystems)
				{
					if (!m_lstResults.Contains(operatingSystem))
					{
						m_lstResults.Add(operatingSystem);
					}
				}
			}
			return new CommandStatus(eStatus.Success);
		}

		#endregion
	}
}
