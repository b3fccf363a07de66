namespace de.solleNix.paperCMD.Common
{
    /// <summary>
    /// Placeholder kinds of a file-name template.
    /// </summary>
    public enum TextReplacements
    {
        None,
        Date,
        Time,
        DocumentReference,
        Barcode,
        Page_count
    }
}
