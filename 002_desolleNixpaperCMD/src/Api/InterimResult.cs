/*
 * Holds an image id together with the coloured rectangles found on it, or the exception that
 * stopped the search for that image.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace de.solleNix.paperCMD.Api
{
    internal sealed class InterimResult
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private bool disposedValue;

        public int ImageId { get; }
        public Exception Exception { get; internal set; }
        /// <summary>
        /// Builds a new de-duplicated list on every access, using ColoredRectangle's default
        /// equality, so later SetResult calls do not change a list already returned.
        /// </summary>
        internal ReadOnlyCollection<ColoredRectangle> References => new ReadOnlyCollection<ColoredRectangle>(coloredRectangles.Distinct().ToList());

        /// <summary>
        /// Chains to the empty set, so a faulted result reports no references.
        /// </summary>
        internal InterimResult(int imageId, Exception ex) : this(imageId, Enumerable.Empty<ColoredRectangle>())
        {
            Exception = ex;
        }

        private readonly System.Collections.Generic.List<ColoredRectangle> coloredRectangles
            = new System.Collections.Generic.List<ColoredRectangle>();

        internal InterimResult(int imageId, System.Collections.Generic.IEnumerable<ColoredRectangle> rectangles)
        {
            this.ImageId = imageId;
            SetResult(rectangles);
        }

        internal void SetResult(System.Collections.Generic.IEnumerable<ColoredRectangle> rectangles)
        {
            // Appends rather than replaces, so repeated calls add up; duplicates stay in the list
            // and only References filters them out.
            coloredRectangles.AddRange(rectangles);
        }

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    coloredRectangles.Clear();
                }

                Exception = null;

                disposedValue = true;
            }
        }

        /// <summary>
        /// Passes false, so the finaliser only clears Exception and never touches the list.
        /// </summary>
        ~InterimResult()
        {
            Dispose(false);
        }
    }
}
