namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// ColorMode of an image .jpg, .png, .tiff.
    /// </summary>
    public enum ColorFormat
    {
        /// <summary>
        /// .. "1" bit per Pixel
        /// </summary>
        BlackAndWhite = 0,

        /// <summary>
        /// .. "8" bit per Pixel
        /// </summary>
        GreyScale = 1,

        /// <summary>
        /// .. "24" bit per Pixel
        /// </summary>
        TrueColor = 2
    }
}
