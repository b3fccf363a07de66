// Stand-in for the licence client library's alias (a hidden copy of the licence file). The stand-in
// never reads or writes an alias store, so an alias is never updated and holds no contents.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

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
            LastUpdated = DateTime.MinValue;
            Contents = string.Empty;
        }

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
