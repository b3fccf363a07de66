/*
 * Keeps only the barcodes whose found rectangle has the configured width and height within their
 * tolerances. The surviving list replaces recognitionResult.BarcodeRectangles, and the first
 * survivor's value is written as the valid barcode.
 */
using de.solleNix.paperCMD.Api.Usage.Setting;
using NLog;
using System.Drawing;
using System.Linq;

namespace de.solleNix.paperCMD.Api.Usage.Validation
{
    public class GeometryBarcodeValidator : IValidator
    {
        #region Private Fields

        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly int width;

        private readonly int widthTolerance;

        private readonly int height;

        private readonly int heightTolerance;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// The four numbers are copied once, so later edits to the setting do not affect this
        /// validator. The setting must not be null.
        /// </summary>
        public GeometryBarcodeValidator(IBCGeometryValidationSetting setting)
        {
            width = setting.Width;
            height = setting.Height;
            widthTolerance = setting.WidthTolerance;
            heightTolerance = setting.HeightTolerance;
        }

        #endregion Public Constructors

        #region Public Methods

        public bool Validate(RecognitionResult recognitionResult, ValidationResult validationResult)
        {
            // The caller's result is narrowed in place: rejected rectangles are gone from
            // BarcodeRectangles after this call, whatever the return value.
            recognitionResult.BarcodeRectangles = recognitionResult.BarcodeRectangles.Where(br => IsValid(br)).ToList();
            if (recognitionResult.BarcodeRectangles.Count == 0)
            {
                return false;
            }

            // When several rectangles pass, the first one in list order supplies the value.
            validationResult.BarcodeValue = recognitionResult.BarcodeRectangles[0].Value;
            validationResult.IsBarcodeValid = true;

            return true;
        }
        #endregion

        private bool IsValid(BarcodeRectangle barcodeRectangle)
        {
            Rectangle rect = barcodeRectangle.FoundRectangle;
            // The equality test is already covered by the range, which is inclusive at both ends.
            // For example, with a width of 100 and a tolerance of 3, widths 97 and 103 pass and
            // 104 fails, and the height must pass in the same way.
            bool result = (rect.Width == width || (rect.Width <= width + widthTolerance && rect.Width >= width - widthTolerance))
                && (rect.Height == height || (rect.Height <= height + heightTolerance && rect.Height >= height - heightTolerance));

            // One Info entry is logged for every rectangle checked.
            logger.Info($"BC Geometry Validator IsValid={result}");
            return result;
        }
    }
}
