namespace de.solleNix.paperCMD.Common
{
    /// <summary>
    /// One part of a file-name template: a literal, or a placeholder replaced by its key.
    /// </summary>
    public interface IBaseNamingPart
    {
        TextReplacements Key { get; set; }
        string Value { get; set; }
    }
}
