// Stand-in for GdPicture14's option enumerations and the OCR-done delegate (the commercial imaging
// library is not served by any registry). Only the members that the project's code names.
namespace GdPicture14
{
    public enum TiffCompression
    {
        TiffCompressionAUTO,
        TiffCompressionNONE,
        TiffCompressionLZW,
        TiffCompressionCCITT4,
        TiffCompressionJPEG,
    }

    public enum PdfCompression
    {
        PdfCompressionNone,
        PdfCompressionFlate,
        PdfCompressionLZW,
        PdfCompressionCCITT3,
        PdfCompressionCCITT4,
        PdfCompressionJBIG2,
    }

    public enum PdfAdvancedImageCompression
    {
        PdfAdvancedImageCompressionNone,
    }

    public enum PdfConformance
    {
        PDF,
    }

    public enum PdfSignatureHash
    {
        PdfSignatureHashSHA256,
    }

    public enum PdfSignatureMode
    {
        PdfSignatureModeAdobePPKLite,
    }

    /// <summary>IPTC-IIM application record (2) data set numbers.</summary>
    public enum IPTCTags
    {
        IPTCTagSpecialInstructions = 40,
        IPTCTagDateCreated = 55,
        IPTCTagTimeCreated = 60,
        IPTCTagCaption = 120,
    }

    public enum Barcode1DReaderScanMode
    {
        BestQuality,
    }

    public enum OCRContext
    {
        OCRContextDocument,
        OCRContextMachinePrinted,
    }

    public enum OCRMode
    {
        OCRModeFast,
        OCRModeBest,
    }

    /// <summary>Raised by <see cref="GdPicturePDF.OcrPages"/> when all pages are done.</summary>
    public delegate void OcrPagesDoneEventHandler(GdPictureStatus status);
}
