/*
 * Groups barcode validator settings under a name, a Guid and a link type.
 * RecognitionResultValidator recognizes this type and wraps it in a BarcodeValidator, which builds
 * one child validator for each non-null entry in ValidatorSettings. Each new instance draws a
 * fresh Guid; EMPTY is the exception and uses Guid.Empty.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;
using System;
using System.Collections.Generic;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class BarcodeValidationSetting : IRecognitionResultValidationSetting
    {
        #region Public Fields

        /// <summary>
        /// EMPTY is a single static, writable instance, so a change made through it is seen by
        /// every user of EMPTY.
        /// </summary>
        public static BarcodeValidationSetting EMPTY = new BarcodeValidationSetting() { Identifier = Guid.Empty };

        #endregion Public Fields

        #region Private Fields

        private string name = string.Empty;

        private Guid identifier = Guid.NewGuid();

        private List<IValidationSetting> validatorSettings = new List<IValidationSetting>();
        #endregion Private Fields

        #region Public Properties

        public string Name { get => name; set => name = value; }

        public Guid Identifier { get => identifier; set => identifier = value; }

        public List<IValidationSetting> ValidatorSettings { get => validatorSettings; set => validatorSettings = value; }

        public ValidationLinkType ValidationLinkType { get; set; }

        #endregion Public Properties

        #region Public Constructors

        public BarcodeValidationSetting()
        {
        }

        public BarcodeValidationSetting(IRecognitionResultValidationSetting setting)
        {
            // A null source leaves the fresh Guid and the empty list in place.
            if (setting == null)
            {
                return;
            }
            Name = setting.Name;
            Identifier = setting.Identifier;
            // The list is new, but its IValidationSetting elements are the same objects as in the
            // source, so editing one element affects both settings.
            ValidatorSettings = new List<IValidationSetting>(setting.ValidatorSettings);
            ValidationLinkType = setting.ValidationLinkType;
        }

        #endregion Public Constructors
    }
}
