using Microsoft.Win32;

internal static class RegistryKeyFlusher
{
    internal static void acj(RegistryKey key)
    {
        key.Flush();
    }
}
