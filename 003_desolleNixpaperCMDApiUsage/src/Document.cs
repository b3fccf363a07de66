/*
 * Turns a run of analyzed scan pages into one output per configured filing, then OCRs, signs and
 * exports those outputs. The caller adds pages with AddPage, then runs OcrDocument, SignDocument
 * and ExportFilings, in that order, and finally calls Dispose. A page's image id and page number
 * go to every MyFilingDocument as the page is added. OcrDocument builds one image-only parent PDF
 * from all pages, then makes one OCR'd copy per distinct OCR language setting and hands the whole
 * list to each filing document. The shared firstPageShouldBeDeleted flag is set from barcode
 * results. When it is set and the document has just that one page, OCR, signing and export are
 * skipped.
 */
namespace de.solleNix.paperCMD.Api.Usage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using GdPicture14;
    using NLog;
    using de.solleNix.paperCMD.Api.Usage.Setting;
    using de.solleNix.paperCMD.Common;
    using de.solleNix.paperCMD.IO;

    /// <summary>
    /// The Document class represents a document in the OCR process. It is a collection of PageResults.
    /// </summary>
    public class Document : IDocument
    {
        /// <summary>
        /// Becomes true once any added page's barcode result asks for deletion in that page's area.
        /// From then on the first page is left out of the parent PDF, and the first remaining page
        /// is used as the OCR reference image.
        /// </summary>
        private bool firstPageShouldBeDeleted = false;
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Gets or sets the base naming setting that specifies how to name this document.
        /// </summary>
        public IList<IBaseNamingSetting> BaseNamingSettings
        {
            get
            {
                return this.baseNamingSettings;
            }

            set
            {
                this.baseNamingSettings = value;
            }
        }

        /// <summary>
        /// Gets or sets the AssignedSplitterIndexToFilings that specifies how to copy this document.
        /// </summary>
        public SplitterIndexToFilings AssignedSplitterIndexToFilings
        {
            get
            {
                return this.splitterIndexToFilings;
            }

            set
            {
                this.splitterIndexToFilings = value;
            }
        }

        /// <summary>
        /// Gets the date this processing job started. It remains the same for each document in the same processing job.
        /// </summary>
        public DateTime ProcessingDate
        {
            get
            {
                return this.processingDate;
            }
        }

        /// <summary>
        /// Gets the datetime this processing job started. It remains the same for each document in the same processing job.
        /// </summary>
        public DateTime ProcessingTime => this.processingTime;

        /// <summary>
        ///  Gets the format setting specifying whether the filename is converted to upper-/lowercase.
        /// </summary>
        public IFormatSetting FormatSetting => this.formatSetting;

        /// <summary>
        /// Holds one entry per filing, in the same order as AssignedSplitterIndexToFilings.Filings.
        /// Every page, OCR result, signing call and export is passed on to each entry.
        /// </summary>
        private readonly List<MyFilingDocument> filingDocuments = new List<MyFilingDocument>();

        /// <summary>
        /// Both timestamps are taken once, when the object is constructed, and passed to every
        /// filing document, so all outputs of this document carry the same date and time.
        /// </summary>
        private readonly DateTime processingDate = DateTime.Now.Date;

        private readonly DateTime processingTime = DateTime.Now;


        private IFormatSetting formatSetting = new FormatSetting();

        /// <summary>
        /// Pages in the order AddPage received them. Index 0 is treated as the first page
        /// everywhere, in CreateParentPdf, OcrDocument and ExportFilings.
        /// </summary>
        private readonly List<MyPageResult> pages = new List<MyPageResult>();

        /// <summary>
        /// Used with Distinct so that filings the comparer treats as equal share a single OCR run.
        /// </summary>
        private readonly FilingOcrEqualityComparer ocrComparer = new FilingOcrEqualityComparer();

        /// <summary>
        /// Initializes a new instance of the <see cref="Document"/> class.
        /// </summary>
        /// <param name="splitterIndexToFilings">Specifies how to copy this Document class.</param>
        /// <param name="gdPicture">The instance of the gdPicture class to work with.</param>
        /// <param name="retryFolder">Remote retry folder.</param>
        /// <param name="localRetryFolder">Local retry folder.</param>
        /// <param name="settingNameForRetryItem">Setting Name</param>
        public Document(SplitterIndexToFilings splitterIndexToFilings, GdPictureImaging gdPicture, string retryFolder, string localRetryFolder, string settingNameForRetryItem)
        {
            // Created before anything else, because OcrDocument blocks on this event and the
            // OcrPagesDone handler sets it.
            this.m_OCRCompletedEvent[0] = new ManualResetEvent(false);
            this.gdp = gdPicture;
            this.AssignedSplitterIndexToFilings = splitterIndexToFilings;
            // Filings are read once, at construction. Assigning AssignedSplitterIndexToFilings
            // later does not add or remove filing documents.
            foreach (IFiling filing in this.AssignedSplitterIndexToFilings.Filings)
            {
                this.filingDocuments.Add(new MyFilingDocument(filing, this.gdp, retryFolder, localRetryFolder, this.ProcessingDate, processingTime, settingNameForRetryItem));
            }
            logger.Debug($"filingDocuments.Count = {filingDocuments.Count}");

            // OCR dictionaries are looked up in a "Dictionaries" folder next to the executing
            // assembly, not in the working directory.
            var dllPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            this.dictionaryLocation = Path.Combine(dllPath, "Dictionaries");
        }

        /// <summary>
        /// Returns how many pages this document hold.
        /// </summary>
        public int PageCount
        {
            get
            {
                return this.pages.Count;
            }
        }

        /// <summary>
        /// Return true if at least one filing needs ocr.
        /// </summary>
        public bool NeedsOcr
        {
            get
            {
                // Evaluated on each access against the current filings. One filing that needs OCR
                // is enough for true, and NeedsTopDown and NeedsSigning follow the same rule.
                return this.AssignedSplitterIndexToFilings.Filings.Any(f => f.FilingSetting.NeedsOcr);
            }
        }

        /// <summary>
        /// Return true if at least one filing needs Top-Down conversion.
        /// </summary>
        public bool NeedsTopDown
        {
            get
            {
                return this.AssignedSplitterIndexToFilings.Filings.Any(f => f.FilingSetting.NeedsTopDown);
            }
        }

        /// <summary>
        /// Return true if at least one filing needs signing.
        /// </summary>
        public bool NeedsSigning
        {
            get
            {
                return this.AssignedSplitterIndexToFilings.Filings.Any(f => f.FilingSetting.NeedsSigning);
            }
        }

        /// <summary>
        /// Gets a list of the pages in this document.
        /// </summary>
        public IReadOnlyCollection<MyPageResult> Pages
        {
            get
            {
                // Wraps the live list rather than copying it, so pages added later show up in a
                // wrapper that was obtained earlier.
                return new ReadOnlyCollection<MyPageResult>(this.pages);
            }
        }

        /// <summary>
        /// Gets the document reference value 'Belegreferenz-Nr'.
        /// </summary>
        public string DocumentReferenceValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the barcode value 'Barcode-Nr'.
        /// </summary>
        public string BarcodeValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Adds the pageResult to this Document.
        /// </summary>
        /// <param name="pageResult">PageResult.</param>
        public void AddPage(MyPageResult pageResult)
        {
            // The flag is only ever set, never cleared. A later page without the request does not
            // undo an earlier one.
            if (pageResult.BarcodeResult.ShouldPageBeDeletedInArea(pageResult.Area))
            {
                this.firstPageShouldBeDeleted = true;
            }

            // Only a page marked as first sets the reference and barcode values. If several pages
            // are marked, the last one added wins.
            if (pageResult.IsFirstPage)
            {

                this.DocumentReferenceValue = pageResult.ValidationResult.DocumentReferenceValue;
                this.BarcodeValue = pageResult.ValidationResult.BarcodeValue;
            }

            this.pages.Add(pageResult);

            // The filing documents get the analyzed image id, not the cleaned one, and the page
            // number is stored alongside it for each filing.
            int id = pageResult.AnalyzeResult.ImageId;
            foreach (var d in this.filingDocuments)
            {
                if (pageResult.BarcodeResult.ShouldPageBeDeletedInArea(pageResult.Area))
                {
                    d.FirstPageShouldBeDeleted = true;
                }

                d.AddImage(id);
                d.PageNumbers.Add(pageResult.PageNumber);
            }
        }

        /// <summary>
        /// Builds the image-only PDF that all OCR copies start from. The caller owns the result and
        /// must close and dispose it.
        /// </summary>
        private GdPicturePDF CreateParentPdf()
        {
            var pdf = new GdPicturePDF();
            // A failure here is only logged, and the method goes on with whatever state the PDF is
            // in.
            if (pdf.NewPDF(PdfConformance.PDF) != GdPictureStatus.OK)
            {
                logger.Error("NewPDF with PdfConformance: {0} failed with Status: {1}", PdfConformance.PDF, pdf.GetStat());
            }

            // Color compression follows the first filing whose file type is neither Pdf nor None.
            // If there is no such filing, Zip is used, which maps to Flate.
            var f = this.AssignedSplitterIndexToFilings.Filings.FirstOrDefault(filing => filing.FileHandling.FileType != FileType.Pdf && filing.FileHandling.FileType != FileType.None);
            var compression = FileCompression.Zip;
            if (f != null)
            {
                compression = f.FileHandling.FileCompression;
            }

            pdf.EnableCompression(true);
            pdf.SetCompressionForColorImage(compression.ToPdfCompression());
            // Bitonal images always use CCITT G4, whatever the filing asks for.
            pdf.SetCompressionForBitonalImage(PdfCompression.PdfCompressionCCITT4);

            // Short-circuit order matters here. When the first page is to be deleted, nothing is
            // added for it. Otherwise the cleaned image is tried first, and the analyzed image is
            // tried only if that fails. Diagnostics are logged only when both fail.
            if (!this.firstPageShouldBeDeleted
                && pdf.AddImageFromGdPictureImage(this.pages[0].CleanedPageImageId, PdfAdvancedImageCompression.PdfAdvancedImageCompressionNone) != GdPictureStatus.OK
                && pdf.AddImageFromGdPictureImage(this.pages[0].AnalyzeResult.ImageId, PdfAdvancedImageCompression.PdfAdvancedImageCompressionNone) != GdPictureStatus.OK)
            {
                logger.Fatal("Releasing id {0} leads to {1}", this.pages[0].CleanedPageImageId, this.gdp.ReleaseGdPictureImage(this.pages[0].CleanedPageImageId));
                logger.Error("AddImageFromGdPictureImage pages:{0} CleanedPageImageId: {1} Status: {2} ID: {3}", this.pages.Count, this.pages[0].CleanedPageImageId, pdf.GetStat(), this.pages[0].AnalyzeResult.ImageId);
                logger.Error("Pagenumber: {0}", this.pages[0].PageNumber);
                if (this.pages[0].AnalyzeResult.Exception != null)
                {
                    logger.Fatal(this.pages[0].AnalyzeResult.Exception);
                }
            }

            // The remaining pages always use their analyzed image, never the cleaned one, and a
            // failed page is logged and skipped rather than stopping the loop.
            for (int i = 1; i < this.pages.Count; i++)
            {
                if (pdf.AddImageFromGdPictureImage(this.pages[i].AnalyzeResult.ImageId, PdfAdvancedImageCompression.PdfAdvancedImageCompressionNone) != GdPictureStatus.OK)
                {
                    logger.Error("AddImageFromGdPictureImage pages:{0} AnalyzeResult.ImageId: {1} Status: {2}", this.pages.Count,  this.pages[i].AnalyzeResult.ImageId, pdf.GetStat());
                    logger.Error("Pagenumber: {0}", this.pages[i].PageNumber);
                }
            }

            return pdf;
        }

        /// <summary>
        /// Ocrs this document.
        /// </summary>
        public void OcrDocument()
        {
            // With a single page marked for deletion the output would be empty, so nothing is
            // built.
            if (this.firstPageShouldBeDeleted && this.PageCount == 1)
            {
                logger.Info("Skip ocr because the only page should be deleted.");
                return;
            }

            // The list starts with the parent PDF under OCRLanguage.None, so each filing document
            // also gets the version without OCR.
            List<OcredDocument> ocredDocuments = null;
            GdPicturePDF parentPdf = null;
            try
            {
                parentPdf = this.CreateParentPdf();
                ocredDocuments = new List<OcredDocument>() { new OcredDocument(OCRLanguage.None, parentPdf) };
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw;
            }

            // The parent PDF is saved once to memory and reloaded from there for each language, so
            // every OCR run starts from the same untouched pages.
            var readableStream = new MemoryStream();
            var currentOcredPdf = new GdPicturePDF();
            // subscribe to the OcrPagesDone event
            currentOcredPdf.OcrPagesDone += this.CurrentOcredPdf_OcrPagesDone;
            try
            {
                if (parentPdf.SaveToStream(readableStream) != GdPictureStatus.OK)
                {
                    logger.Error("Save to memory resulted in: {0}", parentPdf.GetStat());
                }

                // Index of the page that ends up as page 1 of the parent PDF. For example, when
                // page 0 is skipped, pages[1] becomes PDF page 1, so pos is 1.
                int pos = 0;
                if (this.firstPageShouldBeDeleted)
                {
                    pos = 1;
                }

                int imageId = this.pages[pos].AnalyzeResult.ImageId;
                float hr = 0;

                // Resolution of the reference image, passed to OcrPages as the resolution to OCR
                // at.
                hr = this.gdp.GetHorizontalResolution(imageId);

                //// SelectPage expects 1-based page numbers
                parentPdf.SelectPage(1);
                // Name of the image resource on PDF page 1. It is read before any OCR, so that
                // this image can be swapped out in each copy later.
                string pageImageResolutionName = parentPdf.GetPageImageResName(0);

                // Only filings that need OCR count, and filings the comparer sees as equal share
                // one run.
                foreach (IFiling f in this.AssignedSplitterIndexToFilings.Filings.Where(f => f.FilingSetting.NeedsOcr).Distinct(this.ocrComparer))
                {
                    // The stream is rewound because the previous load left its position at the
                    // end.
                    readableStream.Position = 0;
                    currentOcredPdf.LoadFromStream(readableStream, false);
                    currentOcredPdf.EnableCompression(true);
                    currentOcredPdf.SetCompressionForColorImage(f.FileHandling.FileCompression.ToPdfCompression());
                    currentOcredPdf.SetCompressionForBitonalImage(PdfCompression.PdfCompressionCCITT4);

                    // Every page is OCR'd. Completion is signalled by the OcrPagesDone event,
                    // which is waited for next.
                    GdPictureStatus res = currentOcredPdf.OcrPages("*", 0, OCRLanguageToStringConverter.Convert(f.FilingSetting.OCRLanguage), this.dictionaryLocation, "", hr);

                    // https://www.gdpicture.com/developers/blog/asynchronous-ocr-and-or-conversion-to-pdf-with-c
                    WaitHandle.WaitAny(this.m_OCRCompletedEvent);
                    // Reset so that the next language's wait blocks until its own completion
                    // signal.
                    this.m_OCRCompletedEvent[0].Reset();

                    if (res != GdPictureStatus.OK)
                    {
                        logger.Warn("OCR returns: {0}", res);
                    }

                    // Page 1's image is replaced by the analyzed image of the reference page, and
                    // the text layer just produced is kept. When the page was built from the
                    // cleaned image, the output therefore shows the analyzed image.
                    currentOcredPdf.ReplaceImage(pageImageResolutionName, imageId, false);
                    ocredDocuments.Add(new OcredDocument(f.FilingSetting.OCRLanguage, currentOcredPdf));

                    // The OCR'd PDF now belongs to its OcredDocument, so the next language is OCR'd
                    // in a PDF of its own.
                    currentOcredPdf.OcrPagesDone -= this.CurrentOcredPdf_OcrPagesDone;
                    // The finished PDF now belongs to its OcredDocument, so the handler is moved
                    // to a fresh instance for the next language.
                    currentOcredPdf = new GdPicturePDF();
                    currentOcredPdf.OcrPagesDone += this.CurrentOcredPdf_OcrPagesDone;
                }

                // The same swap is made on the parent, so the version without OCR matches the
                // OCR'd copies.
                parentPdf.ReplaceImage(pageImageResolutionName, imageId, false);

                // Every filing document receives the same list and picks what it needs from it.
                foreach (var fd in this.filingDocuments)
                {
                    fd.ProcessDocument(ocredDocuments);
                }

                // Each entry is nulled after disposal, so the finally block's ?.Dispose does not
                // dispose it a second time.
                for (int i = 0; i < ocredDocuments.Count; i++)
                {
                    ocredDocuments[i].Dispose();
                    ocredDocuments[i] = null;
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex);
                throw;
            }
            finally
            {
                // Also runs on failure, so the PDFs, the stream and the last unused OCR PDF are
                // released whether or not processing got that far.
                ocredDocuments.ForEach(o => o?.Dispose());
                ocredDocuments.Clear();

                // also release parent image
                if (parentPdf != null)
                {
                    parentPdf.CloseDocument();
                    parentPdf.Dispose();
                }

                readableStream.Dispose();
                // The handler is detached before disposal, so the event no longer points at this
                // document.
                currentOcredPdf.OcrPagesDone -= this.CurrentOcredPdf_OcrPagesDone;
                currentOcredPdf.Dispose();
            }
        }

        /// <summary>
        /// Held in an array because WaitHandle.WaitAny takes an array of handles.
        /// </summary>
        private readonly ManualResetEvent[] m_OCRCompletedEvent = new ManualResetEvent[1];

        private void CurrentOcredPdf_OcrPagesDone(GdPictureStatus Status)
        {
            // Wakes the thread blocked in OcrDocument. The status is not checked here; the status
            // returned by OcrPages is logged instead.
            this.m_OCRCompletedEvent[0].Set();
        }

        /// <summary>
        /// Signs this filing using the signingSetting from appSettings.
        /// </summary>
        public void SignDocument()
        {
            // Nothing to do unless at least one filing asks for signing.
            if (!this.NeedsSigning)
            {
                return;
            }

            if (this.firstPageShouldBeDeleted && this.PageCount == 1)
            {
                logger.Info("Skip signing because the only page should be deleted.");
                return;
            }

            // Each filing document signs its own output, and the result is only traced, so a
            // failed signature does not stop the remaining filings.
            foreach (var fd in this.filingDocuments)
            {
                logger.Trace("Signing resulted in: {0}", fd.Sign());
            }
        }

        /// <summary>
        /// Move this file to it's 'Filing-Verzeichnis'.
        /// </summary>
        public void ExportFilings()
        {
            // Same single-deleted-page rule as OcrDocument and SignDocument.
            if (this.firstPageShouldBeDeleted && this.PageCount == 1)
            {
                logger.Info("Skip exporting because the only page should be deleted.");
                return;
            }

            foreach (var d in this.filingDocuments)
            {
                int pageNum = 0;
                // Every filing is named from the first page and the first base naming setting.
                // BaseNamingSettings must therefore be set and contain at least one entry before
                // exporting.
                d.Export(this.pages[pageNum], baseNamingSettings[0]);
                // The filing's output stream is released right after its export, so Export cannot
                // be repeated for that filing.
                d.documentStream.Dispose();
            }
        }

        #region IDisposable Support

        private bool disposedValue = false;

        private SplitterIndexToFilings splitterIndexToFilings;
        private readonly string dictionaryLocation;
        private readonly GdPictureImaging gdp;
        private IList<IBaseNamingSetting> baseNamingSettings;

        /// <summary>
        /// Only an explicit Dispose call releases the filing documents, pages and OCR event. The
        /// finalizer path merely marks the object as disposed.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                logger.Info($"disposedValue = {disposedValue}");
                if (disposing)
                {
                    logger.Info($"disposing = {disposing}");
                    logger.Info($"filingDocuments.Count = {filingDocuments.Count}");
                    for (int i = 0; i < this.filingDocuments.Count; i++)
                    {
                        logger.Info($"filingDocuments[i] != null = {filingDocuments[i] != null}");
                        if (this.filingDocuments[i] != null)
                        {
                            this.filingDocuments[i].Dispose();
                            logger.Info("filingDocuments[i].Dispose()");
                            this.filingDocuments[i] = null;
                        }
                    }
                    logger.Info("filingDocuments disposed");
                    this.filingDocuments.Clear();

                    for (int i = 0; i < this.pages.Count; i++)
                    {
                        this.pages[i].Dispose();
                        this.pages[i] = null;
                    }

                    this.pages.Clear();
                    this.m_OCRCompletedEvent[0].Dispose();
                }

                this.disposedValue = true;
            }
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        ~Document()
        {
            // Passes false, so no other managed objects are touched during finalization.
            this.Dispose(false);
        }

        /// <summary>
        /// Dispose.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);

            // Finalization is skipped because everything has already been released.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
