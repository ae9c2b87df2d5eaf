/*
 * Command that gathers every bundle in a repository and filters them through
 * SearchBundlesForBundles with the given search. The matches are appended to a list that the
 * constructor hands back to the caller by ref. The caller keeps that reference, and Execute fills
 * it.
 */
using System.Collections.Generic;

using RepositoryController.Objects;
using RepositoryController;
using Interfaces.Applications.Objects;
using Interfaces.Applications;
using Utilities;

namespace RepositoryController.Commands
{
   internal class SearchRepositoryForBundles : ICommand
   {
      private ISearch m_search;
      private Repository m_repository;

      private List<IBundle> m_lstResults;

      public SearchRepositoryForBundles(ISearch search, IRepository repository, ref List<IBundle> lstResults)
      {
         // Replaces the caller's variable with a new list and keeps the same reference, so bundles
         // added in Execute show up in the caller's list.
         lstResults = new List<IBundle>();
         m_lstResults = lstResults;

         if (search == null)
         {
            search = new SearchObject();
         }
         m_search = search;

         // Any IRepository that does not derive from Repository becomes null here.
         m_repository = repository as Repository;
               
      }

      public IStatus Execute()
      {
         List<IBundle> lstBundles = null;

         IStatus status = SearchBundlesInRepository(m_search, m_repository, ref lstBundles);

         m_lstResults.AddRange(lstBundles);

         return status;
      }

      private static IStatus SearchBundlesInRepository(ISearch search, Repository repository, ref List<IBundle> lstResults)
      {            
         lstResults = new List<IBundle>();

         foreach (Bundle bundle in repository.Bundles)
         {
            lstResults.Add(bundle);
         }

         // The second argument takes the current list of all bundles before the constructor can
         // reassign lstResults through the ref parameter.
         SearchBundlesForBundles searchBundlesForBundles = new SearchBundlesForBundles(search, lstResults, ref lstResults);
         // With both messages empty, a thrown exception is reported with its own message.
         return RepositoryController.CommandUtilities.RunCommand(searchBundlesForBundles, // NULL command
                                                                 "", // Command execution error message
                                                                 ""); // Command execution runtime exception message
      }

   }
}
