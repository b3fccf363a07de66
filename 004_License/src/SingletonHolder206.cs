using System.Net;
using com.softwarekey.Client.Utils;

internal static class SingletonHolder206
{
    internal static IWebProxy atx(InternetConnectionInformation connection)
    {
        return connection.Proxy;
    }
}
