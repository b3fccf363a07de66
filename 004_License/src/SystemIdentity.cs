/*
 * Static entry points for licensing identity and configuration values, each obtained by a single
 * call into helper holders, DataAccessor.GetInt or ResourceStrings.wf with a numeric key. The only
 * state is cachedLocation, which GetDataLocation consults before building a path.
 * GetRegistryAliases is the one method that assembles data itself, returning a one-element list of
 * registry aliases.
 */
using System.Collections.Generic;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.Utils;
using Microsoft.Win32;

internal static class SystemIdentity
{
    /// <summary>
    /// Starts empty, and nothing here assigns it; GetDataLocation returns it only when
    /// SingletonHolder114.amu reports false for it.
    /// </summary>
    internal static string cachedLocation = "";

    internal static AuthorEncryptionKey GetAuthorEncryptionKey()
    {
        return SingletonHolder215.aup(SingletonHolder213.aul(), SingletonHolder214.aun(), false);
    }

    internal static string GetPrimaryKeyText()
    {
        return ResourceStrings.wf(31875);
    }

    internal static string GetSecondaryKeyText()
    {
        return ResourceStrings.wf(32066);
    }

    internal static int GetSystemFlags()
    {
        return SingletonHolder216.aur();
    }

    internal static int GetDefaultLimit()
    {
        return DataAccessor.GetInt(30);
    }

    internal static string GetSystemFingerprint()
    {
        return SingletonHolder218.auv(SingletonHolder217.aut());
    }

    internal static List<RegistryAlias> GetSystemIdentifiers()
    {
        return SingletonHolder219.aux();
    }

    internal static List<RegistryAlias> GetRegistryAliases()
    {
        RegistryAlias[] collection = new RegistryAlias[1];
        // The single alias targets the MachineGuid value path under
        // SOFTWARE\Microsoft\Cryptography, in a hive whose enum value is read as an integer from
        // DataAccessor.GetInt(31).
        collection[0] = SingletonHolder220.auz(ResourceStrings.wf(29988), SingletonHolder029.agg(), true, (RegistryHive)DataAccessor.GetInt(31), "SOFTWARE\\Microsoft\\Cryptography\\MachineGuid");
        return new List<RegistryAlias>(collection);
    }

    internal static string GetFingerprintText()
    {
        return SingletonHolder223.avf(SingletonHolder222.avd(SingletonHolder217.aut()));
    }

    internal static string GetMachineId()
    {
        return SingletonHolder224.avh();
    }

    internal static string GetDataLocation()
    {
        if (SingletonHolder114.amu(cachedLocation))
        {
            // The composed path is not written back to cachedLocation, so it is rebuilt on every
            // call that reaches here.
            return SingletonHolder130.aob(SingletonHolder225.avj(), ResourceStrings.wf(30173));
        }
        return cachedLocation;
    }

    internal static int GetIdentifierCount()
    {
        return SingletonHolder226.avl();
    }

    internal static int GetLastIndex()
    {
        // Converts the count from avn into a zero-based last index: 5 gives 4, and 0 gives -1.
        return SingletonHolder227.avn(SingletonHolder032.agm()) - 1;
    }

    internal static int GetIdentifierLength()
    {
        return SingletonHolder228.avp();
    }

    internal static List<SystemIdentifierAlgorithm> GetIdentifierAlgorithms()
    {
        return SingletonHolder231.avv();
    }
}
