using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;
using Xunit;

namespace paperCMD.Tests.Api
{
    public class GateTests
    {
        /// <summary>
        /// Both constructors must throw while the licence refuses every load, so no analyser can be
        /// built from a setting alone.
        /// </summary>
        [Fact]
        public void AnalyserRefusesWithoutAValidLicence()
        {
            var setting = new Setting(new DetectionSetting());
            Assert.Throws<InvalidLicenseException>(() => new PaperCMDApi(setting));
            Assert.Throws<InvalidLicenseException>(() => new PaperCMDApi(setting, new SeparationTemplateSetting()));
        }

        [Fact]
        public void LicenceCallsReachTheRefusingLicence()
        {
            // Every licence call returns false, online or offline, because the licence underneath
            // fails each activation, refresh, deactivation and request.
            string request = null;
            Assert.False(PaperCMDApi.ActivateLicenseOnline(1, "secret"));
            Assert.False(PaperCMDApi.RefreshLicenseOnline());
            Assert.False(PaperCMDApi.DeactivateLicenseOnline());
            Assert.False(PaperCMDApi.GenerateLicenseActivationRequest(1, "secret", ref request));
            Assert.False(PaperCMDApi.GenerateLicenseRefreshRequest(ref request));
            Assert.False(PaperCMDApi.GenerateLicenseDeactivationRequest(ref request));
            Assert.False(PaperCMDApi.ActivateLicenseOffline("response"));
            Assert.False(PaperCMDApi.RefreshLicenseOffline("response"));
            Assert.False(PaperCMDApi.DeactivateLicenseOffline("response"));
        }
    }
}
