/*
 * Wraps a license alias built from a path, author key, flag, registry hive and key path. It keeps
 * the hive, key path and a location type beside the alias, so callers can act on where it is
 * stored without asking the alias itself.
 */
using Microsoft.Win32;



using com.softwarekey.Client.Licensing;

using com.softwarekey.Client.Utils;



internal sealed class RegistryAlias
{
	internal LicenseAlias GetAlias() => alias;

	private void SetAlias(LicenseAlias value)
	{
		alias = value;
	}

	internal RegistryHive GetHive() => hive;

	private void SetHive(RegistryHive value)
	{
		hive = value;
	}

	internal LicenseAlias.LocationType GetLocationType() => locationType;

	private void SetLocationType(LicenseAlias.LocationType value)
	{
		locationType = value;
	}

	internal string GetKeyPath() => keyPath;

	/// <summary>
	/// Reads each alias's library copy again from its store.
	/// </summary>
	internal static void RefreshAll(System.Collections.Generic.IEnumerable<RegistryAlias> aliases)
	{
		// An empty sequence does nothing, and a null one throws when the foreach starts; aliases
		// are read one after another in sequence order.
		foreach (RegistryAlias current in aliases)
		{
			current.GetAlias().Read();
		}
	}

	private void SetKeyPath(string value)
	{
		keyPath = value;
	}

	/// <summary>
	/// Set once in the constructor and read through GetAlias; the private setters keep it fixed
	/// from outside.
	/// </summary>
	private LicenseAlias alias;

	private RegistryHive hive;

	private LicenseAlias.LocationType locationType;

	private string keyPath;

	/// <summary>
	/// The alias is built first from all five arguments; hive and key path are then also stored
	/// unchanged for later access-rule work.
	/// </summary>
	internal RegistryAlias(string aliasPath, AuthorEncryptionKey encryptionKey, bool option, RegistryHive registryHive, string registryKeyPath)
	{
		SetAlias(ConfigurationBuilder.zx(aliasPath, encryptionKey, option, registryHive, registryKeyPath));
		// The location type is set from DataAccessor.GetInt(0), not read from the alias just
		// built.
		SetLocationType((LicenseAlias.LocationType)DataAccessor.GetInt(0));
		SetHive(registryHive);
		SetKeyPath(registryKeyPath);
	}
}
