namespace Utilities.PDK
{
    /// <summary>
    /// The OS types of a bundle (Bundles.OS).
    /// </summary>
    public static class PDKBundles
    {
        public const string WindowsBundle = "WIN";
        public const string LinuxBundle = "LIN";
    }
}
