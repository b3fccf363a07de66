/*
 * Walks the alias catalog at startup and, by each alias's status value, either logs its converted
 * name or hands its value and name to AliasWriter. After the loop it logs the path from
 * PathProvider.abd and returns it. The private helpers build a directory access rule set and map a
 * registry hive to its root key, the same way the installer does.
 */
using System.Collections.Generic;

using System.ComponentModel;

using System.ComponentModel.Design;

using System.Configuration.Install;




using Microsoft.Win32;

using System.Security.AccessControl;

using System.Security.Principal;





using com.softwarekey.Client.Licensing;

using com.softwarekey.Client.Utils;



namespace de.solleNix.paperCMD.License
{
    public class LicenseInitialization
    {
        public static string InitializeLicense()
		{
			System.Collections.Generic.List<RegistryAlias> aliases = AliasCatalog.aah();
			// AliasCache.aaj is called with null before the catalog is enumerated.
			AliasCache.aaj(null);
			System.Collections.Generic.List<RegistryAlias>.Enumerator enumerator = AliasEnumeration.aal(aliases);
			try
			{
				// The enumerator is a struct passed by ref, so advancing it inside the gate and
				// reading Current in AliasIteration act on the same copy.
				while (AliasEnumerationGate.abb(ref enumerator))
				{
					RegistryAlias alias = AliasIteration.aan(ref enumerator);
					// The status is compared twice against two constants; an alias matching
					// neither is skipped without any action.
					if ((int)AliasStatusReader.aap(alias) == DataAccessor.GetInt(1))
					{
						Logger.aav(StringConverter.aat(AliasNameReader.aar(alias)));
					}
					else if ((int)AliasStatusReader.aap(alias) == DataAccessor.GetInt(0))
					{
						AliasWriter.aaz(AliasValueReader.aax(alias), StringConverter.aat(AliasNameReader.aar(alias)));
					}
				}
			}
			finally
			{
				// Disposing in finally releases the enumerator even when logging or writing throws
				// midway.
				enumerator.Dispose();
			}
			// PathProvider.abd is called twice, once for the log and once for the return value.
			Logger.aav(PathProvider.abd());
			return PathProvider.abd();
		}

		/// <summary>
		/// Reads the directory's security, adds two allow rules for one account and writes the
		/// security back to the path.
		/// </summary>
		private static void GrantDirectoryAccess(string path)
		{
			System.Security.AccessControl.DirectorySecurity security = DirectorySecurityFactory.abf(path, (AccessControlSections)DataAccessor.GetInt(0));
			SecurityIdentifier domainSid = SecurityIdentifierFactory.abh(ResourceStrings.wf(30831));
			SecurityIdentifier accountSid = SecurityIdentifierBuilder.abj((WellKnownSidType)DataAccessor.GetInt(2), domainSid);
			FileSystemAccessRule rule = FileRuleFactory.abl(accountSid, (FileSystemRights)DataAccessor.GetInt(3), (InheritanceFlags)DataAccessor.GetInt(0), (PropagationFlags)DataAccessor.GetInt(4), (AccessControlType)DataAccessor.GetInt(4));
			// Same account, rights and propagation as the first rule; only the inheritance flags
			// differ.
			FileSystemAccessRule inheritedRule = FileRuleFactory.abl(accountSid, (FileSystemRights)DataAccessor.GetInt(3), (InheritanceFlags)DataAccessor.GetInt(1), (PropagationFlags)DataAccessor.GetInt(4), (AccessControlType)DataAccessor.GetInt(4));
			AccessRuleApplier.abn(security, rule);
			AccessRuleApplier.abn(security, inheritedRule);
			DirectorySecurityWriter.abp(path, security);
		}

		private static Microsoft.Win32.RegistryKey GetRootKey(RegistryHive hive)
		{
			// The hive value is shifted by DataAccessor.GetInt(9), so offsets 0 to 5 choose the
			// root key; for example an offset of 2 gives LocalMachine and an offset of 6 gives
			// null.
			switch ((int)hive - DataAccessor.GetInt(9))
			{
				case 2:
					return Registry.LocalMachine;
				case 1:
					return Registry.CurrentUser;
				case 0:
					return Registry.ClassesRoot;
				case 5:
					return Registry.CurrentConfig;
				case 4:
					return Registry.PerformanceData;
				case 3:
					return Registry.Users;
				default:
					return null;
			}
		}
	}
}
