using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    /// <summary>
    /// Regex document-reference setting. RecognitionValidator starts at RegularExpression, so the
    /// factory builds a regex validator unless another type is set.
    /// </summary>
    public class DRRegexValidationSetting : IDRRegexValidationSetting, IValidationSetting
    {
        #region Private Fields
        private string regexPattern = string.Empty;
        private RecognitionValidatorType recognitionValidator = RecognitionValidatorType.RegularExpression;
        #endregion Private Fields

        #region Public Constructors

        public DRRegexValidationSetting()
        {
        }

        #endregion Public Constructors

        #region Public Properties

        public string RegexPattern { get => regexPattern; set => regexPattern = value; }

        public RecognitionValidatorType RecognitionValidator { get => recognitionValidator; set => recognitionValidator = value; }

        #endregion Public Properties
    }
}
