namespace de.solleNix.paperCMD.Api.Common
{
    /// <summary>
    /// Status of an image operation; OK is 0, as callers compare the status with 0.
    /// </summary>
    public enum PictureStatus
    {
        OK = 0,
        InvalidParameter,
        UnsupportedPixelFormat,
        FileNotFound,
        GenericError
    }
}
