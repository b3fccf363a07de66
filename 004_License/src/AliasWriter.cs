using Microsoft.Win32;

internal static class AliasWriter
{
    internal static void aaz(RegistryHive hive, string keyPath)
    {
        RegistryKey.OpenBaseKey(hive, RegistryView.Default).CreateSubKey(keyPath).Close();
    }
}
