namespace de.solleNix.Mail
{
    /// <summary>
    /// An SMTP server.
    /// </summary>
    public interface ISmtpServer : IEmailServer
    {
    }
}
