namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// Delivers a finished document; false tells the caller to keep it in a retry folder.
    /// </summary>
    public interface IFilingDestination
    {
        bool Save(IFilingItem item, bool saveFullTextSeparately);
    }
}
