using System;

internal static class SingletonHolder217
{
    internal static string aut()
    {
        return Environment.MachineName;
    }
}
