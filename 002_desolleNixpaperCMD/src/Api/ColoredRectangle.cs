using System;
using System.Drawing;

namespace de.solleNix.paperCMD.Api
{
    using NLog;
    using System;
    using System.Drawing;

    /// <summary>
    /// A class that comprehends all values of a found color marker.
    /// </summary>
    public sealed class ColoredRectangle
    {
        /// <summary>
        /// Starts as an empty string rather than null, so readers do not need a null check before
        /// OCR runs.
        /// </summary>
        private string ocrResult = string.Empty;
        private bool isEmpty;
        private int cleanedImageId;
        private int ocrableImageId;
        private readonly int colIdx;
        private readonly Color color;
        private readonly Rectangle rectangle;

        /// <summary>
        /// Gets a value indicating whether the Image withing this rectangle is considered empty or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is empty; otherwise, <c>false</c>.
        /// </value>
        public bool IsEmpty
        {
            get => this.isEmpty;
            set => this.isEmpty = value;
        }

        /// <summary>
        /// Gets the result of the ocr execution if executed.
        /// </summary>
        /// <value>
        /// The result of the OCR execution.
        /// </value>
        public string OcrResult
        {
            get => this.ocrResult;
            set => this.ocrResult = value;
        }
   
        /// <summary>
        /// Gets the cleaned image identifier (used as a work image) for this rectangle.
        /// </summary>
        /// <value>
        /// The cleaned image.
        /// </value>
        public int CleanedImageId
        {
            get => this.cleanedImageId;
            internal set => this.cleanedImageId = value;
        }

        /// <summary>
        /// Mostly used for OCR work image ids.
        /// </summary>
        /// <value>
        /// The cleaned image identifier.
        /// </value>
        public int OCRableImageId
        {
            get => this.ocrableImageId;
            set => this.ocrableImageId = value;
        }

        /// <summary>
        /// Gets the found color index.
        /// </summary>
        /// <value>
        /// The found color index.
        /// </value>
        public int FoundColorIndex => this.colIdx;

        /// <summary>
        /// Gets the found color.
        /// </summary>
        /// <value>
        /// The color of the found.
        /// </value>
        public Color FoundColor => this.color;
  
        /// <summary>
        /// Gets the found rectangle.
        /// </summary>
        /// <value>
        /// The found rectangle.
        /// </value>
        public Rectangle FoundRectangle => this.rectangle; 

        /// <summary>
        /// Cannot be constructed outside the API.
        /// </summary>
        internal ColoredRectangle()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColoredRectangle"/> class.
        /// </summary>
        /// <param name="rectangle">The rectangle.</param>
        /// <param name="color">The color.</param>
        /// <param name="colorIndex">Index of the color.</param>
        internal ColoredRectangle(Rectangle rectangle, Color color, int colorIndex)
        {
            this.rectangle = rectangle;
            this.color = color;
            this.colIdx = colorIndex;
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            ColoredRectangle col_rect_to_compare = obj as ColoredRectangle;
            if (col_rect_to_compare == null)
            {
                return false;
            }

            return ((this.FoundRectangle == col_rect_to_compare.FoundRectangle) &&
                ((this.FoundColorIndex == col_rect_to_compare.FoundColorIndex)));
        }
        
        /// <summary>
        /// Returns a hash code for this instance.
        /// </summary>
        /// <returns>
        /// A hash code for this instance, suitable for use in hashing algorithms and data structures like a hash table.
        /// </returns>
        public override int GetHashCode()
        {
            // Combines rectangle and color index in the same fields that Equals compares, so equal
            // instances hash the same. Overflow wraps, since the code is unchecked by default.
            int hash = 13;
            hash = (hash * 7) + this.FoundRectangle.GetHashCode();
            hash = (hash * 7) + this.FoundColorIndex.GetHashCode();

            return hash;
        }

        /// <summary>
        /// A logging utility.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
