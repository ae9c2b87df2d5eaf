namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// A file of a repository that can be downloaded.
    /// </summary>
    public interface IFileAsset
    {
        string FullPath { get; }

        string ReleaseID { get; }
    }
}
