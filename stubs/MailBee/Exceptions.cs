// Stand-in for the MailBee exceptions that the mail part catches. Each derives straight from
// MailBeeException; the stand-in's Smtp throws them for MailKit's errors.
using System;

namespace MailBee
{
    public class MailBeeException : Exception
    {
        public MailBeeException(string message, Exception inner) : base(message, inner) { }
    }

    public class MailBeeLoginNoCredentialsException : MailBeeException
    {
        public MailBeeLoginNoCredentialsException(string message) : base(message, null) { }
    }

    public class MailBeeLoginNoSupportedMethodsException : MailBeeException
    {
        public MailBeeLoginNoSupportedMethodsException(string message) : base(message, null) { }
    }

    /// <summary>The server could not be reached: its name did not resolve or its port refused.</summary>
    public class MailBeeGetRemoteHostNameException : MailBeeException
    {
        public MailBeeGetRemoteHostNameException(string message, Exception inner) : base(message, inner) { }
    }

    public class MailBeeSocketTimeoutException : MailBeeException
    {
        public MailBeeSocketTimeoutException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace MailBee.Security
{
    public class MailBeeSslNegotiationException : MailBeeException
    {
        public MailBeeSslNegotiationException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace MailBee.SmtpMail
{
    public class MailBeeSmtpRefusedSenderException : MailBeeException
    {
        public MailBeeSmtpRefusedSenderException(string message, Exception inner) : base(message, inner) { }
    }

    public class MailBeeSmtpRefusedRecipientException : MailBeeException
    {
        public MailBeeSmtpRefusedRecipientException(string message, Exception inner) : base(message, inner) { }
    }

    public class MailBeeSmtpLoginBadCredentialsException : MailBeeException
    {
        public MailBeeSmtpLoginBadCredentialsException(string message, Exception inner) : base(message, inner) { }
    }
}
