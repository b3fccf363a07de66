/*
 * Groups document-reference validator settings under a name, a Guid and a link type.
 * DocumentReferenceValidator accepts only this type and builds one child for each non-null entry.
 * RecognitionResultValidator routes instances of this type to DocumentReferenceValidator. Each new
 * instance draws a fresh Guid.
 */
using System;
using System.Collections.Generic;
using de.solleNix.paperCMD.Api.Usage.Validation;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class DRValidationSetting : IRecognitionResultValidationSetting
    {
        #region Private Fields
        private string name = string.Empty;

        private Guid identifier = Guid.NewGuid();

        private List<IValidationSetting> validatorSettings = new List<IValidationSetting>();
        #endregion Private Fields

        #region Public Constructors
        public DRValidationSetting()
        {
        }

        public DRValidationSetting(IRecognitionResultValidationSetting setting)
        {
            // A null source leaves the fresh Guid and the empty list as they are.
            if (setting == null)
            {
                return;
            }
            Name = setting.Name;
            Identifier = setting.Identifier;
            // The copied list is new, but its elements are shared with the source setting.
            ValidatorSettings = new List<IValidationSetting>(setting.ValidatorSettings);
            ValidationLinkType = setting.ValidationLinkType;
        }
        #endregion Public Constructors

        #region Public Properties

        public string Name { get => name; set => name = value; }

        public Guid Identifier { get => identifier; set => identifier = value; }

        public List<IValidationSetting> ValidatorSettings { get => validatorSettings; set => validatorSettings = value; }

        public ValidationLinkType ValidationLinkType { get; set; }
        #endregion Public Properties
    }
}
