/*
 * Holds the pattern for a regex barcode check, which is empty by default. RecognitionValidator
 * starts at RegularExpression, so BarcodeValidatorFactory turns this object into a
 * RegexBarcodeValidator. A blank pattern becomes the empty regex there, and that matches every
 * barcode value.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class BCRegexValidationSetting : IBCRegexValidationSetting, IValidationSetting
    {
        #region Private Fields
        private RecognitionValidatorType recognitionValidator = RecognitionValidatorType.RegularExpression;

        private string regexPattern = string.Empty;
        #endregion Private Fields

        #region Public Constructors

        public BCRegexValidationSetting()
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public RecognitionValidatorType RecognitionValidator { get => recognitionValidator; set => recognitionValidator = value; }

        public string RegexPattern { get => regexPattern; set => regexPattern = value; }

        #endregion Public Properties
    }
}
