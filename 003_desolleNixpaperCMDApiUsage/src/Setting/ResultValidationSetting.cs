/*
 * Describes one result validation for an area: its own identifier, the identifiers of the
 * recognition validation settings it uses, link types, the action to take and the name of the
 * failure filing. Settings and FailureFiling are marked XmlIgnore, so XML serialization keeps only
 * the identifiers and the name. ProcessingSetting.ApplyFilings fills both back in from them.
 */
using System;
using System.Collections.Generic;
using de.solleNix.paperCMD.IO;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Usage.Validation;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class ResultValidationSetting
    {
        /// <summary>
        /// Stays -1 unless a constructor or the setter assigns another value. The private
        /// constructor and a copy from null leave it at -1.
        /// </summary>
        private int area = -1;

        public int Area
        {
            get { return area; }
            set { area = value; }
        }

        private Guid validationSettingIdentifier = Guid.Empty;

        public Guid ValidationSettingIdentifier
        {
            get
            {
                return validationSettingIdentifier;
            }
            set
            {
                this.validationSettingIdentifier = value;
            }
        }

        /// <summary>
        /// ApplyFilings looks each identifier up in ProcessingSetting.ValidationSettings by
        /// Identifier. An empty list leaves Settings untouched there.
        /// </summary>
        private List<Guid> settingIdentifiers = new List<Guid>();

        public List<Guid> SettingIdentifiers
        {
            get
            {
                return this.settingIdentifiers;
            }
            set
            {
                this.settingIdentifiers = value;
            }
        }

        private List<IRecognitionResultValidationSetting> settings = new List<IRecognitionResultValidationSetting>();

        [System.Xml.Serialization.XmlIgnore]
        public List<IRecognitionResultValidationSetting> Settings
        {
            get
            {
                return settings;
            }
            set
            {
                this.settings = value;
            }
        }

        private List<ValidationLinkType> linkTypes = new List<ValidationLinkType>();
        public List<ValidationLinkType> LinkTypes
        {
            get
            {
                return linkTypes;
            }
            set
            {
                linkTypes = value;
            }
        }

        /// <summary>
        /// Has no initializer, so ValidationAction starts at its type's default value.
        /// </summary>
        private RecognitionValidationAction recognitionValidationAction;

        public RecognitionValidationAction ValidationAction
        {
            get { return recognitionValidationAction; }
            set { recognitionValidationAction = value; }
        }


        /// <summary>
        /// Must match the FilingName of a filing passed to ApplyFilings, or the lookup there
        /// throws.
        /// </summary>
        private String validationFailureFilingName = string.Empty;

        public String ValidationFailureFilingName
        {
            get
            {
                return validationFailureFilingName;
            }
            set
            {
                validationFailureFilingName = value;
            }
        }

        private IFiling failureFiling;

        [System.Xml.Serialization.XmlIgnore]
        public IFiling FailureFiling
        {
            get
            {
                return failureFiling;
            }
            set
            {
                failureFiling = value;
            }
        }

        public ResultValidationSetting(int area)
        {
            Area = area;
            // Each instance made this way gets a fresh Guid; the private constructor leaves
            // Guid.Empty.
            ValidationSettingIdentifier = Guid.NewGuid();
        }

        private ResultValidationSetting()
        {

        }

        public ResultValidationSetting(ResultValidationSetting copy)
        {
            // A null copy yields an object with the defaults: area -1, Guid.Empty, an empty
            // failure filing name and empty lists.
            if (copy == null) return;

            this.ValidationFailureFilingName = copy.ValidationFailureFilingName;
            this.ValidationSettingIdentifier = copy.ValidationSettingIdentifier;
            this.Area = copy.Area;
            // The filing reference is shared; the identifier, Settings and LinkTypes lists are
            // copied, but their entries are not.
            this.FailureFiling = copy.FailureFiling;
            this.ValidationAction = copy.ValidationAction;
            // The list constructor throws ArgumentNullException if the source's list is null.
            this.SettingIdentifiers = new List<Guid>(copy.SettingIdentifiers);
            this.Settings = new List<IRecognitionResultValidationSetting>(copy.Settings);
            this.LinkTypes = new List<ValidationLinkType>(copy.LinkTypes);
        }
    }
}
