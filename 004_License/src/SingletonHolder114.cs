internal static class SingletonHolder114
{
    internal static bool amu(string value)
    {
        return string.IsNullOrEmpty(value);
    }
}
