/*
 * Acts as the top-level validator: the constructor wraps each BarcodeValidationSetting in a
 * BarcodeValidator and each DRValidationSetting in a DocumentReferenceValidator, and it resolves
 * the filing used when validation fails. Validate runs the first wrapped validator and then uses
 * only the first link type to decide whether to run the second. Both validators share the same
 * RecognitionResult and ValidationResult, so the second one sees what the first one narrowed and
 * wrote.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using de.solleNix.paperCMD.IO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class RecognitionResultValidator : IValidator
    {
        #region Private Fields
        /// <summary>
        /// Set only in the constructor; it stays null when nothing supplies a failure filing.
        /// </summary>
        private readonly IFiling failureFiling;
        private List<IValidator> validators = new List<IValidator>();

        /// <summary>
        /// Only the first entry is ever read.
        /// </summary>
        private List<ValidationLinkType> linkTypes = new List<ValidationLinkType>();
        #endregion Private Fields

        #region Private Properties

        private List<ValidationLinkType> LinkTypes { get => linkTypes; set => linkTypes = value; }

        #endregion Private Properties

        #region Public Properties

        public IFiling FailureFiling { get => failureFiling; }

        #endregion Public Properties

        #region Public Constructors

        public RecognitionResultValidator(ResultValidationSetting resultValidationSetting, List<AreaToSplitterIndexToFilings> areaToSplitterIndexToFilings)
        {
            // A null setting leaves no validators, no failure filing and no link types, so
            // Validate accepts everything. The area list is read only when the setting has no
            // FailureFiling; in that case it must be non-null, and the first area whose splitter
            // index is ResultValidationFailure must hold at least one filing, because Filings[0]
            // is taken. When no area matches, failureFiling stays null.
            if (resultValidationSetting == null)
            {
                return;
            }
            // Without a failure filing of its own the areas' ResultValidationFailure filing is used, if any.
            failureFiling = resultValidationSetting.FailureFiling != null ? resultValidationSetting.FailureFiling : areaToSplitterIndexToFilings.Where(a => a.ColorToFilings.SplitterIndex == paperCMD.Common.AssignedFor.ResultValidationFailure).FirstOrDefault()?.ColorToFilings.Filings[0];
            // Null entries and settings of any other type are skipped without notice.
            foreach (var setting in resultValidationSetting.Settings.Where(s => s != null))
            {
                if (setting is BarcodeValidationSetting)
                {
                    validators.Add(new BarcodeValidator(setting));
                }
                else if (setting is DRValidationSetting)
                {
                    validators.Add(new DocumentReferenceValidator(setting));
                }
            }
            // A copy is taken, so later changes to the setting's list do not reach this validator.
            LinkTypes = new List<ValidationLinkType>(resultValidationSetting.LinkTypes);
        }
        #endregion Public Constructors

        #region Public Methods

        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            // With no validators, both flags are set true whether or not anything was recognized,
            // and the first barcode and the first OCR text are copied over when present.
            if (validators.Count == 0)
            {
                validationResult.IsBarcodeValid = true;
                validationResult.IsDocumentReferenceValid = true;
                if (recognitionResult.BarcodeRectangles.Count > 0)
                {
                    validationResult.BarcodeValue = recognitionResult.BarcodeRectangles[0].Value;
                }
                if (recognitionResult.OCRResults.Count > 0)
                {
                    validationResult.DocumentReferenceValue = recognitionResult.OCRResults[0].Result;
                }
                return true;
            }

            var lastResult = validators[0].Validate(recognitionResult, validationResult);
            // Without link types only the first validator decides, even when there are more.
            if (LinkTypes.Count == 0)
            {
                return lastResult;
            }
            // With three or more validators, only the first two can run, since only LinkTypes[0]
            // is read.
            switch (LinkTypes[0])
            {
                case ValidationLinkType.NONE:
                    return lastResult;

                // A single validator decides alone under either link type.
                case ValidationLinkType.OR:
                    if (lastResult || validators.Count < 2)
                    {
                        return lastResult;
                    }
                    // The second validator sees BarcodeRectangles as the first one left it, and
                    // flags the first one set stay set.
                    return validators[1].Validate(recognitionResult, validationResult);

                case ValidationLinkType.AND:
                    if (!lastResult || validators.Count < 2)
                    {
                        return lastResult;
                    }
                    return validators[1].Validate(recognitionResult, validationResult);

                default:
                    // Link types other than NONE, OR and AND throw.
                    throw new NotImplementedException();
            }
        }
        #endregion Public Methods
    }
}
