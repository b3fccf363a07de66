namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// A system outside the product that is reached over the network, such as a chat-completion
    /// server; its secret is asked for through CredentialsDialog.
    /// </summary>
    public interface IExternalSystem
    {
    }
}
