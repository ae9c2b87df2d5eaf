// Stand-in for Windows' Shell32 COM library (the Shell coclass), for systems without it.
namespace Shell32
{
    /// <summary>
    /// The shell object.
    /// </summary>
    public class ShellClass : Shell
    {
        public Folder NameSpace(object vDir)
        {
            return new Folder(vDir.ToString());
        }
    }
}
