using System;

namespace de.solleNix.Mail
{
    /// <summary>
    /// Model presenting an email attachment.
    /// </summary>
    [Serializable]
    public class EmailAttachment : IEmailAttachment, IDocument
    {
        #region private attributes

        /// <summary>
        /// Indicator if the attachment is an embedded email document.
        /// </summary>
        private bool isEmailDocument;

        /// <summary>
        /// Indicator if the attachment is an inline attachment.
        /// </summary>
        private bool isInline;

        /// <summary>
        /// Filename of the attachment/document.
        /// </summary>
        private string fileName = string.Empty;

        /// <summary>
        /// Name of the attachment/document.
        /// </summary>
        private string name = string.Empty;

        /// <summary>
        /// Content ID of the attachment.
        /// </summary>
        private string contentID;

        #endregion
        
        /// <summary>
        /// Creates a new instance with the specified content.
        /// </summary>
        /// <param name="content">Content of the attachment.</param>
        public EmailAttachment(byte[] content)
        {
            // The array is stored by reference, not copied, so later changes to the caller's array
            // also change the attachment.
            this.Content = content;
        }

        #region public properties

        /// <summary>
        /// Gets or sets the indication if the attachment is an embedded email document.
        /// </summary>
        bool IEmailAttachment.IsEmailDocument
        {
            get
            {
                return this.isEmailDocument;
            }
            set
            {
                this.isEmailDocument = value;
            }
        }

        /// <summary>
        /// Method currently not supported.
        /// </summary>
        /// <returns></returns>
        IEmailDocument IEmailAttachment.ConvertTo()
        {
            // Any call through the interface always throws, so callers must use Content instead.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets or sets the indication if the attachment is an inline attachment.
        /// </summary>
        bool IEmailAttachment.IsInline
        {
            get
            {
                return this.isInline;
            }
            set
            {
                this.isInline = value;
            }
        }

        /// <summary>
        /// Gets or sets the file name of the attachment/document.
        /// </summary>
        string IEmailAttachment.FileName
        {
            get
            {
                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }

        /// <summary>
        /// Gets or sets the name of the attachment/document.
        /// </summary>
        string IDocument.Name
        {
            get
            {
                return this.name;
            }
            set
            {
                this.name = value;
            }
        }

        /// <summary>
        /// Gets or sets the content id of the attachment.
        /// </summary>
        string IEmailAttachment.ContentID
        {
            get
            {
                return this.contentID;
            }
            set
            {
                this.contentID = value;
            }
        }

        /// <summary>
        /// Set only by the constructor; it may be null if null was passed in.
        /// </summary>
        private byte[] content;

        /// <summary>
        /// Gets the content of the attachment.
        /// </summary>
        public byte[] Content
        {
            get
            {
                return this.content;
            }
            private set
            {
                this.content = value;
            }
        }

        #endregion
    }
}
