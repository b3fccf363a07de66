/*
 * Carries what is needed to process one document again: setting name, processing date and time,
 * recognized barcode and document-reference text, base name, full text, file type, raw content
 * bytes and an optional filing destination. The strings start empty and FormatSetting starts as a
 * new default instance; SettingName, Content and Destination start null.
 */
using de.solleNix.paperCMD.IO;

namespace de.solleNix.paperCMD.Api.Usage
{
    public class RetryItem
    {
        #region Public Properties

        public string SettingName { get; set; }

        public bool SaveFullTextSeparately { get; set; } = false;

        public IFormatSetting FormatSetting { get; set; } = new Setting.FormatSetting();

        public System.DateTime ProcessingDate { get; set; }

        public System.DateTime ProcessingTime { get; set; }

        public string DocumentReferenceOcrResult { get; set; } = string.Empty;

        public string BarcodeResult { get; set; } = string.Empty;

        public string BaseName { get; set; } = string.Empty;

        public string FullText { get; set; } = string.Empty;

        public FileType FileType { get; set; }

        public byte[] Content { get; set; }

        public IFilingDestination Destination { get; set; } = null;

        #endregion Public Properties
    }
}
