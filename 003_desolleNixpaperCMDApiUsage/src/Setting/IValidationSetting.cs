/*
 * Base for validation settings, naming which validator type applies.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IValidationSetting
    {
        RecognitionValidatorType RecognitionValidator { get; set; }
    }
}
