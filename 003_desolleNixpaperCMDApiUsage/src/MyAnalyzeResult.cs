/*
 * Holds an analysis result and a mapping from splitter index to filings, exposed only through
 * read-only getters.
 */
using de.solleNix.paperCMD.IO;

namespace de.solleNix.paperCMD.Api.Usage
{
    public class MyAnalyzeResult
    {
        private AnalyzeResult analyzeResult;

        private SplitterIndexToFilings colorToFilings;

        public AnalyzeResult AnalyzeResult { get { return analyzeResult; } }

        public SplitterIndexToFilings ColorToFilings
        {
            get { return this.colorToFilings; }
        }

    }
}
