/*
 * Choices for a validated result: nothing, filing, filename, or both.
 */
namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public enum RecognitionValidationAction
    {
        None,
        StoreInFiling,
        UseInFilenName,
        UseInFileNameAndStoreInFiling
    }
}
