// Stand-in for the hidden number table of the licence part (004). The values live in a resource
// these sources do not hold and are not reconstructed: every lookup returns 0.
internal static class DataAccessor
{
    internal static int GetInt(int index)
    {
        return 0;
    }
}
