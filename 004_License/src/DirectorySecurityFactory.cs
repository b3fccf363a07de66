using System.IO;
using System.Security.AccessControl;

internal static class DirectorySecurityFactory
{
    internal static DirectorySecurity abf(string path, AccessControlSections sections)
    {
        return Directory.GetAccessControl(path, sections);
    }
}
