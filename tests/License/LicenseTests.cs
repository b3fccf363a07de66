/*
 * Runs each licence job of PaperCMDLicense and checks how it fails: a false result, a non-zero
 * LastErrorNumber, a LastError naming what was refused, and no file written. Each test gets its
 * own temporary folder, made in the constructor and removed in Dispose, so the request jobs can be
 * shown to leave it empty. Argument checks, store initialisation and the installer are covered
 * too. A separate non-parallel collection tests how WebServiceHelper asks for proxy credentials.
 */
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Net;
using de.solleNix.paperCMD.License;
using Xunit;

namespace paperCMD.Tests.License
{
    // Each job of the licence part runs to its end here; the licence stand-in refuses, so the end is
    // the refusal the code reports. Nothing is written: the stand-in saves no file.
    public class LicenseTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder; the N format
        /// gives 32 hex digits without dashes.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "lic-" + Guid.NewGuid().ToString("N"));

        public LicenseTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Deletes recursively, so the folder goes even if a job did write into it.
            Directory.Delete(dir, true);
        }

        private static void assertRefused(PaperCMDLicense license, string call)
        {
            Assert.NotEqual(0, license.LastErrorNumber);
            // call is the wording the refusal message carries, such as "the online refresh".
            Assert.Contains("refuses " + call, license.LastError);
        }

        [Fact]
        public void StartUpLoadResetsToTheFallbackAndLeavesTheLicenceInvalid()
        {
            var license = new PaperCMDLicense();
            // The file does not load and no alias was ever written, so the licence is reset to the
            // fallback, which the stand-in refuses to save.
            assertRefused(license, "to save the licence file");
            Assert.False(license.IsValid());
            Assert.False(license.LoadAndValidate());
            // After the reset the licence expires one month after today, at midnight.
            Assert.Equal(DateTime.Now.Date.AddMonths(1), license.ExpiresOn);
            // ToString begins with that expiry date in its invariant-culture form.
            Assert.StartsWith(license.ExpiresOn.ToString(CultureInfo.InvariantCulture), license.ToString());
        }

        [Fact]
        public void MeteringRunsTheFullCheckWhichRefusesAndCountsNothing()
        {
            var license = new PaperCMDLicense();
            Assert.False(license.DecrementCounter(3));
            Assert.Equal(0, license.TotalProcessedImages);
            // Nothing is counted: the processed and licence counters stay 0 after the refused
            // decrement of 3.
            Assert.Equal(0, license.LicenseCounter);
            Assert.False(license.IsUnlimited());
            Assert.False(license.IsProfessional());
            // An empty user string gives two cores.
            Assert.Equal(2, license.MaxNumberOfCores);
        }

        [Fact]
        public void DecrementRejectsZeroAndNegativeAmounts()
        {
            var license = new PaperCMDLicense();
            // Amounts below 1 throw, rather than returning false as the refused decrement of 3
            // does.
            Assert.Throws<ArgumentOutOfRangeException>(() => license.DecrementCounter(0));
            Assert.Throws<ArgumentOutOfRangeException>(() => license.DecrementCounter(-5));
        }

        [Fact]
        public void OnlineActivationRefreshAndDeactivationAreRefused()
        {
            var license = new PaperCMDLicense(new WebServiceHelper());
            Assert.False(license.ActivateOnline(4711, "secret"));
            assertRefused(license, "the online activation");
            Assert.False(license.RefreshOnline());
            assertRefused(license, "the online refresh");
            Assert.False(license.DeactivateOnline());
            assertRefused(license, "the online deactivation");
        }

        [Fact]
        public void OfflineRequestsAndResponsesAreRefusedAndNoRequestFileIsWritten()
        {
            var license = new PaperCMDLicense();
            // Passed by ref to every request builder; each refused builder must leave it null,
            // which is checked after the last one.
            string request = null;
            Assert.False(license.GenerateLicenseActivationRequest(4711, "secret", ref request));
            assertRefused(license, "to build an activation request");
            // The At variants take the folder to write into; after all three the folder must still
            // be empty.
            Assert.False(license.GenerateLicenseActivationRequestAt(4711, "secret", dir));
            Assert.False(license.GenerateLicenseRefreshRequest(ref request));
            assertRefused(license, "to build a refresh request");
            Assert.False(license.GenerateLicenseRefreshRequestAt(dir));
            Assert.False(license.GenerateDeactivationRequest(ref request));
            assertRefused(license, "to build a deactivation request");
            Assert.False(license.GenerateDeactivationRequestAt(dir));
            Assert.Null(request);
            Assert.Empty(Directory.GetFileSystemEntries(dir));

            Assert.False(license.ActivateOffline("<response/>"));
            assertRefused(license, "the activation response");
            Assert.False(license.RefreshOffline("<response/>"));
            assertRefused(license, "the refresh response");
            Assert.False(license.DeactivateOffline("<response/>"));
            assertRefused(license, "the deactivation response");
        }

        [Fact]
        public void StoreInitialisationReturnsTheLicenceFolderAndTheInstallerStopsAtTheAcl()
        {
            // InitializeLicense returns the same folder as PathProvider.abd.
            Assert.Equal(PathProvider.abd(), LicenseInitialization.InitializeLicense());
            using (var installer = new LicenseInstaller())
            {
                // Directory and registry ACLs need Windows; Mono refuses them.
                Assert.Throws<PlatformNotSupportedException>(() => installer.Install(new Hashtable()));
                // Uninstall with an empty state completes without throwing, even after Install
                // threw.
                installer.Uninstall(new Hashtable());
            }
        }
    }

    /// <summary>
    /// DisableParallelization keeps this collection from running beside any other, because the
    /// http_proxy variable set below holds for the whole process.
    /// </summary>
    [CollectionDefinition(nameof(ProxyTests), DisableParallelization = true)]
    public class ProxyTests
    {
    }

    // The machine's proxy is set for this test alone, pointing at this machine.
    [Collection(nameof(ProxyTests))]
    public class WebServiceHelperProxyTests
    {
        [Fact]
        public void ProxyCredentialsAreAskedUntilTheUserCancelsAndTheHelpersErrorIsReported()
        {
            WebServiceHelper helper;
            string before = Environment.GetEnvironmentVariable("http_proxy");
            Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:9/");
            try
            {
                // The proxy variable is set only while the helper is built, so the helper is
                // expected to pick it up then; finally restores the old value even if construction
                // throws.
                helper = new WebServiceHelper();
            }
            finally
            {
                Environment.SetEnvironmentVariable("http_proxy", before);
            }
            int asked = 0;
            helper.ProxyCredentialsRequested += (s, e) =>
            {
                // The first answer fails the stand-in's connection test; the second cancels.
                if (++asked == 1)
                    e.Credentials = new NetworkCredential("proxyuser", "secret");
            };
            // Building the licence with this helper already leaves an error.
            var license = new PaperCMDLicense(helper);
            Assert.NotEqual(0, license.LastErrorNumber);

            Assert.False(license.ActivateOnline(4711, "secret"));
            // The helper asks twice: the first answer is tried and fails, and the second sets no
            // credentials and so cancels.
            Assert.Equal(2, asked);
            Assert.Equal(helper.LastError.ErrorNumber, license.LastErrorNumber);
            Assert.False(license.RefreshOnline());
            // Refresh asks once more, and since the handler now gives nothing it cancels at once,
            // making three requests in all.
            Assert.Equal(3, asked);
        }
    }
}
