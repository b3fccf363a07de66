/*
 * Maps one validator setting to a barcode validator by its RecognitionValidator value:
 * RegularExpression gives a regex check, Geometry gives a size check, and None or a null setting
 * gives a passthrough. Any other value throws NotImplementedException.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using System;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public static class BarcodeValidatorFactory
    {
        #region Public Methods

        public static IValidator Create(IValidationSetting setting)
        {
            if (setting == null)
            {
                return new PasstroughBarcodeValidator();
            }

            switch (setting.RecognitionValidator)
            {
                case RecognitionValidatorType.RegularExpression:
                    // The setting must implement IBCRegexValidationSetting, as
                    // BCRegexValidationSetting does; otherwise the cast passes null to the
                    // constructor.
                    return new RegexBarcodeValidator(setting as IBCRegexValidationSetting);

                case RecognitionValidatorType.Geometry:
                    // The setting must implement IBCGeometryValidationSetting, as
                    // BCGeometryValidationSetting does; otherwise the cast passes null to the
                    // constructor.
                    return new GeometryBarcodeValidator(setting as IBCGeometryValidationSetting);

                case RecognitionValidatorType.None:
                    return new PasstroughBarcodeValidator();

                default:
                    throw new NotImplementedException();
            }
        }

        #endregion Public Methods
    }
}
