using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace de.solleNix.paperCMD.Api
{
    using de.solleNix.paperCMD.Api.Common;
    using NLog;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    /// <summary>
    /// Detailed analyze result for an item of an image.
    /// </summary>
    public sealed class AnalyzeResult : IDisposable
    {
        private IImageProcessor imageProcessor;

        private ReadOnlyCollection<ColoredRectangle> _documentReferences;
        private ReadOnlyCollection<AreaResult> _areaResults;
        private ReadOnlyCollection<ColoredRectangle> _ambiguousBorderRectangles;
        private int _pageNumber;
        private int _imageId;
        private Exception _exception;
        private bool disposedValue;

        /// <summary>
        /// contains an AreaResult for every defined area.
        /// </summary>
        private Dictionary<int, AreaResult> areaResults = new Dictionary<int, AreaResult>();

        /// <summary>
        /// Failed analysis: all collections are empty rather than null, there is no image
        /// processor, and the indexer has no areas.
        /// </summary>
        internal AnalyzeResult(Exception ex)
        {
            this.DocumentReferences = new ReadOnlyCollection<ColoredRectangle>(new List<ColoredRectangle>());
            this.AmbiguousBorderRectangles = new ReadOnlyCollection<ColoredRectangle>(new List<ColoredRectangle>());
            this.AreaResults = new ReadOnlyCollection<AreaResult>(new List<AreaResult>());
            this.Exception = ex;
        }

        internal AnalyzeResult(InterimResult result, IImageProcessor processor, SeparationTemplate separationTemplate)
        {
            this.ImageId = result.ImageId;
            this.imageProcessor = processor;
            this.Exception = result.Exception;

            // Needs imageProcessor and ImageId set first, because SetResult asks the processor for
            // the image size.
            this.SetResult(result.References, separationTemplate);
        }

        private void SetResult(IEnumerable<ColoredRectangle> coloredRectangles, SeparationTemplate separationTemplate)
        {
            // just for ensurance: some rectangles don't exist twice.
            var distinctRects = coloredRectangles.Distinct().ToList();

            // find all rectangles within the inner area rectangle. 
            var areaRect = separationTemplate.InnerRectangle;
            var defintlyInternalRects = distinctRects.Where(cr => areaRect.Rectangle.Contains(cr.FoundRectangle)).ToList();

            // the others are on the clearly outside or in the border rectangle.
            var possibleExternalRects = distinctRects.Except(defintlyInternalRects).ToList();

            var seperationZonesWithRectangles = new Dictionary<int, IList<ColoredRectangle>>();
            // One list per template area index 0..Count-1. Area keys are assumed to use this
            // range. The last index collects every non-border reference.
            for (int i = 0; i < separationTemplate.AreaRectangles.Count; i++)
            {
                seperationZonesWithRectangles.Add(i, new List<ColoredRectangle>());
            }
            // For every potential rectangle: see, if it is a border rectangle.
            // So it has to be in one of the defined AreaRectangles. Also it has to be near the border of the document.
            // If it is a border rectangle, save it for that area.
            var imageWidth = this.imageProcessor.GetWidth(this.ImageId);
            var imageHeight = this.imageProcessor.GetHeight(this.ImageId);
            var validRects = new List<ColoredRectangle>();
            foreach (var crect in possibleExternalRects)
            {
                var crl = crect.FoundRectangle;

                foreach (var area in separationTemplate.AreaRectangles)
                {
                    // A rectangle is assigned to the first area that accepts it, in template
                    // order, even if later areas would also accept it.
                    if (this.IsValidBorderRectangle(area, crl, separationTemplate, imageWidth, imageHeight))
                    {
                        seperationZonesWithRectangles[area.Area].Add(crect);
                        validRects.Add(crect);
                        break;
                    }
                }
            }
            possibleExternalRects = possibleExternalRects.Except(validRects).ToList();

            // not valid not ambiguous rectangles are ok
            // all ambiguous rectangles are invalid
            // acceptable are: rectangles that are only intersecting

            // not valid rectangles are either global or invalid rectangles. add them to the outer area later.
            var ambiguousRects = new List<ColoredRectangle>();
            // What is left is neither inside the inner rectangle nor a valid border marker. If any
            // area finds it ambiguous, it is not kept as a reference.
            foreach (var crect in possibleExternalRects)
            {
                var crl = crect.FoundRectangle;

                foreach (var area in separationTemplate.AreaRectangles)
                {
                    if (this.IsRectangleAmbiguous(area, crl, separationTemplate, imageWidth, imageHeight))
                    {
                        ambiguousRects.Add(crect);
                        break;
                    }
                }
            }

            // Rectangles that are neither valid nor ambiguous are treated like inner ones. They
            // become references and go to the last area.
            defintlyInternalRects.AddRange(possibleExternalRects.Except(ambiguousRects));

            var allReferences = new List<ColoredRectangle>(defintlyInternalRects);
            allReferences.AddRange(validRects);
            this.DocumentReferences = new ReadOnlyCollection<ColoredRectangle>(allReferences);

            // add rectangles that were not handled as valid border rectangles to the outer area.
            foreach (var invBor in defintlyInternalRects)
            {
                // Assumes the template has at least one area. With none, the index is -1 and the
                // dictionary lookup throws.
                seperationZonesWithRectangles[separationTemplate.AreaRectangles.Count - 1].Add(invBor);
            }

            // create AreaResults.
            var areaResultList = seperationZonesWithRectangles.Select(kvp => new AreaResult(kvp.Key, kvp.Value)).ToList();
            this.AreaResults = new ReadOnlyCollection<AreaResult>(areaResultList);
            foreach (var areaResult in areaResultList)
            {
                this.areaResults[areaResult.Area] = areaResult;
            }

            this.AmbiguousBorderRectangles = new ReadOnlyCollection<ColoredRectangle>(ambiguousRects);
        }

        private bool IsValidBorderRectangle(AreaRectangle areaRect, Rectangle currentRect, SeparationTemplate separationTemplate,
            int imageWidth, int imageHeight)
        {
            if (!areaRect.Rectangle.Contains(currentRect))
            {
                return false;
            }

            switch (areaRect.Location)
            {
                case 0: // top
                    if (currentRect.Width > currentRect.Height)
                    {
                        return false;
                    }

                    if (currentRect.Top > separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Bottom <= areaRect.Rectangle.Bottom)
                    {
                        return true;
                    }

                    break;
                case 1: // right
                    if (currentRect.Height > currentRect.Width)
                    {
                        return false;
                    }

                    if (currentRect.Right < imageWidth - separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Left <= areaRect.Rectangle.Left)
                    {
                        return true;
                    }

                    break;
                case 2: // bottom
                    if (currentRect.Width > currentRect.Height)
                    {
                        return false;
                    }

                    if (currentRect.Bottom < imageHeight - separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Top <= areaRect.Rectangle.Top)
                    {
                        return true;
                    }

                    break;
                case 3: // left
                    if (currentRect.Height > currentRect.Width)
                    {
                        return false;
                    }

                    if (currentRect.Left > separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Right <= areaRect.Rectangle.Right)
                    {
                        return true;
                    }

                    break;
                // Location 4 requires the rectangle to stay at least PermittedBorder away from
                // every page edge.
                case 4: // global
                    if (currentRect.Height > currentRect.Width)
                    {
                        return false;
                    }

                    if (currentRect.Left < separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Top < separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Bottom > imageHeight - separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Right > imageWidth - separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    return true;
            }

            // Reached only when the edge-depth test failed. The rectangle is still accepted if its
            // orientation matches the area's shape: wider than tall in a wide area, or taller than
            // wide in a tall area.
            if (currentRect.Width <= currentRect.Height || areaRect.Rectangle.Width >= areaRect.Rectangle.Height)
            {
                return currentRect.Height > currentRect.Width && areaRect.Rectangle.Height < areaRect.Rectangle.Width;
            }

            return true;
        }

        /// <summary>
        /// Same shape and edge tests as IsValidBorderRectangle, but only intersection with the area
        /// is required. For right and bottom the final comparison is reversed to &gt;=.
        /// </summary>
        private bool IsRectangleAmbiguous(AreaRectangle areaRect, Rectangle currentRect, SeparationTemplate separationTemplate,
            int imageWidth, int imageHeight)
        {
            if (!areaRect.Rectangle.IntersectsWith(currentRect))
            {
                return false;
            }

            switch (areaRect.Location)
            {
                case 0: // top
                    if (currentRect.Width > currentRect.Height)
                    {
                        return false;
                    }

                    if (currentRect.Top > separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Bottom <= areaRect.Rectangle.Bottom)
                    {
                        return true;
                    }

                    break;
                case 1: // right
                    if (currentRect.Height > currentRect.Width)
                    {
                        return false;
                    }

                    if (currentRect.Right < imageWidth - separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Left >= areaRect.Rectangle.Left)
                    {
                        return true;
                    }

                    break;
                case 2: // bottom
                    if (currentRect.Width > currentRect.Height)
                    {
                        return false;
                    }

                    if (currentRect.Bottom < imageHeight - separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Top >= areaRect.Rectangle.Top)
                    {
                        return true;
                    }

                    break;
                case 3: // left
                    if (currentRect.Height > currentRect.Width)
                    {
                        return false;
                    }

                    if (currentRect.Left > separationTemplate.PermittedBorder)
                    {
                        return false;
                    }

                    if (currentRect.Right <= areaRect.Rectangle.Right)
                    {
                        return true;
                    }

                    break;
                // Location 4 is never ambiguous.
                case 4:
                    break;
            }

            return false;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has document references.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has document references; otherwise, <c>false</c>.
        /// </value>
        public bool HasDocumentReferences => this.DocumentReferences.Count > 0;

        /// <summary>
        /// Gets the document references.
        /// </summary>
        /// <value>
        /// The document references.
        /// </value>
        public ReadOnlyCollection<ColoredRectangle> DocumentReferences
        {
            get => this._documentReferences;
            internal set => this._documentReferences = value;
        }

        /// <summary>
        /// Gets the area results.
        /// </summary>
        /// <value>
        /// The area results.
        /// </value>
        public ReadOnlyCollection<AreaResult> AreaResults
        {
            get => this._areaResults;
            internal set => this._areaResults = value;
        }

        /// <summary>
        /// Gets a valie indicating whether sorting colors were found in this analyze result.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has color; otherwise, <c>false</c>.
        /// </value>
        public bool HasColor => this.AreaResults.Any(item => item.ColoredRectangles.Count > 0);

        /// <summary>
        /// Gets the AmbiguousBorderRectangles list.
        /// </summary>
        /// <value>
        /// The AmbiguousBorderRectangles list
        /// </value>
        public ReadOnlyCollection<ColoredRectangle> AmbiguousBorderRectangles
        {
            get => this._ambiguousBorderRectangles;
            internal set => this._ambiguousBorderRectangles = value;
        }

        /// <summary>
        /// Gets the bitmap of the analyzed image.
        /// </summary>
        /// <returns>The bitmap.</returns>
        public Bitmap GetImage()
        {
            return this.imageProcessor.GetBitmap(this.ImageId);
        }

        /// <summary>
        /// The page number
        /// </summary>
        public int PageNumber
        {
            get => this._pageNumber;
            set => this._pageNumber = value;
        }

        /// <summary>
        /// Gets the image identifier.
        /// </summary>
        /// <value>
        /// The image identifier.
        /// </value>
        public int ImageId
        {
            get => this._imageId;
            internal set => this._imageId = value;
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception
        {
            get => this._exception;
            internal set => this._exception = value;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has exception.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has exception; otherwise, <c>false</c>.
        /// </value>
        public bool IsFaulted
        {
            get => this.Exception != null;
        }

        /// <summary>
        /// Gets the <see cref="AreaResult"/> with the specified area.
        /// </summary>
        /// <value>
        /// The <see cref="AreaResult"/>.
        /// </value>
        /// <param name="area">The area.</param>
        /// <returns>AreaResults which were identified.</returns>
        public AreaResult this[int area]
        {
            // Throws KeyNotFoundException for an area with no result, which includes every area of
            // a faulted result.
            get => this.areaResults[area];
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                // Releases the crop images of every listed rectangle, then the page image. A
                // rectangle listed both as a reference and in an area is released twice. Nothing
                // is released from the finalizer.
                if (disposing && this.imageProcessor != null)
                {
                    foreach (var docRef in this.DocumentReferences)
                    {
                        this.imageProcessor.ReleaseImage(docRef.CleanedImageId);
                        this.imageProcessor.ReleaseImage(docRef.OCRableImageId);
                    }

                    foreach (var areaRes in this.AreaResults)
                    {
                        foreach (var coloredRect in areaRes.ColoredRectangles)
                        {
                            this.imageProcessor.ReleaseImage(coloredRect.CleanedImageId);
                            this.imageProcessor.ReleaseImage(coloredRect.OCRableImageId);
                        }
                    }

                    foreach (var ambRect in this.AmbiguousBorderRectangles)
                    {
                        this.imageProcessor.ReleaseImage(ambRect.CleanedImageId);
                        this.imageProcessor.ReleaseImage(ambRect.OCRableImageId);
                    }

                    this.imageProcessor.ReleaseImage(this.ImageId);
                }

                // Cleared even when nothing was released, so GetImage after Dispose asks for image
                // id 0.
                this.ImageId = 0;
                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Finalizes an instance of the <see cref="AnalyzeResult"/> class.
        /// </summary>
        ~AnalyzeResult()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(false);
        }

        /// <summary>
        /// Releases the images held by this result.
        /// </summary>
        /// <seealso cref="IDisposable" />
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Returns an enumerator that iterates through the collection.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.Collections.Generic.IEnumerator`1"></see> that can be used to iterate through the collection.
        /// </returns>
        public IEnumerator<AreaResult> GetEnumerator()
        {
            // Enumerates in dictionary order, which is not guaranteed to follow the area index.
            return this.areaResults.Values.GetEnumerator();
        }

        /// <summary>
        /// A logging utility.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
