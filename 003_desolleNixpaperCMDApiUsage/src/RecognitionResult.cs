/*
 * Holds the inputs that RecognitionResultValidator checks for one page: the OCR results and the
 * barcode rectangles. MyPageResult.Validate assigns fresh lists to both before each check.
 */
using System.Collections.Generic;

namespace de.solleNix.paperCMD.Api.Usage
{
    public class RecognitionResult
    {
        /// <summary>
        /// Starts as an empty list, so readers see no results rather than null before Validate
        /// runs.
        /// </summary>
        private List<OCRResult> _oCRResults = new List<OCRResult>();
        public List<OCRResult> OCRResults
        {
            get
            {
                return _oCRResults;
            }

            set
            {
                _oCRResults = value;
            }
        }

        private List<BarcodeRectangle> _barcodeRectangles = new List<BarcodeRectangle>();
        public List<BarcodeRectangle> BarcodeRectangles
        {
            get
            {
                return _barcodeRectangles;
            }

            // The setter replaces the whole list; Validate hands in the list returned by
            // ValidBarcodeRectanglesInArea for the page's area.
            set
            {
                _barcodeRectangles = value;
            }
        }
    }
}
