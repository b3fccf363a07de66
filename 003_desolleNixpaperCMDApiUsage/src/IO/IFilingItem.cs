using System;
using System.IO;

namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// The read-only view of a document handed to a filing destination.
    /// </summary>
    public interface IFilingItem
    {
        IFormatSetting FormatSetting { get; }
        DateTime ProcessingDate { get; }
        DateTime ProcessingTime { get; }
        string DocumentReferenceOcrResult { get; }
        string BarcodeResult { get; }
        string BaseName { get; }
        Stream DocumentStream { get; }
        string FullText { get; }
        FileType FileType { get; }
    }
}
