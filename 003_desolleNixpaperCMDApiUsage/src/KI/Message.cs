/*
 * Message of a response choice. QueryKI returns its Content, which is empty by default, as the
 * answer.
 */
namespace de.solleNix.paperCMD.Api.Usage.KI
{
    internal sealed class Message
    {
        private string role = string.Empty;

        public string Content { get; set; } = string.Empty;

        public string get_content()
        {
            return Content;
        }
    }
}
