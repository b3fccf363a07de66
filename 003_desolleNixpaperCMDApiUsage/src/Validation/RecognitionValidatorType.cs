/*
 * Names the kinds of validator a recognition result can use.
 */
namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public enum RecognitionValidatorType
    {
        None,
        RegularExpression,
        Database,
        File,
        Geometry
    }
}
