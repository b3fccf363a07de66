using System.Collections.Generic;

internal static class AliasEnumeration
{
    internal static List<RegistryAlias>.Enumerator aal(List<RegistryAlias> aliases)
    {
        return aliases.GetEnumerator();
    }
}
