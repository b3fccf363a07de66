/*
 * Deserialization target for a chat-completion reply. get_choices hands back the Choices list, and
 * KIWrapper.QueryKI reads the first entry of that list for the answer text.
 */
using System.Collections.Generic;

namespace de.solleNix.paperCMD.Api.Usage.KI
{
    internal sealed class DocumentResponse
    {
        private string id = string.Empty;

        private string model = string.Empty;

        private string created = string.Empty;

        public List<Choice> Choices { get; set; }

        public List<Choice> get_choices()
        {
            return Choices;
        }
    }
}
