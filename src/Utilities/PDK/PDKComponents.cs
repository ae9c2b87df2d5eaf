namespace Utilities.PDK
{
    /// <summary>
    /// The file type codes (FileInfo.FileTypeCode) of Windows and Linux update packages.
    /// </summary>
    public static class PDKComponents
    {
        public const string EnterpriseWindows = "WUP";
        public const string EnterpriseLinux = "LUP";
    }
}
