using System.Collections.Generic;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;

namespace de.solleNix.paperCMD.Api.Usage
{
    public interface IDocument
    {
        /// <summary>
        /// Naming settings are applied when the document's file name is built.
        /// </summary>
        IList<IBaseNamingSetting> BaseNamingSettings { get; set; }

        void AddPage(MyPageResult pageResult);

        /// <summary>
        /// Decides which filings the document is exported to.
        /// </summary>
        SplitterIndexToFilings AssignedSplitterIndexToFilings { get; set; }

        int PageCount { get; }

        /// <summary>
        /// True if this document needs to be processed with OCR.
        /// </summary>
        bool NeedsOcr { get; }

        /// <summary>
        /// True if this document needs to be processed with TopDown.
        /// </summary>
        bool NeedsTopDown { get; }

        /// <summary>
        /// True if this document needs to be processed with signing.
        /// </summary>
        bool NeedsSigning { get; }

        IReadOnlyCollection<MyPageResult> Pages { get; }

        void OcrDocument();

        void SignDocument();

        void ExportFilings();

        /// <summary>
        /// Releases the page resources; other members must not be used after this call.
        /// </summary>
        void Dispose();
    }
}
