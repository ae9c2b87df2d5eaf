namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// The result of a command.
    /// </summary>
    public interface IStatus
    {
        eStatus Status { get; }

        string Message { get; }
    }
}
