using System;
using System.Collections.Generic;

namespace de.solleNix.Mail
{
    /// <summary>
    /// Model representing an email document.
    /// </summary>
    [Serializable]
    public class EmailDocument : IEmailDocument
    {
        #region private attributes

        /// <summary>
        /// Subject of the email
        /// </summary>
        private string subject = string.Empty;

        /// <summary>
        /// Content of the email in html format
        /// </summary>
        private string htmlBody = string.Empty;

        /// <summary>
        /// Content of the email in plain text
        /// </summary>
        private string textBody = string.Empty;

        /// <summary>
        /// Email address of the sender
        /// </summary>
        private string sender = string.Empty;

        /// <summary>
        /// Email addresses of the receivers of the email
        /// </summary>
        private List<string> receiver = new List<string>();

        /// <summary>
        /// List of all email attachments.
        /// </summary>
        private List<IEmailAttachment> attachments = new List<IEmailAttachment>();

        /// <summary>
        /// Email addresses of the cc receivers of the email
        /// </summary>
        private List<string> ccReceiver = new List<string>();

        /// <summary>
        /// Indication if html content is present or only plain text.
        /// </summary>
        private bool isHtml;

        /// <summary>
        /// Email addresses of the bcc receivers of the email
        /// </summary>
        private List<string> bccReceiver = new List<string>();

        #endregion


        #region public properties

        /// <summary>
        /// Stored as given; FromDocument copies it to the message subject without any check.
        /// </summary>
        public string Subject
        {
            get
            {
                return this.subject;
            }
            set
            {
                this.subject = value;
            }
        }

        /// <summary>
        /// Used as the HTML part only when it is non-empty; IsHtml is not updated automatically.
        /// </summary>
        public string HtmlBody
        {
            get
            {
                return this.htmlBody;
            }
            set
            {

                this.htmlBody = value;
            }
        }

        /// <summary>
        /// Used as the plain-text part only when it is non-empty; it may be set at the same time as
        /// HtmlBody.
        /// </summary>
        public string TextBody
        {
            get
            {
                return this.textBody;
            }
            set
            {

                this.textBody = value;
            }
        }

        /// <summary>
        /// Passed straight to EmailAddress as the From header, so it must be a parseable address.
        /// </summary>
        public string Sender
        {
            get
            {
                return this.sender;
            }
            set
            {

                this.sender = value;
            }
        }

        /// <summary>
        /// Get-only and never null; callers add addresses to the returned list, and each entry
        /// becomes a To address.
        /// </summary>
        public List<string> Receiver
        {
            get
            {
                return this.receiver;
            }
        }

        /// <summary>
        /// Gets the email attachments of the email.
        /// </summary>
        public List<IEmailAttachment> Attachments
        {
            get
            {
                return this.attachments;
            }
        }

        /// <summary>
        /// Gets the email addresses of the receivers of the cc sendings.
        /// </summary>
        public List<string> CcReceiver
        {
            get
            {
                return this.ccReceiver;
            }
        }

        /// <summary>
        /// A flag that is stored independently; the code shown never derives it from HtmlBody.
        /// </summary>
        public bool IsHtml
        {
            get
            {
                return this.isHtml;
            }
            set
            {

                this.isHtml = value;
            }
        }

        /// <summary>
        /// Gets the email addresses of the receivers of the bcc sendings.
        /// </summary>
        public List<string> BCcReceiver
        {
            // Never null; its entries become Bcc addresses of the converted message.
            get
            {
                return this.bccReceiver;
            }
        }

        #endregion
    }
}
