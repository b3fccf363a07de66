/*
 * Holds the expected barcode width and height, each with a tolerance; the defaults are 100 with a
 * tolerance of 3. GeometryBarcodeValidator copies these four numbers and accepts a rectangle when
 * each side lies within target ± tolerance. RecognitionValidator starts at Geometry, which is the
 * value BarcodeValidatorFactory switches on to build that validator.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class BCGeometryValidationSetting : IBCGeometryValidationSetting, IValidationSetting
    {
        #region Private Fields
        private RecognitionValidatorType recognitionValidator = RecognitionValidatorType.Geometry;

        int width = 100;

        int widthTolerance = 3;

        int height = 100;

        int heightTolerance = 3;
        #endregion Private Fields

        #region Public Constructors

        public BCGeometryValidationSetting()
        {
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// BarcodeValidatorFactory chooses the validator class from this value alone, so changing
        /// it changes which validator is built from this object.
        /// </summary>
        public RecognitionValidatorType RecognitionValidator { get => recognitionValidator; set => recognitionValidator = value; }

        public int Width { get => width; set => width = value; }

        public int WidthTolerance { get => widthTolerance; set => widthTolerance = value; }

        public int Height { get => height; set => height = value; }

        public int HeightTolerance { get => heightTolerance; set => heightTolerance = value; }

        #endregion Public Properties
    }
}
