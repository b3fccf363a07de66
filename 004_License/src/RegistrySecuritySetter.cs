using Microsoft.Win32;
using System.Security.AccessControl;

internal static class RegistrySecuritySetter
{
    internal static void ach(RegistryKey key, RegistrySecurity security)
    {
        key.SetAccessControl(security);
    }
}
