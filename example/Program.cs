/*
 * Loads the catalog named by the first argument, prints it, and then runs a basic search for the
 * second argument. The controller from the factory does both the loading and the search, and it
 * fills the repository, search and result list through ref parameters. PrintComponents writes both
 * the components of each bundle and the search hits as indented lines. The exit code is 2 for a
 * wrong argument count, 1 when loading fails, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using Interfaces.Applications;
using Interfaces.Applications.Objects;
using RepositoryController;

namespace Example
{
    /// <summary>
    /// Loads a catalog and prints its name, its bundles with their components, and the components that
    /// a basic search for a text finds.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // Exactly two arguments are accepted. With fewer or more, the method stops before any
            // file is touched.
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: Example <catalog file> <search text>");
                return 2;
            }

            // The same controller object is used for loading, for creating the search and for
            // running it.
            IController controller = RepositoryControllerFactory.CreateController();
            IRepository repository = null;
            IStatus status = controller.LoadRepository(args[0], ref repository);
            // Any status other than Success counts as failure here, including Error and Exception.
            // OK and SUCCESS are equal to Success, so they pass.
            if (status.Status != eStatus.Success)
            {
                Console.Error.WriteLine("Could not load " + args[0] + ": " + status.Message);
                return 1;
            }

            Console.WriteLine("Repository: " + repository.Name);
            foreach (IBundle bundle in repository.Bundles)
            {
                Console.WriteLine("Bundle: " + bundle.Name + " (" + bundle.OSType + ", version " + bundle.Version + ")");
                PrintComponents(bundle.Components);
            }

            ISearch search = null;
            controller.CreateSearch(ref search);
            // Writing through the indexer adds the Basic entry, or replaces it if one is already
            // there.
            search.Criteria[eSearchCriteria.Basic] = args[1];
            List<IComponent> lstResults = null;
            controller.SearchRepositoryForComponents(search, repository, ref lstResults);
            Console.WriteLine("Components that hold \"" + args[1] + "\": " + lstResults.Count);
            PrintComponents(lstResults);
            return 0;
        }

        /// <summary>
        /// Takes ICollection so that both a bundle's Components and the List of search results can
        /// be passed in.
        /// </summary>
        private static void PrintComponents(ICollection<IComponent> colComponents)
        {
            foreach (IComponent component in colComponents)
            {
                Console.WriteLine("    " + component.FileName + " - " + component.ShortName + " " + component.Version + " (" + component.UpdateType + ")");
            }
        }
    }
}
