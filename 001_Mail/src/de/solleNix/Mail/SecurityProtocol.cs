namespace de.solleNix.Mail
{
    /// <summary>
    /// TLS protocol of a connection; the values are those of MailBee.Security.SecurityProtocol.
    /// </summary>
    public enum SecurityProtocol
    {
        Auto = 0
    }
}
