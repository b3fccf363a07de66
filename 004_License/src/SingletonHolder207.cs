using System.Net;

internal static class SingletonHolder207
{
    internal static void atz(IWebProxy proxy, NetworkCredential credentials)
    {
        proxy.Credentials = credentials;
    }
}
