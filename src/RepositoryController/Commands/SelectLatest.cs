/*
 * Command that reduces a list of components or a list of bundles to their latest versions through
 * BundleValidationUtilities. Each constructor sets only one input and result pair and hands the
 * new result list back to the caller by ref. Execute then runs only the selection whose input is
 * set.
 */
using System.Collections.Generic;

using RepositoryController.Objects;
using RepositoryController;
using Interfaces.Applications.Objects;
using Interfaces.Applications;
using Utilities;

namespace RepositoryController.Commands
{
   internal class SelectLatest : ICommand
   {
      private List<Component> m_lstComponents;
      private List<IComponent> m_lstComponentResults;

      private List<IBundle> m_lstBundles;
      private List<IBundle> m_lstBundleResults;

      public SelectLatest(List<IComponent> lstComponents, ref List<IComponent> lstResults)
      {

         lstResults = new List<IComponent>();
         m_lstComponentResults = lstResults;

         // Converts each IComponent to Component with the helper's cast delegate.
         m_lstComponents = lstComponents.ConvertAll<Component>(Utilities.TypeConverter.ArbitraryCast<IComponent, Component>());
      }

      public SelectLatest(List<Component> lstComponents, ref List<IComponent> lstResults)
      {
         lstResults = new List<IComponent>();
         m_lstComponentResults = lstResults;

         m_lstComponents = lstComponents;
      }

      public SelectLatest(List<IBundle> lstBundles, ref List<IBundle> lstResults)
      {
         lstResults = new List<IBundle>();
         m_lstBundleResults = lstResults;

         m_lstBundles = lstBundles;
      }

      public IStatus Execute()
      {
         // Non-null only when one of the component constructors was used.
         if (m_lstComponents != null)
         {

             BundleValidationUtilities.SelectLatestComponentVersions(m_lstComponents, ref m_lstComponentResults);
         }

         if (m_lstBundles != null)
         {
             BundleValidationUtilities.SelectLatestBundleVersions(m_lstBundles, ref m_lstBundleResults);

         }

         // Success is returned whatever the selection produced.
         return new CommandStatus(eStatus.Success);
      }
   }
}
