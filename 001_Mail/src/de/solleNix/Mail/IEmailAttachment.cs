namespace de.solleNix.Mail
{
    /// <summary>
    /// Model presenting an email attachment.
    /// </summary>
    public interface IEmailAttachment
    {
        /// <summary>
        /// Gets or sets the indication if the attachment is an embedded email document.
        /// </summary>
        bool IsEmailDocument { get; set; }

        /// <summary>
        /// Converts the attachment to an email document.
        /// </summary>
        IEmailDocument ConvertTo();

        /// <summary>
        /// Gets or sets the indication if the attachment is an inline attachment.
        /// </summary>
        bool IsInline { get; set; }

        /// <summary>
        /// Gets or sets the filename of the attachment.
        /// </summary>
        string FileName { get; set; }

        /// <summary>
        /// Gets or sets the content ID of the attachment.
        /// </summary>
        string ContentID { get; set; }

        /// <summary>
        /// Gets the content of the attachment.
        /// </summary>
        byte[] Content { get; }
    }
}
