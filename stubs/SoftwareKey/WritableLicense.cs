// Stand-in for the licence client library's writable licence (the licence file, its aliases and
// the activation, refresh and deactivation calls to the licence server). It always refuses: every
// load, save, alias write, activation, refresh, deactivation, request and response fails and sets
// LastError; properties keep what is set in memory. No file, setting or date makes it pass.
using System;
using System.Collections.Generic;
using com.softwarekey.Client.WebService.XmlActivationService;
using com.softwarekey.Client.WebService.XmlLicenseFileService;

namespace com.softwarekey.Client.Licensing
{
    public abstract class WritableLicense
    {
        private readonly List<LicenseAlias> aliases = new List<LicenseAlias>();

        protected WritableLicense(Guid encryptionKeyId, bool option1, bool option2, Guid productId, Guid productOptionId, Guid versionId)
        {
            ThisProductID = productId;
            Product = new LicenseProduct { ID = productId };
            ProductOption = new LicenseProductOption();
            LastError = new LicenseError(0);
        }

        public LicenseError LastError { get; set; }

        public Guid ThisProductID { get; }

        public LicenseProduct Product { get; }

        public LicenseProductOption ProductOption { get; }

        public int LicenseID { get; set; }

        public string ActivationPassword { get; set; } = string.Empty;

        public string InstallationID { get; set; }

        public string InstallationName { get; set; }

        public int LicenseCounter { get; set; }

        public int UserDefinedNumber { get; set; }

        public string UserDefinedString { get; set; } = string.Empty;

        public int ActivationMode { get; set; }

        public DateTime EffectiveStartDate { get; set; }

        public DateTime EffectiveEndDate { get; set; }

        public bool IsEvaluation { get; set; }

        public bool IsWritable { get; set; }

        public bool IsDisabled { get; set; }

        public bool IsRevoked { get; set; }

        public List<LicenseAlias> Aliases => aliases;

        public List<SystemIdentifier> AuthorizedIdentifiers { get; } = new List<SystemIdentifier>();

        public List<SystemIdentifier> CurrentIdentifiers { get; } = new List<SystemIdentifier>();

        public void AddAlias(LicenseAlias alias)
        {
            aliases.Add(alias);
        }

        private bool refuse(string call)
        {
            LastError = Refusal.Error(call);
            return false;
        }

        public bool LoadFile(string path) => refuse("to load the licence file");

        public bool LoadFromString(string content) => refuse("to load a licence");

        public bool SaveFile(string path) => refuse("to save the licence file");

        public bool RestoreFromAlias(LicenseAlias alias, string path) => refuse("to restore the licence from an alias");

        /// <summary>Counts the aliases checked: the stand-in reads none, so all are invalid.</summary>
        public bool CheckAliases(ref int validAliases, ref int invalidAliases)
        {
            validAliases = 0;
            invalidAliases = aliases.Count;
            return refuse("to check the aliases");
        }

        /// <summary>Counts the aliases written: the stand-in writes none, so all fail.</summary>
        public bool WriteAliases(ref int written, ref int failed)
        {
            return WriteAliases(ref written, ref failed, false);
        }

        public bool WriteAliases(ref int written, ref int failed, bool overwrite)
        {
            written = 0;
            failed = aliases.Count;
            return refuse("to write the aliases");
        }

        public void ResetInstallationID()
        {
            InstallationID = Guid.NewGuid().ToString();
        }

        public bool ActivateInstallation(int licenseId, string password, ref string content) => refuse("the online activation");

        public bool DeactivateInstallation(XmlActivationService service) => refuse("the online deactivation");

        public bool RefreshLicense(XmlLicenseFileService service, ref string content) => refuse("the online refresh");

        public bool GetActivateInstallationRequest(int licenseId, string password, ref string request) => refuse("to build an activation request");

        public bool GetRefreshLicenseRequest(ref string request) => refuse("to build a refresh request");

        public bool GetDeactivateInstallationRequest(ref string request) => refuse("to build a deactivation request");

        public bool ProcessActivateInstallationLicenseFileResponse(string response, ref string content) => refuse("the activation response");

        public bool ProcessRefreshLicenseResponse(string response, ref string content) => refuse("the refresh response");

        public bool ProcessDeactivateInstallationResponse(string response) => refuse("the deactivation response");
    }

    public class LicenseProduct
    {
        public Guid ID { get; set; }

        public string Name { get; set; } = string.Empty;
    }

    public class LicenseProductOption
    {
        public string Name { get; set; } = string.Empty;
    }
}
