/*
 * Turns a stream of page analysis results into filed documents through two TPL Dataflow chains.
 * Posted pages pass one at a time through barcode reading, splitting, document-reference OCR,
 * marker erasing, reference validation and signaling. Signaling raises NewDocument or NewPage, and
 * this class's own handlers build currentDocument; each new first page posts the previous document
 * to a second chain of OCR, signing and filing. The page counter, the firstPage flag and
 * currentDocument are shared by these steps and rely on pages arriving in order.
 * CompleteSplittingDataFlow ends a batch and rebuilds only the page chain, while Complete also
 * drains the document chain and rebuilds both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Api.Usage.Setting;
using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using de.solleNix.paperCMD.License;
using GdPicture14;
using NLog;

namespace de.solleNix.paperCMD.Api.Usage
{
    public class ResultProcessor
    {
        static Logger logger = LogManager.GetCurrentClassLogger();
        private readonly bool isRunningAsService;

        private readonly List<BCRSetting> barcodeRecognitionSettings;
        /// <summary>
        /// One barcode validator per barcode setting, keyed by that setting's area.
        /// </summary>
        private readonly Dictionary<int, IValidator> barcodeValidators;

        /// <summary>
        /// Keyed by area; holds at least areas 0 to 9, plus any other configured area.
        /// </summary>
        private readonly Dictionary<int, RecognitionResultValidator> recognitionResultValidators;

        /// <summary>
        /// Area-to-filing entries searched by every split strategy: a copy of the configured list,
        /// plus a not-recognized entry when none is configured.
        /// </summary>
        private List<AreaToSplitterIndexToFilings> areaToSplitterIndexToFilings;

        private readonly int maxDegreeOfParallelismFromLicense;
        private readonly ImageProcessor imageProcessor;
        private readonly PaperCMDLicense license;
        private readonly GdPictureImaging gdp;
        private IList<IDocumentReferenceAreaOCRSetting> ocrSettings;
        /// <summary>
        /// Document being assembled from signaled pages; written by the event handlers on the
        /// signaling block's task, and touched again by Complete only after the page chain has
        /// drained.
        /// </summary>
        private IDocument currentDocument;
        private readonly ProcessingSetting processingSetting;
        private IReadOnlyCollection<IBaseNamingSetting> basenameSettings;
        private IList<IDocumentReferenceValidationSetting> referenceValidationSettings;
        private Api.Setting.Setting apiSetting;
        private readonly string retryFolder;
        private readonly string localRetryFolder;
        private readonly int documentReferenceAreaIndex;
        private readonly string settingName;
        private TransformBlock<IDocument, IDocument> documentOcrBlock;
        private TransformBlock<IDocument, IDocument> documentSigningBlock;
        private ActionBlock<IDocument> documentFilingBlock;
        /// <summary>
        /// True until the splitter has made a first page in the current batch; SetupDataflow sets
        /// it back to true.
        /// </summary>
        private bool firstPage;
        private TransformBlock<AnalyzeResult, MyPageResult> barcodeReaderBlock;
        private TransformBlock<MyPageResult, MyPageResult> splitterBlock;
        private TransformBlock<MyPageResult, MyPageResult> documentReferenceReaderBlock;
        private TransformBlock<MyPageResult, MyPageResult> colorEraserBlock;
        private TransformBlock<MyPageResult, MyPageResult> referenceValidationBlock;
        private ActionBlock<MyPageResult> signalingBlock;
        /// <summary>
        /// One-based number of the last page read, reset by SetupDataflow.
        /// </summary>
        private int currentPageNumber;
        public event EventHandler DocumentFinished;
        public event EventHandler<NewDocumentEventArgs> NewDocument;
        public event EventHandler<NewPageEventArgs> NewPage;

        private int imageCounter;
        private int imgNumber;

        /// <summary>
        /// Lookup from a byte value to its count of black pixels, used by FindTop and FindBottom.
        /// </summary>
        private readonly int[] setBits;
        private readonly AssignedFor[] documentReferenceMarkerAssigned;
        /// <summary>
        /// The six splitter indices that denote a color marker; SplitByColor keeps only entries
        /// matching one of them.
        /// </summary>
        private readonly AssignedFor[] markerAssigned;
        private readonly bool splitByEachPage;

        /// <summary>
        /// Takes the run's settings from the processing setting and 002's detection setting, builds
        /// the validators, subscribes its own document handlers and sets up both chains.
        /// </summary>
        public ResultProcessor(ProcessingSetting processingSetting, Api.Setting.Setting apiSetting, GdPictureImaging gdp,
            ImageProcessor imageProcessor, string retryFolder, string localRetryFolder, string settingName)
        {
            this.processingSetting = processingSetting;
            this.apiSetting = apiSetting;
            this.gdp = gdp;
            this.imageProcessor = imageProcessor;
            this.retryFolder = retryFolder;
            this.localRetryFolder = localRetryFolder;
            this.settingName = settingName;
            // ToList copies the configured entries, so the fallback added next stays out of the
            // processing setting.
            areaToSplitterIndexToFilings = processingSetting.AreaFilings.ToList();
            // The not-recognized filing is the one a batch's unmarked first page goes to.
            if (!areaToSplitterIndexToFilings.Any(a => a.ColorToFilings.SplitterIndex == AssignedFor.Recognized))
            {
                var recognized = new SplitterIndexToFilings { SplitterIndex = AssignedFor.Recognized };
                recognized.Filings.Add(processingSetting.NotRecognizedFilingSetting);
                // Area -1 ties the fallback to no marker or barcode area; the splitter's
                // first-page branch picks it by splitter index alone.
                areaToSplitterIndexToFilings.Add(new AreaToSplitterIndexToFilings { Area = -1, ColorToFilings = recognized });
            }
            ocrSettings = processingSetting.DocumentReferenceOcrSettings;
            basenameSettings = processingSetting.BaseNamingSettings;
            referenceValidationSettings = processingSetting.ReferenceValidationSettings;
            barcodeRecognitionSettings = processingSetting.BarcodeRecognitionSettings;
            splitByEachPage = processingSetting.SeparateEachPageAsDocument;
            // Dictionary.Add throws if two barcode settings share an area, since each area gets
            // one validator.
            barcodeValidators = CreateBarcodeValidators(barcodeRecognitionSettings, processingSetting.ValidationSettings);
            // Must run after the fallback entry is added, because every validator is handed the
            // final list.
            recognitionResultValidators = CreateRecognitionResultValidators(processingSetting.ResultValidationSettings);
            markerAssigned = new[] { AssignedFor.NewDocument, AssignedFor.Index0, AssignedFor.CompletelyOnePage,
                AssignedFor.Index1, AssignedFor.ContinueAfter, AssignedFor.Index2 };
            // Counts the black pixels of a 1 bpp byte, where a 0 bit is black and 255 is white.
            setBits = Enumerable.Range(0, 256).Select(b => Enumerable.Range(0, 8).Count(i => (b >> i & 1) == 0)).ToArray();
            license = new PaperCMDLicense();
            // Kept so CompleteSplittingDataFlow can pass it when it rebuilds the page chain.
            maxDegreeOfParallelismFromLicense = license.MaxNumberOfCores;
            // The handlers run synchronously inside the signaling block, so page events reach
            // currentDocument in the order the pages were signaled.
            NewDocument += ResultProcessor_NewDocument;
            NewPage += ResultProcessor_NewPage;
            DocumentFinished += ResultProcessor_DocumentFinished;
            // Builds the page chain first, then the document chain that its handlers post to.
            SetupDataflow(maxDegreeOfParallelismFromLicense);
            SetupDocumentProcessingDataFlow();
        }

        /// <summary>
        /// Pairs each barcode setting's area with a validator built from the validation setting
        /// whose Identifier matches; when none matches, the validator is given null.
        /// </summary>
        private Dictionary<int, IValidator> CreateBarcodeValidators(List<BCRSetting> bcrSettings,
            List<IRecognitionResultValidationSetting> allValidationSettings)
        {
            var barcodeValidators = new Dictionary<int, IValidator>();

            foreach (var bcrSetting in bcrSettings)
            {
                var validationSetting = allValidationSettings.FirstOrDefault(a =>
                    a.Identifier == bcrSetting.ValidationSettingIdentifier);

                barcodeValidators.Add(bcrSetting.Area, new BarcodeValidator(validationSetting));
            }

            return barcodeValidators;
        }


        /// <summary>
        /// Builds one validator per configured area, then gives areas 0 through 9 that have none a
        /// validator made from a null setting, so the validation step finds one for each of those
        /// areas. Areas above 9 get a validator only when configured, and a duplicated area makes
        /// Add throw.
        /// </summary>
        private Dictionary<int, RecognitionResultValidator> CreateRecognitionResultValidators(
            List<ResultValidationSetting> resultValidationSettings)
        {
            var validators = new Dictionary<int, RecognitionResultValidator>();

            foreach (var setting in resultValidationSettings)
            {
                validators.Add(setting.Area,
                    new RecognitionResultValidator(setting, areaToSplitterIndexToFilings));
            }

            for (int i = 0; i < 10; i++)
            {
                if (!validators.TryGetValue(i, out var validator))
                {
                    validators.Add(i, new RecognitionResultValidator(null, areaToSplitterIndexToFilings));
                }
            }

            return validators;
        }

        /// <summary>
        /// Appends a continuation page to the open document. This relies on an earlier NewDocument,
        /// which the splitter provides by making the first page after each setup a first page.
        /// </summary>
        private void ResultProcessor_NewPage(object sender, NewPageEventArgs e)
        {
            currentDocument.AddPage(e.PageResult);
        }

        /// <summary>
        /// The previous document is closed here: it is posted to the document chain before a fresh
        /// Document is opened with the first page's filings, retry folders and setting name. Only
        /// base-naming settings for the first page's area are kept.
        /// </summary>
        private void ResultProcessor_NewDocument(object sender, NewDocumentEventArgs e)
        {
            if (currentDocument != null)
            {
                ProcessDocument(currentDocument);
            }

            currentDocument = new Document(e.AssignedSplitterIndexToFilings, e.Gdp, e.RetryFolder,
                e.LocalRetryFolder, e.SettingName);
            currentDocument.AddPage(e.PageResult);
            currentDocument.BaseNamingSettings = e.BaseNamingSettings
                .Where(b => b.Area == e.PageResult.Area).ToList();
        }

        /// <summary>
        /// Posts the last open document of a batch; it is called only after the page chain has
        /// drained.
        /// </summary>
        private void ResultProcessor_DocumentFinished(object sender, EventArgs e)
        {
            if (currentDocument != null)
            {
                ProcessDocument(currentDocument);
                // The next batch's first page must not queue it a second time.
                currentDocument = null;
            }
        }

        /// <summary>
        /// Routes a finished document into the OCR block at the head of the document chain; the
        /// result is false when the block declines it.
        /// </summary>
        private bool ProcessDocument(IDocument document)
        {
            return Post(document);
        }

        /// <summary>
        /// Feeds one analyzed page into the page chain; Post returns false when the block declines
        /// the item, for example after it has been completed.
        /// </summary>
        public bool Post(AnalyzeResult analyzeResult)
        {
            return barcodeReaderBlock.Post(analyzeResult);
        }

        public bool Post(IDocument document)
        {
            return documentOcrBlock.Post(document);
        }

        /// <summary>
        /// Saves a previously failed item to its destination again; any exception is logged and
        /// reported as false instead of being thrown.
        /// </summary>
        public bool Retry(RetryItem retryItem)
        {
            try
            {
                var destination = retryItem.Destination;

                var item = retryItem.Convert();

                return destination.Save(item, retryItem.SaveFullTextSeparately);
            }
            catch (Exception e)
            {
                logger.Error(e);
            }

            return false;
        }

        /// <summary>
        /// Builds the OCR, signing and filing blocks. Both callers use the default parallelism of
        /// 1, so documents are handled one at a time in posting order. Completion and faults
        /// propagate from OCR to signing to filing, so awaiting the filing block covers the whole
        /// chain.
        /// </summary>
        private void SetupDocumentProcessingDataFlow(int maxDegreeOfParallelism = 1)
        {
            var cancellationTokenSource = new CancellationTokenSource();

            var blockOptions = new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = maxDegreeOfParallelism,
                MaxMessagesPerTask = 1,
                CancellationToken = cancellationTokenSource.Token
            };

            documentOcrBlock = new TransformBlock<IDocument, IDocument>
            (
                currentDocument =>
                {
                    try
                    {
                        // Empty documents pass through OCR and signing unchanged and are disposed
                        // without filing.
                        if (currentDocument.PageCount == 0)
                        {
                            logger.Info("Skip ocr because no pages in Document.");
                            return currentDocument;
                        }

                        logger.Trace("Trying to ocr current document");
                        currentDocument.OcrDocument();
                    }
                    catch (Exception e)
                    {
                        logger.Error("Document ocring");
                        logger.Error(e);

                        // Rethrowing faults the block; the fault propagates down the chain and
                        // surfaces from Complete.
                        throw;
                    }

                    return currentDocument;
                },
                blockOptions
            );

            documentSigningBlock = new TransformBlock<IDocument, IDocument>
            (
                currentDocument =>
                {
                    try
                    {
                        if (currentDocument.PageCount == 0)
                        {
                            logger.Info("Skip signing because no pages in Document.");
                            return currentDocument;
                        }

                        currentDocument.SignDocument();
                    }
                    catch (Exception e)
                    {
                        logger.Error("Document signing");
                        logger.Error(e);
                        throw;
                    }

                    return currentDocument;
                },
                blockOptions
            );

            documentFilingBlock = new ActionBlock<IDocument>
            (
                currentDocument =>
                {
                    try
                    {
                        if (currentDocument.PageCount == 0)
                        {
                            logger.Info("Skip filing because no pages in Document.");
                        }
                        else
                        {
                            currentDocument.ExportFilings();
                        }

                        // Disposed here, after export, because filing is the last block that holds
                        // the document.
                        currentDocument.Dispose();
                    }
                    catch (Exception e)
                    {
                        logger.Error("Document filing");
                        logger.Error(e);
                        throw;
                    }
                },
                blockOptions
            );

            documentOcrBlock.LinkTo(documentSigningBlock, new DataflowLinkOptions {PropagateCompletion = true});
            documentSigningBlock.LinkTo(documentFilingBlock, new DataflowLinkOptions {PropagateCompletion = true});
        }

        /// <summary>
        /// Ends one batch but leaves the document chain running. Completing the head cascades
        /// through the linked page blocks, and WaitAll returns once all six are done, or throws an
        /// AggregateException if one faulted. The last document is then posted, and the page chain
        /// is rebuilt, which resets the page number and the firstPage flag for the next batch.
        /// </summary>
        public void CompleteSplittingDataFlow()
        {
            barcodeReaderBlock.Complete();

            Task.WaitAll
            (
                barcodeReaderBlock.Completion,
                splitterBlock.Completion,
                colorEraserBlock.Completion,
                documentReferenceReaderBlock.Completion,
                referenceValidationBlock.Completion,
                signalingBlock.Completion
            );

            logger.Debug("First dataflow complete");
            OnDocumentFinished();
            SetupDataflow(maxDegreeOfParallelismFromLicense);
        }

        /// <summary>
        /// Ends the whole run. After the page chain drains and the last document is posted, the
        /// document chain is completed and the caller blocks until filing finishes. Both chains are
        /// then rebuilt so the instance can take a new run.
        /// </summary>
        public void Complete()
        {
            barcodeReaderBlock.Complete();

            Task.WaitAll
            (
                barcodeReaderBlock.Completion,
                splitterBlock.Completion,
                colorEraserBlock.Completion,
                documentReferenceReaderBlock.Completion,
                referenceValidationBlock.Completion,
                signalingBlock.Completion
            );

            logger.Debug("First dataflow complete");
            OnDocumentFinished();

            try
            {
                logger.Debug("documentOcrBlock.Complete()");
                // Completion cascades to signing and filing through the links, so only the head is
                // completed.
                documentOcrBlock.Complete();

                logger.Debug("documentFilingBlock.Completion.Wait()");

                documentFilingBlock.Completion.Wait();
            }
            catch (AggregateException e)
            {
                // Unwraps the AggregateException from Wait and rethrows the first inner exception
                // it holds.
                throw e.Flatten().InnerException;
            }
            catch (Exception)
            {
                logger.Info("Exception");
                throw;
            }

            logger.Debug("Waiting for second dataflow to complete");

            Task.WaitAll
            (
                documentOcrBlock.Completion,
                documentSigningBlock.Completion,
                documentFilingBlock.Completion
            );

            logger.Debug("Second dataflow complete");

            currentDocument = null;
            SetupDataflow();
            SetupDocumentProcessingDataFlow();
        }

        /// <summary>
        /// Builds the six page blocks and resets the page counter and firstPage flag, so each new
        /// chain starts a new batch whose first page is treated as a first page.
        /// </summary>
        private void SetupDataflow(int maxDegreeOfParallelism = 1)
        {
            currentPageNumber = 0;
            firstPage = true;

            var blockOptions = new ExecutionDataflowBlockOptions
            {
                MaxDegreeOfParallelism = maxDegreeOfParallelism,
                MaxMessagesPerTask = 1
            };
            // Overrides the argument so every page block handles one page at a time; the shared
            // counter, the firstPage flag and the ordered events depend on this.
            blockOptions.MaxDegreeOfParallelism = 1;

            barcodeReaderBlock = new TransformBlock<AnalyzeResult, MyPageResult>
            (
                analyzeResult =>
                {
                    try
                    {
                        #region Reading barcodes

                        // Reads barcodes from the page image with all barcode settings;
                        // BarcodeResult combines them with the per-area validators.
                        var barcodeResult = new BarcodeResult(
                            imageProcessor.Read(analyzeResult.ImageId, barcodeRecognitionSettings),
                            barcodeValidators,
                            barcodeRecognitionSettings);

                        // Incremented before use, so the first page of a batch is number 1; this
                        // relies on the block running one page at a time.
                        currentPageNumber++;
                        return new MyPageResult(analyzeResult, barcodeResult, gdp) {PageNumber = currentPageNumber};

                        #endregion
                    }
                    catch (Exception e)
                    {
                        logger.Error("barcodeReading");
                        logger.Error(e);
                        throw;
                    }
                },
                blockOptions
            );

            splitterBlock = new TransformBlock<MyPageResult, MyPageResult>
                (
                    result =>
                {
                    try
                    {
                        #region Split

                        // A continuation page keeps its AssignedSplitterIndexToFilings untouched;
                        // only split results carry filings.
                        var splitResult = Split(result);
                        if (splitResult.IsSplitted)
                        {
                            result.AssignedSplitterIndexToFilings = splitResult.AssignedSplitterIndexToFilings;
                        }

                        return result;

                        #endregion
                    }
                    catch (Exception e)
                    {
                        logger.Error("splitting");
                        logger.Error(e);
                        throw;
                    }
                },
                blockOptions
            );

            documentReferenceReaderBlock = new TransformBlock<MyPageResult, MyPageResult>
            (
                result =>
                {
                    try
                    {
                        #region read DocumentReferences

                        // Only first pages are read, and only when the first base-naming setting
                        // for the page's area contains the DocumentReference placeholder;
                        // otherwise the OCR work is skipped.
                        if (result.IsFirstPage)
                        {
                            var documentReferenceNamingSettings = basenameSettings.Where(b =>
                                b.Area == result.Area);

                            var documentReferenceSetting = documentReferenceNamingSettings.FirstOrDefault();

                            if (documentReferenceSetting != null &&
                                documentReferenceSetting.BaseNamingParts.Any(b =>
                                    b.Key == TextReplacements.DocumentReference))
                            {
                                var ocrSetting = ocrSettings
                                    .Where(o => o.Area == result.Area)
                                    .FirstOrDefault()?.OcrSetting;

                                // Without an OCR setting for the area, a default OCRSetting is
                                // used.
                                if (ocrSetting == null)
                                {
                                    ocrSetting = new OCRSetting();
                                }

                                ReadDocumentReferences(result, ocrSetting);
                            }
                        }

                        #endregion
                        return result;
                    }
                    catch (Exception e)
                    {
                        logger.Error("Reference reading");
                        logger.Error(e);
                        throw;
                    }
                },
                blockOptions
            );

            colorEraserBlock = new TransformBlock<MyPageResult, MyPageResult>
            (
                result =>
                {
                    try
                    {
                        #region erase marker

                        // Runs after reference reading has taken its clone of the page. Only first
                        // pages split by a color marker are erased, and only when the API setting
                        // asks for it.
                        if (result.IsFirstPage && result.IsSplittedByColor && apiSetting.EraseMarker)
                        {
                            EraseColor(result);
                        }

                        #endregion
                        return result;
                    }
                    catch (Exception e)
                    {
                        logger.Error("color erasing");
                        logger.Error(e);
                        throw;
                    }
                },
                blockOptions
            );

            referenceValidationBlock = new TransformBlock<MyPageResult, MyPageResult>
                (
                    result =>
                {
                    try
                    {
                        #region Validate DocumentReferences

                        // Validation applies to first pages only. Area -1, the area given to the
                        // constructor's not-recognized fallback entry, is skipped.
                        if (!result.IsFirstPage)
                        {
                            return result;
                        }

                        if (result.Area == -1)
                        {
                            return result;
                        }

                        // Areas 0 to 9 always find a validator; other areas are validated only
                        // when configured.
                        if (recognitionResultValidators.TryGetValue(result.Area, out var validator))
                        {
                            result.Validate(validator);
                        }

                        #endregion


                        return result;
                    }
                    catch (Exception e)
                    {
                        logger.Error("Reference validating");
                        logger.Error(e);
                        throw;
                    }
                },
                blockOptions
            );

            signalingBlock = new ActionBlock<MyPageResult>
                (
                    result =>
                {
                    try
                    {
                        #region Signal

                        // The handlers run on this block's task before the next page is taken, so
                        // a document is complete when its successor's first page arrives.
                        if (result.IsFirstPage)
                        {
                            OnNewDocument(result);
                        }
                        else
                        {
                            OnNewPage(result);
                        }

                        #endregion
                    }
                    catch (Exception e)
                    {
                        logger.Error("signaling");
                        logger.Error(e);
                        throw;
                    }
                },
                blockOptions
            );

            // Each link propagates completion, so completing barcodeReaderBlock finishes the whole
            // chain in order.
            barcodeReaderBlock.LinkTo(splitterBlock, new DataflowLinkOptions {PropagateCompletion = true});
            splitterBlock.LinkTo(documentReferenceReaderBlock, new DataflowLinkOptions {PropagateCompletion = true});
            documentReferenceReaderBlock.LinkTo(colorEraserBlock,
                new DataflowLinkOptions {PropagateCompletion = true});
            colorEraserBlock.LinkTo(referenceValidationBlock, new DataflowLinkOptions {PropagateCompletion = true});
            referenceValidationBlock.LinkTo(signalingBlock, new DataflowLinkOptions {PropagateCompletion = true});
        }

        /// <summary>
        /// Erases one marker: the first colored rectangle flagged IsEmpty in the area result for
        /// the page's area. Nothing happens when that area has no result or no such rectangle.
        /// </summary>
        private void EraseColor(MyPageResult result)
        {
            var areaResult = result.AnalyzeResult.AreaResults.FirstOrDefault(a => a.Area == result.Area);

            if (areaResult == null)
            {
                return;
            }

            var emptyColoredRectangle = areaResult.ColoredRectangles.FirstOrDefault(c => c.IsEmpty);

            if (emptyColoredRectangle == null)
            {
                return;
            }

            imageProcessor.EraseMarker(emptyColoredRectangle.FoundRectangle, result.AnalyzeResult.ImageId);
        }

        private void OnDocumentFinished()
        {
            DocumentFinished?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Packs the first page with its split filings, all base-naming settings, the imaging
        /// object and the retry context; the handler narrows the naming settings to the page's
        /// area.
        /// </summary>
        private void OnNewDocument(MyPageResult pageResult)
        {
            NewDocument?.Invoke(this, new NewDocumentEventArgs(pageResult,
                pageResult.AssignedSplitterIndexToFilings,
                basenameSettings,
                gdp, retryFolder, localRetryFolder, settingName));
        }

        private void OnNewPage(MyPageResult pageResult)
        {
            NewPage?.Invoke(this, new NewPageEventArgs(pageResult));
        }

        /// <summary>
        /// Makes a 1 bpp clone of the whole page as the page's cleaned image, then tries each
        /// non-blank reference rectangle in turn. It stops after the first rectangle that yields
        /// text, because readOnlyFirst defaults to true. That rectangle's 1 bpp image is drawn back
        /// onto the cleaned page at its found position, and its text is stored as an OCR result.
        /// </summary>
        private void ReadDocumentReferences(MyPageResult pageResult, IOCRSetting ocrSetting, bool readOnlyFirst = true)
        {
            var analyzeResult = pageResult.AnalyzeResult;

            int height, width, imageId;

            imageId = analyzeResult.ImageId;

            height = gdp.GetHeight(imageId);
            width = gdp.GetWidth(imageId);

            // The cleaned page is a new full-size clone, so binarizing it and drawing rectangles
            // onto it leave the analyzed page image as it was.
            var cleanedId = gdp.CreateClonedGdPictureImageArea(imageId, 0, 0, width, height);

            logger.Trace("id: {0} clonedId: {1}  pageNumber: {2}", imageId, cleanedId, pageResult.PageNumber);

            // A clone id of 0 is logged together with the page size; processing still continues
            // with that id.
            if (cleanedId == 0)
            {
                logger.Error("----------------- id: {0} Width: {1} Height: {2}  pageNumber: {3}", imageId,
                    gdp.GetWidth(imageId), gdp.GetHeight(imageId), pageResult.PageNumber);
            }
            else
            {
                logger.Trace("-- pageNumber: {0}", pageResult.PageNumber);
            }

            try
            {
                // Threshold 170 binarizes the clone; a failure is logged, and the clone then keeps
                // its original depth.
                gdp.ConvertTo1Bpp(cleanedId, 170);
            }
            catch (Exception e)
            {
                logger.Trace("ConvertTo1Bpp");
                logger.Error(e);
            }

            pageResult.CleanedPageImageId = cleanedId;

            var pageNumber = pageResult.PageNumber;

            foreach (var rectangle in analyzeResult.DocumentReferences)
            {
                // Each rectangle is binarized the same way and flagged empty when IsBlank, with
                // 99.5 as its confidence, reports it blank; empty ones are neither read nor drawn
                // back.
                gdp.ConvertTo1Bpp(rectangle.CleanedImageId, 170);
                rectangle.IsEmpty = gdp.IsBlank(rectangle.CleanedImageId, 99.5f);
            }

            foreach (var coloredRectangle in analyzeResult.DocumentReferences.Where(rectangle => !rectangle.IsEmpty))
            {
                imgNumber++;
                imageCounter++;

                // With debug logging off, the page number is passed as 0, which selects the
                // shorter log line in ReadDocumentReference.
                if (!logger.IsDebugEnabled)
                {
                    pageNumber = 0;
                }

                var result = ReadDocumentReference(coloredRectangle, cleanedId, ocrSetting, pageNumber);

                // A rectangle that yields no text is skipped, and the next non-blank one is tried.
                if (result.Length == 0)
                {
                    continue;
                }

                gdp.DrawGdPictureImage(
                    coloredRectangle.CleanedImageId,
                    cleanedId,
                    coloredRectangle.FoundRectangle.Left,
                    coloredRectangle.FoundRectangle.Top,
                    coloredRectangle.FoundRectangle.Width,
                    coloredRectangle.FoundRectangle.Height,
                    System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic
                );

                pageResult.AddOcrResult(new OCRResult(coloredRectangle, result));

                if (readOnlyFirst)
                {
                    return;
                }
            }
        }


        /// <summary>
        /// OCRs one reference rectangle. Its cleaned image is placed on a white canvas with a
        /// border of a quarter of its height on each side, turned if taller than wide, binarized,
        /// and in Auto mode cropped between the lines FindTop and FindBottom find. For a 200 by 40
        /// rectangle the border is 10, giving a 220 by 60 canvas with the rectangle drawn at
        /// (10,10).
        /// </summary>
        private string ReadDocumentReference(ColoredRectangle coloredRectangle, int cleanedPageId,
            IOCRSetting ocrSetting, int pageNumber = 0)
        {
            try
            {
                var foundRectangle = coloredRectangle.FoundRectangle;

                int additionalBorder = foundRectangle.Height / 4;

                // create an AreaOfInterest GdPicture Image including an additional border
                var areaOfInterestImgID = gdp.CreateNewGdPictureImage(foundRectangle.Width + additionalBorder + additionalBorder, foundRectangle.Height + additionalBorder + additionalBorder, (short)gdp.GetBitDepth(coloredRectangle.CleanedImageId), Color.White);
                gdp.DrawGdPictureImage(coloredRectangle.CleanedImageId, areaOfInterestImgID, additionalBorder,
                    additionalBorder, foundRectangle.Width, foundRectangle.Height,
                    System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic);

                var wr = gdp.GetWidth(areaOfInterestImgID);
                var hr = gdp.GetHeight(areaOfInterestImgID);

                bool isVertical = false;

                //in vertical case we want to rotate it
                if (hr > wr)
                {
                    additionalBorder = foundRectangle.Width / 4;
                    gdp.RotateAngleBackColor(areaOfInterestImgID, 90, Color.White);
                    wr = gdp.GetWidth(areaOfInterestImgID);
                    hr = gdp.GetHeight(areaOfInterestImgID);
                    isVertical = true;
                }

                try
                {
                    gdp.ConvertTo1Bpp(areaOfInterestImgID, 170);
                }
                catch (Exception e)
                {
                    logger.Trace("AreaOfInterest ConvertTo1Bpp");
                    logger.Error(e);
                }


                int top = 0;
                int bottom = hr;

                // Outside Auto mode the whole canvas height, from 0 to hr, is read.
                if (ocrSetting.OcrMode == OCRMode.Auto)
                {
                    top = FindTop(areaOfInterestImgID, wr, hr, additionalBorder, 5);
                    bottom = FindBottom(areaOfInterestImgID, wr, hr, additionalBorder, 5);
                }


                var height = bottom - top;

                var result = string.Empty;

                // A band of 20 pixels or less is not read and gives an empty string.
                if (height > 20)
                {
                    result = imageProcessor.DoOcr(areaOfInterestImgID, additionalBorder, top,
                        wr - additionalBorder, bottom,
                        ocrSetting, false);

                    // After the 90-degree turn, a vertical reference may read upside down, so an
                    // empty result is retried with the canvas turned another 180 degrees.
                    if (result.Length == 0 && isVertical)
                    {
                        gdp.RotateAngleBackColor(areaOfInterestImgID, 180, Color.White);
                        result = imageProcessor.DoOcr(areaOfInterestImgID, additionalBorder, top,
                            wr - additionalBorder, bottom,
                            ocrSetting, false);
                    }
                }

                if (result.Length > 0)
                {
                    if (pageNumber == 0)
                    {
                        logger.Debug("Reference: {0} Top: {1} Bottom: {2} Height: {3}", result, top, bottom,
                            bottom - top);
                    }
                    else
                    {
                        logger.Debug("Reference: {0} Top: {1} Bottom: {2} Height: {3} PageNumber: {4}", result, top,
                            bottom,
                            bottom - top, pageNumber);
                    }
                }

                // The canvas is released here; the whitening done by FindTop and FindBottom
                // touched only the canvas, not the rectangle's own image.
                gdp.ReleaseGdPictureImage(areaOfInterestImgID);

                return result;
            }
            catch (Exception e)
            {
                logger.Trace("ReadDocumentReferences Exception");
                logger.Error(e);
                throw;
            }
        }

        /// <summary>
        /// Finds the top of the text band by scanning rows upward from the middle. A row counts as
        /// a full line when its black count reaches the width minus 2 percent; for wr 300 that is
        /// 300 - 6 = 294. The first such row ends the scan: up to five rows above it are painted
        /// white, and the row above those is returned. A line at row 20 whitens rows 19 to 15 and
        /// yields 14. Row 0 is never examined.
        /// </summary>
        private unsafe int FindTop(int imageId, int wr, int hr, int additionalBorder, int additionalWhiteLines = 5)
        {
            var scanLines = gdp.GetScanLines(imageId);

            int borderWhite = (int)Math.Round(wr / 100.00 * 2, 0);
            int maxBlackCount = wr - borderWhite;
            var stride = gdp.GetStride(imageId);

            int maxCount = 0;
            int lastIndexOfMaxCount = -1;

            for (int y = hr / 2; y > 0; y--)
            {
                int blackCount = 0;

                // Counts every byte of the stride, eight pixels per byte in the 1 bpp image,
                // through the setBits table.
                byte* src = (byte*) scanLines[y].ToPointer();

                for (int x = 0; x < stride; x++)
                {
                    blackCount += setBits[src[x]];
                }

                maxCount = Math.Max(maxCount, blackCount);

                // Ties also update the index, so among equally dark rows the one furthest above
                // the middle wins.
                if (maxCount == blackCount)
                {
                    lastIndexOfMaxCount = y;
                }

                if (blackCount >= maxBlackCount)
                {
                    y--;
                    for (int t = y - additionalWhiteLines > 0 ? y - additionalWhiteLines : 0; y > t; y--)
                    {
                        src = (byte*) scanLines[y].ToPointer();
                        for (int x = 0; x < stride; x++)
                        {
                            // 255 sets all eight pixels of the byte to white.
                            src[x] = 255;
                        }
                    }

                    return y;
                }
            }

            // Without a full line, the darkest row and the rows above it, up to five in all, are
            // whitened, and max(index - 5, 0) is returned: index 12 whitens 12 to 8 and returns 7.
            // A fully blank band gives index 1 and returns 0. If the image is under 2 rows tall,
            // no row is scanned and -1 is returned.
            for (int t = lastIndexOfMaxCount - additionalWhiteLines > 0
                ? lastIndexOfMaxCount - additionalWhiteLines
                : 0; lastIndexOfMaxCount > t; lastIndexOfMaxCount--)
            {
                byte* src = (byte*) scanLines[lastIndexOfMaxCount].ToPointer();
                for (int x = 0; x < stride; x++)
                {
                    src[x] = 255;
                }
            }

            return lastIndexOfMaxCount;
        }

        /// <summary>
        /// Mirror of FindTop, scanning downward from the middle to the last row. On a full line at
        /// row y, up to five following rows are whitened and the row after them is returned, capped
        /// at hr. With hr 60 and a line at 45, rows 46 to 50 are whitened and 51 is returned.
        /// </summary>
        private unsafe int FindBottom(int imageId, int wr, int hr, int additionalBorder, int additionalWhiteLines = 5)
        {
            var scanLines = gdp.GetScanLines(imageId);

            int borderWhite = (int)Math.Round(wr / 100.00 * 2, 0);
            int maxBlackCount = wr - borderWhite;
            var stride = gdp.GetStride(imageId);

            int maxCount = 0;
            int lastIndexOfMaxCount = -1;

            for (int y = hr / 2; y < hr; y++)
            {
                int blackCount = 0;
                byte* src = (byte*) scanLines[y].ToPointer();

                for (int x = 0; x < stride; x++)
                {
                    blackCount += setBits[src[x]];
                }

                maxCount = Math.Max(maxCount, blackCount);

                // Ties move the index down, so among equally dark rows the one furthest below the
                // middle wins.
                if (maxCount == blackCount)
                {
                    lastIndexOfMaxCount = y;
                }

                if (blackCount >= maxBlackCount)
                {
                    y++;
                    for (int t = hr > y + additionalWhiteLines ? y + additionalWhiteLines : hr; y < t; y++)
                    {
                        src = (byte*) scanLines[y].ToPointer();
                        for (int x = 0; x < stride; x++)
                        {
                            src[x] = 255;
                        }
                    }

                    return y;
                }
            }

            // Without a full line, the darkest row and the rows after it, up to five in all, are
            // whitened, and the smaller of index + 5 and hr is returned. A fully blank band gives
            // index hr - 1 and returns hr.
            for (int t = hr > lastIndexOfMaxCount + additionalWhiteLines
                ? lastIndexOfMaxCount + additionalWhiteLines
                : hr; lastIndexOfMaxCount < t; lastIndexOfMaxCount++)
            {
                byte* src = (byte*) scanLines[lastIndexOfMaxCount].ToPointer();
                for (int x = 0; x < stride; x++)
                {
                    src[x] = 255;
                }
            }

            return lastIndexOfMaxCount;
        }

        /// <summary>
        /// Tries color marker, barcode and each-page splitting in that order; the first one that
        /// splits makes this page a first page and clears firstPage. A page that nothing splits
        /// becomes a first page only if it opens the batch, and then takes the not-recognized
        /// filing; any other such page continues the current document.
        /// </summary>
        private SplitResult Split(MyPageResult pageResult)
        {
            var prefix = $"PageNo: {pageResult.PageNumber} ";

            var splitByColorResult = SplitByColor(pageResult);
            if (splitByColorResult.IsSplitted)
            {
                logger.Debug(prefix + "SplitByColor");
                // IsSplittedByColor lets the eraser step remove the marker later.
                pageResult.IsSplittedByColor = true;
                pageResult.IsFirstPage = true;
                firstPage = false;
                return splitByColorResult;
            }

            var splitByBarcodeResult = SplitByBarcode(pageResult);
            if (splitByBarcodeResult.IsSplitted)
            {
                logger.Debug(prefix + "SplitByBarcode");
                pageResult.IsSplittedByBarcode = true;
                pageResult.IsFirstPage = true;
                firstPage = false;
                return splitByBarcodeResult;
            }

            var splitByEachPageResult = SplitByEachPage(pageResult);
            if (splitByEachPageResult.IsSplitted)
            {
                logger.Debug(prefix + "SplitByEachPage");
                pageResult.IsFirstPage = true;
                firstPage = false;
                return splitByEachPageResult;
            }

            var splitByColoredMarksResult = SplitByColoredMarks(pageResult);
            if (splitByColoredMarksResult.IsSplitted)
            {
                logger.Debug(prefix + "SplitByColoredMarks");
                pageResult.IsSplittedByColor = false;
                pageResult.IsFirstPage = true;
                firstPage = false;
                return splitByColoredMarksResult;
            }

            logger.Info($"firstPage = {firstPage}");

            // The opening page of a batch always starts a document, even without a marker, so the
            // handlers have a document to add later pages to.
            if (firstPage)
            {
                logger.Debug(prefix + "is first page.");
                firstPage = false;
                pageResult.IsFirstPage = true;

                var recognizedAreaToSplitterIndexToFilings = areaToSplitterIndexToFilings.Where(a =>
                    a.ColorToFilings.SplitterIndex == AssignedFor.Recognized).FirstOrDefault();
                if (recognizedAreaToSplitterIndexToFilings != null)
                {
                    logger.Info("Filing found");

                    return new SplitResult(true, recognizedAreaToSplitterIndexToFilings.ColorToFilings);
                }
                else
                {
                    logger.Error("Not recognized filing not found");
                }
            }

            logger.Debug(prefix + " just another page");

            return new SplitResult(false);
        }

        private SplitResult SplitByColoredMarks(MyPageResult pageResult)
        {
            var result = new SplitResult(false);

            return result;
        }

        /// <summary>
        /// Splits on a color marker. Area results are checked in their own order, and within each
        /// one the marker entries for that area. The first entry whose color index from ToIndex
        /// appears among the area's colored rectangles wins and sets the page's Area. A page
        /// without color is not split this way.
        /// </summary>
        private SplitResult SplitByColor(MyPageResult pageResult)
        {
            if (!pageResult.AnalyzeResult.HasColor)
            {
                return new SplitResult(false);
            }

            var analyzeResult = pageResult.AnalyzeResult;

            var markerAreaToSplitterIndexToFilings = areaToSplitterIndexToFilings
                .Where(a => a.ColorToFilings.SplitterIndex.AnyFlagsSet(markerAssigned))
                .ToList();

            foreach (var areaResult in analyzeResult.AreaResults)
            {
                foreach (var areaToSplitterIndex in markerAreaToSplitterIndexToFilings.Where(a =>
                    a.Area == areaResult.Area))
                {
                    int colorIndex = ToIndex(areaToSplitterIndex.ColorToFilings.SplitterIndex);

                    if (areaResult.ColoredRectangles.Any(c => c.FoundColorIndex == colorIndex))
                    {
                        pageResult.Area = areaToSplitterIndex.Area;
                        return new SplitResult(true, areaToSplitterIndex.ColorToFilings);
                    }
                }
            }

            return new SplitResult(false);
        }

        /// <summary>
        /// Maps the six marker values in pairs to color indices 0, 1 and 2; any other value gives
        /// -1.
        /// </summary>
        private int ToIndex(AssignedFor assignedFor)
        {
            switch (assignedFor)
            {
                case AssignedFor.NewDocument:
                case AssignedFor.Index0:
                    return 0;
                case AssignedFor.CompletelyOnePage:
                case AssignedFor.Index1:
                    return 1;
                case AssignedFor.ContinueAfter:
                case AssignedFor.Index2:
                    return 2;
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Splits on a barcode only when the result has a barcode and is valid. Areas are scanned
        /// from 0 up to MaxArea. In each area, the first valid rectangle with a non-blank value
        /// that has a BarcodeType entry for the same area wins and sets the page's Area.
        /// </summary>
        private SplitResult SplitByBarcode(MyPageResult pageResult)
        {
            var barcodeResult = pageResult.BarcodeResult;
            logger.Info($"Has Barcode: {barcodeResult.HasBarcode} Is Valid: {barcodeResult.IsValid}");

            if (!barcodeResult.HasBarcode)
            {
                return new SplitResult(false);
            }

            if (!barcodeResult.IsValid)
            {
                return new SplitResult(false);
            }

            var areaToSplitterIndexToFilingsFilteredByBC = areaToSplitterIndexToFilings.Where(a =>
                a.ColorToFilings.SplitterIndex == AssignedFor.BarcodeType);

            var maxArea = barcodeResult.MaxArea;

            for (int area = 0; area <= maxArea; ++area)
            {
                var barCodeRectangles = barcodeResult.ValidBarcodeRectanglesInArea(area);

                foreach (var barcodeRectangle in barCodeRectangles)
                {
                    // This local shadows the field of the same name; the BarcodeType query is
                    // evaluated again for each rectangle.
                    var areaToSplitterIndexToFilings = areaToSplitterIndexToFilingsFilteredByBC.FirstOrDefault(a =>
                        a.Area == area && !string.IsNullOrWhiteSpace(barcodeRectangle.Value));
                    if (areaToSplitterIndexToFilings != null)
                    {
                        pageResult.Area = areaToSplitterIndexToFilings.Area;

                        return new SplitResult(true, areaToSplitterIndexToFilings.ColorToFilings);
                    }
                }
            }

            return new SplitResult(false);
        }

        /// <summary>
        /// When each page is to be its own document, every page not split by color or barcode takes
        /// the first EachPage entry, whatever its area, along with that entry's area. Without such
        /// an entry, the option has no effect.
        /// </summary>
        private SplitResult SplitByEachPage(MyPageResult pageResult)
        {
            if (!splitByEachPage)
            {
                return new SplitResult(false);
            }

            var areaToSplitterIndexToFilingsFilteredByBC = areaToSplitterIndexToFilings.FirstOrDefault(a =>
                a.ColorToFilings.SplitterIndex == AssignedFor.EachPage);

            if (areaToSplitterIndexToFilingsFilteredByBC != null)
            {
                pageResult.Area = areaToSplitterIndexToFilingsFilteredByBC.Area;
                return new SplitResult(true, areaToSplitterIndexToFilingsFilteredByBC.ColorToFilings);
            }

            return new SplitResult(false);
        }
    }
}
