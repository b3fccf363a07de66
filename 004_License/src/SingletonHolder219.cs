/*
 * Passes on the registry alias list from SystemIdentity.GetRegistryAliases unchanged.
 */
using System.Collections.Generic;

internal static class SingletonHolder219
{
    internal static List<RegistryAlias> aux()
    {
        return SystemIdentity.GetRegistryAliases();
    }
}
