/*
 * Collects a validation run's outcome: both flags start false and both values empty, and
 * validators set a flag together with its value when they accept.
 */
namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class ValidationResult
    {
        #region Public Properties

        public bool IsValid { get; set; } = false;

        public bool IsBarcodeValid { get; set; } = false;

        public bool IsDocumentReferenceValid { get; set; } = false;

        public string BarcodeValue { get; set; } = string.Empty;

        public string DocumentReferenceValue { get; set; } = string.Empty;

        #endregion Public Properties
    }
}
