namespace Interfaces.Applications.Objects
{
    /// <summary>
    /// Raised when a download of a download manager ends.
    /// </summary>
    public delegate void DownloadCompletedDelegate(IStatus status);
}
