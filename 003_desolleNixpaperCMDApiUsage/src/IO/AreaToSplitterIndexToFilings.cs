namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// The filings of one splitter index in one area of the page.
    /// </summary>
    public class AreaToSplitterIndexToFilings
    {
        public int Area { get; set; }

        public SplitterIndexToFilings ColorToFilings { get; set; } = new SplitterIndexToFilings();
    }
}
