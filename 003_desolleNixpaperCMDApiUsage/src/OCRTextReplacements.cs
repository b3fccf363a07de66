/*
 * Names the ways whitespace in recognized OCR text can be rewritten.
 */
namespace de.solleNix.paperCMD.Api.Usage
{
    public enum OCRTextReplacements
    {
        None,
        DeleteAllSpaces,
        ReplaceDoubleSpacesBySingle,
        ReplaceAllSpacesBySingle
    }
}
