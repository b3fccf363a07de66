using com.softwarekey.Client.Licensing;

internal static class AliasStatusReader
{
    internal static LicenseAlias.LocationType aap(RegistryAlias alias)
    {
        return alias.GetLocationType();
    }
}
