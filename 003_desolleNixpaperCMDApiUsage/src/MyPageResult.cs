/*
 * Holds everything gathered for one scanned page: the analysis and barcode results given at
 * construction, OCR results added later, the cleaned image id, the splitting flags and the filings
 * assigned. Validate passes the barcodes in the page's area and the OCR results to a
 * RecognitionResultValidator. On failure it reassigns the page to the validator's failure filing
 * under the same splitter index. Dispose releases the cleaned image and both images of each OCR
 * rectangle through the shared imaging instance, and disposes the analysis result.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using GdPicture14;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace de.solleNix.paperCMD.Api.Usage
{
    public class MyPageResult : IDisposable
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private int _pageNumber;
        private bool _isSplittedByColor;
        /// <summary>
        /// Stays -1 until the internal setter assigns an area; Validate passes it as it is to
        /// ValidBarcodeRectanglesInArea.
        /// </summary>
        private int _area = -1;
        private bool _isSplittedByBarcode;
        private bool _isFirstPage;
        private SplitterIndexToFilings _assignedSplitterIndexToFilings = new SplitterIndexToFilings();

        private readonly AnalyzeResult _analyzeResult;
        private readonly BarcodeResult _barcodeResult;
        /// <summary>
        /// Filled again on each call to Validate, which replaces both of its lists.
        /// </summary>
        private readonly RecognitionResult _recognitionResult = new RecognitionResult();
        /// <summary>
        /// Passed to the validator together with the recognition result. MyFilingDocument.Export
        /// later reads the reference and barcode values from it.
        /// </summary>
        private ValidationResult _validationResult = new ValidationResult();
        private readonly List<OCRResult> ocrResults = new List<OCRResult>();
        private readonly GdPictureImaging gdp;
        private bool disposedValue;

        public MyPageResult(AnalyzeResult analyzeResult, BarcodeResult barcodeResult, GdPictureImaging gdPicture)
        {
            _analyzeResult = analyzeResult;
            _barcodeResult = barcodeResult;
            gdp = gdPicture;
        }

        public int PageNumber
        {
            get
            {
                return _pageNumber;
            }

            set
            {
                _pageNumber = value;
            }
        }

        public bool IsSplittedByColor
        {
            get
            {
                return _isSplittedByColor;
            }

            internal set
            {
                _isSplittedByColor = value;
            }
        }

        public int Area
        {
            get
            {
                return _area;
            }

            internal set
            {
                _area = value;
            }
        }

        public SplitterIndexToFilings AssignedSplitterIndexToFilings
        {
            get
            {
                return _assignedSplitterIndexToFilings;
            }

            internal set
            {
                _assignedSplitterIndexToFilings = value;
            }
        }

        public bool IsFirstPage
        {
            get
            {
                return _isFirstPage;
            }

            internal set
            {
                _isFirstPage = value;
            }
        }

        public AnalyzeResult AnalyzeResult
        {
            get
            {
                return _analyzeResult;
            }
        }

        public BarcodeResult BarcodeResult
        {
            get
            {
                return _barcodeResult;
            }
        }

        public RecognitionResult RecognitionResult
        {
            get
            {
                return _recognitionResult;
            }
        }

        /// <summary>
        /// Zero until set; Dispose passes it to ReleaseGdPictureImage either way.
        /// </summary>
        private int cleanedPageImageId = default;

        public int CleanedPageImageId
        {
            get
            {
                return cleanedPageImageId;
            }

            internal set
            {
                cleanedPageImageId = value;
            }
        }

        public bool IsSplittedByBarcode
        {
            get
            {
                return _isSplittedByBarcode;
            }

            internal set
            {
                _isSplittedByBarcode = value;
            }
        }

        public ValidationResult ValidationResult
        {
            get
            {
                return _validationResult;
            }

            set
            {
                _validationResult = value;
            }
        }

        /// <summary>
        /// Wraps the live list without copying it. When no result has been added, it returns a
        /// single placeholder with a null rectangle and empty text, so callers always get at least
        /// one entry.
        /// </summary>
        public ReadOnlyCollection<OCRResult> OCRResults
        {
            get
            {
                if(ocrResults.Count >0)
                {
                    return new ReadOnlyCollection<OCRResult>(ocrResults);
                }
                else
                {
                    return new ReadOnlyCollection<OCRResult>(new List<OCRResult>() { new OCRResult(null, "") });
                }
            }
        }

        internal void AddOcrResult(OCRResult result)
        {
            ocrResults.Add(result);
        }

        public bool Validate(RecognitionResultValidator recognitionResultValidator)
        {
            RecognitionResult.BarcodeRectangles = BarcodeResult.ValidBarcodeRectanglesInArea(Area);
            // Copies the results into a new list, so the validator cannot change ocrResults
            // through it. An empty page yields the placeholder entry.
            RecognitionResult.OCRResults = new List<OCRResult>(OCRResults);
            if (recognitionResultValidator.Validate(RecognitionResult, ValidationResult))
            {
                return true;
            }

            // Keeps the splitter index but replaces every assigned filing with the validator's
            // failure filing only. It builds a new object and does not change the old one.
            SplitterIndexToFilings filings = new SplitterIndexToFilings
            {
                SplitterIndex = AssignedSplitterIndexToFilings.SplitterIndex
            };
            filings.Filings.Add(recognitionResultValidator.FailureFiling);
            AssignedSplitterIndexToFilings = filings;
            return false;
        }

        #region IDisposable Support

        private void Dispose(bool disposing)
        {
            if(!disposedValue)
            {
                if(disposing)
                {
                    gdp.ReleaseGdPictureImage(CleanedPageImageId);

                    for (int i = 0; i < ocrResults.Count; i++)
                    {
                        // Entries added through AddOcrResult need a non-null ColoredRectangle
                        // here. The placeholder from OCRResults is never stored in the list, so it
                        // is never reached.
                        gdp.ReleaseGdPictureImage(ocrResults[i].ColoredRectangle.CleanedImageId);
                        gdp.ReleaseGdPictureImage(ocrResults[i].ColoredRectangle.OCRableImageId);
                        ocrResults[i] = null;
                    }
                    // AnalyzeResult is disposed only on the Dispose path; the finalizer path
                    // releases nothing.
                    AnalyzeResult.Dispose();
                    ocrResults.Clear();
                }
                disposedValue = true;
            }
        }

        ~MyPageResult()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support
    }
}
