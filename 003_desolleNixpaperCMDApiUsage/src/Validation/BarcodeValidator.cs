/*
 * Combines the child barcode validators built from a BarcodeValidationSetting into one verdict.
 * Validate runs the first child and, depending on the link type, the second. Children write into
 * the shared ValidationResult and may replace recognitionResult.BarcodeRectangles with a filtered
 * list, which is why the OR branch puts the original list back first.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class BarcodeValidator : IValidator
    {
        #region Private Fields

        private List<IValidator> validators = new List<IValidator>();

        #endregion Private Fields

        #region Public Properties

        public List<IValidator> Validators { get => validators; set => validators = value; }

        public ValidationLinkType ValidationLinkType { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public BarcodeValidator(IRecognitionResultValidationSetting currentSetting)
        {
            // Any other setting type leaves Validators empty and the link type at its default, so
            // Validate takes the no-validator path and accepts.
            if (!(currentSetting is BarcodeValidationSetting barcodeValidationSetting))
            {
                return;
            }

            // Null entries are skipped, so there can be fewer validators than the setting has
            // entries.
            foreach (var validatorSetting in barcodeValidationSetting.ValidatorSettings.Where(s => s != null))
            {
                Validators.Add(BarcodeValidatorFactory.Create(validatorSetting));
            }

            ValidationLinkType = currentSetting.ValidationLinkType;
        }

        #endregion Public Constructors

        #region Public Methods

        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            // With no children the result is accepted, and the first barcode, if there is one, is
            // taken as the value; with no barcodes it returns true but leaves IsBarcodeValid
            // false.
            if (Validators.Count == 0)
            {
                if (recognitionResult.BarcodeRectangles.Count > 0)
                {
                    validationResult.BarcodeValue = recognitionResult.BarcodeRectangles[0].Value;
                    validationResult.IsBarcodeValid = true;
                }
                return true;
            }

            // When there are children but no barcodes, the result is false and no child runs.
            if (recognitionResult.BarcodeRectangles.Count == 0)
            {
                return false;
            }

            // Child validators may filter BarcodeRectangles in place, so with AND the second
            // validator only sees what the first one kept; with OR it sees them all.
            var barcodeRectangles = recognitionResult.BarcodeRectangles;
            var lastResult = Validators[0].Validate(recognitionResult, validationResult);
            switch (ValidationLinkType)
            {
                case ValidationLinkType.NONE:
                    // NONE ignores every validator after the first.
                    return lastResult;

                // The second validator runs only when the first fails; a single validator decides
                // alone. Validators past the second are never run.
                case ValidationLinkType.OR:
                    if (lastResult || Validators.Count < 2)
                    {
                        return lastResult;
                    }
                    // The children replace BarcodeRectangles with a new list, so the reference
                    // captured earlier still holds the full set. For example, with three
                    // rectangles where the first child keeps none and fails, the second child sees
                    // all three again.
                    recognitionResult.BarcodeRectangles = barcodeRectangles;
                    return Validators[1].Validate(recognitionResult, validationResult);

                // The second validator runs only when the first passes, if there is one.
                case ValidationLinkType.AND:
                    if (!lastResult || Validators.Count < 2)
                    {
                        return lastResult;
                    }
                    // There is no restore here. For example, if a geometry check keeps 2 of 3
                    // rectangles, the second child tests only those 2.
                    return Validators[1].Validate(recognitionResult, validationResult);

                default:
                    // Link types other than NONE, OR and AND throw.
                    throw new NotImplementedException();
            }
        }
        #endregion Public Methods
    }
}
