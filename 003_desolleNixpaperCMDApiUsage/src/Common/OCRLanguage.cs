namespace de.solleNix.paperCMD.Common
{
    /// <summary>
    /// The language OCR reads in; None means no OCR.
    /// </summary>
    public enum OCRLanguage
    {
        None,
        English
    }
}
