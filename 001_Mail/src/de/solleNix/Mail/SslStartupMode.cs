namespace de.solleNix.Mail
{
    /// <summary>
    /// When TLS starts on a connection; the values are those of MailBee.Security.SslStartupMode.
    /// </summary>
    public enum SslStartupMode
    {
        Manual = 0,
        OnConnect = 1,
        UseStartTls = 2
    }
}
