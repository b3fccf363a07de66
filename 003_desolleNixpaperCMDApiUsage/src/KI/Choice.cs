namespace de.solleNix.paperCMD.Api.Usage.KI
{
    /// <summary>
    /// One answer option from the chat-completion response, filled by deserialization.
    /// </summary>
    internal sealed class Choice
    {
        public Message get_message()
        {
            return Message;
        }

        public Message Message { get; set; }

        private string finish_reason = string.Empty;

        public Choice()
        {
        }
    }
}
