/*
 * Pairs a TextReplacements key with a string value; BaseNamingSetting keeps a list of these parts.
 */
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class BaseNamingPart : IBaseNamingPart
    {
        #region Private Fields

        private TextReplacements key;

        private string value;

        #endregion Private Fields

        #region Public Properties

        public TextReplacements Key { get => key; set => key = value; }

        /// <summary>
        /// The parameter is named value and hides the field, so the field has to be written as
        /// this.value.
        /// </summary>
        public string Value { get => value; set => this.value = value; }

        #endregion Public Properties

        #region Public Constructors

        public BaseNamingPart()
        {
        }

        public BaseNamingPart(TextReplacements replacements, string value)
        {
            Key = replacements;
            Value = value;
        }

        #endregion Public Constructors
    }
}
