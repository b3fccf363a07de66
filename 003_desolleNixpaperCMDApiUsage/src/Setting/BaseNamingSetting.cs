/*
 * Holds the naming options for an area: AssignedFor, whose default is BaseNamingPart, the area
 * index, a list of base naming parts, and the date, time and counter format strings, which all
 * start empty. Area starts at 0 here, while several other area settings start at -1.
 */
using de.solleNix.paperCMD.Common;
using System.Collections.Generic;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class BaseNamingSetting : IBaseNamingSetting
    {
        #region Private Fields

        private AssignedFor assignedFor = AssignedFor.BaseNamingPart;

        private int area;

        /// <summary>
        /// The list is not created here and stays null until it is assigned, so callers must set it
        /// before they iterate it.
        /// </summary>
        private IList<IBaseNamingPart> baseNamingParts;

        private string dateFormat = string.Empty;

        private string timeFormat = string.Empty;

        private string counterFormat = string.Empty;

        #endregion Private Fields

        #region Public Properties

        public AssignedFor AssignedFor { get => assignedFor; set => assignedFor = value; }

        public int Area { get => area; set => area = value; }

        public IList<IBaseNamingPart> BaseNamingParts { get => baseNamingParts; set => baseNamingParts = value; }

        public string DateFormat { get => dateFormat; set => dateFormat = value; }

        public string TimeFormat { get => timeFormat; set => timeFormat = value; }

        public string CounterFormat { get => counterFormat; set => counterFormat = value; }
        #endregion Public Properties

        public BaseNamingSetting()
        {
        }

    }
}
