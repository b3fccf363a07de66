namespace de.solleNix.Mail
{
    /// <summary>
    /// A named document.
    /// </summary>
    public interface IDocument
    {
        /// <summary>
        /// Gets or sets the name of the document.
        /// </summary>
        string Name { get; set; }
    }
}
