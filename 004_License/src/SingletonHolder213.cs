internal static class SingletonHolder213
{
    internal static string aul()
    {
        return SystemIdentity.GetPrimaryKeyText();
    }
}
