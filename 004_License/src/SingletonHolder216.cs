internal static class SingletonHolder216
{
    internal static int aur()
    {
        return SystemIdentity.GetDefaultLimit();
    }
}
