/*
 * Searches all components of a repository by wrapping a SearchComponents command. The constructor
 * gives the caller a new result list and prepares the inner command over a snapshot of the
 * components. Execute runs the inner command and copies its matches into the caller's list.
 */
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController.Objects;

namespace RepositoryController.Commands
{
     class SearchCommand : ICommand
     {
         private List<IComponent> m_lstResults;
         private List<IComponent> m_lstSearchComponentResults;
         private SearchComponents m_SearchComponentsCommand;

         public SearchCommand(ISearch search, IRepository repository, ref List<IComponent> lstResults)
         {
             // The caller's list is replaced through ref and kept, so results appear in the same
             // list object the caller holds.
             lstResults = new List<IComponent>();
             m_lstResults = lstResults;
             RepositoryController.Objects.Repository r = (RepositoryController.Objects.Repository)repository;
             // Copying the components means later changes to the repository do not alter the set
             // being searched.
             List<IComponent> lstComponentsToSearch = new List<IComponent>(r.Components);
             // The factory fills m_lstSearchComponentResults through ref, and Execute later reads
             // it.
             m_SearchComponentsCommand = CommandFactory.CreateSearchComponentsCommand(search, lstComponentsToSearch, ref m_lstSearchComponentResults) as SearchComponents;
         }

         #region ICommand Members

         public IStatus Execute()
         {
             IStatus status = m_SearchComponentsCommand.Execute();

             // Matches are appended to the result list, so a second Execute adds them again.
             m_lstResults.AddRange(m_lstSearchComponentResults);

             return status;

         }

         #endregion

     }
}
