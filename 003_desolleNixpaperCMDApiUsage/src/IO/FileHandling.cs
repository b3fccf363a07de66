namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// The file type and compression a filing writes.
    /// </summary>
    public class FileHandling
    {
        public FileType FileType { get; set; }

        public FileCompression FileCompression { get; set; }
    }
}
