/*
 * Runs as a setup installer that, after the base install, grants access on license storage
 * locations. It walks the same alias catalog as startup: one status gets directory rules on the
 * alias name as a path, another gets a registry rule on the alias's hive and key path. The path
 * from PathProvider.abd then receives directory rules too. Uninstall performs only the base step.
 */
using System.Collections;

using System.Collections.Generic;

using System.ComponentModel;

using System.ComponentModel.Design;

using System.Configuration.Install;




using Microsoft.Win32;

using System.Security.AccessControl;

using System.Security.Permissions;

using System.Security.Principal;





using com.softwarekey.Client.Licensing;

using com.softwarekey.Client.Utils;



namespace de.solleNix.paperCMD.License
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling discover and run this class during setup.
    /// </summary>
    [RunInstaller(true)]
    public class LicenseInstaller : System.Configuration.Install.Installer
    {
        /// <summary>
        /// Holds the components created in InitializeComponent and released in Dispose.
        /// </summary>
        private IContainer components;

        public LicenseInstaller()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The base install runs first; if it throws, no permissions are applied.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand)]
		public override void Install(IDictionary stateSaver)
		{
			base.Install(stateSaver);
			ApplyPermissions();
		}

		/// <summary>
		/// Only the base uninstall runs here.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand)]
		public override void Uninstall(IDictionary savedState)
		{
			base.Uninstall(savedState);
		}

        /// <summary>
        /// Mirrors the startup loop, but grants access rules instead of logging or writing.
        /// </summary>
        private void ApplyPermissions()
		{
			// AliasCache.aaj gets null before the catalog is read, as at startup.
			AliasCache.aaj(null);
			List<RegistryAlias>.Enumerator enumerator = AliasEnumeration.aal(AliasCatalog.aah());
			try
			{
				while (AliasEnumerationGate.abb(ref enumerator))
				{
					RegistryAlias alias = AliasIteration.aan(ref enumerator);
					// Aliases whose status matches neither constant get no rule.
					if ((int)AliasStatusReader.aap(alias) == DataAccessor.GetInt(1))
					{
						GrantDirectoryAccess(StringConverter.aat(AliasNameReader.aar(alias)));
					}
					else if ((int)AliasStatusReader.aap(alias) == DataAccessor.GetInt(0))
					{
						GrantRegistryAccess(AliasValueReader.aax(alias), StringConverter.aat(AliasNameReader.aar(alias)));
					}
				}
			}
			finally
			{
				enumerator.Dispose();
			}
			// The returned path gets directory rules after every alias has been handled.
			GrantDirectoryAccess(PathProvider.abd());
		}

		/// <summary>
		/// Same steps as at startup, but the domain SID comes from resource 30847 instead of 30831.
		/// </summary>
		private void GrantDirectoryAccess(string path)
		{
			System.Security.AccessControl.DirectorySecurity security = DirectorySecurityFactory.abf(path, (AccessControlSections)DataAccessor.GetInt(0));
			SecurityIdentifier domainSid = SecurityIdentifierFactory.abh(ResourceStrings.wf(30847));
			SecurityIdentifier accountSid = SecurityIdentifierBuilder.abj((WellKnownSidType)DataAccessor.GetInt(2), domainSid);
			FileSystemAccessRule rule = FileRuleFactory.abl(accountSid, (FileSystemRights)DataAccessor.GetInt(3), (InheritanceFlags)DataAccessor.GetInt(0), (PropagationFlags)DataAccessor.GetInt(4), (AccessControlType)DataAccessor.GetInt(4));
			// Differs from the first rule only in inheritance flags, so both rules are applied to
			// the directory.
			FileSystemAccessRule inheritedRule = FileRuleFactory.abl(accountSid, (FileSystemRights)DataAccessor.GetInt(3), (InheritanceFlags)DataAccessor.GetInt(1), (PropagationFlags)DataAccessor.GetInt(4), (AccessControlType)DataAccessor.GetInt(4));
			AccessRuleApplier.abn(security, rule);
			AccessRuleApplier.abn(security, inheritedRule);
			DirectorySecurityWriter.abp(path, security);
		}

		/// <summary>
		/// Resolves an account from a well-known SID type, opens the key under the hive's root,
		/// adds one allow rule and writes and flushes it.
		/// </summary>
		private void GrantRegistryAccess(Microsoft.Win32.RegistryHive hive, string keyPath)
		{
			SecurityIdentifier domainSid = SecurityIdentifierFactory.abh(ResourceStrings.wf(30839));
			// The SID is translated to an NTAccount, and the result is cast with as, so a
			// different type gives null.
			NTAccount account = AccountTranslator.abt(SecurityIdentifierBuilder.abj((WellKnownSidType)DataAccessor.GetInt(6), domainSid), TypeHandleProvider.abr(typeof(NTAccount).TypeHandle)) as NTAccount;
			RegistryKey key = RegistryOpener.abx(GetRootKey(hive), keyPath, (RegistryKeyPermissionCheck)DataAccessor.GetInt(0));
			try
			{
				RegistrySecurity security = RegistrySecurityReader.abz(key);
				RegistryAccessRule rule = RegistryRuleFactory.acd(RegistrySidResolver.acb(account), (RegistryRights)DataAccessor.GetInt(7), (InheritanceFlags)DataAccessor.GetInt(8), (PropagationFlags)DataAccessor.GetInt(4), (AccessControlType)DataAccessor.GetInt(4));
				RegistryAclWriter.acf(security, rule);
				RegistrySecuritySetter.ach(key, security);
				// Flushing commits the new security to the registry before the key is disposed.
				RegistryKeyFlusher.acj(key);
			}
			finally
			{
				// The opener may hand back null, so disposal is guarded.
				if (key != null)
				{
					KeyDisposer.acl(key);
				}
			}
		}

		/// <summary>
		/// Same offset mapping as at startup: shift by DataAccessor.GetInt(9), then 0 to 5 choose a
		/// root key and any other offset gives null.
		/// </summary>
		private Microsoft.Win32.RegistryKey GetRootKey(RegistryHive hive)
		{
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

		protected override void Dispose(bool disposing)
		{
			// Components are released only on an explicit dispose, not when called from a
			// finalizer.
			if (disposing && components != null)
			{
				KeyDisposer.acl(components);
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the components container disposed in Dispose.
		/// </summary>
		private void InitializeComponent()
		{
			components = ComponentFactory.ade();
		}
    }
}
