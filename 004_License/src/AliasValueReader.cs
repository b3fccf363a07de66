using Microsoft.Win32;

internal static class AliasValueReader
{
    internal static RegistryHive aax(RegistryAlias alias)
    {
        return alias.GetHive();
    }
}
