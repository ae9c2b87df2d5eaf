namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// An inventory collector of a repository, one for each OS.
    /// </summary>
    public interface IInventoryComponent
    {
        string ReleaseID { get; }

        string MD5Hash { get; }

        string FullPath { get; }

        string BaseLocation { get; set; }

        string Path { get; }

        string DateTime { get; }

        string ReleaseDate { get; }

        string VendorVersion { get; }

        string TorritixVersion { get; }

        string OSCode { get; }
    }
}
