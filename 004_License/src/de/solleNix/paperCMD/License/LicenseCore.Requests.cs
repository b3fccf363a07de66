namespace de.solleNix.paperCMD.License
{
    public sealed partial class PaperCMDLicense
    {
        internal sealed partial class LicenseCore
        {
            /// <summary>
            /// Builds the offline activation request for the license ID and password.
            /// </summary>
            private bool buildActivationRequest(int flags, string password, ref string request)
            {
                return base.GetActivateInstallationRequest(flags, password, ref request);
            }

            /// <summary>
            /// Builds the offline refresh request for the loaded license.
            /// </summary>
            private bool buildRefreshRequest(ref string request)
            {
                return base.GetRefreshLicenseRequest(ref request);
            }

            /// <summary>
            /// Builds the offline deactivation request for the loaded license.
            /// </summary>
            private bool buildDeactivationRequest(ref string request)
            {
                return base.GetDeactivateInstallationRequest(ref request);
            }
        }
    }
}
