using com.softwarekey.Client.Licensing;
using Microsoft.Win32;

internal static class ConfigurationBuilder
{
    internal static LicenseAlias zx(string aliasPath, AuthorEncryptionKey encryptionKey, bool option, RegistryHive registryHive, string registryKeyPath)
    {
        return new LicenseAlias(aliasPath, encryptionKey, option, registryHive, registryKeyPath);
    }
}
