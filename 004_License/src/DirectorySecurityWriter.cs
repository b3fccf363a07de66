using System.IO;
using System.Security.AccessControl;

internal static class DirectorySecurityWriter
{
    internal static void abp(string path, DirectorySecurity security)
    {
        Directory.SetAccessControl(path, security);
    }
}
