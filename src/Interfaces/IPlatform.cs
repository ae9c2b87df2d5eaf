namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// A system that a component or bundle applies to.
    /// </summary>
    public interface IPlatform
    {
        string BrandName { get; }

        string ModelName { get; }

        string FormFactor { get; }

        string BiosID { get; }
    }
}
