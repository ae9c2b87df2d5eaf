using Interfaces.Applications.Objects;

namespace Interfaces.Applications
{
    /// <summary>
    /// A command that the controller runs.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Runs the command.
        /// </summary>
        /// <returns>the result of the command</returns>
        IStatus Execute();
    }
}
