// Stand-in for the hidden string table of the licence part (004). The strings live in a resource
// these sources do not hold and are not decoded: every lookup returns string.Empty.
internal static class ResourceStrings
{
    internal static string Get(int id)
    {
        return string.Empty;
    }

    internal static string wf(int id)
    {
        return string.Empty;
    }
}
