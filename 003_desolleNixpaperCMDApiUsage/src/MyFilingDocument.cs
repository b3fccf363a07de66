/*
 * Turns the page images gathered for one filing into the bytes of its output document and passes
 * them on. AddImage queues each page id as a task that, when the setting asks for top-down
 * cleaning, produces a cleaned clone under a lock on the shared imaging instance. ProcessDocument
 * waits on those tasks and picks the OCR PDF whose language matches the setting. It then writes
 * into documentStream either a multipage TIFF built from the ids, or a copy of that PDF with each
 * page's image swapped in. Sign reads the stream ProcessDocument wrote and may replace it with a
 * signed one. Export hands an item to the destination, or writes an XML retry item to the retry
 * folder and then to the local one.
 */
using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using ExtendedXmlSerializer;
using GdPicture14;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Xml;

namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// Collects one output document's page images, builds it as TIFF or PDF in documentStream,
    /// optionally signs it, and exports it or falls back to an XML retry item. Dispose releases the
    /// page images and the PDF last used; the imaging instance passed in is shared and stays.
    /// </summary>
    public class MyFilingDocument : IDisposable
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Read here only in the exception messages of ReplaceImages, to show which source pages
        /// the document was built from.
        /// </summary>
        private List<int> _pageNumbers = new List<int>();
        public List<int> PageNumbers
        {
            get
            {
                return _pageNumbers;
            }

            set
            {
                _pageNumbers = value;
            }
        }

        /// <summary>
        /// Counts PageNumbers entries, not the images queued by AddImage, so the two counts can
        /// differ.
        /// </summary>
        public int PageCount
        {
            get
            {
                return PageNumbers.Count;
            }
        }

        private readonly IFiling _filing;

        /// <param name="filing">May not be null</param>
        public MyFilingDocument(IFiling filing, GdPictureImaging gdPicture, string retryFolder, string localRetryFolder, DateTime processingDate, DateTime procesingTime, string settingNameForRetryItem)
        {
            _processingDate = processingDate;
            _processingTime = procesingTime;

            if (filing==null)
            {
                logger.Warn($"filing is null");
            }

            this.retryFolder = retryFolder;
            this.localRetryFolder = localRetryFolder;

            if(localRetryFolder==null)
            {
                logger.Warn($"localRetryFolder is null");
            }

            // Creates the local retry folder up front, so that SaveToRetryFolder's fallback has
            // somewhere to write. Directory.CreateDirectory leaves an existing folder as it is.
            Directory.CreateDirectory(this.localRetryFolder);

            this.gdp = gdPicture;
            _filing = filing;
            // Cached once for PreprocessTopDownAsnyc; TopDown reads the setting again before doing
            // any work.
            needsTopDown = filing.FilingSetting.NeedsTopDown;
            this.settingNameForRetryItem = settingNameForRetryItem;
        }

        /// <summary>
        /// When true, ProcessDocument leaves out the first image id but keeps it in ImageIds, so
        /// Dispose still releases it.
        /// </summary>
        private bool _firstPageShouldBeDeleted = false;

        public bool FirstPageShouldBeDeleted
        {
            get
            {
                return _firstPageShouldBeDeleted;
            }

            set
            {
                _firstPageShouldBeDeleted = value;
            }
        }

        private readonly DateTime _processingDate;
        public DateTime ProcessingDate
        {
            get
            {
                return _processingDate;
            }
        }

        private readonly DateTime _processingTime;
        public DateTime ProcessingTime
        {
            get
            {
                return _processingTime;
            }
        }

        /// <summary>
        /// SignPdf and SignTiff dispose this instance and assign a new one, so a reference taken
        /// before Sign points to a disposed stream.
        /// </summary>
        internal Stream documentStream = new MemoryStream();
        /// <summary>
        /// Filled by ProcessDocument with the task results: clones made by TopDown, or the ids
        /// passed to AddImage when no top-down applies. Dispose releases every id in it.
        /// </summary>
        private readonly List<int> _imageIds = new List<int>();
        /// <summary>
        /// Text of each page of the OCR PDF, in page order. It is filled only when the setting
        /// needs OCR.
        /// </summary>
        internal List<string> ocredPages = new List<string>();

        public IFiling Filing
        {
            get
            {
                return _filing;
            }
        }

        /// <summary>
        /// Set by ProcessDocument to the PDF held by an OcredDocument, and overwritten by SignPdf
        /// with a PDF this object creates.
        /// </summary>
        private GdPicturePDF pdf;
        /// <summary>
        /// Buffers written by Clone; each is kept until Dispose because the cloned PDF was loaded
        /// from it.
        /// </summary>
        private List<Stream> disposableStreams = new List<Stream>();
        /// <summary>
        /// One task per AddImage call, in call order; their results become ImageIds in that same
        /// order, which sets the page order.
        /// </summary>
        private readonly List<System.Threading.Tasks.Task<int>> topdownTasks = new List<System.Threading.Tasks.Task<int>>();
        private List<int> ImageIds { get => _imageIds; }

        private readonly bool needsTopDown;

        private bool disposedValue;

        public void ProcessDocument(List<OcredDocument> ocredPdfs)
        {
            // Waits for every queued top-down task, so AddImage calls made after this point are
            // not part of the document. WaitAll throws an AggregateException if any task failed.
            var some = topdownTasks.ToArray();
            System.Threading.Tasks.Task.WaitAll(some);

            ImageIds.Clear();
            // Select keeps task order, so image i is the result of the i-th AddImage call.
            ImageIds.AddRange(topdownTasks.Select(t => t.Result));

            GdPictureStatus gdPictureStatus = GdPictureStatus.OK;
            if (Filing.FilingSetting.NeedsOcr)
            {
                // First throws InvalidOperationException when no OCR PDF has the configured
                // language. The same happens on the else branch when none has OCRLanguage.None.
                pdf = ocredPdfs.First(o => o.OCRLanguage == Filing.FilingSetting.OCRLanguage).Pdf;
                AssignPageText(pdf);
            }
            else
            {
                pdf = ocredPdfs.First(o => o.OCRLanguage == OCRLanguage.None).Pdf;
            }

            // Example: ImageIds [a, b, c] with FirstPageShouldBeDeleted gives [b, c]; without it,
            // the list is [a, b, c].
            List<int> imageIds = new List<int>(ImageIds.Skip(FirstPageShouldBeDeleted ? 1 : 0));

            if (Filing.FileHandling.FileType == FileType.Tiff)
            {
                gdPictureStatus = ProcessTiff(imageIds);
                if (gdPictureStatus != GdPictureStatus.OK)
                {
                    logger.Error("ProcessTiff: {0} ", gdPictureStatus);
                    // A TIFF failure leaves documentStream holding whatever was written before the
                    // failing call.
                    return;
                }
            }
            else
            {
                gdPictureStatus = ProcessPdf(pdf, imageIds);
                if (gdPictureStatus != GdPictureStatus.OK)
                {
                    // Only the CloseDocument status reaches this branch, because ReplaceImages
                    // reports its failures by throwing.
                    logger.Error("ProcessPdf: {0} ", gdPictureStatus);
                }
            }
        }

        /// <summary>
        /// Builds a multipage TIFF in documentStream from the ids in order. Needs at least one id,
        /// or imageIds[0] throws. The pages stay, as other filings of the document use them too.
        /// </summary>
        private GdPictureStatus ProcessTiff(List<int> imageIds)
        {
            int multiPageId;

            multiPageId = gdp.TiffCreateMultiPageFromGdPictureImage(imageIds[0]);
            if (multiPageId == 0)
            {
                // A zero id means creation failed; GetStat gives the status of that last imaging
                // call.
                return gdp.GetStat();
            }

            // Saving starts the file in documentStream with the first page, and each later id is
            // appended in order. For example, ids [7, 8, 9] give three pages in that order.
            gdp.TiffSaveAsMultiPageFile(multiPageId, documentStream, Filing.FileHandling.FileCompression.ToTiffCompression());
            for (int i = 1; i < imageIds.Count; i++)
            {
                gdp.TiffAddToMultiPageFile(multiPageId, imageIds[i]);
            }

            gdp.TiffCloseMultiPageFile(multiPageId);
            // Releases only the multipage handle, not the page images it was built from.
            return gdp.ReleaseGdPictureImage(multiPageId);
        }

        /// <summary>
        /// Wraps this document with the page's reference and barcode values in a FilingItem. It
        /// tries the destination first, then the retry folder, then the local retry folder. The
        /// method returns on the first success and throws if all three fail.
        /// </summary>
        public void Export(MyPageResult result, IBaseNamingSetting baseNaming)
        {
            string documentRefenceValue = result.ValidationResult.DocumentReferenceValue;
            string barcodeValue = result.ValidationResult.BarcodeValue;

            IFilingItem item = new FilingItem(this, documentRefenceValue, barcodeValue, baseNaming);

            try
            {
                // The flag is true only for a TIFF that needs OCR; SaveToRetryFolder stores the
                // same value as SaveFullTextSeparately.
                if (Filing.Destination.Save(item, Filing.FileHandling.FileType == FileType.Tiff && Filing.FilingSetting.NeedsOcr))
                {
                    item = null;
                    return;
                }
            }
            catch (Exception ex)
            {
                // A Save that throws is treated like one that returns false, so control falls
                // through to the retry folders.
                logger.Error(ex);
            }

            //Retry Export with separate saving
            if (SaveToRetryFolder(item, retryFolder) || SaveToRetryFolder(item, localRetryFolder))
            {
                item = null;
                return;
            }

            // Reached only when the destination and both retry folders have failed; the exception
            // goes to the caller.
            throw new Exception("Couldn't save item to retry-folder.");
        }

        /// <summary>
        /// Returns true once the XML file is written, and false after logging any exception, such
        /// as a failed conversion, a serializer error or a missing folder.
        /// </summary>
        private bool SaveToRetryFolder(IFilingItem item, string folder)
        {
            try
            {
                // References are enabled so that objects reached more than once from the retry
                // item are written once and referenced after that.
                ExtendedXmlSerializer.IExtendedXmlSerializer serializer = new ExtendedXmlSerializer.Configuration.ConfigurationContainer()
                    .EnableAllConstructors()
                    .EnableReferences()
                    .UseOptimizedNamespaces()
                    .Create();

                // The cast holds for items built by Export, which always creates a FilingItem.
                RetryItem converted = ((FilingItem)item).Convert();
                converted.SaveFullTextSeparately = Filing.FileHandling.FileType == FileType.Tiff && Filing.FilingSetting.NeedsOcr;
                converted.Destination = Filing.Destination;
                converted.SettingName = settingNameForRetryItem;
                var serializedString = serializer.Serialize(new XmlWriterSettings { Indent = true }, converted);

                // A new GUID per call gives each retry attempt its own file name, so earlier items
                // are never overwritten.
                string path = Path.Combine(folder, Guid.NewGuid() + ".xml");
                logger.Warn("Saving item to Retry-Folder: {0} with filename: {1}", folder, Path.GetFileName(path));
                System.IO.File.WriteAllText(path, serializedString);
                return true;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
            }

            return false;
        }

        /// <summary>
        /// Works on a clone, so the OCR PDF passed in keeps its own page images.
        /// </summary>
        private GdPictureStatus ProcessPdf(GdPicturePDF pdf, List<int> imageIds)
        {
            GdPicturePDF _pdf;
            Clone(pdf, out _pdf);
            try
            {
                ReplaceImages(_pdf, imageIds);
            }
            catch
            {
                // The clone is disposed before rethrowing, so a failed replacement does not leave
                // it open.
                _pdf.Dispose();
                throw;
            }

            // Only a clone whose images were all replaced is written to documentStream.
            _pdf.SaveToStream(documentStream);
            GdPictureStatus result = _pdf.CloseDocument();
            _pdf.Dispose();
            return result;
        }

        /// <summary>
        /// Returns OK and leaves documentStream as it is when signing is not required; otherwise it
        /// picks the signer by file type.
        /// </summary>
        public GdPictureStatus Sign()
        {
            if (Filing.FilingSetting.NeedsSigning)
            {
                if (Filing.FileHandling.FileType == FileType.Tiff)
                {
                    return SignTiff();
                }
                return SignPdf();
            }
            return GdPictureStatus.OK;
        }

        /// <summary>
        /// Loads the built document into a new pdf (the OCR PDF is disposed by the document by now),
        /// signs it into a new stream, and replaces documentStream with the signed bytes. If
        /// signing fails the unsigned stream is kept.
        /// </summary>
        private GdPictureStatus SignPdf()
        {
            pdf = new GdPicturePDF();
            // Writing the document left the stream positioned at its end, so the stream is rewound
            // before loading.
            documentStream.Position = 0;
            GdPictureStatus result = pdf.LoadFromStream(documentStream, false);
            if (result != GdPictureStatus.OK)
            {
                return result;
            }

            using (var signedOutputStream = new MemoryStream())
            {
                result = DocumentSigner.Sign(pdf, Filing.FilingSetting.SigningSetting, signedOutputStream, String.Empty);
               
                logger.Trace("Signing resulted in: {0}", result);

                if (result != GdPictureStatus.OK)
                {
                    return result;
                }

                // The signed stream is rewound so that CopyTo starts at its first byte.
                signedOutputStream.Seek(0, SeekOrigin.Begin);

                documentStream.Dispose();
                documentStream = new MemoryStream();
                // CopyTo leaves the new documentStream positioned at its end, so whoever reads it
                // next must rewind it.
                signedOutputStream.CopyTo(documentStream);
            }
            return result;
        }

        /// <summary>
        /// Loads the built TIFF as an image, signs it and saves it with the configured compression
        /// in place of documentStream. If signing fails the unsigned stream is kept.
        /// </summary>
        private GdPictureStatus SignTiff()
        {
            // The stream is rewound because building or signing left its position at the end.
            documentStream.Position = 0;
            int imageId = gdp.CreateGdPictureImageFromStream(documentStream);
            if (imageId == 0)
            {
                // A zero id means the stream could not be loaded as an image; this is reported as
                // InvalidParameter.
                return GdPictureStatus.InvalidParameter;
            }

            GdPictureStatus gdPictureStatus = gdp.GetStat();
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                gdp.ReleaseGdPictureImage(imageId);
                return gdPictureStatus;
            }

            gdPictureStatus = DocumentSigner.Sign(imageId, Filing.FilingSetting.SigningSetting, gdp);

            // If signing fails the unsigned stream is kept.
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                gdp.ReleaseGdPictureImage(imageId);
                return gdPictureStatus;
            }

            // The signed image is written to a stream of its own, as the image was loaded from
            // documentStream, and replaces the unsigned one once closed.
            var signedStream = new MemoryStream();
            gdPictureStatus = gdp.TiffSaveAsMultiPageFile(imageId, signedStream, Filing.FileHandling.FileCompression.ToTiffCompression());
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                gdp.ReleaseGdPictureImage(imageId);
                return gdPictureStatus;
            }

            // Closing finishes the TIFF written into signedStream before it replaces
            // documentStream.
            gdPictureStatus = gdp.TiffCloseMultiPageFile(imageId);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                gdp.ReleaseGdPictureImage(imageId);
                return gdPictureStatus;
            }

            documentStream.Dispose();
            documentStream = signedStream;
            return gdp.ReleaseGdPictureImage(imageId);
        }

        /// <summary>
        /// Copies the PDF by saving it to a new stream and loading that stream into a new instance.
        /// The stream is registered for disposal before the status check, so it is released in
        /// Dispose even when saving fails.
        /// </summary>
        private GdPictureStatus Clone(GdPicturePDF pdf, out GdPicturePDF clonedPdf)
        {
            clonedPdf = new GdPicturePDF();
            MemoryStream stream = new MemoryStream();
            GdPictureStatus result = pdf.SaveToStream(stream);
            disposableStreams.Add(stream);

            if (result != GdPictureStatus.OK)
            {
                return result;
            }

            // SaveToStream leaves the position at the end, so the stream is rewound before
            // loading.
            stream.Seek(0, SeekOrigin.Begin);
            return clonedPdf.LoadFromStream(stream, false);
        }

        /// <summary>
        /// For each page in turn, swaps the first image resource for the matching id. It throws on
        /// the first status that is not OK, so a failure stops at that page and leaves the earlier
        /// pages already replaced.
        /// </summary>
        private GdPictureStatus ReplaceImages(GdPicturePDF pdf, List<int> imageIds)
        {
            int pageCount = pdf.GetPageCount();
            logger.Debug($" pageCount = {pageCount}");
            logger.Debug($" imageIds.Count = {imageIds.Count}");
            for (int pageNumber = 1; pageNumber <= pageCount; pageNumber++)
            {
                GdPictureStatus gdPictureStatus = pdf.SelectPage(pageNumber);
                if (gdPictureStatus != GdPictureStatus.OK)
                {
                    throw new Exception(string.Format("ReplaceImages.SelectPage({0}) returned {1} for pageNo: {2} with actual pageNumbers: {3}", pageNumber, gdPictureStatus, pageNumber, string.Join(",", this.PageNumbers)));
                }

                logger.Debug($" pageNumber - 1 = {pageNumber - 1}");

                // Page numbers start at 1 and list indexes at 0. Page 3 therefore takes
                // imageIds[2], and a list shorter than the page count throws
                // ArgumentOutOfRangeException.
                int imageId = imageIds[pageNumber - 1];
                // Only the first image resource on each page is replaced.
                string imageResourceName = pdf.GetPageImageResName(0);

                gdPictureStatus = pdf.ReplaceImage(imageResourceName, imageId, false);
                if (gdPictureStatus != GdPictureStatus.OK)
                {
                    throw new Exception(string.Format("ReplaceImages.ReplaceImage returned {0} for id: {1} with imageResourceName: {2} for pageNo: {3} with actual pageNumbers: {4}", gdPictureStatus, imageId, imageResourceName, pageNumber, string.Join(",", this.PageNumbers)));
                }
            }
            return GdPictureStatus.OK;
        }

        /// <summary>
        /// Appends the text of each page in order, so after a single call the text of page n sits
        /// at index n - 1.
        /// </summary>
        private void AssignPageText(GdPicturePDF pdf)
        {
            int pageCount = pdf.GetPageCount();
            for (int pageNumber = 1; pageNumber <= pageCount; pageNumber++)
            {
                pdf.SelectPage(pageNumber);
                ocredPages.Add(pdf.GetPageText());
            }
        }

        private readonly GdPictureImaging gdp;
        private string retryFolder;
        private string localRetryFolder;
        private readonly string settingNameForRetryItem;

        /// <summary>
        /// Queues the page without waiting for it. The order of calls sets the order of pages in
        /// the document.
        /// </summary>
        public void AddImage(int imageId)
        {
            topdownTasks.Add(PreprocessTopDownAsnyc(imageId));
        }

        /// <summary>
        /// When top-down is off, the id is returned as it is in an already completed task.
        /// Otherwise TopDown runs on the thread pool and the task yields the id of the cleaned
        /// clone.
        /// </summary>
        private async System.Threading.Tasks.Task<int> PreprocessTopDownAsnyc(int imageId)
        {
            if (!needsTopDown)
            {
                return imageId;
            }

            // Assigned inside the lambda and read only after the await, so the value written by
            // TopDown is the one returned.
            int topDownId = default(int);
            await System.Threading.Tasks.Task.Run(new Action(() =>
            {
                // The imaging instance is shared by all pages and filings, so one page at a time
                // uses it.
                lock (gdp)
                {
                    topDownId = TopDown(imageId);
                }
            })).ConfigureAwait(false);

            return topDownId;
        }

        private int TopDown(int imageId)
        {
            if (!Filing.FilingSetting.NeedsTopDown)
            {
                return imageId;
            }

            float desiredResolution = Filing.FilingSetting.TopDownSetting.Resolution;
            // The setting is a percentage; for example, 50 becomes a threshold of 0.5.
            float threshold = 0.01f * Filing.FilingSetting.TopDownSetting.Threshhold;
            var colorFormat = Filing.FilingSetting.TopDownSetting.ColorFormat;

            // Works on a clone so the page image passed in stays unchanged. Failures in either
            // step are logged and the clone is still returned, possibly only partly converted.
            int clonedPageImageId = gdp.CreateClonedGdPictureImage(imageId);
            GdPictureStatus gdPictureStatus = ChangeColorFormat(colorFormat, clonedPageImageId, (float)threshold);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                logger.Error("TopDown.ChangeColorFormat({0}, {1}, {2}) returned {3}", colorFormat, clonedPageImageId, threshold, gdPictureStatus);
            }

            gdPictureStatus = ChangeResolution(clonedPageImageId, (float)desiredResolution);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                logger.Error("TopDown.ChangeResolution({0}, {1}) returned {2}", clonedPageImageId, desiredResolution, gdPictureStatus);
            }

            return clonedPageImageId;
        }

        /// <summary>
        /// TrueColor leaves the image as is, BlackAndWhite binarizes with the threshold, and
        /// every other format becomes 8-bit grayscale.
        /// </summary>
        private GdPictureStatus ChangeColorFormat(ColorFormat colorFormat, int clonedPageImageId, float threshold)
        {
            if (colorFormat == ColorFormat.TrueColor)
            {
                return GdPictureStatus.OK;
            }
            else if (colorFormat == ColorFormat.BlackAndWhite)
            {
                return gdp.ConvertTo1BppSauvola(clonedPageImageId, (float)threshold);
            }
            else
            {
                return gdp.ConvertTo8BppGrayScale(clonedPageImageId);
            }
        }

        /// <summary>
        /// Does nothing when the image reports a resolution of 0, which also avoids dividing by
        /// zero, or when it already has the desired value.
        /// </summary>
        private GdPictureStatus ChangeResolution(int imageId, float desiredResolution)
        {
            float originalResolution = gdp.GetHorizontalResolution(imageId);

            if (originalResolution == 0 || originalResolution == desiredResolution)
            {
                return GdPictureStatus.OK;
            }

            // Scales by a percentage: a 200 dpi image set to 300 is scaled to 300 * 100 / 200 =
            // 150 %. Both resolution tags are then set to 300.
            GdPictureStatus gdPictureStatus = gdp.Scale(imageId, desiredResolution * 100 / originalResolution, InterpolationMode.HighQualityBicubic);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                return gdPictureStatus;
            }

            gdPictureStatus = gdp.SetHorizontalResolution(imageId, desiredResolution);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                return gdPictureStatus;
            }

            return gdp.SetVerticalResolution(imageId, desiredResolution);
        }

        #region IDisposable Support

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                logger.Debug($"disposedValue = {disposedValue}");
                logger.Debug($"disposing = {disposing}");

                if (disposing)
                {
                    logger.Debug($"disposableStreams !=null = {disposableStreams != null}");
                    logger.Debug($"disposableStreams.Count = {disposableStreams.Count}");
                    foreach (Stream stream in disposableStreams)
                    {
                        logger.Debug("stream.Dispose();");
                        
                        stream.Dispose();
                    }
                    // Covers every id taken from the tasks, including a first page that
                    // ProcessDocument skipped.
                    foreach (int id in ImageIds)
                    {
                        logger.Debug("gdp.ReleaseGdPictureImage(id);");
                        gdp.ReleaseGdPictureImage(id);
                    }
                    if (pdf != null)
                    {
                        pdf.Dispose();
                    }

                    logger.Debug($"gdp !=null = {gdp != null}");
                }

                logger.Debug($"documentStream !=null = {documentStream != null}");
                // documentStream is disposed on both the Dispose path and the finalizer path,
                // unlike the other resources.
                documentStream.Dispose();

                disposedValue = true;
            }
        }

        ~MyFilingDocument()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) oben ein.
            Dispose(false);
        }

        // Dieser Code wird hinzugefügt, um das Dispose-Muster richtig zu implementieren.
        public void Dispose()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) oben ein.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support


    }
}
