using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

// Stand-in for the licence client library's alias (a hidden copy of the licence file). The stand-in
// never reads or writes an alias store, so an alias is never updated and holds no contents.
namespace com.softwarekey.Client.Licensing
{
    public class LicenseAlias
    {
        public enum LocationType
        {
            Registry,
            Directory
        }

        public LicenseAlias(string aliasPath, AuthorEncryptionKey encryptionKey, bool option, RegistryHive registryHive, string registryKeyPath)
        {
            AliasPath = aliasPath;
            EncryptionKey = encryptionKey;
            Option = option;
            RegistryHive = registryHive;
            RegistryKeyPath = registryKeyPath;
            LastUpdated = DateTime.MinValue;
            Contents = string.Empty;
        }

        public string AliasPath { get; }

        public AuthorEncryptionKey EncryptionKey { get; }

        public bool Option { get; }

        public RegistryHive RegistryHive { get; }

        public string RegistryKeyPath { get; }

        public DateTime LastUpdated { get; private set; }

        public string Contents { get; private set; }

        /// <summary>Reads the alias from its store: the stand-in refuses.</summary>
        public bool Read()
        {
            return false;
        }

        /// <summary>The alias updated last; null when there is none.</summary>
        public static LicenseAlias GetMostRecent(IEnumerable<LicenseAlias> aliases)
        {
            return aliases.OrderByDescending(a => a.LastUpdated).FirstOrDefault();
        }
    }
}
