/*
 * Loads, checks and updates a single license record and meters processed images against its
 * counter. The outer class forwards each call to an internal LicenseCore and, except for parts of
 * the decrement path, holds one static lock while doing so. LicenseCore derives from
 * WritableLicense and keeps a license file and a set of registry aliases in step. It reads extra
 * flags and a core count from an XML string kept in the license's user-defined string. When
 * loading finds the license unusable, it rewrites the license as a blank one that runs for one
 * month from today. Writing an offline activation request saves the installation ID, and each
 * later offline response call puts that ID back before processing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Xml.Linq;
using com.softwarekey.Client.Licensing;
using com.softwarekey.Client.WebService.XmlActivationService;
using com.softwarekey.Client.WebService.XmlLicenseFileService;

namespace de.solleNix.paperCMD.License
{
    public sealed partial class PaperCMDLicense
    {
        /// <summary>
        /// The one core license this wrapper exposes. Every member reads it under lockObject,
        /// except the counter and usage updates at the end of decrement.
        /// </summary>
        private readonly LicenseCore lic;
        /// <summary>
        /// Counts decrement calls since the last full validation. It is reset to zero only after a
        /// validation that passes.
        /// </summary>
        private int nDecrementCounter;
        /// <summary>
        /// Maps error numbers to replacement messages. dataInit fills it, and LastError prefers
        /// these messages over the library's text.
        /// </summary>
        private Dictionary<int, string> htmess = new Dictionary<int, string>();
        /// <summary>
        /// Static, so every instance shares this lock and calls made through different instances
        /// also run one at a time.
        /// </summary>
        static readonly object lockObject = new object();

        #region Startup / Constructor

        /// <summary>
        /// Order matters: the message table is filled first, then the core is built, then the
        /// license is loaded and checked. The load result is discarded, so a failure shows up only
        /// later through IsValid or LastError.
        /// </summary>
        public PaperCMDLicense(WebServiceHelper helper = null)
        {
            dataInit();
            lic = new LicenseCore(helper);
            lic.IsActivationDue();
        }
    
        #endregion

        /// <summary>
        /// Uses indexer assignment, so if two keys come out equal the later message replaces the
        /// earlier one instead of throwing.
        /// </summary>
        private void dataInit()
        {
            htmess[DataAccessor.GetInt(10)] = ResourceStrings.Get(30735);
            htmess[DataAccessor.GetInt(11)] = ResourceStrings.Get(30774);
            htmess[DataAccessor.GetInt(12)] = ResourceStrings.Get(31068);
            htmess[DataAccessor.GetInt(13)] = ResourceStrings.Get(30850);
            htmess[DataAccessor.GetInt(14)] = ResourceStrings.Get(30947);
            htmess[DataAccessor.GetInt(15)] = ResourceStrings.Get(30763);
            htmess[DataAccessor.GetInt(16)] = ResourceStrings.Get(30935);
            htmess[DataAccessor.GetInt(17)] = ResourceStrings.Get(31102);
            htmess[DataAccessor.GetInt(18)] = ResourceStrings.Get(30890);
        }

        /// <summary>
        /// Locked because the core's ToString can rename the product and option of an evaluation
        /// license while it formats.
        /// </summary>
        public override string ToString()
        {
            lock (lockObject)
            {
                return lic.ToString();
            }
        }

        public string ManualRequestUrl()
        {
            return ResourceStrings.Get(31181);
        }

        /// <summary>
        /// Runs the full check chain: not expired, system validations pass, hardware identifiers
        /// match, and then either the unlimited flag is set or the license counter is non-zero.
        /// </summary>
        public bool IsValid()
        {
            lock (lockObject)
            {
                return lic.IsHardwareBound();
            }
        }

        /// <summary>
        /// Reads the license's user-defined number, which decrement raises by each processed
        /// amount.
        /// </summary>
        public int TotalProcessedImages
        {
            get
            {
                lock (lockObject)
                {
                    return lic.ReadUsageCount();
                }
            }
        }

        /// <summary>
        /// Runs the same load-and-check path as the constructor. It can restore the license from an
        /// alias or rewrite the license file.
        /// </summary>
        public bool LoadAndValidate()
        {
            lock (lockObject)
            {
                return lic.IsActivationDue();
            }
        }

        public int LicenseCounter
        {
            get
            {
                lock (lockObject)
                {
                    return lic.LicenseCounter;
                }
            }
        }

        public string LastError
        {
            get
            {
                lock (lockObject)
                {
                    string text = null;
                    // Looks up the library error number in the message table. The library's own
                    // error string is used only when no replacement exists.
                    return (htmess.TryGetValue(lic.LastError.ErrorNumber, out text)) ? text : lic.LastError.ErrorString;
                }
            }
        }

        public int LastErrorNumber
        {
            get
            {
                lock (lockObject)
                {
                    // Falls back to the extended number when the main number is zero. For example,
                    // main 0 with extended 5 gives 5.
                    return (lic.LastError.ErrorNumber != 0) ? lic.LastError.ErrorNumber : lic.LastError.ExtendedErrorNumber;
                }
            }
        }

        public DateTime ExpiresOn
        {
            get
            {
                lock (lockObject)
                {
                    // Returns the stored effective end date without checking whether the license
                    // is still valid.
                    return lic.ReadExpirationDate();
                }
            }
        }

        public bool DecrementCounter(int valueToDecrement)
        {
            return decrement(valueToDecrement);
        }

        /// <summary>
        /// Throws for zero or negative amounts. Every call bumps the call counter, and once it
        /// passes the threshold one thread runs the full validation under the lock. A failed
        /// validation returns false and leaves the counter high, so the next call validates again.
        /// </summary>
        private bool decrement(int arg_value)
        {
            if (arg_value <= 0)
            {
                throw new ArgumentOutOfRangeException(ResourceStrings.Get(31116), ResourceStrings.Get(31135));
            }

            Interlocked.Increment(ref this.nDecrementCounter);
            if (this.nDecrementCounter > DataAccessor.GetInt(19))
            {
                lock (lockObject)
                {
                    // Checked again inside the lock so that only one waiting thread validates and
                    // resets the counter for each batch.
                    if (this.nDecrementCounter > DataAccessor.GetInt(19))
                    {
                        if (!this.lic.IsHardwareBound())
                            return false;
                        Interlocked.Exchange(ref this.nDecrementCounter, 0);
                    }
                }
            }

            // Unlimited licenses and a counter of -1 only add to usage. Otherwise, with counter 10
            // and amount 3, the counter becomes 7 and usage rises by 3. With amount 12 the counter
            // drops to 0 and usage is left unchanged.
            if (this.lic.HasStoredValue() || this.lic.LicenseCounter == -1)
            {
                this.lic.WriteUsageCount(this.lic.ReadUsageCount() + arg_value);
            }
            else if (arg_value > this.lic.LicenseCounter)
            {
                this.lic.LicenseCounter = 0;
            }
            else
            {
                this.lic.LicenseCounter = this.lic.LicenseCounter - arg_value;
                this.lic.WriteUsageCount(this.lic.ReadUsageCount() + arg_value);
            }
            // Saves the license file and aliases after each decrement, so the new counter and
            // usage reach disk.
            this.lic.ClearActivation();
            return true;
        }

        #region Online Activation Methods

        /// <summary>
        /// Activates against the server and saves the returned license. The call is skipped when
        /// the same ID and password are already stored.
        /// </summary>
        public bool ActivateOnline(int licenseID, string activationPassword)
        {
            lock (lockObject)
            {
                return lic.ActivateWithKey(licenseID, activationPassword);
            }
        }

        /// <summary>
        /// Refreshes with the server without reloading the returned content. Some server error
        /// numbers still count as success after a local save.
        /// </summary>
        public bool RefreshOnline()
        {
            lock (lockObject)
            {
                return lic.IsOfflineAllowed();
            }
        }

        /// <summary>
        /// Deactivates with the server. On success, or on certain error numbers, it resets the
        /// local license to a blank one-month record.
        /// </summary>
        public bool DeactivateOnline()
        {
            lock (lockObject)
            {
                return lic.IsLicenseCurrent();
            }
        }

        #endregion

        #region Offline Activation Methods

        /// <summary>
        /// Resets the installation ID and saves it for ActivateOffline, then writes the request to
        /// a fixed-name file inside the given directory.
        /// </summary>
        public bool GenerateLicenseActivationRequestAt(int licenseID, string activationPassword, string location)
        {
            lock (lockObject)
            {
                return lic.ActivateWithDetails(licenseID, activationPassword, location);
            }
        }

        /// <summary>
        /// Builds the request into the ref string. Unlike the At variant, it does not reset or save
        /// the installation ID first.
        /// </summary>
        public bool GenerateLicenseActivationRequest(int licenseID, string activationPassword, ref string request)
        {
            lock (lockObject)
            {
                return lic.GenerateOnlineRequest(licenseID, activationPassword, ref request);
            }
        }

        /// <summary>
        /// Puts back the installation ID saved when the request file was written, processes the
        /// server's activation response, and applies the license content it returns.
        /// </summary>
        public bool ActivateOffline(string response)
        {
            lock (lockObject)
            {
                return lic.ApplyRefreshKey(response);
            }
        }

        /// <summary>
        /// Builds a refresh request and writes it to a fixed-name file in the given directory.
        /// </summary>
        public bool GenerateLicenseRefreshRequestAt(string location)
        {
            lock (lockObject)
            {
                return lic.ValidateResponse(location);
            }
        }

        /// <summary>
        /// Builds a refresh request into the ref string.
        /// </summary>
        public bool GenerateLicenseRefreshRequest(ref string request)
        {
            lock (lockObject)
            {
                return lic.ReadResponse(ref request);
            }
        }

        /// <summary>
        /// Processes a refresh response. If the returned license is revoked, the local license is
        /// reset instead of updated.
        /// </summary>
        public bool RefreshOffline(string response)
        {
            lock (lockObject)
            {
                return lic.ProcessDeactivationReply(response);
            }
        }

        /// <summary>
        /// Builds a deactivation request into the ref string.
        /// </summary>
        public bool GenerateDeactivationRequest(ref string request)
        {
            lock (lockObject)
            {
                return lic.TryGetRequestDetails(ref request);
            }
        }

        /// <summary>
        /// Builds a deactivation request and writes it to a fixed-name file in the given directory.
        /// </summary>
        public bool GenerateDeactivationRequestAt(string location)
        {
            lock (lockObject)
            {
                return lic.ProcessActivationReply(location);
            }
        }

        /// <summary>
        /// Processes a deactivation response and, when it is accepted, resets the local license.
        /// </summary>
        public bool DeactivateOffline(string response)
        {
            lock (lockObject)
            {
                return lic.CheckLicenseKey(response);
            }
        }

        #endregion

        public int MaxNumberOfCores
        {
            get
            {
                lock (lockObject)
                {
                    // Comes from the XML in the user-defined string. It falls back to 2 when that
                    // string is empty, and to the processor count in the other fallback cases.
                    return this.lic.ReadStoredValue();
                }
            }
        }

        public bool IsProfessional()
        {
            lock (lockObject)
            {
                // True only when a particular XML element in the user-defined string parses as
                // true.
                return lic.IsFeatureEnabled();
            }
        }

        public bool IsUnlimited()
        {
            lock (lockObject)
            {
                // Reads the same flag that makes decrement leave the license counter alone.
                return lic.HasStoredValue();
            }
        }

        #region Activation wizard

        /// <summary>
        /// The machine code shown beside an offline activation request.
        /// </summary>
        public string MachineCode => SystemIdentity.GetMachineId();

        /// <summary>
        /// Reports the assembly version of this library.
        /// </summary>
        public string ProductVersion => typeof(PaperCMDLicense).Assembly.GetName().Version.ToString();

        /// <summary>
        /// Reports the operating system version string of the running machine.
        /// </summary>
        public string SystemInformation => Environment.OSVersion.VersionString;

        /// <summary>
        /// Trial and demo requests carry no licence ID or password; the server's answer decides.
        /// </summary>
        public bool CreateTrialActivationRequest(ref string request) => GenerateLicenseActivationRequest(0, string.Empty, ref request);

        /// <summary>
        /// Builds the same request as CreateTrialActivationRequest.
        /// </summary>
        public bool CreateDemoActivationRequest(ref string request) => GenerateLicenseActivationRequest(0, string.Empty, ref request);

        /// <summary>
        /// Trial and demo activations carry no licence ID or password, so they succeed only when the
        /// licence is valid afterwards.
        /// </summary>
        public bool ActivateTrialOnline() => ActivateOnline(0, string.Empty) && IsValid();

        /// <summary>
        /// Behaves the same as ActivateTrialOnline. If the license already holds ID 0 and an empty
        /// password, no server call is made and the result depends only on IsValid.
        /// </summary>
        public bool ActivateDemoOnline() => ActivateOnline(0, string.Empty) && IsValid();

        #endregion

        internal sealed partial class LicenseCore : WritableLicense
        {
            /// <summary>
            /// Supplies the web service proxies. When a proxy cannot be created, its LastError is
            /// copied into the license.
            /// </summary>
            private WebServiceHelper xhelper;

            /// <summary>
            /// Backing field for dUpdateOnly. loadAndValidate sets it, and the reset path replaces
            /// it with the reset's result.
            /// </summary>
            private bool update;

            /// <summary>
            /// Installation ID saved when an activation request file is written. It stays null
            /// until saveActivationRequest runs on this instance.
            /// </summary>
            private string pendingInstallationID;

            /// <summary>
            /// Registers an alias for each catalog entry so the license can be mirrored and later
            /// restored. It creates a default helper when none is passed in.
            /// </summary>
            internal LicenseCore(WebServiceHelper helper = null) : base(new Guid("00000000-0000-0000-0000-000000000001"), true, true, new Guid("00000000-0000-0000-0000-000000000002"), new Guid("00000000-0000-0000-0000-000000000003"), new Guid("00000000-0000-0000-0000-000000000004"))
            {
                foreach (RegistryAlias current in AliasCatalog.GetAll())
                {
                    base.AddAlias(AliasNameReader.Read(current));
                }
                this.dUpdateOnly = false;

                this.xhelper = helper;
                if (helper == null)
                {
                    this.xhelper = new WebServiceHelper();
                }
            }

            /// <summary>
            /// For evaluation licenses it renames the product and option on the license itself
            /// before formatting. The date uses the invariant culture, and unlimited licenses leave
            /// out the counter part.
            /// </summary>
            public override string ToString()
            {
                if (base.IsEvaluation)
                {
                    base.Product.Name = ResourceStrings.Get(31158);
                    base.ProductOption.Name = ResourceStrings.Get(31305);
                }
                DateTimeFormatInfo format = CultureInfo.InvariantCulture.DateTimeFormat;
                if (this.HasStoredValue())
                {
                    return string.Concat(new string[]
                    {
                        base.Product.Name,
                        ResourceStrings.Get(31342),
                        base.ProductOption.Name,
                        ResourceStrings.Get(31336),
                        base.EffectiveEndDate.ToString(ResourceStrings.Get(31333), format),
                        ResourceStrings.Get(31335)
                    });
                }
                return string.Concat(new string[]
                {
                    base.Product.Name,
                    ResourceStrings.Get(31342),
                    base.ProductOption.Name,
                    ResourceStrings.Get(31336),
                    base.EffectiveEndDate.ToString(ResourceStrings.Get(31333), format),
                    ResourceStrings.Get(31329),
                    base.LicenseCounter.ToString(),
                    ResourceStrings.Get(31335)
                });
            }

            internal DateTime ReadExpirationDate()
            {
                return base.EffectiveEndDate;
            }

            private DateTime getValidExpirationDate()
            {
                return base.EffectiveEndDate;
            }

            private bool dUpdateOnly
            {
                get
                {
                    return this.update;
                }
                set
                {
                    this.update = value;
                }
            }

            /// <summary>
            /// Usage is stored in the license's user-defined number field.
            /// </summary>
            internal int ReadUsageCount()
            {
                return base.UserDefinedNumber;
            }

            internal void WriteUsageCount(int value)
            {
                base.UserDefinedNumber = value;
            }

            private int getActivationMode()
            {
                return base.ActivationMode;
            }

            private void addActivationMode(int arg_value)
            {
                // Adds to the current mode instead of replacing it.
                base.ActivationMode = base.ActivationMode + arg_value;
            }

            private bool isExpired()
            {
                // Expired means the library's expiration validation did not pass.
                return !new LicenseExpirationValidation(this).Validate();
            }

            internal bool IsHardwareBound()
            {
                return this.isLicenseValid();
            }

            /// <summary>
            /// Checks run in order and stop at the first failure. For example, a non-unlimited
            /// license that is unexpired and matches the machine but has counter 0 returns false.
            /// </summary>
            private bool isLicenseValid()
            {
                if (this.isExpired())
                    return false;
                if (!this.validateSystem())
                    return false;
                if (!this.validateIdentifiers())
                    return false;
                if (this.HasStoredValue())
                    return true;
                return this.getMaxCounter() != 0;
            }

            /// <summary>
            /// Parses the string as XML, which throws on malformed input, and looks only at the
            /// root's direct children. It is true only when the value exactly equals "True",
            /// because bool.TrueString is compared with ==.
            /// </summary>
            private bool verifySerialNumber(string sn)
            {
                if (string.IsNullOrEmpty(sn))
                {
                    return false;
                }
                XElement element = XElement.Parse(sn).Elements().FirstOrDefault(x => x.Name == ResourceStrings.Get(31542));
                if (element == null)
                {
                    return false;
                }
                return element.Value == bool.TrueString;
            }

            private bool isChecksumValidationRequired()
            {
                // Always false, so activatedCounter falls back to the processor count instead of
                // 1.
                return false;
            }

            internal int ReadStoredValue()
            {
                return this.activatedCounter(base.UserDefinedString);
            }

            internal bool HasStoredValue()
            {
                return this.isActivatedAnywhere(base.UserDefinedString);
            }

            /// <summary>
            /// bool.TryParse ignores case, so "true" also counts. A value that does not parse
            /// leaves the result false.
            /// </summary>
            private bool isActivatedAnywhere(string sn)
            {
                if (string.IsNullOrEmpty(sn))
                {
                    return false;
                }
                XElement element = XElement.Parse(sn).Elements().FirstOrDefault(x => x.Name == ResourceStrings.Get(31686));
                if (element == null)
                {
                    return false;
                }
                bool result = false;
                bool.TryParse(element.Value, out result);
                return result;
            }

            internal bool IsFeatureEnabled()
            {
                return this.isActivatedUnlimited(base.UserDefinedString);
            }

            private bool isActivatedUnlimited(string sn)
            {
                if (string.IsNullOrEmpty(sn))
                {
                    return false;
                }
                XElement element = XElement.Parse(sn).Elements().FirstOrDefault(x => x.Name == ResourceStrings.Get(31706));
                if (element == null)
                {
                    return false;
                }
                bool result = false;
                bool.TryParse(element.Value, out result);
                return result;
            }

            /// <summary>
            /// An empty string gives 2. When the marker flag holds and the count element reads "8",
            /// the result is 8, and a non-numeric count gives 0. If the flag is false or the
            /// element is missing, the result is the processor count, for example 16 on a machine
            /// with 16 logical processors.
            /// </summary>
            private int activatedCounter(string sn)
            {
                if (string.IsNullOrEmpty(sn))
                {
                    return 2;
                }
                if (this.verifySerialNumber(sn))
                {
                    XElement element = XElement.Parse(sn).Elements().FirstOrDefault(x => x.Name == ResourceStrings.Get(31723));
                    if (element != null)
                    {
                        int result = 0;
                        int.TryParse(element.Value, out result);
                        return result;
                    }
                }
                return this.isChecksumValidationRequired() ? 1 : Environment.ProcessorCount;
            }

            private int getMaxCounter()
            {
                return base.LicenseCounter;
            }

            internal void ClearActivation()
            {
                // Writes the in-memory state to the license file and then to the aliases.
                this.saveLicense(DataAccessor.GetInt(6));
            }

            private void saveLicense(int flags)
            {
                // The file is saved before the aliases are written.
                base.SaveFile(PathProvider.GetLicensePath());
                int written = 0;
                int failed = 0;
                base.WriteAliases(ref written, ref failed);
            }

            internal bool IsActivationDue()
            {
                return this.loadAndValidate();
            }

            /// <summary>
            /// Returns whether the license can be used, and may restore it from an alias or reset
            /// it along the way.
            /// </summary>
            private bool loadAndValidate()
            {
                bool removeLicense = false;
                // The license file is missing or cannot be loaded, so the most recently updated
                // alias is tried instead.
                if (!base.LoadFile(PathProvider.GetLicensePath()))
                {
                    int validAliases = 0;
                    int invalidAliases = 0;
                    base.CheckAliases(ref validAliases, ref invalidAliases);
                    RegistryAlias.RefreshAll(AliasCatalog.GetAll());
                    LicenseAlias alias = LicenseAlias.GetMostRecent(base.Aliases);
                    // A LastUpdated of MinValue means no alias held license data.
                    if (alias.LastUpdated != DateTime.MinValue)
                    {
                        this.dUpdateOnly = true;
                        base.RestoreFromAlias(alias, PathProvider.GetLicensePath());
                        base.LoadFromString(alias.Contents);
                        if (!this.validateSystem() || !this.validateIdentifiers())
                            return false;
                        int written = 0;
                        int failed = 0;
                        base.WriteAliases(ref written, ref failed);
                        // A restored license counts as usable only while its counter is positive.
                        return base.LicenseCounter > 0;
                    }
                    removeLicense = true;
                }
                else
                {
                    this.dUpdateOnly = true;
                    if (!this.validateSystem() || !this.validateIdentifiers())
                        return false;
                    // A full license that has expired gets an online refresh with reload. If the
                    // refresh fails, a reset happens only for one specific extended error and only
                    // when the license was not activated online (mode 1). An evaluation license
                    // that has expired is reset at once.
                    if (this.isExpired())
                    {
                        if (!base.IsEvaluation)
                        {
                            if (!this.refreshOnline(true))
                            {
                                if (base.LastError.ExtendedErrorNumber != DataAccessor.GetInt(26) || base.ActivationMode == 1)
                                    return false;
                                removeLicense = true;
                            }
                            else
                            {
                                // The refresh succeeded, but the license is still reset if the new
                                // content is also expired.
                                removeLicense = this.isExpired();
                            }
                        }
                        else
                        {
                            removeLicense = true;
                        }
                    }
                    else if (!base.IsEvaluation)
                    {
                        // An unexpired full license is reset only when it is not unlimited and its
                        // counter has reached 0.
                        removeLicense = !this.HasStoredValue() && base.LicenseCounter == 0;
                    }
                    else
                    {
                        // An unexpired evaluation license stays usable while its counter is
                        // non-zero, and it is never reset here.
                        return base.LicenseCounter != 0;
                    }
                }
                if (removeLicense)
                {
                    // After the reset, the result is the full validity check run on the reset
                    // license, not on the old one.
                    this.dUpdateOnly = this.IsRenewable();
                    return this.IsHardwareBound();
                }
                return true;
            }

            internal bool HasExpired()
            {
                return this.isExpired();
            }

            private bool isUpdateOnly()
            {
                return this.dUpdateOnly;
            }

            internal bool IsRenewable()
            {
                return this.resetLicense(DataAccessor.GetInt(27));
            }

            /// <summary>
            /// Clears the ID, password, XML flags and counter, and switches the product ID. The
            /// license then runs from today for one calendar month, so 31 January gives an end date
            /// at the end of February. The aliases are written before the file is saved.
            /// </summary>
            private bool resetLicense(int days)
            {
                base.Product.ID = new Guid("00000000-0000-0000-0000-000000000002");
                base.LicenseID = 0;
                base.ActivationPassword = string.Empty;
                base.UserDefinedString = string.Empty;
                base.LicenseCounter = 0;
                base.EffectiveStartDate = DateTime.Now.Date;
                base.EffectiveEndDate = base.EffectiveStartDate.AddMonths(1);
                base.InstallationName = ResourceStrings.Get(31354);
                int written = 0;
                int failed = 0;
                base.WriteAliases(ref written, ref failed);
                if (failed < 1)
                    return false;
                return base.SaveFile(PathProvider.GetLicensePath());
            }

            internal bool IsOfflineAllowed()
            {
                return this.refresh();
            }

            private bool refresh()
            {
                return this.refreshOnline(false);
            }

            internal bool ActivateWithKey(int flags, string password)
            {
                return this.activateOnline(flags, password);
            }

            /// <summary>
            /// The service is fetched first, so a missing proxy fails even when the credentials
            /// already match.
            /// </summary>
            private bool activateOnline(int flags, string password)
            {
                string content = "";
                XmlActivationService service = this.xhelper.GetActivationService();
                if (service == null)
                {
                    base.LastError = this.xhelper.LastError;
                    return false;
                }
                // Already activated with these credentials, so it returns without contacting the
                // server.
                if (base.LicenseID == flags && base.ActivationPassword == password)
                {
                    return true;
                }
                // The server returns the license content. It is loaded and marked with mode 1 for
                // an online activation, which loadAndValidate checks before resetting an expired
                // license.
                if (!base.ActivateInstallation(flags, password, ref content))
                    return false;
                if (!base.LoadFromString(content))
                    return false;
                base.ActivationMode = 1;
                int written = 0;
                int failed = 0;
                base.WriteAliases(ref written, ref failed);
                return base.SaveFile(PathProvider.GetLicensePath());
            }

            internal bool ReadResponse(ref string request)
            {
                return this.buildRefreshRequest(ref request);
            }

            internal bool ValidateResponse(string location)
            {
                return this.saveRefreshRequest(location);
            }

            /// <summary>
            /// File.WriteAllText creates the file or overwrites it. A missing directory or an I/O
            /// error is thrown to the caller.
            /// </summary>
            private bool saveRefreshRequest(string location)
            {
                string request = null;
                if (!this.ReadResponse(ref request))
                    return false;
                File.WriteAllText(Path.Combine(location, ResourceStrings.Get(31421)), request);
                return true;
            }

            internal bool TryGetRequestDetails(ref string request)
            {
                return this.buildDeactivationRequest(ref request);
            }

            internal bool ProcessActivationReply(string location)
            {
                return this.saveDeactivationRequest(location);
            }

            private bool saveDeactivationRequest(string location)
            {
                string request = null;
                if (!this.TryGetRequestDetails(ref request))
                    return false;
                File.WriteAllText(Path.Combine(location, ResourceStrings.Get(31559)), request);
                return true;
            }

            internal bool ActivateWithDetails(int flags, string password, string location)
            {
                return this.saveActivationRequest(flags, password, location);
            }

            private bool saveActivationRequest(int flags, string password, string location)
            {
                // A fresh installation ID is made and saved so that the later response can be
                // matched against it.
                base.ResetInstallationID();
                this.pendingInstallationID = base.InstallationID;
                string request = null;
                if (!this.GenerateOnlineRequest(flags, password, ref request))
                    return false;
                File.WriteAllText(Path.Combine(location, ResourceStrings.Get(31570)), request);
                return true;
            }

            internal bool GenerateOnlineRequest(int flags, string password, ref string request)
            {
                return this.buildActivationRequest(flags, password, ref request);
            }

            internal bool ApplyRefreshKey(string response)
            {
                return this.processActivationResponse(response);
            }

            /// <summary>
            /// The saved ID is put back before processing and reset afterwards on both paths. Mode
            /// 0 marks an offline activation.
            /// </summary>
            private bool processActivationResponse(string response)
            {
                base.InstallationID = this.pendingInstallationID;
                string content = null;
                if (!base.ProcessActivateInstallationLicenseFileResponse(response, ref content))
                {
                    base.ResetInstallationID();
                    return false;
                }
                base.ResetInstallationID();
                base.ActivationMode = 0;
                return this.applyLicenseContent(content);
            }

            internal bool ProcessDeactivationReply(string response)
            {
                return this.processRefreshResponse(response);
            }

            /// <summary>
            /// Uses the same ID handling as activation. Revoked content leads to a local reset, and
            /// any other content is applied with mode 0.
            /// </summary>
            private bool processRefreshResponse(string response)
            {
                base.InstallationID = this.pendingInstallationID;
                string content = null;
                if (!base.ProcessRefreshLicenseResponse(response, ref content))
                {
                    base.ResetInstallationID();
                    return false;
                }
                base.ResetInstallationID();
                if (this.isRevokedLicense(content))
                {
                    return this.IsRenewable();
                }
                base.ActivationMode = 0;
                return this.applyLicenseContent(content);
            }

            /// <summary>
            /// Loads the content into a throwaway LicenseCore so this license is not touched. It
            /// counts as revoked only if that copy is writable, disabled and revoked.
            /// </summary>
            private bool isRevokedLicense(string content)
            {
                LicenseCore temp = new LicenseCore(null);
                if (!temp.LoadFromString(content))
                    return false;
                if (!temp.IsWritable || !temp.IsDisabled)
                    return false;
                return temp.IsRevoked;
            }

            internal bool CheckLicenseKey(string response)
            {
                return this.processDeactivationResponse(response);
            }

            /// <summary>
            /// After an accepted response the license is reset. The reset's result is ignored, and
            /// the method returns true.
            /// </summary>
            private bool processDeactivationResponse(string response)
            {
                base.InstallationID = this.pendingInstallationID;
                if (!base.ProcessDeactivateInstallationResponse(response))
                {
                    base.ResetInstallationID();
                    return false;
                }
                this.IsRenewable();
                base.ResetInstallationID();
                return true;
            }

            /// <summary>
            /// With days 30, extend true and the current end date 10 days away, the result is today
            /// plus 40. Non-positive days, extend false, or an end date already past give today
            /// plus days.
            /// </summary>
            private DateTime calculateExpirationDate(int days, bool extend)
            {
                if (days > 0 & extend)
                {
                    DateTime end = base.EffectiveEndDate;
                    TimeSpan remaining = end.Subtract(DateTime.Now.Date);
                    int remainingDays = (int)remaining.TotalDays;
                    if (remainingDays > 0)
                    {
                        days += remainingDays;
                    }
                }
                DateTime today = DateTime.Now.Date;
                return today.AddDays(days);
            }

            /// <summary>
            /// Can restore the license from the newest alias. Otherwise it builds a fresh record
            /// for this product that ends the given number of days from today.
            /// </summary>
            private bool createLicense(int days, bool restoreFromAlias, bool extend)
            {
                if (restoreFromAlias)
                {
                    int validAliases = 0;
                    int invalidAliases = 0;
                    base.CheckAliases(ref validAliases, ref invalidAliases);
                    LicenseAlias alias = LicenseAlias.GetMostRecent(base.Aliases);
                    // Restoring succeeds as long as the system validations pass. Hardware
                    // identifiers are not checked on this path.
                    if (alias.LastUpdated != DateTime.MinValue)
                    {
                        base.RestoreFromAlias(alias, PathProvider.GetLicensePath());
                        base.LoadFromString(alias.Contents);
                        if (!this.validateSystem())
                            return false;
                        int restoredWritten = 0;
                        int restoredFailed = 0;
                        base.WriteAliases(ref restoredWritten, ref restoredFailed);
                        return true;
                    }
                }
                base.Product.ID = base.ThisProductID;
                base.LicenseID = 0;
                base.UserDefinedString = "";
                base.EffectiveStartDate = DateTime.Now.Date;
                base.ActivationPassword = "";
                if (days <= 0)
                {
                    // A non-positive day count moves the start date back by that many days.
                    base.EffectiveStartDate = DateTime.Now.Date.AddDays(days);
                }
                base.EffectiveEndDate = this.calculateExpirationDate(days, extend);
                int written = 0;
                int failed = 0;
                base.WriteAliases(ref written, ref failed);
                if (failed < 1)
                    return false;
                return base.SaveFile(PathProvider.GetLicensePath());
            }

            internal bool VerifyLicense()
            {
                // Passing -1 without extension sets both the start and end dates to yesterday.
                return this.createLicense(-1, false, false);
            }

            internal bool IsLicenseCurrent()
            {
                return this.deactivateOnline();
            }

            private bool deactivateOnline()
            {
                XmlActivationService service = this.xhelper.GetActivationService();
                if (service == null)
                {
                    base.LastError = this.xhelper.LastError;
                    return false;
                }
                int error;
                // The error number is read only when DeactivateInstallation fails. Any of the
                // listed numbers still leads to a local reset.
                if (base.DeactivateInstallation(service)
                    || (error = base.LastError.ErrorNumber) == DataAccessor.GetInt(28)
                    || error == DataAccessor.GetInt(12)
                    || error == DataAccessor.GetInt(13)
                    || error == DataAccessor.GetInt(29))
                {
                    return this.IsRenewable();
                }
                return false;
            }

            private bool refreshOnline(bool reload)
            {
                XmlLicenseFileService service = this.xhelper.GetLicenseFileService();
                if (service == null)
                {
                    base.LastError = this.xhelper.LastError;
                    return false;
                }
                string content = "";
                // Evaluation licenses skip the server call. Without reload a successful refresh
                // returns at once, while with reload the returned content replaces the license.
                if (base.IsEvaluation || base.RefreshLicense(service, ref content))
                {
                    if (!reload)
                        return true;
                    return this.applyLicenseContent(content);
                }
                int error = base.LastError.ErrorNumber;
                // For these error numbers the current state is saved and the refresh is reported
                // as successful.
                if (error == DataAccessor.GetInt(28) || error == DataAccessor.GetInt(29))
                {
                    this.ClearActivation();
                    return true;
                }
                if (error == DataAccessor.GetInt(12) || error == DataAccessor.GetInt(13))
                {
                    this.ClearActivation();
                    return true;
                }
                return false;
            }

            private bool applyLicenseContent(string content)
            {
                // The activation mode is remembered before loading and written back afterwards, so
                // new content does not change how the license was activated.
                int mode = base.ActivationMode;
                if (!base.LoadFromString(content))
                    return false;
                if (!this.validateSystem())
                    return false;
                base.ActivationMode = mode;
                int written = 0;
                int failed = 0;
                base.WriteAliases(ref written, ref failed, true);
                if (failed < 1)
                    return false;
                return base.SaveFile(PathProvider.GetLicensePath());
            }

            /// <summary>
            /// Runs the clock check, then the license-file timestamp check, then the product
            /// conditions check, and stops at the first failure. That failure's error is copied
            /// into LastError.
            /// </summary>
            private bool validateSystem()
            {
                List<SystemValidation> validations = new List<SystemValidation>();
                validations.Add(new SystemDateTimeValidation());
                validations.Add(new LicenseFileSystemDateTimeValidation(this));
                validations.Add(new LicenseConditionsValidation(this, base.ThisProductID));
                foreach (SystemValidation validation in validations)
                {
                    if (!validation.Validate())
                    {
                        base.LastError = validation.LastError;
                        return false;
                    }
                }
                return true;
            }

            private bool validateIdentifiers()
            {
                // One validation object is shared by all identifiers. MinimumMatches set for one
                // identifier type also applies to later identifiers whose type matches none of the
                // three names.
                SystemIdentifierValidation validation = new SystemIdentifierValidation(base.AuthorizedIdentifiers, base.CurrentIdentifiers, StringComparison.OrdinalIgnoreCase);
                foreach (SystemIdentifier identifier in base.AuthorizedIdentifiers)
                {
                    string type = identifier.Type;
                    if (type == ResourceStrings.Get(31610))
                    {
                        validation.MinimumMatches = 1;
                    }
                    else if (type == ResourceStrings.Get(31496))
                    {
                        validation.MinimumMatches = -1;
                    }
                    else if (type == ResourceStrings.Get(31529))
                    {
                        validation.MinimumMatches = -1;
                    }
                    // Fails as soon as any authorized identifier type does not meet its match
                    // requirement.
                    if (!validation.Validate(identifier.Type))
                    {
                        return false;
                    }
                }
                return true;
            }
        }
    }
}
