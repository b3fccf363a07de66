/*
 * Shows ProxyCredentialsForm as a modal dialog on the UI thread, types a user and password once it
 * is shown, and clicks OK or Cancel. It then checks the dialog result and the Credentials the form
 * keeps.
 */
using System.Windows.Forms;
using de.solleNix.paperCMD.License.UI;
using Xunit;

namespace paperCMD.Tests.LicenseUI
{
    [Collection("LicenseUI")]
    public class ProxyCredentialsFormTests
    {
        private static DialogResult showAndClick(ProxyCredentialsForm form, string user, string password, string button)
        {
            // Shown fires inside ShowDialog's message loop, and the click closes the dialog, so
            // ShowDialog returns instead of waiting until Ui.Run times out.
            form.Shown += (s, e) =>
            {
                Ui.Find<TextBox>(form, "txtUser").Text = user;
                Ui.Find<TextBox>(form, "txtPassword").Text = password;
                Ui.Find<Button>(form, button).PerformClick();
            };
            return form.ShowDialog();
        }

        [Fact]
        public void OkGivesWhatWasTyped()
        {
            Ui.Run(() =>
            {
                using (var form = new ProxyCredentialsForm())
                {
                    Assert.Equal(DialogResult.OK, showAndClick(form, "proxyuser", "secret", "btnOK"));
                    Assert.Equal("proxyuser", form.Credentials.UserName);
                    Assert.Equal("secret", form.Credentials.Password);
                }
            });
        }

        [Fact]
        public void CancelClosesAndKeepsNothing()
        {
            Ui.Run(() =>
            {
                using (var form = new ProxyCredentialsForm())
                {
                    Assert.Equal(DialogResult.Cancel, showAndClick(form, "proxyuser", "secret", "btnCancel"));
                    // Even with text typed, Cancel leaves the user name empty.
                    Assert.Equal("", form.Credentials.UserName);
                }
            });
        }
    }
}
