/*
 * Drives the FormActivateLicense wizard on the shared UI thread through Ui.Run. It sets text boxes
 * and radio buttons found by name, clicks buttons, and checks which page panel shows and which
 * buttons are enabled. The online, trial and offline paths all end on the error page because the
 * licence refuses; the offline path also writes a request file and reads an answer file in a
 * temporary folder. The last test covers when Next is enabled and how the licence ID field treats
 * a letter and a digit.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using de.solleNix.paperCMD.License;
using de.solleNix.paperCMD.License.UI;
using Xunit;

namespace paperCMD.Tests.LicenseUI
{
    /// <summary>
    /// Sharing the collection name with ProxyCredentialsFormTests keeps the two form test classes
    /// from running at the same time.
    /// </summary>
    [Collection("LicenseUI")]
    public class FormActivateLicenseTests
    {
        private static void withWizard(Action<FormActivateLicense> body)
        {
            Ui.Run(() =>
            {
                using (var form = new FormActivateLicense())
                {
                    // Showing the form and pumping messages once lets it set up its first page
                    // before the body looks at it.
                    form.Show();
                    Application.DoEvents();
                    body(form);
                    form.Close();
                }
            });
        }

        /// <summary>
        /// Each wizard page is a panel, and the visible one is the current page.
        /// </summary>
        private static bool visible(Form form, string panel) => Ui.Find<Panel>(form, panel).Visible;

        /// <summary>
        /// The wizard buttons share one prefix, so "next" finds button_activate_next.
        /// </summary>
        private static Button button(Form form, string name) => Ui.Find<Button>(form, "button_activate_" + name);

        private static void enterData(Form form, string licenseId, string password)
        {
            Ui.Find<TextBox>(form, "tb_VoucherCode").Text = licenseId;
            // The password goes into the field named tb_address.
            Ui.Find<TextBox>(form, "tb_address").Text = password;
        }

        private static void assertRefusedOnErrorPage(FormActivateLicense form)
        {
            // The refused activation arrives later, so messages are pumped until the error panel
            // shows or 15 seconds pass.
            Assert.True(Ui.PumpUntil(() => visible(form, "panel_error")), "the wizard did not reach the error page");
            Assert.False(button(form, "next").Enabled);
            Assert.True(button(form, "back").Enabled);
            // The details show the licence ID that was entered, 12345.
            Assert.Contains("12345", Ui.Find<TextBox>(form, "tb_errorDetails").Text);
            // Reads the wizard's private licenser field by reflection to see the message behind
            // the error page.
            var licenser = (PaperCMDLicense)typeof(FormActivateLicense).GetField("licenser", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Assert.Contains("refuses", licenser.LastError);
        }

        [Fact]
        public void OnlineActivationWaitsAndEndsOnTheErrorPage()
        {
            withWizard(form =>
            {
                Assert.True(visible(form, "panel_request"));
                Assert.False(button(form, "finish").Visible);
                enterData(form, "12345", "secret");
                button(form, "next").PerformClick();
                // Straight after Next, the wait page shows with Next disabled, before the result
                // arrives.
                Assert.True(visible(form, "panel_wait"));
                Assert.False(button(form, "next").Enabled);
                assertRefusedOnErrorPage(form);

                // Back leads to the first page; a trial is refused the same way.
                button(form, "back").PerformClick();
                Assert.True(visible(form, "panel_request"));
                Ui.Find<RadioButton>(form, "radioBtn_licenseTrial").Checked = true;
                button(form, "next").PerformClick();
                assertRefusedOnErrorPage(form);
            });
        }

        [Fact]
        public void OfflineActivationSavesTheRequestReadsTheAnswerAndEndsOnTheErrorPage()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                withWizard(form =>
                {
                    Ui.Find<RadioButton>(form, "radioBtn_offline").Checked = true;
                    enterData(form, "12345", "secret");
                    button(form, "next").PerformClick();
                    Assert.True(visible(form, "panel_offlineRequest"));
                    Assert.True(button(form, "back").Enabled);

                    string request = Path.Combine(dir, "registration.txt");
                    Ui.Find<TextBox>(form, "tb_registrationFilePath").Text = request;
                    // Next on this page writes the request to the path entered and moves on to the
                    // licence answer page.
                    button(form, "next").PerformClick();
                    Assert.True(File.Exists(request));
                    Assert.True(visible(form, "panel_license"));

                    string answer = Path.Combine(dir, "answer.xml");
                    File.WriteAllText(answer, "<response />");
                    Ui.Find<TextBox>(form, "tb_licenseFilePath").Text = answer;
                    button(form, "next").PerformClick();
                    Assert.True(visible(form, "panel_wait"));
                    // While the answer is checked, both Next and Back are disabled.
                    Assert.False(button(form, "next").Enabled || button(form, "back").Enabled);
                    assertRefusedOnErrorPage(form);

                    // Back returns to the answer page, ready to try again.
                    button(form, "back").PerformClick();
                    Assert.True(visible(form, "panel_license"));
                    Assert.True(button(form, "next").Enabled);
                });
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void NextStaysDisabledUntilTheDataIsComplete()
        {
            withWizard(form =>
            {
                Button next = button(form, "next");
                Assert.False(next.Enabled);
                // A password of 2 or 51 characters keeps Next disabled and one of 6 enables it; an
                // empty licence ID keeps it disabled even with a valid password.
                enterData(form, "12345", "ab");
                Assert.False(next.Enabled);
                enterData(form, "12345", new string('x', 51));
                Assert.False(next.Enabled);
                enterData(form, "", "secret");
                Assert.False(next.Enabled);
                enterData(form, "12345", "secret");
                Assert.True(next.Enabled);

                // Trial needs no data; back on a full licence, the data decides again.
                Ui.Find<RadioButton>(form, "radioBtn_licenseTrial").Checked = true;
                Assert.True(next.Enabled);
                Ui.Find<RadioButton>(form, "radioBtn_licenseFull").Checked = true;
                Assert.True(next.Enabled);

                // Only digits reach the licence ID field.
                var keyPress = typeof(FormActivateLicense).GetMethod("tb_VoucherCode_KeyPress", BindingFlags.NonPublic | BindingFlags.Instance);
                var letter = new KeyPressEventArgs('a');
                var digit = new KeyPressEventArgs('7');
                keyPress.Invoke(form, new object[] { null, letter });
                keyPress.Invoke(form, new object[] { null, digit });
                Assert.True(letter.Handled);
                Assert.False(digit.Handled);
            });
        }
    }
}
