using System.Security.AccessControl;

internal static class AccessRuleApplier
{
    internal static void abn(DirectorySecurity security, FileSystemAccessRule rule)
    {
        security.AddAccessRule(rule);
    }
}
