using System.IO;

internal static class PathProvider
{
    internal static string GetLicensePath()
    {
        return SystemIdentity.GetDataLocation();
    }

    internal static string abd()
    {
        return Path.GetDirectoryName(SystemIdentity.GetDataLocation());
    }
}
