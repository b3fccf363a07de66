namespace de.solleNix.paperCMD.Api.Usage
{
    using System;

    /// <summary>
    /// Event arguments for a new analyzed page.
    /// </summary>
    public class DocumentNewPageEventArgs : EventArgs
    {
    }
}
