using System.Collections.Generic;
using Interfaces.Applications;
using RepositoryController.Objects;
using Utilities;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Command class use to set the inventory component of repo
    /// </summary>
    internal class UpdateInventoryCollectors : ICommand
    {
        private Repository m_repo;
        private List<Repository.InventoryComponent> m_lstInvCols;

        /// <summary>
        /// Construsctor for a update components command
        /// </summary>
        /// <param name="repo">repository to update components for</param>
        /// <param name="lstInventoryComponents">list of inventory components to update</param>
        public UpdateInventoryCollectors(IRepository repo, List<IInventoryComponent> lstInventoryComponents)
        {
            m_repo = (Repository)repo;
            // Items are converted to the concrete inventory type at construction. ConvertAll
            // returns a new list, so later changes to the caller's list are not seen.
            m_lstInvCols = lstInventoryComponents.ConvertAll(Utilities.TypeConverter.ArbitraryCast<IInventoryComponent, Repository.InventoryComponent>());
        }

        /// <summary>
        /// Method caller to update all specified componenets within a specified repo
        /// </summary>
        /// <returns>status of command</returns>
        public IStatus Execute()
        {
            // Components are updated one at a time in list order, and Execute always returns
            // success.
            foreach (Repository.InventoryComponent component in m_lstInvCols)
            {
                m_repo.UpdateInventoryComponent(component);
            }

            return new CommandStatus(eStatus.SUCCESS);
        }
    }
}
