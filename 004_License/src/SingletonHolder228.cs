/// <summary>
/// Returns the index from SystemIdentity.GetLastIndex, passed through unchanged.
/// </summary>
internal static class SingletonHolder228
{
    internal static int avp()
    {
        return SystemIdentity.GetLastIndex();
    }
}
