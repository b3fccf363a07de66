// Stand-in for MailBee's SMTP server settings, read by the stand-in's Smtp.
using MailBee.Security;

namespace MailBee.SmtpMail
{
    public class SmtpServer
    {
        public AuthenticationMethods AuthMethods { get; set; }

        public string UserName { get; set; }

        public string Password { get; set; }

        public SslStartupMode SslStartupMode { get; set; }

        /// <summary>Auto, the only value, leaves the protocols to the system.</summary>
        public SecurityProtocol SslProtocol { get; set; }

        /// <summary>Host name or address.</summary>
        public string Name { get; set; }

        public int Port { get; set; }

        /// <summary>Milliseconds.</summary>
        public int Timeout { get; set; }
    }
}
