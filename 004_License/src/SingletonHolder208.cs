using com.softwarekey.Client.Utils;

internal static class SingletonHolder208
{
    internal static bool aub(InternetConnectionInformation connection)
    {
        return connection.TestConnection();
    }
}
