using System.Collections.Generic;

internal static class AliasIteration
{
    internal static RegistryAlias aan(ref List<RegistryAlias>.Enumerator enumerator)
    {
        return enumerator.Current;
    }
}
