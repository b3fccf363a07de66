/*
 * Accepts any recognition result and marks the document reference valid, taking the first OCR text
 * as the value when one exists.
 */
using NLog;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class PasstroughDocumentReferenceValidator : IValidator
    {
        #region Private Fields

        private static Logger logger = LogManager.GetCurrentClassLogger();

        #endregion Private Fields

        #region Public Methods

        /// <summary>
        /// Set the OCR value to valid
        /// </summary>
        /// <param name="recognitionResult"></param>
        /// <param name="validationResult"></param>
        /// <returns>Always true</returns>
        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            // The flag is set even with no OCR results; DocumentReferenceValue then keeps its
            // earlier content, which is empty by default.
            validationResult.IsDocumentReferenceValid = true;
            if (recognitionResult.OCRResults.Count > 0)
            {
                validationResult.DocumentReferenceValue = recognitionResult.OCRResults[0].Result;
            }
            return true;
        }

        #endregion Public Methods
    }
}
