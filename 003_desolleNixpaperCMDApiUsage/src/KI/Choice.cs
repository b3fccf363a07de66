namespace de.solleNix.paperCMD.Api.Usage.KI
{
    /// <summary>
    /// One answer option from the chat-completion response; the fields are private and filled by
    /// deserialization.
    /// </summary>
    internal sealed class Choice
    {
        public Message get_message()
        {
            return message;
        }

        private Message message;

        private string finish_reason = string.Empty;

        public Choice()
        {
        }
    }
}
