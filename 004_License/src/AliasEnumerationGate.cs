using System.Collections.Generic;

internal static class AliasEnumerationGate
{
    internal static bool abb(ref List<RegistryAlias>.Enumerator enumerator)
    {
        return enumerator.MoveNext();
    }
}
