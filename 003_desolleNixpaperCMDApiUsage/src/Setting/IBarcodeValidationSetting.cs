/*
 * Describes barcode validation for one area: which validator type applies there and what the
 * result is assigned for.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IBarcodeValidationSetting
    {
        AssignedFor AssignedFor { get; set; }
        int Area { get; set; }
        RecognitionValidatorType BarcodeValidator { get; set; }
    }
}
