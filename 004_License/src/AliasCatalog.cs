using System.Collections.Generic;

internal static class AliasCatalog
{
    internal static List<RegistryAlias> GetAll()
    {
        return SystemIdentity.GetSystemIdentifiers();
    }

    internal static List<RegistryAlias> aah()
    {
        return SystemIdentity.GetSystemIdentifiers();
    }
}
