namespace de.solleNix.paperCMD.Api
{
    using NLog;
    using System.Drawing;

    /// <summary>
    /// A search area of a separation template with its area index and its location on the page.
    /// </summary>
    internal sealed class AreaRectangle
    {
        /// <summary>
        /// A template search area: Area is its index in the result, and Location chooses the edge
        /// rules (0 top, 1 right, 2 bottom, 3 left, 4 global).
        /// </summary>
        private readonly Rectangle rectangle;
        private readonly int area = -1;
        private readonly int location;

        public Rectangle Rectangle => this.rectangle;

        public int Area => this.area;

        public int Location => this.location;

        /// <summary>
        /// Initializes a new instance of the <see cref="AreaRectangle" /> class.
        /// </summary>
        /// <param name="area">The area index.</param>
        /// <param name="rectangle">The search area.</param>
        /// <param name="areaLocation">The location of the area.</param>
        public AreaRectangle(int area, Rectangle rectangle, int areaLocation = 4)
        {
            this.area = area;
            this.rectangle = rectangle;
            this.location = areaLocation;
        }

        /// <summary>
        /// A logging utility.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
