namespace de.solleNix.paperCMD.IO
{
    public enum FileType
    {
        None,
        Pdf,
        Tiff
    }
}
