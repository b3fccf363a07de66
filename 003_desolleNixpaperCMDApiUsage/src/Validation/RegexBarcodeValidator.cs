/*
 * Keeps only the barcodes whose value matches the configured pattern. The surviving list replaces
 * recognitionResult.BarcodeRectangles, and the matched part of the first survivor becomes the
 * barcode value.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using NLog;
using System.Linq;
using System.Text.RegularExpressions;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class RegexBarcodeValidator : IValidator
    {
        #region Private Fields

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly Regex regex;

        #endregion Private Fields

        #region Public Constructors

        public RegexBarcodeValidator(IBCRegexValidationSetting setting)
        {
            // A blank pattern becomes the empty regex, which matches every value. An invalid
            // pattern makes the Regex constructor throw ArgumentException here rather than later
            // during validation.
            regex = new Regex(string.IsNullOrWhiteSpace(setting.RegexPattern) ? "" : setting.RegexPattern, RegexOptions.Compiled);
        }

        #endregion Public Constructors

        #region Public Methods

        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            // The caller's list is narrowed in place, whatever the return value.
            recognitionResult.BarcodeRectangles = recognitionResult.BarcodeRectangles.Where(br => regex.IsMatch(br.Value)).ToList();

            if (recognitionResult.BarcodeRectangles.Count == 0)
            {
                return false;
            }

            // Only the matched substring is kept, not the whole barcode. For example, the pattern
            // \d{4} on "AB1234CD" stores "1234".
            var match = regex.Match(recognitionResult.BarcodeRectangles[0].Value);
            validationResult.BarcodeValue = match.Value;
            validationResult.IsBarcodeValid = true;
            return true;
        }
        #endregion Public Methods
    }
}
