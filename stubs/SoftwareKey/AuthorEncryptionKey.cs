// Stand-in for the licence client library's author encryption key; the stand-in decrypts nothing.
namespace com.softwarekey.Client.Licensing
{
    public class AuthorEncryptionKey
    {
        public AuthorEncryptionKey(string envelope, string signature, bool option)
        {
        }
    }
}
