/*
 * Maps the program's FileCompression setting to the GdPicture compression used when writing PDF
 * and TIFF output. Each method is a switch that returns a fixed value for every listed case and a
 * fallback for every other value, so it never throws.
 */
namespace de.solleNix.paperCMD.Api.Usage
{
    using de.solleNix.paperCMD.IO;
    using GdPicture14;

    /// <summary>
    /// Contains extensions to FileCompression.
    /// </summary>
    public static class FileCompressionExtension
    {
        /// <summary>
        /// Converts the FileCompression to PdfCompression.
        /// </summary>
        /// <param name="compression">FileCompression.</param>
        /// <returns>PdfCompression.</returns>
        public static PdfCompression ToPdfCompression(this FileCompression compression)
        {
            // Only the values listed here are honored for PDF output; any TIFF-specific value
            // falls through to Flate.
            switch (compression)
            {
                case FileCompression.AverageSize:
                    return PdfCompression.PdfCompressionCCITT4;
                case FileCompression.HighQuality:
                    return PdfCompression.PdfCompressionCCITT3;
                case FileCompression.Jbig2:
                    return PdfCompression.PdfCompressionJBIG2;
                case FileCompression.LZW:
                    return PdfCompression.PdfCompressionLZW;
                case FileCompression.Zip:
                    return PdfCompression.PdfCompressionFlate;
                case FileCompression.Original:
                    return PdfCompression.PdfCompressionNone;
                // LowSize maps to no compression, the same as Original.
                case FileCompression.LowSize:
                    return PdfCompression.PdfCompressionNone;
                // Any value not listed, including every Tiff value, ends up as Flate.
                default:
                    return PdfCompression.PdfCompressionFlate;
            }
        }

        /// <summary>
        /// Converts the FileCompression to TiffCompression.
        /// </summary>
        /// <param name="compression">FileCompression.</param>
        /// <returns>TiffCompression.</returns>
        public static TiffCompression ToTiffCompression(this FileCompression compression)
        {
            // Only the Tiff values are honored here. Values meant for PDF output, such as Zip or
            // Jbig2, fall through to automatic selection.
            switch (compression)
            {
                case FileCompression.TiffAuto:
                    return TiffCompression.TiffCompressionAUTO;
                case FileCompression.TiffCcitt4:
                    return TiffCompression.TiffCompressionCCITT4;
                case FileCompression.TiffJpeg:
                    return TiffCompression.TiffCompressionJPEG;
                case FileCompression.TiffLzw:
                    return TiffCompression.TiffCompressionLZW;
                case FileCompression.TiffNone:
                    return TiffCompression.TiffCompressionNONE;
                // Values not listed are left to GdPicture's automatic choice.
                default:
                    return TiffCompression.TiffCompressionAUTO;
            }
        }
    }
}
