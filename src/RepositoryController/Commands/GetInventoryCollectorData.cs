using System.Collections.Generic;
using Utilities;
using RepositoryController.Objects;
using DownloadManager;
using Interfaces.Applications;
using Interfaces.Applications.Objects;

namespace RepositoryController.Commands
{
    /// <summary>
    /// Retrieves the collection of inventory collector entries for a repository
    /// </summary>
    internal sealed class GetInventoryCollectorData : ICommand
    {
        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="inputRepository">The repository to get inventory collector data from</param>
        /// <param name="colInventoryData">Set to the list that receives the inventory collector entries</param>
        public GetInventoryCollectorData(IRepository inputRepository, ref List<IInventoryComponent> colInventoryData)
        {
            // The caller's variable is bound to this list at construction, so the list stays empty
            // until Execute fills it.
            m_colInventoryData = new List<IInventoryComponent>();
            colInventoryData = m_colInventoryData;
            m_repository = (Repository)inputRepository;
        }

        #endregion

        #region ICommand Implementation

        /// <summary>
        /// Executes the command to get inventory collector data in a repository
        /// </summary>
        /// <returns>Command status</returns>
        public IStatus Execute()
        {
            ICollection<IInventoryComponent> colReposInvColData = m_repository.InventoryCollectorEntries;

            // Entries are appended, not replaced, so running the command twice duplicates them. A
            // null collection from the repository throws ArgumentNullException here.
            m_colInventoryData.AddRange(colReposInvColData);
            return new CommandStatus(eStatus.Success);
        }

        #endregion

        #region Data

        private Repository m_repository;
        private List<IInventoryComponent> m_colInventoryData;
        #endregion 
    }
}
