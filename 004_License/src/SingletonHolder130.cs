using System.IO;

internal static class SingletonHolder130
{
    internal static string aob(string folder, string name)
    {
        return Path.Combine(folder, name);
    }
}
