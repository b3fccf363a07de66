/*
 * Maps one validator setting to a document-reference validator: RegularExpression gives a regex
 * check, and None or a null setting gives a passthrough that accepts. File and every other value
 * throw NotImplementedException.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using System;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public static class DocumentReferenceValidatorFactory
    {
        #region Public Methods

        public static IValidator Create(IValidationSetting setting)
        {
            if (setting == null)
            {
                return new PasstroughDocumentReferenceValidator();
            }

            switch (setting.RecognitionValidator)
            {
                case RecognitionValidatorType.RegularExpression:
                    // The setting must implement IDRRegexValidationSetting, as
                    // DRRegexValidationSetting does; otherwise the cast passes null to the
                    // constructor.
                    return new RegexDocumentReferenceValidator(setting as IDRRegexValidationSetting);

                case RecognitionValidatorType.None:
                    return new PasstroughDocumentReferenceValidator();

                case RecognitionValidatorType.File:
                default:
                    throw new NotImplementedException();
            }
        }

        #endregion Public Methods
    }
}
