// Stand-in for MailBee's SMTP client: the session is handed on to MailKit's SmtpClient, and its
// errors are thrown as the MailBee exceptions the mail part catches.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using MailBee.Mime;
using MailBee.Security;
using MailKit.Net.Smtp;
using MailKit.Security;

namespace MailBee.SmtpMail
{
    public class Smtp : IDisposable
    {
        private readonly SmtpClient client = new SmtpClient();
        private SmtpServer server;

        /// <summary>The first server is used.</summary>
        public List<SmtpServer> SmtpServers { get; } = new List<SmtpServer>();

        public MailMessage Message { get; set; }

        /// <summary>Opens the connection; MailKit reads the greeting and sends EHLO.</summary>
        public bool Connect()
        {
            server = SmtpServers[0];
            client.Timeout = server.Timeout;
            SecureSocketOptions options = server.SslStartupMode == SslStartupMode.OnConnect ? SecureSocketOptions.SslOnConnect
                : server.SslStartupMode == SslStartupMode.UseStartTls ? SecureSocketOptions.StartTls : SecureSocketOptions.None;
            Run(() => client.Connect(server.Name, server.Port, options));
            return client.IsConnected;
        }

        /// <summary>EHLO was exchanged while connecting: true while the session stands.</summary>
        public bool Hello()
        {
            // Unlike MailBee's Hello, which sends EHLO or HELO to the server itself, this sends no
            // command and only reports whether MailKit's session is still open.
            return client.IsConnected;
        }

        /// <summary>Logs in unless the server's AuthMethods is None.</summary>
        public bool Login()
        {
            if (server.AuthMethods == AuthenticationMethods.None)
            {
                return true;
            }
            if (string.IsNullOrEmpty(server.UserName) || server.Password == null)
            {
                throw new MailBeeLoginNoCredentialsException("No user name or password set.");
            }
            if (client.AuthenticationMechanisms.Count == 0)
            {
                throw new MailBeeLoginNoSupportedMethodsException("The server offers no login method.");
            }
            Run(() => client.Authenticate(server.UserName, server.Password));
            return client.IsAuthenticated;
        }

        public bool Send()
        {
            Run(() => client.Send(Message.ToMimeMessage()));
            return true;
        }

        public void Dispose()
        {
            try
            {
                if (client.IsConnected)
                {
                    client.Disconnect(true);
                }
            }
            catch (Exception)
            {
                // The session is closed below either way.
            }
            client.Dispose();
        }

        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (SmtpCommandException e) when (e.ErrorCode == SmtpErrorCode.SenderNotAccepted)
            {
                throw new MailBeeSmtpRefusedSenderException(e.Message, e);
            }
            catch (SmtpCommandException e) when (e.ErrorCode == SmtpErrorCode.RecipientNotAccepted)
            {
                throw new MailBeeSmtpRefusedRecipientException(e.Message, e);
            }
            catch (AuthenticationException e)
            {
                throw new MailBeeSmtpLoginBadCredentialsException(e.Message, e);
            }
            catch (SslHandshakeException e)
            {
                throw new MailBeeSslNegotiationException(e.Message, e);
            }
            catch (SocketException e) when (e.SocketErrorCode == SocketError.TimedOut)
            {
                throw new MailBeeSocketTimeoutException(e.Message, e);
            }
            catch (TimeoutException e)
            {
                throw new MailBeeSocketTimeoutException(e.Message, e);
            }
            catch (SocketException e)
            {
                throw new MailBeeGetRemoteHostNameException(e.Message, e);
            }
            catch (Exception e) when (e is MailKit.ProtocolException || e is MailKit.CommandException || e is IOException || e is InvalidOperationException || e is NotSupportedException)
            {
                throw new MailBeeException(e.Message, e);
            }
        }
    }
}
