namespace Utilities.PDK
{
    /// <summary>
    /// The form factor of a system.
    /// </summary>
    public enum eSystemType
    {
        Unknown,
        Rack,
        Tower,
        Blade,
        Desktop,
        Laptop,
        Workstation
    }
}
