/*
 * Builds a RegistryAlias from alias path, author encryption key, flag, registry hive and key path,
 * each passed straight through.
 */
using com.softwarekey.Client.Licensing;
using Microsoft.Win32;

internal static class SingletonHolder220
{
    internal static RegistryAlias auz(string aliasPath, AuthorEncryptionKey encryptionKey, bool option, RegistryHive registryHive, string registryKeyPath)
    {
        return new RegistryAlias(aliasPath, encryptionKey, option, registryHive, registryKeyPath);
    }
}
