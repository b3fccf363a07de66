using com.softwarekey.Client.Licensing;

internal static class SingletonHolder029
{
    internal static AuthorEncryptionKey agg()
    {
        return SystemIdentity.GetAuthorEncryptionKey();
    }
}
