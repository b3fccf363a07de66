namespace de.solleNix.Mail
{
    /// <summary>
    /// How to log in to a server; the values are those of MailBee.AuthenticationMethods.
    /// </summary>
    public enum AuthenticationMethods
    {
        None = 0,
        Auto = 1
    }
}
