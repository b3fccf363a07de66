/*
 * Lists the OCR speed settings, from Slow through Fastest, plus Auto.
 */
namespace de.solleNix.paperCMD.Api.Usage
{
    public enum OCRMode
    {
        Slow,
        Fast,
        Fastest,
        Auto
    }
}
