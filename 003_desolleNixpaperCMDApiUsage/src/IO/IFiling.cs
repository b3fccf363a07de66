namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// One configured output: what is done with a document, how it is written and where it is
    /// delivered. The library's caller supplies the filings.
    /// </summary>
    public interface IFiling
    {
        string FilingName { get; }
        FilingSetting FilingSetting { get; }
        FileHandling FileHandling { get; }
        IFilingDestination Destination { get; }
    }
}
