using com.softwarekey.Client.Licensing;

internal static class SingletonHolder215
{
    internal static AuthorEncryptionKey aup(string envelope, string signature, bool option)
    {
        return new AuthorEncryptionKey(envelope, signature, option);
    }
}
