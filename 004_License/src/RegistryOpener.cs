using Microsoft.Win32;

internal static class RegistryOpener
{
    internal static RegistryKey abx(RegistryKey root, string keyPath, RegistryKeyPermissionCheck check)
    {
        return root.OpenSubKey(keyPath, check);
    }
}
