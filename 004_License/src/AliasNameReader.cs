using com.softwarekey.Client.Licensing;

internal static class AliasNameReader
{
    internal static LicenseAlias Read(RegistryAlias alias)
    {
        return alias.GetAlias();
    }

    internal static string aar(RegistryAlias alias)
    {
        return alias.GetKeyPath();
    }
}
