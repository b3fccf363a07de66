using de.solleNix.paperCMD.License;

internal static class SingletonHolder204
{
    internal static void att(WebServiceHelper helper)
    {
        helper.ClearCredentials();
    }
}
