/*
 * Combines the child document-reference validators built from a DRValidationSetting into one
 * verdict, reading recognitionResult.OCRResults. Validate runs the first child and, depending on
 * the link type, the second. The regex and passthrough children do not modify OCRResults, so
 * unlike BarcodeValidator there is no list to restore between the two runs.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using System;
using System.Collections.Generic;
using System.Linq;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class DocumentReferenceValidator : IValidator
    {
        #region Private Fields

        private List<IValidator> validators = new List<IValidator>();

        #endregion Private Fields

        #region Public Properties

        public List<IValidator> Validators { get => validators; set => validators = value; }

        public ValidationLinkType ValidationLinkType { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public DocumentReferenceValidator(IRecognitionResultValidationSetting currentSetting)
        {
            // Only DRValidationSetting is accepted. Any other type leaves Validators empty, so
            // Validate accepts without checking.
            if (!(currentSetting is DRValidationSetting documentReferenceValidationSetting))
            {
                return;
            }

            // Null entries are skipped, so there can be fewer validators than the setting has
            // entries.
            foreach (var validatorSetting in documentReferenceValidationSetting.ValidatorSettings.Where(s => s != null))
            {
                Validators.Add(DocumentReferenceValidatorFactory.Create(validatorSetting));
            }

            ValidationLinkType = currentSetting.ValidationLinkType;
        }

        #endregion Public Constructors

        #region Public Methods

        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            if (Validators.Count == 0)
            {
                // With no children, the first OCR text becomes the value; with no OCR results it
                // still returns true but leaves IsDocumentReferenceValid false.
                if (recognitionResult.OCRResults.Count > 0)
                {
                    validationResult.DocumentReferenceValue = recognitionResult.OCRResults[0].Result;
                    validationResult.IsDocumentReferenceValid = true;
                }
                return true;
            }

            // When there are children but no OCR results, the result is false and no child runs.
            if (recognitionResult.OCRResults.Count == 0)
            {
                return false;
            }

            // Only the first two validators are ever consulted.
            var lastResult = Validators[0].Validate(recognitionResult, validationResult);
            switch (ValidationLinkType)
            {
                case ValidationLinkType.NONE:
                    return lastResult;

                // OR and AND read Validators[1] when there is one; a single validator decides
                // alone. Any validators after that are ignored.
                case ValidationLinkType.OR:
                    if (lastResult || Validators.Count < 2)
                    {
                        return lastResult;
                    }
                    // The second child reads the same OCRResults as the first, because neither
                    // child kind shown changes that list.
                    return Validators[1].Validate(recognitionResult, validationResult);

                case ValidationLinkType.AND:
                    if (!lastResult || Validators.Count < 2)
                    {
                        return lastResult;
                    }
                    // When both children pass, the second child's match overwrites the
                    // DocumentReferenceValue that the first one wrote.
                    return Validators[1].Validate(recognitionResult, validationResult);

                default:
                    // Link types other than NONE, OR and AND throw.
                    throw new NotImplementedException();
            }
        }

        #endregion Public Methods
    }
}
