internal static class AliasCache
{
    internal static void aaj(string location)
    {
        SystemIdentity.cachedLocation = location;
    }
}
