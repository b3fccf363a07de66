/*
 * Validates a recognition result against a validation result, returning pass or fail.
 */
namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public interface IValidator
    {
        bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult);
    }
}
