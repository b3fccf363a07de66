using com.softwarekey.Client.Utils;

internal static class SingletonHolder194
{
    internal static InternetConnectionInformation asz(string url)
    {
        return new InternetConnectionInformation(url);
    }
}
