/*
 * Returns the path of the machine-wide CommonApplicationData special folder.
 */
using System;

internal static class SingletonHolder225
{
    internal static string avj()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
    }
}
