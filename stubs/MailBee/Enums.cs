// Stand-in for MailBee's enums that the mail part uses. de.solleNix.Mail's own enums are cast to
// these by numeric value, so both keep the same numbers.
namespace MailBee
{
    /// <summary>None: no login; Auto: any method that the server offers.</summary>
    public enum AuthenticationMethods
    {
        None = 0,
        Auto = 1
    }
}

namespace MailBee.Security
{
    /// <summary>Manual: no TLS is started; OnConnect: TLS from the start; UseStartTls: STARTTLS after the greeting.</summary>
    public enum SslStartupMode
    {
        Manual = 0,
        OnConnect = 1,
        UseStartTls = 2
    }

    /// <summary>Auto: the protocols that the system allows.</summary>
    public enum SecurityProtocol
    {
        Auto = 0
    }
}

namespace MailBee.Mime
{
    public enum NewAttachmentOptions
    {
        None = 0,
        Inline = 1
    }

    /// <summary>None: MimeKit chooses the encoding.</summary>
    public enum MailTransferEncoding
    {
        None = 0
    }
}
