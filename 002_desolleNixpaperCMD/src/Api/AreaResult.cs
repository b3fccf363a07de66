using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace de.solleNix.paperCMD.Api
{
    using NLog;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// Result for one area. Contains all found rectangles and colors.
    /// </summary>
    public sealed class AreaResult
    {
        private readonly int area;
        private readonly ReadOnlyCollection<ColoredRectangle> _coloredRectangles;
        private readonly ReadOnlyCollection<int> _colors;
       
        /// <summary>
        /// Cannot be instantiated outside the API.
        /// </summary>
        internal AreaResult()
        {

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaResult"/> class.
        /// </summary>
        /// <param name="area">The area.</param>
        /// <param name="coloredRectangles">The found colored rectangles.</param>
        internal AreaResult(int area, IList<ColoredRectangle> coloredRectangles)
        {
            this.area = area;
            // Wraps the given list without copying it, so later changes to that list show through.
            this._coloredRectangles = new ReadOnlyCollection<ColoredRectangle>(coloredRectangles);
            // Colors is a snapshot and lines up index by index with ColoredRectangles as they were
            // at construction.
            this._colors = new ReadOnlyCollection<int>(coloredRectangles.Select(c => c.FoundColorIndex).ToList());
        }
      
        /// <summary>
        /// Gets the area.
        /// </summary>
        /// <value>
        /// The area.
        /// </value>
        public int Area => this.area;
        
        /// <summary>
        /// Gets the found colored rectangles.
        /// </summary>
        /// <value>
        /// The colored rectangles.
        /// </value>
        public ReadOnlyCollection<ColoredRectangle> ColoredRectangles => this._coloredRectangles; 

        /// <summary>
        /// Gets the colors.
        /// </summary>
        /// <value>
        /// The colors.
        /// </value>
        public ReadOnlyCollection<int> Colors => this._colors;
   
        /// <summary>
        /// A logging utility.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
