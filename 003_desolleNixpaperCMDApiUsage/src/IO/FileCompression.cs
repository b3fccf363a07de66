namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// The compression choices offered for PDF and TIFF output.
    /// </summary>
    public enum FileCompression
    {
        Original,
        LowSize,
        AverageSize,
        HighQuality,
        Jbig2,
        LZW,
        Zip,
        TiffAuto,
        TiffCcitt4,
        TiffJpeg,
        TiffLzw,
        TiffNone
    }
}
