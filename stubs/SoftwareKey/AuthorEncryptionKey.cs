// Stand-in for the licence client library's author encryption key: it only keeps the key texts.
namespace com.softwarekey.Client.Licensing
{
    public class AuthorEncryptionKey
    {
        public AuthorEncryptionKey(string envelope, string signature, bool option)
        {
            Envelope = envelope;
            Signature = signature;
            Option = option;
        }

        public string Envelope { get; }

        public string Signature { get; }

        public bool Option { get; }
    }
}
