/*
 * Starts the licence activation wizard with a WebServiceHelper whose proxy login requests are
 * answered through a modal dialog, and returns 0 once the wizard's message loop ends.
 */
using System;
using System.Windows.Forms;
using de.solleNix.paperCMD.License;
using de.solleNix.paperCMD.License.UI;

namespace paperCMD.Example
{
    internal static class LicenseExample
    {
        /// <summary>license: the activation wizard; a proxy that wants a login asks through the proxy dialog.</summary>
        public static int Run(string[] args)
        {
            var helper = new WebServiceHelper();
            helper.ProxyCredentialsRequested += (sender, e) =>
            {
                using (var dialog = new ProxyCredentialsForm())
                {
                    // Only an OK result fills in e.Credentials; a cancelled dialog leaves them as
                    // they were, and the using block disposes the dialog either way.
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {
                        e.Credentials = dialog.Credentials;
                        Console.WriteLine("proxy user: " + e.Credentials.UserName);
                    }
                }
            };
            Application.Run(new FormActivateLicense(null, helper));
            return 0;
        }
    }
}
