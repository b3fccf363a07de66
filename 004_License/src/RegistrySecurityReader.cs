using Microsoft.Win32;
using System.Security.AccessControl;

internal static class RegistrySecurityReader
{
    internal static RegistrySecurity abz(RegistryKey key)
    {
        return key.GetAccessControl();
    }
}
