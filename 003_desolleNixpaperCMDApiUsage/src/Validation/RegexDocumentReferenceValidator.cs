/*
 * Checks only the first OCR text against the configured pattern. On a match, the matched part
 * becomes the document-reference value. OCRResults itself is never modified.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using NLog;
using System.Text.RegularExpressions;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class RegexDocumentReferenceValidator : IValidator
    {
        #region Private Fields

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly Regex regex;

        #endregion Private Fields

        #region Public Constructors

        public RegexDocumentReferenceValidator(IDRRegexValidationSetting setting)
        {
            // A blank pattern becomes the empty regex, which matches every text and stores an
            // empty value.
            regex = new Regex(string.IsNullOrWhiteSpace(setting.RegexPattern) ? "" : setting.RegexPattern, RegexOptions.Compiled);
        }

        #endregion Public Constructors

        #region Public Methods

        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            if (recognitionResult.OCRResults.Count == 0)
            {
                return false;
            }

            // Only the first match is used. For example, the pattern \d+ on "Ref 42 and 7" stores
            // "42".
            var match = regex.Match(recognitionResult.OCRResults[0].Result);
            if(!match.Success)
            {
                // On failure, validationResult is left exactly as it was.
                return false;
            }
            validationResult.DocumentReferenceValue = match.Value;
            validationResult.IsDocumentReferenceValid = true;
            return true;
        }

        #endregion Public Methods
    }
}
