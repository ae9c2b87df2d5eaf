namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// An operating system that a component or bundle applies to.
    /// </summary>
    public interface IOperatingSystem
    {
        string Vendor { get; }

        string Version { get; }

        string Architecture { get; }

        string Description { get; }

        string OSCode { get; }
    }
}
