using System;
using System.Drawing;

namespace de.solleNix.paperCMD.Api
{
    using NLog;

    /// <summary>
    /// Event arguments which can be used to handle the ColorCalibrateFinished event.
    /// </summary>
    public sealed class CalibrationColorEventArgs : System.EventArgs
    {
        /// <summary>
        /// Result of a color calibration. ShouldBeSaved is writable so that a handler can change
        /// the decision after the event is raised.
        /// </summary>
        private readonly Color result;
        private bool shouldBeSaved;

        /// <summary>
        /// Gets the found result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        public Color Color => this.result;

        /// <summary>
        /// Gets a value indicating whether the color should be saved for future runs.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [should be saved]; otherwise, <c>false</c>.
        /// </value>
        public bool ShouldBeSaved
        {
            get => this.shouldBeSaved;
            set => this.shouldBeSaved = value;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationColorEventArgs"/> class.
        /// </summary>
        /// <param name="result">The result.</param>
        /// <param name="shouldBeSaved">if set to <c>true</c> [should be saved].</param>
        internal CalibrationColorEventArgs(Color result, bool shouldBeSaved)
        {
            this.result = result;
            this.ShouldBeSaved = shouldBeSaved;
        }

        /// <summary>
        /// A logging utility.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

    }
}
