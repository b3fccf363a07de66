using de.solleNix.paperCMD.Api.Usage.Setting;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// OCR and barcode reading on images that are looked up by integer identifier.
    /// </summary>
    public interface IImageProcessorPlus
    {
        /// <summary>
        /// Performs OCR on the specified region of the specified image.
        /// </summary>
        /// <param name="imageID">image identifier</param>
        /// <param name="secondRound">True: with at least Char Confidence 50%.</param>
        string DoOcr(int imageID, int left, int top, int right, int bottom, IOCRSetting ocrSetting, bool secondRound = false);

        /// <summary>
        /// Performs OCR on the specified region of the specified image.
        /// </summary>
        /// <param name="imageID">ImageWrapper identifier</param>
        string DoOcr(int imageID, Rectangle rectangle, IOCRSetting ocrSetting);

    /// <summary>
    /// Returns the barcodes found on the image, reading with every given barcode recognition
    /// setting.
    /// </summary>
    IEnumerable<BarcodeRectangle> Read(int imageId, List<BCRSetting> barcodeRecognitionSettings);
    }
}
