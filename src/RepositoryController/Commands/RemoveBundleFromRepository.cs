/*
 * Removes a bundle from a repository through the repository's own RemoveBundle call.
 */
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;
using Utilities;
using Utilities.PDK;

namespace RepositoryController.Commands
{
	class RemoveBundleFromRepository : ICommand
	{
		private RepositoryController.Objects.Bundle m_bundle;
		private RepositoryController.Objects.Repository m_repository;

		public RemoveBundleFromRepository(IBundle bundle, IRepository repository)
		{
			// Both casts throw InvalidCastException if the interfaces are backed by other
			// implementations.
			m_bundle = (RepositoryController.Objects.Bundle)bundle;
			m_repository = (RepositoryController.Objects.Repository)repository;
		}

		public IStatus Execute()
		{
			m_repository.RemoveBundle(ref m_bundle);
			// Reports OK whatever RemoveBundle did.
			return new RepositoryController.Objects.CommandStatus(eStatus.OK);
		}
	}
}
