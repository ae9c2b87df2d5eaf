namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// The criteria of a search.
    /// </summary>
    public enum eSearchCriteria
    {
        Basic,
        OS,
        System,
        Device,
        VendorVersion,
        ProjectType,
        UrgencyDescription,
        ComponentLOB,
        ComponentType,
        DeviceID
    }
}
