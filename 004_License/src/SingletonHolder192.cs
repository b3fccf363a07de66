using com.softwarekey.Client.Licensing;

internal static class SingletonHolder192
{
    internal static LicenseError asv(int errorNumber)
    {
        return new LicenseError(errorNumber);
    }
}
