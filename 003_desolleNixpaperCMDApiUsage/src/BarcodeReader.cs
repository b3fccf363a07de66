namespace de.solleNix.paperCMD.Api.Usage
{
    using System.Drawing;
    using GdPicture14;
    using NLog;
    using de.solleNix.paperCMD.Api.Usage.Setting;
    using de.solleNix.paperCMD.Api.Usage.Validation;
    using de.solleNix.paperCMD.Common;
    using de.solleNix.paperCMD.IO;

    /// <summary>
    /// Has no state and no members beyond the parameterless constructor.
    /// </summary>
    public class BarcodeReader
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeReader"/> class.
        /// </summary>
        public BarcodeReader()
        {
        }
    }

    /// <summary>
    /// Contains barcode value, area and rectangle.
    /// </summary>
    public class BarcodeRectangle
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every field is readonly and set only in the constructor, so an instance never changes
        /// once built.
        /// </summary>
        private readonly string value;
        /// <summary>
        /// BarcodeResult groups barcodes by this number and uses it as the key for validators and
        /// recognition settings.
        /// </summary>
        private readonly int area;
        /// <summary>
        /// Rectangle is a struct, so the bounds are held by value and the caller's copy cannot
        /// change them.
        /// </summary>
        private readonly System.Drawing.Rectangle rectangle;

            /// <summary>
        /// Value of the barcode.
        /// </summary>
        public string Value
            {
            get
            {
                return this.value;
            }
        }

        /// <summary>
        /// Area in which the barcode was found.
        /// </summary>
        public int Area
        {
            get
            {
                return this.area;
            }
        }


        /// <summary>
        /// Rectangle in which the barcode was found.
        /// </summary>
        public System.Drawing.Rectangle FoundRectangle
        {
            get
            {
                return this.rectangle;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeRectangle"/> class.
        /// </summary>
        /// <param name="value">Value of the barcode.</param>
        /// <param name="area">Area the barcode was found.</param>
        /// <param name="rectangle">Rectangle in which the barcode was found.</param>
        public BarcodeRectangle(string value, int area, System.Drawing.Rectangle rectangle)
        {
            this.value = value;
            this.area = area;
            this.rectangle = rectangle;
        }
    }
}
