using System.Xml.Serialization;
using NLog;

namespace de.solleNix.paperCMD.Api.Setting
{
    /// <summary>
    /// Holds the border layout used to split a page into marking regions; the parameterless
    /// constructor lets XmlSerializer create it.
    /// </summary>
    public sealed class SeparationTemplateSetting
    {
        /// <summary>
        /// maximum length of a detected marking
        /// </summary>
        public int MaxMarkingLength {get; set;}
        /// <summary>
        /// the size of a region in millimeter where a marking will detected correctly
        /// </summary>
        public float PermittedBorder {get; set;}
        /// <summary>
        /// count of regions at top border
        /// </summary>
        public int NumberOfRegionsTop { get; set; }
        /// <summary>
        /// count of regions at right border
        /// </summary>
        public int NumberOfRegionsRight { get; set; }
        /// <summary>
        /// count of regions at bottom border
        /// </summary>
        public int NumberOfRegionsBottom { get; set; }
        /// <summary>
        /// count of regions at left border
        /// </summary>
        public int NumberOfRegionsLeft { get; set; }
        /// <summary>
        /// count of all regions: the regions of all borders plus one
        /// </summary>
        public int RegionCount => (NumberOfRegionsTop + NumberOfRegionsRight + NumberOfRegionsBottom + NumberOfRegionsLeft) + 1;

        static Logger logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Only maxMarkingLength is required; the other defaults give 2 regions at top and bottom
        /// and 3 at left and right, so RegionCount is 11. No value is range-checked, so zero or
        /// negative counts pass through.
        /// </summary>
        public SeparationTemplateSetting(int maxMarkingLength, float permittedBorder = 5, int numberOfRegionsTop = 2, int numberOfRegionsRight = 3, int numberOfRegionsBottom = 2, int numberOfRegionsLeft = 3)
        {
            MaxMarkingLength = maxMarkingLength;
            PermittedBorder = permittedBorder;
            NumberOfRegionsTop = numberOfRegionsTop;
            NumberOfRegionsRight = numberOfRegionsRight;
            NumberOfRegionsBottom = numberOfRegionsBottom;
            NumberOfRegionsLeft = numberOfRegionsLeft;
        }

        /// <summary>
        /// Same values as the defaults of the main constructor plus a max marking length of 30;
        /// keep both in step when changing a default.
        /// </summary>
        public SeparationTemplateSetting() : this(30, 5, 2, 3, 2, 3)
        {
        }

        /// <summary>
        /// Copies every field one by one; a new property must be added here too or copies silently
        /// keep its default. A null copy throws NullReferenceException.
        /// </summary>
        public SeparationTemplateSetting(SeparationTemplateSetting copy)
        {
            MaxMarkingLength = copy.MaxMarkingLength;
            PermittedBorder = copy.PermittedBorder;
            NumberOfRegionsTop = copy.NumberOfRegionsTop;
            NumberOfRegionsRight = copy.NumberOfRegionsRight;
            NumberOfRegionsBottom = copy.NumberOfRegionsBottom;
            NumberOfRegionsLeft = copy.NumberOfRegionsLeft;
        }
    }
}
