/*
 * Describes a regular expression check of an area's recognized text, the action taken with the
 * result, and a failure filing given both by name and as an object.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IDocumentReferenceValidationSetting : IValidationSetting
    {
        AssignedFor AssignedFor { get; set; }
        int Area { get; set; }
        string RegexPattern { get; set; }
        RecognitionValidationAction OcrValidationAction { get; set; }
        string ValidationFailureFilingName { get; set; }
        IFiling FailureFiling { get; set; }
    }
}
