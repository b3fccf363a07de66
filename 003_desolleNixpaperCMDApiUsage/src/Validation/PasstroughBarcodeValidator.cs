/*
 * Accepts any recognition result and writes nothing to the validation result.
 */
using NLog;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class PasstroughBarcodeValidator : IValidator
    {
        #region Private Fields

        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Do nothing
        /// </summary>
        /// <param name="recognitionResult"></param>
        /// <param name="validationResult"></param>
        /// <returns>Always true</returns>
        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            // Unlike the no-validator path in BarcodeValidator, this copies no barcode value and
            // does not set IsBarcodeValid.
            return true;
        }

        #endregion Public Methods
    }
}
