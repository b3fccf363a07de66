namespace de.solleNix.paperCMD.IO.Filings.Common
{
    /// <summary>
    /// Gives the secret of an external system, named by server, port and identifier, as Password:
    /// the password handed in. Without one there is nothing to give, and null is returned.
    /// </summary>
    public class CredentialsDialog
    {
        public string Password { get; private set; }

        public static CredentialsDialog GetPassword(bool showDialog, string password, string server, int port, string identifier)
        {
            return string.IsNullOrEmpty(password) ? null : new CredentialsDialog { Password = password };
        }
    }
}
