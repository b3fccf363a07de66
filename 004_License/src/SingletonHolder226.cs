/// <summary>
/// Counts the new empty list SingletonHolder231.avv returns, so always zero.
/// </summary>
internal static class SingletonHolder226
{
    internal static int avl()
    {
        return SingletonHolder231.avv().Count;
    }
}
