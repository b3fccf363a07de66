/*
 * Runs a multi-page license activation wizard inside one form, where each page is a top-level
 * Panel and the page being shown is the first visible one. The Next button calls
 * performTransactionThroughLicenser, which does the current page's work through the
 * PaperCMDLicense instance and then calls goAction to hide that page and show the next one. Online
 * activation goes request page, wait page, then success or error; offline goes request, offline
 * request, license input, wait, then success or error. Entering the wait page starts a
 * BackgroundWorker that sleeps for a random 2 to 4 seconds, and its completion calls
 * performTransactionThroughLicenser again, so the activation itself runs at that point. The fields
 * liveCheck and licenseType, kept in step by radio button handlers, choose the branch at each
 * step.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;
using System.Text;
using System.IO;

namespace de.solleNix.paperCMD.License.UI
{
	/// <summary>
	/// Wizard to activate the license
	/// </summary>
	public class FormActivateLicense : Form
	{
		/// <summary>
		/// Created once in the constructor from the optional web service helper; it supplies the
		/// request text, machine code, activation calls and the text shown in the caption and on
		/// the success page.
		/// </summary>
		private readonly PaperCMDLicense licenser;
		/// <summary>
		/// Filled by reference by the offline request generators on the request page, then copied
		/// into tb_license so it can be copied or saved.
		/// </summary>
		private string requestText;
		/// <summary>
		/// True means online activation. It starts true, matching radioBtn_online being checked in
		/// InitializeComponent, and it picks the branch in both performTransactionThroughLicenser
		/// and goAction.
		/// </summary>
		private bool liveCheck;
		/// <summary>
		/// 0 is full, 1 is trial, 2 is demo, as set by radioBtn_licenseType_CheckedChanged; the
		/// default 0 matches radioBtn_licenseFull being checked initially. Only the offline request
		/// step reads it, while the activation step tests the radio buttons directly.
		/// </summary>
		private int licenseType;
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ErrorProvider errorProvider;
		private System.Windows.Forms.Panel panel_request;
		private System.Windows.Forms.GroupBox grp_Roo;
		private System.Windows.Forms.TextBox tb_info;
		private System.Windows.Forms.Label label_address;
		private System.Windows.Forms.TextBox tb_address;
		private System.Windows.Forms.Label label_VoucherCode;
		private System.Windows.Forms.Label label_info;
		private System.Windows.Forms.GroupBox grp_online;
		private System.Windows.Forms.RadioButton radioBtn_offline;
		private System.Windows.Forms.RadioButton radioBtn_online;
		private System.Windows.Forms.GroupBox grp_licenseType;
		private System.Windows.Forms.RadioButton radioBtn_licenseDemo;
		private System.Windows.Forms.RadioButton radioBtn_licenseTrial;
		private System.Windows.Forms.RadioButton radioBtn_licenseFull;
		private System.Windows.Forms.Panel panel_wait;
		private System.Windows.Forms.ProgressBar progressBar_wait;
		private System.Windows.Forms.Label label_wait;
		private System.Windows.Forms.Button button_activate_next;
		private System.Windows.Forms.Button button_activate_back;
		private System.Windows.Forms.Button button_activate_cancel;
		private System.Windows.Forms.Panel panel_error;
		private System.Windows.Forms.Label label_errorHeader;
		private System.Windows.Forms.Label label_errorText;
		private System.Windows.Forms.GroupBox grp_errorDetails;
		private System.Windows.Forms.Panel panel_success;
		private System.Windows.Forms.TextBox tb_errorDetails;
		private System.Windows.Forms.PictureBox pictureBox_error;
		private System.Windows.Forms.PictureBox pictureBox_success;
		private System.Windows.Forms.Label label_successHeader;
		private System.Windows.Forms.Label label_successInfo;
		private System.Windows.Forms.Label label_successProduct;
		private System.Windows.Forms.Label label_successText;
		private System.Windows.Forms.Button button_activate_finish;
		private System.Windows.Forms.Panel panel_license;
		private System.Windows.Forms.GroupBox grp_SN;
		private System.Windows.Forms.RadioButton radioBtn_NG_content_yes;
		private System.Windows.Forms.Button button_paste;
		private System.Windows.Forms.TextBox tb_SN_input;
		private System.Windows.Forms.Label label_SN;
		private System.Windows.Forms.Label label_license;
		private System.Windows.Forms.GroupBox grp_SNioclout;
		private System.Windows.Forms.Button button_selectLicenseFile;
		private System.Windows.Forms.RadioButton radioBtn_NG_content_no;
		private System.Windows.Forms.TextBox tb_licenseFilePath;
		private System.Windows.Forms.Label label_licenseFile;
		private System.Windows.Forms.Button button_errorDetails;
		private System.Windows.Forms.Panel panel_offlineRequest;
		private System.Windows.Forms.GroupBox groupBox_OfflineSetup;
		private System.Windows.Forms.TextBox tb_activationKey;
		private System.Windows.Forms.Button button_copy;
		private System.Windows.Forms.TextBox tb_license;
		private System.Windows.Forms.Label label_request;
		private System.Windows.Forms.Label label_offline;
		private System.Windows.Forms.GroupBox grp_offlineOnline;
		private System.Windows.Forms.Button button_selectFile;
		private System.Windows.Forms.TextBox tb_registrationFilePath;
		private System.Windows.Forms.Label label_registrationFile;
		private System.Windows.Forms.RadioButton radioBtn_NG_Offline_yes;
		private System.Windows.Forms.RadioButton radioBtn_saveToFile;
		private System.Windows.Forms.SaveFileDialog saveFileDialog_registrationDetails;
		private System.Windows.Forms.OpenFileDialog openFileDialog_Selectfile;
		private System.Windows.Forms.TextBox tb_VoucherCode;
		
		public FormActivateLicense(System.Drawing.Icon formIcon = null, WebServiceHelper webServiceHelper = null)
		{
			random = new Random();
			InitializeComponent();
			
			// set Icon if available
			if (formIcon != null)
				this.Icon = formIcon;
			
			licenser = new PaperCMDLicense(webServiceHelper);
			
			this.Text = licenser.ToString();
			liveCheck = true;
			// Next stays disabled until text changes or the license type changes. The designer
			// checks radioBtn_licenseFull before it attaches the handler, so that handler does not
			// fire at startup.
			errorProvider.Icon = SystemIcons.Error;
			pictureBox_error.Image = SystemIcons.Error.ToBitmap();
			pictureBox_success.Image = SystemIcons.Information.ToBitmap();
			button_activate_next.Enabled = false;
			button_activate_back.Enabled = false;
			tb_licenseFilePath.Text = string.Empty;
			openFileDialog_Selectfile.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			saveFileDialog_registrationDetails.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			// The default registration path is the Desktop folder joined with the save dialog's
			// file name, and it is shown before the user ever opens the dialog.
			tb_registrationFilePath.Text = Path.Combine(saveFileDialog_registrationDetails.InitialDirectory, saveFileDialog_registrationDetails.FileName);
		}
		
		public FormActivateLicense() : this(null, null)
		{
		}
		
		#region Handle the validation
		/// <summary>
		/// Handles Validating for both tb_address and tb_VoucherCode. It clears the error mark that
		/// InitializeComponent sets on tb_address once that field has text, then refreshes Next. It
		/// never sets e.Cancel, so focus can always leave the field.
		/// </summary>
		private void Control_Validating(object sender, CancelEventArgs e)
		{
			TextBox field = sender as TextBox;
			if (field != null
			    && field.Name == "tb_address")
				if (!string.IsNullOrEmpty(tb_address.Text))
					errorProvider.SetError(tb_address, "");
			
			button_activate_next.Enabled = isDataInPage();
		}
		
		/// <summary>
		/// General text validation
		/// </summary>
		/// <returns></returns>
		private bool isDataInPage()
		{
			// Full-license input counts as complete when the address has 3 to 50 characters and
			// the voucher code is not empty. For example, "ab" fails, while "abc" with voucher "5"
			// passes.
			if (String.IsNullOrEmpty(tb_address.Text))
				return false;
			
			if (tb_address.Text.Length < 3 || tb_address.Text.Length > 50)
				return false;
			
			if (string.IsNullOrEmpty(tb_VoucherCode.Text))
				return false;
			
			return true;
		}
		#endregion
		#region form actions
		
		private void cancel_button_Click(object sender, EventArgs e)
		{
			this.Close();
		}
		
		/// <summary>
		/// The TextChanged handlers re-check on every edit, so Next follows the input without
		/// waiting for focus to leave the field.
		/// </summary>
		private void tb_VoucherCode_TextChanged(object sender, EventArgs e)
		{
			button_activate_next.Enabled = isDataInPage();
		}
		
		private void tb_address_TextChanged(object sender, EventArgs e)
		{
			button_activate_next.Enabled = isDataInPage();
		}
		
		private void button_Click(object sender, EventArgs e)
		{
			// Next always goes through performTransactionThroughLicenser, so the page's work runs
			// before the wizard moves on.
			performTransactionThroughLicenser(Actions.Next);
		}
		
		private void button_back_Click(object sender, EventArgs e)
		{
			// Back skips any page work and only switches panels.
			this.goAction(Actions.Back, false);
		}
		
		/// <summary>
		/// Handle the realtion onwards along the wizard
		/// </summary>
		/// <returns></returns>
		private Panel currentPanel()
		{
			//retrurn first visible element
			return this.Controls.OfType<Panel>().First(x => x.Visible);
		}
		
		/// <summary>
		/// Handle the work of the current page before the wizard moves on
		/// 
		/// used from Actions click
		/// </summary>
		/// <param name="action"></param>
		private void performTransactionThroughLicenser(Actions action)
		{
			int userCount;
			// currentPanel returns the first visible Panel in this.Controls, so one top-level page
			// is expected to be visible; group boxes are not Panels and are ignored. If no panel
			// is visible, First throws InvalidOperationException.
			Panel panel = currentPanel();
			// userCount ends up 0 when the voucher text is empty or does not fit an int, for
			// example "99999999999"; the TryParse result is ignored.
			int.TryParse(tb_VoucherCode.Text, out userCount);
			
			var name = panel.Name;
			
			switch (name)
			{
				// On the request page, offline mode builds the request text now and moves to the
				// offline request page. Online mode shows the wait page and starts the delayed
				// worker, whose completion re-enters this method with panel_wait current.
				case "panel_request":
				{
					if (!liveCheck)
					{
						bool result = false;
						switch (licenseType)
						{
							case 0:
								result = this.licenser.GenerateLicenseActivationRequest(userCount, tb_address.Text, ref requestText);
								break;
							case 1:
								result = this.licenser.CreateTrialActivationRequest(ref requestText);
								break;
							case 2:
								result = this.licenser.CreateDemoActivationRequest(ref requestText);
								break;
						}
						
						// The request and machine code are shown only on success, but the page
						// advances either way, so the boxes keep their earlier contents, which are
						// empty on the first pass.
						if (result)
						{
							tb_license.Text = requestText;
							tb_activationKey.Text = this.licenser.MachineCode;
						}
						goAction(Actions.Next, false);
						return;
					}
					
					// goAction must run before initializeConnectionToServer, so that panel_wait is
					// already current when the worker completes and calls back in.
					goAction(Actions.Next, false);
					initializeConnectionToServer();
				}
					break;
				// This step is reached from the worker's completion. Online mode calls the
				// activation that matches the checked license type. Offline mode takes the pasted
				// key, or the whole text of the chosen file when radioBtn_NG_content_no is
				// checked, and passes it to ActivateOffline for all three types. The result picks
				// the success or error page.
				case "panel_wait":
				{
					bool result = false;
					if (liveCheck)
					{
						if (this.radioBtn_licenseFull.Checked)
							result = this.licenser.ActivateOnline(userCount, tb_address.Text);
						else if (this.radioBtn_licenseTrial.Checked)
							result = this.licenser.ActivateTrialOnline();
						else
							result = this.licenser.ActivateDemoOnline();
					}
					else
					{
						string licenseKey = tb_SN_input.Text;
						if (this.radioBtn_NG_content_no.Checked)
							licenseKey = File.ReadAllText(tb_licenseFilePath.Text);
						
						if (this.radioBtn_licenseFull.Checked)
							result = this.licenser.ActivateOffline(licenseKey);
						else if (this.radioBtn_licenseTrial.Checked)
							result = this.licenser.ActivateOffline(licenseKey);
						else
							result = this.licenser.ActivateOffline(licenseKey);
					}
					goAction(Actions.Next, result);
				}
					break;
				case "panel_offlineRequest":
				{
					// The request text is written to the chosen path only when saving to file is
					// selected, and File.WriteAllText replaces any existing file. With the other
					// option the user copies the text with button_copy.
					if (this.radioBtn_saveToFile.Checked)
						File.WriteAllText(tb_registrationFilePath.Text, tb_license.Text);
					
					goAction(Actions.Next, false);
				}
					break;
				// On the license page, a warning keeps the user on the page when the chosen source
				// is empty: no file path in file mode, or no pasted key otherwise. Otherwise the
				// wait page is shown and the delayed activation starts.
				case "panel_license":
				{
					if (this.radioBtn_NG_content_no.Checked)
					{
						if (string.IsNullOrEmpty(tb_licenseFilePath.Text))
						{
							MessageBox.Show(Properties.Resources.MessageNoLicenseFile, Properties.Resources.MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
							return;
						}
					}
					else if (string.IsNullOrEmpty(tb_SN_input.Text))
					{
						MessageBox.Show(Properties.Resources.MessageNoLicenseKey, Properties.Resources.MessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Warning);
						return;
					}
					
					goAction(Actions.Next, false);
					initializeConnectionToServer();
				}
					break;
				case "panel_error":
				case "panel_success":
					goAction(Actions.Next, false);
					break;
			}
		}
		
		/// <summary>
		/// Switch to the page that follows the current one
		/// </summary>
		/// <param name="action"></param>
		/// <param name="success"></param>
		private void goAction(Actions action, bool success)
		{
			// Cancel and Finish close the form before any panel is touched.
			if (action == Actions.Cancel || action == Actions.Finish)
			{
				this.Close();
				return;
			}
			
			// Layout is suspended while one panel is hidden and the next one shown, and each case
			// resumes it before returning.
			this.SuspendLayout();
			Panel panel = currentPanel();
			panel.Visible = false;
			
			switch (panel.Name)
			{
				case "panel_request":
					// Online mode goes to the wait page with Next disabled, so clicks during the
					// delay cannot re-enter; offline mode goes to the offline request page with
					// Back enabled.
					if (liveCheck)
					{
						panel_wait.Visible = true;
						button_activate_next.Enabled = false;
						this.ResumeLayout();
						return;
					}
					panel_offlineRequest.Visible = true;
					button_activate_back.Enabled = true;
					this.ResumeLayout();
					return;
				// On success, Next is hidden and Finish, which closes the form through
				// cancel_button_Click, is shown. On failure, the error details are built and Back
				// is enabled so the user can retry.
				case "panel_wait":
					if (success)
					{
						label_successProduct.Text = licenser.ToString();
						panel_success.Visible = true;
						button_activate_next.Visible = false;
						button_activate_finish.Visible = true;
					}
					else
					{
						tb_errorDetails.Text = getErrorMessage(liveCheck);
						panel_error.Visible = true;
						button_activate_next.Enabled = false;
						// Select(0, 0) puts the caret at the start with nothing selected, so the
						// details do not appear highlighted.
						tb_errorDetails.Select(0, 0);
						button_activate_back.Enabled = true;
					}
					this.ResumeLayout();
					return;
				// Back from here or from the license page restores the request page with Next
				// enabled, since its input was accepted when the user left it.
				case "panel_offlineRequest":
					if (action == Actions.Next)
					{
						panel_license.Visible = true;
					}
					else
					{
						panel_request.Visible = true;
						button_activate_next.Enabled = true;
						button_activate_back.Enabled = false;
					}
					this.ResumeLayout();
					return;
				case "panel_license":
					if (action == Actions.Next)
					{
						panel_wait.Visible = true;
						button_activate_next.Enabled = false;
						button_activate_back.Enabled = false;
					}
					else
					{
						panel_request.Visible = true;
						button_activate_next.Enabled = true;
						button_activate_back.Enabled = false;
					}
					this.ResumeLayout();
					return;
				// Leaving the success page shows no other panel; it only refreshes the caption
				// from the licenser.
				case "panel_success":
					this.Text = licenser.ToString();
					this.ResumeLayout();
					return;
				// Back from the error page returns to where the input can be corrected: the
				// request page when online, the license page when offline.
				case "panel_error":
					if (liveCheck)
					{
						panel_request.Visible = true;
						button_activate_back.Enabled = false;
						button_activate_next.Enabled = true;
					}
					else
					{
						panel_license.Visible = true;
						button_activate_next.Enabled = true;
					}
					this.Text = licenser.ToString();
					this.ResumeLayout();
					return;
			}
		}
		
		/// <summary>
		/// One instance per form; only initializeConnectionToServer reads it.
		/// </summary>
		Random random;
		
		/// <summary>
		/// execute the server connection, display an waiting screen
		/// </summary>
		private void initializeConnectionToServer()
		{
			
			// Next(2000, 4000) excludes the upper bound, so the wait lasts 2000 to 3999 ms.
			int waitTime = random.Next(2000, 4000);

			// Each call creates a new worker. DoWork sleeps on a pool thread so the marquee keeps
			// animating, and RunWorkerCompleted is raised on the UI thread it was started from, so
			// its handler can touch controls.
			var secBackgoundWorker = new BackgroundWorker();
			secBackgoundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(
				worker_RunWorkerCompleted);
			secBackgoundWorker.DoWork += new DoWorkEventHandler(worker_DoWork);
			secBackgoundWorker.RunWorkerAsync(waitTime);
		}
		
		public void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// At this point panel_wait is the current page, so this call runs the activation step.
			performTransactionThroughLicenser(Actions.Next);
		}
		public void worker_DoWork(object sender, DoWorkEventArgs e)
		{
			// e.Argument is the boxed int waitTime passed to RunWorkerAsync.
			System.Threading.Thread.Sleep((Int32)e.Argument);
		}
		
		/// <summary>
		/// create the details shown when the activation failed
		/// </summary>
		string getErrorMessage(bool online)
		{

			// Order of the text: header and check-input line, then the online or offline hint
			// chosen by the argument, then the user-count label and the raw voucher text as typed
			// (not the parsed count), then product, version label with ProductVersion, and
			// SystemInformation last.
			var result = new StringBuilder();
			result.Append(Properties.Resources.ErrorMessageHeader)
				.AppendLine(Properties.Resources.ErrorMessageCheckInput);
			
			if (online)
			{
				result.Append(Properties.Resources.ErrorMessageOnline);
			}
			else
			{
				result.Append(Properties.Resources.ErrorMessageOffline);
			}
			
			result.AppendLine(Properties.Resources.ErrorMessageUserCount)
				.Append(this.tb_VoucherCode.Text)
				.AppendLine();
			
			result.Append(Properties.Resources.ErrorMessageProduct)
				.AppendLine(Properties.Resources.ErrorMessageVersion)
				.Append(this.licenser.ProductVersion)
				.AppendLine(" ")
				.Append(this.licenser.SystemInformation);

			return result.ToString();
		}

		/// <summary>
		/// enable the controls for the license key or the license file
		/// </summary>
		private void radioBtn_content_CheckedChanged(object sender, EventArgs e)
		{
			// The key group and the file group are enabled one at a time, keyed on
			// radioBtn_NG_content_no. Both radio buttons are wired here, so either change lands in
			// the same state.
			this.grp_SN.Enabled = !this.radioBtn_NG_content_no.Checked;
			this.grp_SNioclout.Enabled = this.radioBtn_NG_content_no.Checked;
		}
		
		private void radioBtn_licenseType_CheckedChanged(object sender, EventArgs e)
		{
			// The handler fires for the button being cleared as well as for the one being checked.
			// The three separate tests leave licenseType matching whichever button is checked
			// after either call.
			if (this.radioBtn_licenseFull.Checked)
				this.licenseType = 0;
			if (this.radioBtn_licenseTrial.Checked)
				this.licenseType = 1;
			if (this.radioBtn_licenseDemo.Checked)
				this.licenseType = 2;
			
			this.grp_Roo.Enabled = this.radioBtn_licenseFull.Checked;
			// Trial and demo need no address or voucher, so Next is enabled for them; the full
			// license still needs isDataInPage.
			this.button_activate_next.Enabled = !this.radioBtn_licenseFull.Checked || isDataInPage();
		}
		
		private void radioBtn_NoNetwork_CheckedChanged(object sender, EventArgs e)
		{
			// Choosing radioBtn_NG_Offline_yes enables the group with the request text, machine
			// code and copy button, and disables the save-to-file group.
			this.grp_offlineOnline.Enabled = !this.radioBtn_NG_Offline_yes.Checked;
			this.groupBox_OfflineSetup.Enabled = this.radioBtn_NG_Offline_yes.Checked;
		}
		
		private void button_selectLicenseFile_Click_1(object sender, EventArgs e)
		{
			if (openFileDialog_Selectfile.ShowDialog() == DialogResult.OK)
			{
				this.tb_licenseFilePath.Text = openFileDialog_Selectfile.FileName;
			}
		}
		
		/// <summary>
		/// get file
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_selectFile_Click(object sender, EventArgs e)
		{
			if (saveFileDialog_registrationDetails.ShowDialog() == DialogResult.OK)
			{
				this.tb_registrationFilePath.Text = saveFileDialog_registrationDetails.FileName;
			}
		}
		
		private void button_copy_Click(object sender, EventArgs e)
		{
			// tb_license is read-only, so the copy button is how the request text leaves the form.
			Clipboard.SetText(this.tb_license.Text);
		}
		
		private void button_paste_Click(object sender, EventArgs e)
		{
			// tb_SN_input is read-only, so pasting is the only way a key gets into it.
			this.tb_SN_input.Text = Clipboard.GetText();
		}
		
		private void radioBtn_liveCheck_CheckedChanged(object sender, EventArgs e)
		{
			// Only radioBtn_offline's CheckedChanged is wired, but it fires both when that button
			// becomes checked and when it is cleared, so liveCheck always follows radioBtn_online.
			this.liveCheck = this.radioBtn_online.Checked;
		}

		private void tb_VoucherCode_KeyPress(object sender, KeyPressEventArgs e)
		{
			char key = e.KeyChar;
			
			// Control characters pass so that Backspace and Ctrl shortcuts keep working; every
			// other non-digit key is swallowed.
			if (!char.IsControl(key) && !char.IsDigit(key))
				e.Handled = true;
		}
		#endregion
		#region dispose windows

		/// <summary>
		/// Displose the Form
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// components owns the error provider created in InitializeComponent.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#endregion
		#region designer

		/// <summary>
		/// Builds every control, applies localized text and layout from resources, and wires the
		/// event handlers above. The order of the Controls.Add calls for the top-level panels
		/// decides which page currentPanel picks if more than one is visible.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormActivateLicense));
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.tb_address = new System.Windows.Forms.TextBox();
			this.panel_request = new System.Windows.Forms.Panel();
			this.grp_Roo = new System.Windows.Forms.GroupBox();
			this.tb_VoucherCode = new System.Windows.Forms.TextBox();
			this.tb_info = new System.Windows.Forms.TextBox();
			this.label_address = new System.Windows.Forms.Label();
			this.label_VoucherCode = new System.Windows.Forms.Label();
			this.label_info = new System.Windows.Forms.Label();
			this.grp_online = new System.Windows.Forms.GroupBox();
			this.radioBtn_offline = new System.Windows.Forms.RadioButton();
			this.radioBtn_online = new System.Windows.Forms.RadioButton();
			this.grp_licenseType = new System.Windows.Forms.GroupBox();
			this.radioBtn_licenseDemo = new System.Windows.Forms.RadioButton();
			this.radioBtn_licenseTrial = new System.Windows.Forms.RadioButton();
			this.radioBtn_licenseFull = new System.Windows.Forms.RadioButton();
			this.panel_wait = new System.Windows.Forms.Panel();
			this.progressBar_wait = new System.Windows.Forms.ProgressBar();
			this.label_wait = new System.Windows.Forms.Label();
			this.button_activate_next = new System.Windows.Forms.Button();
			this.button_activate_back = new System.Windows.Forms.Button();
			this.button_activate_cancel = new System.Windows.Forms.Button();
			this.panel_error = new System.Windows.Forms.Panel();
			this.pictureBox_error = new System.Windows.Forms.PictureBox();
			this.label_errorHeader = new System.Windows.Forms.Label();
			this.label_errorText = new System.Windows.Forms.Label();
			this.grp_errorDetails = new System.Windows.Forms.GroupBox();
			this.button_errorDetails = new System.Windows.Forms.Button();
			this.tb_errorDetails = new System.Windows.Forms.TextBox();
			this.panel_success = new System.Windows.Forms.Panel();
			this.label_successProduct = new System.Windows.Forms.Label();
			this.label_successText = new System.Windows.Forms.Label();
			this.pictureBox_success = new System.Windows.Forms.PictureBox();
			this.label_successHeader = new System.Windows.Forms.Label();
			this.label_successInfo = new System.Windows.Forms.Label();
			this.button_activate_finish = new System.Windows.Forms.Button();
			this.panel_license = new System.Windows.Forms.Panel();
			this.radioBtn_NG_content_yes = new System.Windows.Forms.RadioButton();
			this.grp_SN = new System.Windows.Forms.GroupBox();
			this.button_paste = new System.Windows.Forms.Button();
			this.tb_SN_input = new System.Windows.Forms.TextBox();
			this.label_SN = new System.Windows.Forms.Label();
			this.radioBtn_NG_content_no = new System.Windows.Forms.RadioButton();
			this.label_license = new System.Windows.Forms.Label();
			this.grp_SNioclout = new System.Windows.Forms.GroupBox();
			this.button_selectLicenseFile = new System.Windows.Forms.Button();
			this.tb_licenseFilePath = new System.Windows.Forms.TextBox();
			this.label_licenseFile = new System.Windows.Forms.Label();
			this.panel_offlineRequest = new System.Windows.Forms.Panel();
			this.radioBtn_saveToFile = new System.Windows.Forms.RadioButton();
			this.radioBtn_NG_Offline_yes = new System.Windows.Forms.RadioButton();
			this.groupBox_OfflineSetup = new System.Windows.Forms.GroupBox();
			this.tb_activationKey = new System.Windows.Forms.TextBox();
			this.button_copy = new System.Windows.Forms.Button();
			this.tb_license = new System.Windows.Forms.TextBox();
			this.label_request = new System.Windows.Forms.Label();
			this.label_offline = new System.Windows.Forms.Label();
			this.grp_offlineOnline = new System.Windows.Forms.GroupBox();
			this.button_selectFile = new System.Windows.Forms.Button();
			this.tb_registrationFilePath = new System.Windows.Forms.TextBox();
			this.label_registrationFile = new System.Windows.Forms.Label();
			this.saveFileDialog_registrationDetails = new System.Windows.Forms.SaveFileDialog();
			this.openFileDialog_Selectfile = new System.Windows.Forms.OpenFileDialog();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.panel_request.SuspendLayout();
			this.grp_Roo.SuspendLayout();
			this.grp_online.SuspendLayout();
			this.grp_licenseType.SuspendLayout();
			this.panel_wait.SuspendLayout();
			this.panel_error.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_error)).BeginInit();
			this.grp_errorDetails.SuspendLayout();
			this.panel_success.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_success)).BeginInit();
			this.panel_license.SuspendLayout();
			this.grp_SN.SuspendLayout();
			this.grp_SNioclout.SuspendLayout();
			this.panel_offlineRequest.SuspendLayout();
			this.groupBox_OfflineSetup.SuspendLayout();
			this.grp_offlineOnline.SuspendLayout();
			this.SuspendLayout();
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			// 
			// tb_address
			// 
			this.errorProvider.SetError(this.tb_address, resources.GetString("tb_address.Error"));
			resources.ApplyResources(this.tb_address, "tb_address");
			this.tb_address.Name = "tb_address";
			this.tb_address.UseSystemPasswordChar = true;
			this.tb_address.TextChanged += new System.EventHandler(this.tb_address_TextChanged);
			this.tb_address.Validating += new System.ComponentModel.CancelEventHandler(this.Control_Validating);
			// 
			// panel_request
			// 
			this.panel_request.Controls.Add(this.grp_Roo);
			this.panel_request.Controls.Add(this.grp_online);
			this.panel_request.Controls.Add(this.grp_licenseType);
			resources.ApplyResources(this.panel_request, "panel_request");
			this.panel_request.Name = "panel_request";
			// 
			// grp_Roo
			// 
			this.grp_Roo.Controls.Add(this.tb_VoucherCode);
			this.grp_Roo.Controls.Add(this.tb_info);
			this.grp_Roo.Controls.Add(this.tb_address);
			this.grp_Roo.Controls.Add(this.label_address);
			this.grp_Roo.Controls.Add(this.label_VoucherCode);
			this.grp_Roo.Controls.Add(this.label_info);
			resources.ApplyResources(this.grp_Roo, "grp_Roo");
			this.grp_Roo.Name = "grp_Roo";
			this.grp_Roo.TabStop = false;
			// 
			// tb_VoucherCode
			// 
			resources.ApplyResources(this.tb_VoucherCode, "tb_VoucherCode");
			this.tb_VoucherCode.Name = "tb_VoucherCode";
			this.tb_VoucherCode.TextChanged += new System.EventHandler(this.tb_VoucherCode_TextChanged);
			this.tb_VoucherCode.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.tb_VoucherCode_KeyPress);
			this.tb_VoucherCode.Validating += new System.ComponentModel.CancelEventHandler(this.Control_Validating);
			// 
			// tb_info
			// 
			resources.ApplyResources(this.tb_info, "tb_info");
			this.tb_info.Name = "tb_info";
			// 
			// label_address
			// 
			resources.ApplyResources(this.label_address, "label_address");
			this.label_address.Name = "label_address";
			// 
			// label_VoucherCode
			// 
			resources.ApplyResources(this.label_VoucherCode, "label_VoucherCode");
			this.label_VoucherCode.Name = "label_VoucherCode";
			// 
			// label_info
			// 
			resources.ApplyResources(this.label_info, "label_info");
			this.label_info.Name = "label_info";
			// 
			// grp_online
			// 
			this.grp_online.Controls.Add(this.radioBtn_offline);
			this.grp_online.Controls.Add(this.radioBtn_online);
			resources.ApplyResources(this.grp_online, "grp_online");
			this.grp_online.Name = "grp_online";
			this.grp_online.TabStop = false;
			// 
			// radioBtn_offline
			// 
			resources.ApplyResources(this.radioBtn_offline, "radioBtn_offline");
			this.radioBtn_offline.Name = "radioBtn_offline";
			this.radioBtn_offline.UseVisualStyleBackColor = true;
			this.radioBtn_offline.CheckedChanged += new System.EventHandler(this.radioBtn_liveCheck_CheckedChanged);
			// 
			// radioBtn_online
			// 
			resources.ApplyResources(this.radioBtn_online, "radioBtn_online");
			this.radioBtn_online.Checked = true;
			this.radioBtn_online.Name = "radioBtn_online";
			this.radioBtn_online.TabStop = true;
			this.radioBtn_online.UseVisualStyleBackColor = true;
			// 
			// grp_licenseType
			// 
			this.grp_licenseType.Controls.Add(this.radioBtn_licenseDemo);
			this.grp_licenseType.Controls.Add(this.radioBtn_licenseTrial);
			this.grp_licenseType.Controls.Add(this.radioBtn_licenseFull);
			resources.ApplyResources(this.grp_licenseType, "grp_licenseType");
			this.grp_licenseType.Name = "grp_licenseType";
			this.grp_licenseType.TabStop = false;
			// 
			// radioBtn_licenseDemo
			// 
			resources.ApplyResources(this.radioBtn_licenseDemo, "radioBtn_licenseDemo");
			this.radioBtn_licenseDemo.Name = "radioBtn_licenseDemo";
			this.radioBtn_licenseDemo.UseVisualStyleBackColor = true;
			this.radioBtn_licenseDemo.CheckedChanged += new System.EventHandler(this.radioBtn_licenseType_CheckedChanged);
			// 
			// radioBtn_licenseTrial
			// 
			resources.ApplyResources(this.radioBtn_licenseTrial, "radioBtn_licenseTrial");
			this.radioBtn_licenseTrial.Name = "radioBtn_licenseTrial";
			this.radioBtn_licenseTrial.UseVisualStyleBackColor = true;
			this.radioBtn_licenseTrial.CheckedChanged += new System.EventHandler(this.radioBtn_licenseType_CheckedChanged);
			// 
			// radioBtn_licenseFull
			// 
			resources.ApplyResources(this.radioBtn_licenseFull, "radioBtn_licenseFull");
			this.radioBtn_licenseFull.Checked = true;
			this.radioBtn_licenseFull.Name = "radioBtn_licenseFull";
			this.radioBtn_licenseFull.TabStop = true;
			this.radioBtn_licenseFull.UseVisualStyleBackColor = true;
			this.radioBtn_licenseFull.CheckedChanged += new System.EventHandler(this.radioBtn_licenseType_CheckedChanged);
			// 
			// panel_wait
			// 
			this.panel_wait.Controls.Add(this.progressBar_wait);
			this.panel_wait.Controls.Add(this.label_wait);
			resources.ApplyResources(this.panel_wait, "panel_wait");
			this.panel_wait.Name = "panel_wait";
			// 
			// progressBar_wait
			// 
			resources.ApplyResources(this.progressBar_wait, "progressBar_wait");
			this.progressBar_wait.MarqueeAnimationSpeed = 30;
			this.progressBar_wait.Name = "progressBar_wait";
			this.progressBar_wait.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// label_wait
			// 
			resources.ApplyResources(this.label_wait, "label_wait");
			this.label_wait.Name = "label_wait";
			// 
			// button_activate_next
			// 
			resources.ApplyResources(this.button_activate_next, "button_activate_next");
			this.button_activate_next.Name = "button_activate_next";
			this.button_activate_next.UseVisualStyleBackColor = true;
			this.button_activate_next.Click += new System.EventHandler(this.button_Click);
			// 
			// button_activate_back
			// 
			resources.ApplyResources(this.button_activate_back, "button_activate_back");
			this.button_activate_back.Name = "button_activate_back";
			this.button_activate_back.UseVisualStyleBackColor = true;
			this.button_activate_back.Click += new System.EventHandler(this.button_back_Click);
			// 
			// button_activate_cancel
			// 
			resources.ApplyResources(this.button_activate_cancel, "button_activate_cancel");
			this.button_activate_cancel.Name = "button_activate_cancel";
			this.button_activate_cancel.UseVisualStyleBackColor = true;
			this.button_activate_cancel.Click += new System.EventHandler(this.cancel_button_Click);
			// 
			// panel_error
			// 
			this.panel_error.Controls.Add(this.pictureBox_error);
			this.panel_error.Controls.Add(this.label_errorHeader);
			this.panel_error.Controls.Add(this.label_errorText);
			this.panel_error.Controls.Add(this.grp_errorDetails);
			resources.ApplyResources(this.panel_error, "panel_error");
			this.panel_error.Name = "panel_error";
			// 
			// pictureBox_error
			// 
			resources.ApplyResources(this.pictureBox_error, "pictureBox_error");
			this.pictureBox_error.Name = "pictureBox_error";
			this.pictureBox_error.TabStop = false;
			// 
			// label_errorHeader
			// 
			resources.ApplyResources(this.label_errorHeader, "label_errorHeader");
			this.label_errorHeader.Name = "label_errorHeader";
			// 
			// label_errorText
			// 
			resources.ApplyResources(this.label_errorText, "label_errorText");
			this.label_errorText.Name = "label_errorText";
			// 
			// grp_errorDetails
			// 
			this.grp_errorDetails.Controls.Add(this.button_errorDetails);
			this.grp_errorDetails.Controls.Add(this.tb_errorDetails);
			resources.ApplyResources(this.grp_errorDetails, "grp_errorDetails");
			this.grp_errorDetails.Name = "grp_errorDetails";
			this.grp_errorDetails.TabStop = false;
			// 
			// button_errorDetails
			// 
			resources.ApplyResources(this.button_errorDetails, "button_errorDetails");
			this.button_errorDetails.Name = "button_errorDetails";
			this.button_errorDetails.UseVisualStyleBackColor = true;
			// 
			// tb_errorDetails
			// 
			resources.ApplyResources(this.tb_errorDetails, "tb_errorDetails");
			this.tb_errorDetails.Name = "tb_errorDetails";
			this.tb_errorDetails.ReadOnly = true;
			// 
			// panel_success
			// 
			this.panel_success.Controls.Add(this.label_successProduct);
			this.panel_success.Controls.Add(this.label_successText);
			this.panel_success.Controls.Add(this.pictureBox_success);
			this.panel_success.Controls.Add(this.label_successHeader);
			this.panel_success.Controls.Add(this.label_successInfo);
			resources.ApplyResources(this.panel_success, "panel_success");
			this.panel_success.Name = "panel_success";
			// 
			// label_successProduct
			// 
			resources.ApplyResources(this.label_successProduct, "label_successProduct");
			this.label_successProduct.Name = "label_successProduct";
			// 
			// label_successText
			// 
			resources.ApplyResources(this.label_successText, "label_successText");
			this.label_successText.Name = "label_successText";
			// 
			// pictureBox_success
			// 
			resources.ApplyResources(this.pictureBox_success, "pictureBox_success");
			this.pictureBox_success.Name = "pictureBox_success";
			this.pictureBox_success.TabStop = false;
			// 
			// label_successHeader
			// 
			resources.ApplyResources(this.label_successHeader, "label_successHeader");
			this.label_successHeader.Name = "label_successHeader";
			// 
			// label_successInfo
			// 
			resources.ApplyResources(this.label_successInfo, "label_successInfo");
			this.label_successInfo.Name = "label_successInfo";
			// 
			// button_activate_finish
			// 
			resources.ApplyResources(this.button_activate_finish, "button_activate_finish");
			this.button_activate_finish.Name = "button_activate_finish";
			this.button_activate_finish.UseVisualStyleBackColor = true;
			this.button_activate_finish.Click += new System.EventHandler(this.cancel_button_Click);
			// 
			// panel_license
			// 
			this.panel_license.Controls.Add(this.radioBtn_NG_content_yes);
			this.panel_license.Controls.Add(this.grp_SN);
			this.panel_license.Controls.Add(this.radioBtn_NG_content_no);
			this.panel_license.Controls.Add(this.label_license);
			this.panel_license.Controls.Add(this.grp_SNioclout);
			resources.ApplyResources(this.panel_license, "panel_license");
			this.panel_license.Name = "panel_license";
			// 
			// radioBtn_NG_content_yes
			// 
			resources.ApplyResources(this.radioBtn_NG_content_yes, "radioBtn_NG_content_yes");
			this.radioBtn_NG_content_yes.Name = "radioBtn_NG_content_yes";
			this.radioBtn_NG_content_yes.UseVisualStyleBackColor = true;
			this.radioBtn_NG_content_yes.CheckedChanged += new System.EventHandler(this.radioBtn_content_CheckedChanged);
			// 
			// grp_SN
			// 
			this.grp_SN.Controls.Add(this.button_paste);
			this.grp_SN.Controls.Add(this.tb_SN_input);
			this.grp_SN.Controls.Add(this.label_SN);
			resources.ApplyResources(this.grp_SN, "grp_SN");
			this.grp_SN.Name = "grp_SN";
			this.grp_SN.TabStop = false;
			// 
			// button_paste
			// 
			resources.ApplyResources(this.button_paste, "button_paste");
			this.button_paste.Name = "button_paste";
			this.button_paste.UseVisualStyleBackColor = true;
			this.button_paste.Click += new System.EventHandler(this.button_paste_Click);
			// 
			// tb_SN_input
			// 
			this.tb_SN_input.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tb_SN_input, "tb_SN_input");
			this.tb_SN_input.Name = "tb_SN_input";
			this.tb_SN_input.ReadOnly = true;
			// 
			// label_SN
			// 
			resources.ApplyResources(this.label_SN, "label_SN");
			this.label_SN.Name = "label_SN";
			// 
			// radioBtn_NG_content_no
			// 
			resources.ApplyResources(this.radioBtn_NG_content_no, "radioBtn_NG_content_no");
			this.radioBtn_NG_content_no.Checked = true;
			this.radioBtn_NG_content_no.Name = "radioBtn_NG_content_no";
			this.radioBtn_NG_content_no.TabStop = true;
			this.radioBtn_NG_content_no.UseVisualStyleBackColor = true;
			this.radioBtn_NG_content_no.CheckedChanged += new System.EventHandler(this.radioBtn_content_CheckedChanged);
			// 
			// label_license
			// 
			resources.ApplyResources(this.label_license, "label_license");
			this.label_license.Name = "label_license";
			// 
			// grp_SNioclout
			// 
			this.grp_SNioclout.Controls.Add(this.button_selectLicenseFile);
			this.grp_SNioclout.Controls.Add(this.tb_licenseFilePath);
			this.grp_SNioclout.Controls.Add(this.label_licenseFile);
			resources.ApplyResources(this.grp_SNioclout, "grp_SNioclout");
			this.grp_SNioclout.Name = "grp_SNioclout";
			this.grp_SNioclout.TabStop = false;
			// 
			// button_selectLicenseFile
			// 
			resources.ApplyResources(this.button_selectLicenseFile, "button_selectLicenseFile");
			this.button_selectLicenseFile.Name = "button_selectLicenseFile";
			this.button_selectLicenseFile.UseVisualStyleBackColor = true;
			this.button_selectLicenseFile.Click += new System.EventHandler(this.button_selectLicenseFile_Click_1);
			// 
			// tb_licenseFilePath
			// 
			this.tb_licenseFilePath.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tb_licenseFilePath, "tb_licenseFilePath");
			this.tb_licenseFilePath.Name = "tb_licenseFilePath";
			this.tb_licenseFilePath.ReadOnly = true;
			// 
			// label_licenseFile
			// 
			resources.ApplyResources(this.label_licenseFile, "label_licenseFile");
			this.label_licenseFile.Name = "label_licenseFile";
			// 
			// panel_offlineRequest
			// 
			this.panel_offlineRequest.Controls.Add(this.radioBtn_saveToFile);
			this.panel_offlineRequest.Controls.Add(this.radioBtn_NG_Offline_yes);
			this.panel_offlineRequest.Controls.Add(this.groupBox_OfflineSetup);
			this.panel_offlineRequest.Controls.Add(this.label_offline);
			this.panel_offlineRequest.Controls.Add(this.grp_offlineOnline);
			resources.ApplyResources(this.panel_offlineRequest, "panel_offlineRequest");
			this.panel_offlineRequest.Name = "panel_offlineRequest";
			// 
			// radioBtn_saveToFile
			// 
			resources.ApplyResources(this.radioBtn_saveToFile, "radioBtn_saveToFile");
			this.radioBtn_saveToFile.Checked = true;
			this.radioBtn_saveToFile.Name = "radioBtn_saveToFile";
			this.radioBtn_saveToFile.TabStop = true;
			this.radioBtn_saveToFile.UseVisualStyleBackColor = true;
			// 
			// radioBtn_NG_Offline_yes
			// 
			resources.ApplyResources(this.radioBtn_NG_Offline_yes, "radioBtn_NG_Offline_yes");
			this.radioBtn_NG_Offline_yes.Name = "radioBtn_NG_Offline_yes";
			this.radioBtn_NG_Offline_yes.TabStop = true;
			this.radioBtn_NG_Offline_yes.UseVisualStyleBackColor = true;
			this.radioBtn_NG_Offline_yes.CheckedChanged += new System.EventHandler(this.radioBtn_NoNetwork_CheckedChanged);
			// 
			// groupBox_OfflineSetup
			// 
			this.groupBox_OfflineSetup.Controls.Add(this.tb_activationKey);
			this.groupBox_OfflineSetup.Controls.Add(this.button_copy);
			this.groupBox_OfflineSetup.Controls.Add(this.tb_license);
			this.groupBox_OfflineSetup.Controls.Add(this.label_request);
			resources.ApplyResources(this.groupBox_OfflineSetup, "groupBox_OfflineSetup");
			this.groupBox_OfflineSetup.Name = "groupBox_OfflineSetup";
			this.groupBox_OfflineSetup.TabStop = false;
			// 
			// tb_activationKey
			// 
			resources.ApplyResources(this.tb_activationKey, "tb_activationKey");
			this.tb_activationKey.Name = "tb_activationKey";
			// 
			// button_copy
			// 
			resources.ApplyResources(this.button_copy, "button_copy");
			this.button_copy.Name = "button_copy";
			this.button_copy.UseVisualStyleBackColor = true;
			this.button_copy.Click += new System.EventHandler(this.button_copy_Click);
			// 
			// tb_license
			// 
			this.tb_license.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tb_license, "tb_license");
			this.tb_license.Name = "tb_license";
			this.tb_license.ReadOnly = true;
			// 
			// label_request
			// 
			resources.ApplyResources(this.label_request, "label_request");
			this.label_request.Name = "label_request";
			// 
			// label_offline
			// 
			resources.ApplyResources(this.label_offline, "label_offline");
			this.label_offline.Name = "label_offline";
			// 
			// grp_offlineOnline
			// 
			this.grp_offlineOnline.Controls.Add(this.button_selectFile);
			this.grp_offlineOnline.Controls.Add(this.tb_registrationFilePath);
			this.grp_offlineOnline.Controls.Add(this.label_registrationFile);
			resources.ApplyResources(this.grp_offlineOnline, "grp_offlineOnline");
			this.grp_offlineOnline.Name = "grp_offlineOnline";
			this.grp_offlineOnline.TabStop = false;
			// 
			// button_selectFile
			// 
			resources.ApplyResources(this.button_selectFile, "button_selectFile");
			this.button_selectFile.Name = "button_selectFile";
			this.button_selectFile.UseVisualStyleBackColor = true;
			this.button_selectFile.Click += new System.EventHandler(this.button_selectFile_Click);
			// 
			// tb_registrationFilePath
			// 
			this.tb_registrationFilePath.BackColor = System.Drawing.SystemColors.Window;
			resources.ApplyResources(this.tb_registrationFilePath, "tb_registrationFilePath");
			this.tb_registrationFilePath.Name = "tb_registrationFilePath";
			this.tb_registrationFilePath.ReadOnly = true;
			// 
			// label_registrationFile
			// 
			resources.ApplyResources(this.label_registrationFile, "label_registrationFile");
			this.label_registrationFile.Name = "label_registrationFile";
			// 
			// saveFileDialog_registrationDetails
			// 
			this.saveFileDialog_registrationDetails.FileName = "registration.txt";
			resources.ApplyResources(this.saveFileDialog_registrationDetails, "saveFileDialog_registrationDetails");
			// 
			// openFileDialog_Selectfile
			// 
			resources.ApplyResources(this.openFileDialog_Selectfile, "openFileDialog_Selectfile");
			// 
			// FormActivateLicense
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.button_activate_back);
			this.Controls.Add(this.button_activate_cancel);
			this.Controls.Add(this.button_activate_finish);
			this.Controls.Add(this.button_activate_next);
			this.Controls.Add(this.panel_request);
			this.Controls.Add(this.panel_license);
			this.Controls.Add(this.panel_offlineRequest);
			this.Controls.Add(this.panel_success);
			this.Controls.Add(this.panel_error);
			this.Controls.Add(this.panel_wait);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormActivateLicense";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.panel_request.ResumeLayout(false);
			this.grp_Roo.ResumeLayout(false);
			this.grp_Roo.PerformLayout();
			this.grp_online.ResumeLayout(false);
			this.grp_online.PerformLayout();
			this.grp_licenseType.ResumeLayout(false);
			this.grp_licenseType.PerformLayout();
			this.panel_wait.ResumeLayout(false);
			this.panel_error.ResumeLayout(false);
			this.panel_error.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_error)).EndInit();
			this.grp_errorDetails.ResumeLayout(false);
			this.grp_errorDetails.PerformLayout();
			this.panel_success.ResumeLayout(false);
			this.panel_success.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox_success)).EndInit();
			this.panel_license.ResumeLayout(false);
			this.panel_license.PerformLayout();
			this.grp_SN.ResumeLayout(false);
			this.grp_SN.PerformLayout();
			this.grp_SNioclout.ResumeLayout(false);
			this.grp_SNioclout.PerformLayout();
			this.panel_offlineRequest.ResumeLayout(false);
			this.panel_offlineRequest.PerformLayout();
			this.groupBox_OfflineSetup.ResumeLayout(false);
			this.groupBox_OfflineSetup.PerformLayout();
			this.grp_offlineOnline.ResumeLayout(false);
			this.grp_offlineOnline.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
		
		/// <summary>
		/// Next and Back move between pages; Cancel and Finish make goAction close the form.
		/// </summary>
		private enum Actions
		{
			Cancel = 0,
			Back = 1,
			Next = 2,
			Finish = 3,
		}
	}
}
