using com.softwarekey.Client.Utils;

internal static class SingletonHolder203
{
    internal static bool atr(InternetConnectionInformation connection)
    {
        return connection.ProxyRequired;
    }
}
