using System.Security.AccessControl;

internal static class RegistryAclWriter
{
    internal static void acf(RegistrySecurity security, RegistryAccessRule rule)
    {
        security.AddAccessRule(rule);
    }
}
