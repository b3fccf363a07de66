// Stand-in for GdPicture14's status enumeration (the commercial imaging library is not served by
// any registry). Only the members that the project's code names, plus GenericError for failures
// that none of them describes.
namespace GdPicture14
{
    public enum GdPictureStatus
    {
        OK = 0,
        GenericError = 1,
        InvalidParameter = 2,
        Canceled = 3,
        CertificateNotFound = 4,
        PDFCorruptedOrUnsupported = 5,
    }
}
