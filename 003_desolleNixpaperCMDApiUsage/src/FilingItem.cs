using System;
using System.Linq;
using de.solleNix.paperCMD.IO;
using NLog;
using de.solleNix.paperCMD.Api.Usage.Setting;
using de.solleNix.paperCMD.Common;
using System.IO;

namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// Item which gets passed to exporters to give them all data they need about the still processing filing
    /// </summary>
    public class FilingItem : IFilingItem
    {
        #region Private Fields
        
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private IFormatSetting formatSetting = new FormatSetting();

        private DateTime processingDate;

        private DateTime processingTime;

        private string documentReferenceOcrResult = string.Empty;

        private string barcodeResult = string.Empty;

        private string baseName = string.Empty;

        private Stream documentStream;

        private string fullText = string.Empty;

        private FileType fileType;

        private IBaseNamingSetting baseNamingSetting;

        private int pageCount;
        #endregion

        #region Constructors
        
        /// <summary>
        /// Initializes a new instance of the <see cref="FilingItem"/> class.
        /// </summary>
        public FilingItem()
        {
        }

        /// <summary>
        /// Builds the exporter view of a filed document and computes its base name once; later
        /// changes to the settings do not update BaseName.
        /// </summary>
        public FilingItem(MyFilingDocument filingDocument, string documentReferenceOcrResult,
            string barcodeResult, IBaseNamingSetting baseNamingSetting)
        {
            // The format settings must be set before GenerateBaseName runs, because the base name
            // uses these formats.
            FormatSetting = new FormatSetting()
                                {
                                    DateFormat = baseNamingSetting.DateFormat,
                                    TimeFormat = baseNamingSetting.TimeFormat,
                                    CounterFormat = baseNamingSetting.CounterFormat,
                                };
            ProcessingDate = filingDocument.ProcessingDate;
            ProcessingTime = filingDocument.ProcessingTime;
            DocumentReferenceOcrResult = documentReferenceOcrResult;
            BarcodeResult = barcodeResult;
            PageCount = filingDocument.PageCount;

            // The stream is shared with the filing document, not copied, so whoever disposes one
            // affects the other.
            DocumentStream = filingDocument.documentStream;
            // Each OCR'd page becomes one line; with no pages the full text is empty.
            FullText = string.Join(Environment.NewLine, filingDocument.ocredPages);
            FileType = filingDocument.Filing.FileHandling.FileType;
            BaseNamingSetting = baseNamingSetting;
            // This must come last, because the base name reads every property set above.
            BaseName = GenerateBaseName();
        }

        private string GenerateBaseName()
        {
            // The template is all part values joined in order, and each placeholder is then
            // replaced by its value; a part whose key matches no case stays as literal text.
            string baseName = string.Join("", BaseNamingSetting.BaseNamingParts.Select(kvp => kvp.Value));
            // Replace acts on every occurrence, so a placeholder text that also appears inside an
            // earlier replacement result is replaced as well.
            foreach (IBaseNamingPart kvp in BaseNamingSetting.BaseNamingParts)
            {
                switch (kvp.Key)
                {
                    case TextReplacements.Date:
                        // The date is formatted with the item's FormatSetting, which the
                        // constructor copies from the naming setting before this runs.
                        baseName = baseName.Replace(kvp.Value, ProcessingDate.ToString(FormatSetting.DateFormat));
                        break;
                    case TextReplacements.Time:
                        baseName = baseName.Replace(kvp.Value, ProcessingTime.ToString(FormatSetting.TimeFormat));
                        break;
                    case TextReplacements.DocumentReference:
                        baseName = baseName.Replace(kvp.Value, DocumentReferenceOcrResult);
                        break;
                    case TextReplacements.Barcode:
                        baseName = baseName.Replace(kvp.Value, BarcodeResult);
                        break;
                    case TextReplacements.Page_count:
                        // The page count is written without padding, so 7 pages gives "7".
                        baseName = baseName.Replace(kvp.Value, PageCount.ToString());
                        break;
                }
            }
            return baseName;
        }
        #endregion

        /// <summary>
        /// format settings of the job container
        /// </summary>
        public IFormatSetting FormatSetting
        {
            get { return formatSetting; }
            internal set { formatSetting = value; }
        }

        /// <summary>
        /// Gets date of the start of processing this item
        /// </summary>
        public DateTime ProcessingDate
        {
            get { return processingDate; }
            internal set { processingDate = value; }
        }

        /// <summary>
        /// Gets time of the star of processing this item
        /// </summary>
        public DateTime ProcessingTime
        {
            get { return processingTime; }
            internal set { processingTime = value; }
        }
        
        /// <summary>
        /// Gets result of the document reference OCR
        /// </summary>
        public string DocumentReferenceOcrResult
        {
            get { return documentReferenceOcrResult; }
            internal set { documentReferenceOcrResult = value; }
        }

        /// <summary>
        /// Gets result of the barcoderecognition
        /// </summary>
        public string BarcodeResult
        {
            get { return barcodeResult; }
            internal set { barcodeResult = value; }
        }

        /// <summary>
        /// Gets the computed basename
        /// </summary>
        public string BaseName
        {
            get { return baseName; }
            internal set { baseName = value; }
        }

        /// <summary>
        /// Stream which contains the document filed
        /// </summary>
        public Stream DocumentStream
        {
            get { return documentStream; }
            internal set { documentStream = value; }
        }

        /// <summary>
        /// Gets text which was optioanlly read from the document
        /// </summary>
        public string FullText
        {
            get { return fullText; }
            internal set { fullText = value; }
        }

        /// <summary>
        /// document filetype
        /// </summary>
        public FileType FileType
        {
            get { return fileType; }
            internal set { fileType = value; }
        }

        /// <summary>
        /// Gets or sets setting how the basename of the document is computed
        /// </summary>
        public IBaseNamingSetting BaseNamingSetting
        {
            get { return baseNamingSetting; }
            internal set { baseNamingSetting = value; }
        }

        /// <summary>
        /// amount of pages in the document part
        /// </summary>
        public int PageCount
        {
            get { return pageCount; }
            internal set { pageCount = value; }
        }
    }
}
