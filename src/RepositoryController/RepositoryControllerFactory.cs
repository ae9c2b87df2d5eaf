/*
 * Lazily creates a single controller on the first call to CreateController and returns that same
 * instance on every later call.
 */
using Interfaces.Applications;
namespace RepositoryController
{
    public static class RepositoryControllerFactory
    {
        private static IController s_controller = null;
        public static IController CreateController()
        {
            if (s_controller == null)
            {
                s_controller = new RepositoryControllerImpl();
            }
            return s_controller;
        }
    }
}
