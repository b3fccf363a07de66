namespace de.solleNix.paperCMD.Api.Usage.KI
{
    /// <summary>
    /// Reply message; only its content is read.
    /// </summary>
    internal sealed class Message
    {
        private string role = string.Empty;

        private string content = string.Empty;

        public string get_content()
        {
            return content;
        }
    }
}
