/*
 * Holds the options for checking a document reference: which part it is assigned for, the area,
 * the validator type, a regex pattern, the action to take when the check fails, and where failed
 * documents are filed. The filing is given as a name, ValidationFailureFilingName, and as a live
 * IFiling object, FailureFiling. Only the name is serialized, so after an XmlSerializer round trip
 * the object has to be set again.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using System.Xml.Serialization;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class DocumentReferenceValidationSetting : IDocumentReferenceValidationSetting, IValidationSetting
    {
        #region Private Fields

        private AssignedFor assignedFor = AssignedFor.BaseNamingPart;
        /// <summary>
        /// Area starts at 0 here, while DocumentReferenceAreaOCRSetting starts it at -1.
        /// </summary>
        private int area;

        private RecognitionValidatorType recognitionValidator;

        private string regexPattern = string.Empty;

        private RecognitionValidationAction ocrValidationAction;

        /// <summary>
        /// "Failure" is the filing name used until a caller sets another one.
        /// </summary>
        private string validationFailureFilingName = "Failure";
        private IFiling failureFiling;

        #endregion Private Fields

        #region Public Properties

        public AssignedFor AssignedFor { get => assignedFor; set => assignedFor = value; }

        public int Area { get => area; set => area = value; }

        public RecognitionValidatorType RecognitionValidator { get => recognitionValidator; set => recognitionValidator = value; }

        public string RegexPattern { get => regexPattern; set => regexPattern = value; }

        public RecognitionValidationAction OcrValidationAction { get => ocrValidationAction; set => ocrValidationAction = value; }

        public string ValidationFailureFilingName { get => validationFailureFilingName; set => validationFailureFilingName = value; }

        /// <summary>
        /// XmlSerializer skips this property, so it is null after deserialization even when
        /// ValidationFailureFilingName holds a value.
        /// </summary>
        [XmlIgnore]
        public IFiling FailureFiling { get => failureFiling; set => failureFiling = value; }

        #endregion Public Properties

        #region Public Constructors

        public DocumentReferenceValidationSetting()
        {
        }

        /// <summary>
        /// Null falls back to the defaults. FailureFiling is shared rather than copied.
        /// </summary>
        public DocumentReferenceValidationSetting(IDocumentReferenceValidationSetting setting)
        {
            if (setting == null)
            {
                setting = new DocumentReferenceValidationSetting();
            }
            this.AssignedFor = setting.AssignedFor;
            this.RecognitionValidator = setting.RecognitionValidator;
            this.RegexPattern = setting.RegexPattern;
            this.OcrValidationAction = setting.OcrValidationAction;
            this.ValidationFailureFilingName = setting.ValidationFailureFilingName;
            // Each value is copied on its own, so the order of these assignments does not matter.
            this.Area = setting.Area;
            this.FailureFiling = setting.FailureFiling;
        }
        #endregion Public Constructors
    }
}
