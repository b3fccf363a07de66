/*
 * Dialog that asks for a proxy user name and password and returns them as a NetworkCredential. The
 * OK handler requires both boxes to be non-empty, and only then copies their text into private
 * fields and closes the dialog. Callers read Credentials after the dialog closes; if OK never
 * succeeded, both parts are empty strings.
 */
namespace de.solleNix.paperCMD.License.UI
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net;
    using System.Windows.Forms;

    public class ProxyCredentialsForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.Button OKButton;
        private System.Windows.Forms.Button AbbruchButton;
        private System.Windows.Forms.TextBox username;
        private System.Windows.Forms.TextBox password;
        private System.Windows.Forms.Label lbUser;

        private string _user = "";
        private string _password = "";

        /// <summary>
        /// Builds a new credential on each read from the stored fields, not from the live text
        /// boxes.
        /// </summary>
        public System.Net.NetworkCredential Credentials => new NetworkCredential(_user, _password);

        public ProxyCredentialsForm()
        {
            InitializeComponent();
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            // A blank field shows a warning and moves focus to that box. The dialog stays open,
            // and nothing is stored.
            if(String.IsNullOrEmpty(this.username.Text)) {
                DialogResult result = MessageBox.Show(this, "Please enter a user name.", Resources.ERROR_STRING, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.username.Focus();
                return;
            }

            if (String.IsNullOrEmpty(this.password.Text))
            {
                System.Windows.Forms.MessageBox.Show(this, "Please enter a password.", Resources.ERROR_STRING, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.password.Focus();
                return;
            }

            // Values are copied only after both checks pass.
            this._user = this.username.Text;
            this._password = this.password.Text;

            this.Close();
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Escape also triggers this handler, because the button is the form's CancelButton.
        /// </summary>
        private void Abbruch_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.lbPassword = new System.Windows.Forms.Label();
            this.OKButton = new System.Windows.Forms.Button();
            this.AbbruchButton = new System.Windows.Forms.Button();
            this.username = new System.Windows.Forms.TextBox();
            this.password = new System.Windows.Forms.TextBox();
            this.lbUser = new System.Windows.Forms.Label();

            this.SuspendLayout();
            // lbPassword
            this.lbPassword.AutoSize = true;
            this.lbPassword.Location = new System.Drawing.Point(13, 54);
            this.lbPassword.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbPassword.Name = "lbPassword";
            this.lbPassword.Size = new System.Drawing.Size(93, 24);
            this.lbPassword.TabIndex = 0;
            this.lbPassword.Text = "Password:";
            // btnOK
            this.OKButton.Location = new System.Drawing.Point(15, 100);
            this.OKButton.Margin = new System.Windows.Forms.Padding(2, 17, 2, 17);
            this.OKButton.Name = "btnOK";
            this.OKButton.Size = new System.Drawing.Size(88, 38);
            this.OKButton.TabIndex = 2;
            this.OKButton.Text = "OK";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(Ok_Click);
            // btnCancel
            this.AbbruchButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.AbbruchButton.Location = new System.Drawing.Point(110, 100);
            this.AbbruchButton.Margin = new System.Windows.Forms.Padding(2, 17, 2, 17);
            this.AbbruchButton.Name = "btnCancel";
            this.AbbruchButton.Size = new System.Drawing.Size(88, 38);
            this.AbbruchButton.TabIndex = 5;
            this.AbbruchButton.Text = "Cancel";
            this.AbbruchButton.UseVisualStyleBackColor = true;
            this.AbbruchButton.Click += new System.EventHandler(Abbruch_Click);
            // txtUser
            this.username.Location = new System.Drawing.Point(110, 12);
            this.username.Margin = new System.Windows.Forms.Padding(2, 17, 2, 17);
            this.username.Name = "txtUser";
            this.username.Size = new System.Drawing.Size(194, 38);
            this.username.TabIndex = 1;
            // txtPassword
            this.password.Location = new System.Drawing.Point(110, 54);
            this.password.Margin = new System.Windows.Forms.Padding(2, 17, 2, 17);
            this.password.Name = "txtPassword";
            this.password.PasswordChar = '*';
            this.password.Size = new System.Drawing.Size(194, 38);
            this.password.TabIndex = 3;
            // lbUser
            this.lbUser.AutoSize = true;
            this.lbUser.Location = new System.Drawing.Point(13, 12);
            this.lbUser.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.lbUser.Name = "lbUser";
            this.lbUser.Size = new System.Drawing.Size(93, 24);
            this.lbUser.TabIndex = 4;
            this.lbUser.Text = "User:";
            // GUI
            this.AcceptButton = this.OKButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.AbbruchButton;
            this.ClientSize = new System.Drawing.Size(319, 150);
            this.Controls.Add(this.password);
            this.Controls.Add(this.lbUser);
            this.Controls.Add(this.username);
            this.Controls.Add(this.AbbruchButton);
            this.Controls.Add(this.OKButton);
            this.Controls.Add(this.lbPassword);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(2, 17, 2, 17);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GUI";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Proxy Credentials";
            this.TopMost = false;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
