internal static class SingletonHolder214
{
    internal static string aun()
    {
        return SystemIdentity.GetSecondaryKeyText();
    }
}
