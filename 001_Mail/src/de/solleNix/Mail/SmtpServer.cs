/*
 * Sends IEmailDocuments over SMTP through MailBee, using settings stored by the Chain methods.
 * Those methods fill the credential, host, port, security and authentication fields.
 * initializeMailerSmtpServer copies these fields into a fresh MailBee SmtpServer on every send, so
 * configuration must come before Send or SendTestmessage. Each send opens its own Smtp session: it
 * connects, greets, logs in, sends and disposes in a finally block. SendTestmessage turns MailBee
 * exceptions into SendResult values, while the batch Send counts accepted messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MailBee.Mime;
using MailBee.SmtpMail;
using MailBee.Security;


namespace de.solleNix.Mail
{

    public class SMTPServer : ISmtpServer
    {
        #region "Ctr"

        public SMTPServer()
        {
            // With mono an exception is thrown when calling Expirationdate in the static constructor of the MailBee.Global class.
            // Calling this method now once, fixes the problem with mono on linux and os x.
            MailBee.Global.ExpirationDate.ToString();
            // Assigned in the constructor, so it is set before either send method creates an Smtp
            // object.
            MailBee.Global.LicenseKey = "YOUR-MAILBEE-LICENSE-KEY";
        }

        #endregion

        #region "Core Functions"
        public bool Send(IEmailDocument document)
        {
            // True only if the single document was sent. Exceptions other than a refused sender or
            // recipient propagate from the batch Send.
            return this.Send(new[] { document }) > 0;
        }
        /// <summary>
        /// Tests if the server settings are valid and if the server is able to send an email.
        /// </summary>
        /// <param name="subject">Subject of the test email the has to be sent.</param>
        /// <param name="body">Body of the test message.</param>
        /// <param name="sender">Sender of the test email.</param>
        /// <param name="receiver">Receiver of the test email.</param>
        /// <returns>Validation if the server configuration is valid and sending of a test email was successfull.</returns>
        public SendResult SendTestmessage(string subject, string body, string sender, string receiver)
        {
            SendResult ret;
            MailBee.SmtpMail.SmtpServer smtpServer;
            // TimeSpan.FromSeconds(60).TotalMilliseconds gives 60000, the same as the parameter's
            // default.
            this.initializeMailerSmtpServer(out smtpServer, (int)TimeSpan.FromSeconds(60).TotalMilliseconds);

            MailBee.SmtpMail.Smtp smtp = new MailBee.SmtpMail.Smtp();
            try
            {
                smtp.SmtpServers.Add(smtpServer);
                // connect to the server
                if (!smtp.Connect())
                {
                    // A false from Connect or Login is reported as UnknownMailBeeException.
                    // Returning inside the try still runs the finally, which disposes smtp.
                    return SendResult.UnknownMailBeeException;
                }
                smtp.Hello();
                // check login credentials
                if (!smtp.Login())
                {
                    return SendResult.UnknownMailBeeException;
                }

                // The test message is text-only with exactly one receiver.
                IEmailDocument doc = new EmailDocument { Sender = sender, Subject = subject, TextBody = body };
                doc.Receiver.Add(receiver);

                //Prepare email and send it
                smtp.Message = MailBeeDocumentConverter.FromDocument(doc);
                smtp.Send();
                ret = SendResult.Success;
            }
            catch (MailBee.SmtpMail.MailBeeSmtpRefusedSenderException)
            {
                // Catches are tried in order and the first match wins, so the general
                // MailBeeException catch only sees exceptions not matched above it.
                ret = SendResult.SenderRefused;
            }
            catch (MailBee.SmtpMail.MailBeeSmtpRefusedRecipientException)
            {
                ret = SendResult.ReceiverRefused;
            }
            catch (MailBee.MailBeeLoginNoCredentialsException)
            {
                ret = SendResult.NoLoginCredentialsSet;
            }
            catch (MailBee.MailBeeLoginNoSupportedMethodsException)
            {
                ret = SendResult.LoginNeccessaryOrNoSupportedMethods;
            }
            catch (MailBee.Security.MailBeeSslNegotiationException)
            {
                ret = SendResult.InsecureConnection;
            }
            catch (MailBee.SmtpMail.MailBeeSmtpLoginBadCredentialsException)
            {
                ret = SendResult.ServerBadCredentials;
            }
            catch (MailBee.MailBeeGetRemoteHostNameException)
            {
                ret = SendResult.ServerNotFound;
            }
            catch (MailBee.MailBeeSocketTimeoutException)
            {
                ret = SendResult.Timeout;
            }
            catch (MailBee.MailBeeException)
            {
                ret = SendResult.UnknownMailBeeException;
            }
            catch (Exception)
            {
                // Non-MailBee exceptions are rethrown unchanged after the finally block disposes
                // the session.
                throw;
            }
            finally
            {
                smtp?.Dispose();
            }
            return ret;
        }

        /// <summary>
        /// Sends the specified email.
        /// </summary>
        /// <param name="documents">The emails which will be sent.</param>
        public int Send(IEnumerable<IEmailDocument> documents)
        {
            // An empty sequence returns 0 without connecting. The sequence is enumerated here and
            // again in the loop below.
            if (!documents.Any())
                return 0;

            MailBee.SmtpMail.SmtpServer server = null;
            // Uses the default timeout of 60000 ms.
            this.initializeMailerSmtpServer(out server);

            var smtp = new MailBee.SmtpMail.Smtp();
            try
            {
                // A failed Connect or Login returns 0, the same count as when every document is
                // refused.
                smtp.SmtpServers.Add(server);

                // Connect to the server.
                if (!smtp.Connect())
                    return 0;

                smtp.Hello();

                // Check login credentials.
                if (!smtp.Login())
                    return 0;

                //Prepare email and send it

                int successfullyConvertedEmails = 0;
                foreach (IEmailDocument document in documents)
                {
                    // The using block disposes each MailMessage right after its send attempt.
                    using (MailMessage message = MailBeeDocumentConverter.FromDocument(document))
                    {
                        // Replaces the XMailer value that FromDocument just set.
                        message.XMailer = "UNREADABLE";
                        smtp.Message = message;
                        // Only sends that succeed are counted, so for 3 documents with one
                        // rejected, the result is 2; a refused sender or recipient skips only
                        // that document.
                        try
                        {
                            if (smtp.Send())
                                successfullyConvertedEmails += 1;
                        }
                        catch (MailBee.SmtpMail.MailBeeSmtpRefusedSenderException)
                        {
                        }
                        catch (MailBee.SmtpMail.MailBeeSmtpRefusedRecipientException)
                        {
                        }
                    }

                }
                // Other MailBee exceptions leave the loop and propagate, so the count of documents
                // already sent is lost.
                return successfullyConvertedEmails;


            }
            finally
            {
                smtp?.Dispose();
            }
        }

        /// <summary>
        /// Reads the current fields on every call, so settings changed by the Chain methods take
        /// effect at the next send.
        /// </summary>
        private void initializeMailerSmtpServer(out MailBee.SmtpMail.SmtpServer server, int timeout = 60000)
        {
            var smtpserver = new MailBee.SmtpMail.SmtpServer();

            // Authentication
            smtpserver.AuthMethods = MailBeeEnumConverter.ToAuthenticationMethods(this.AuthenticationMethods);
            // username starts as an empty string, and password stays null until
            // ChainSetCredentials is called.
            smtpserver.UserName = this.username;
            smtpserver.Password = this.password;
            smtpserver.SslStartupMode = MailBeeEnumConverter.ToSslStartupMode(this.SslStartupMode);
            smtpserver.SslProtocol = MailBeeEnumConverter.ToSecurityProtocol(this.SecurityProtocol);

            // Hostname and -port
            smtpserver.Name = ServerAddress;
            smtpserver.Port = ServerPort;

            // Connection Timeout
            smtpserver.Timeout = timeout;

            server = smtpserver;
        }
        #endregion

        #region "Chaining Internal Stuff"
        private string username = string.Empty;
        private string password;

        /// <summary>
        /// Each Chain method returns the same instance, typed as IBaseServer or IEmailServer, so
        /// calls can be chained. The properties have private setters, so from outside these methods
        /// are the only way to change the settings.
        /// </summary>
        public IBaseServer ChainSetCredentials(string userName, string passWord)
        {
            username = userName;
            password = passWord;
            return this;
        }
        public IBaseServer ChainSetServer(string server, int port)
        {
            this.ServerAddress = server;
            this.ServerPort = port;
            return this;
        }
        public IEmailServer ChainConfigureConnection(SecurityProtocol securityProtocol, SslStartupMode sslStartupMode)
        {
            this.SecurityProtocol = securityProtocol;
            this.SslStartupMode = sslStartupMode;
            return this;
        }
        public IEmailServer ChainConfigureAuthentication(AuthenticationMethods authentificationMethods)
        {
            this.AuthenticationMethods = authentificationMethods;
            return this;
        }
        #endregion

        #region "Properties"
        /// <remarks>
        /// 
        /// IEmailServer
        /// 
        /// </remarks>
        private string address = string.Empty;
        /// <summary>
        /// ServerAddress starts empty and ServerPort starts at 0 until ChainSetServer is called.
        /// </summary>
        public string ServerAddress
        {
            get { return address; }
            private set { address = value; }
        }
        private int port;
        public int ServerPort
        {
            get { return port; }
            private set { port = value; }
        }
        /// <summary>
        /// Left unset, each enum field holds its zero value, which the casts in
        /// MailBeeEnumConverter pass on to MailBee as they are.
        /// </summary>
        private AuthenticationMethods authenticationMethods;
        public AuthenticationMethods AuthenticationMethods
        {
            get { return authenticationMethods; }
            private set { authenticationMethods = value; }
        }
        private SecurityProtocol securityProtocol;
        public SecurityProtocol SecurityProtocol
        {
            get { return securityProtocol; }
            private set { securityProtocol = value; }
        }
        private SslStartupMode sslStartupMode;
        public SslStartupMode SslStartupMode
        {
            get { return sslStartupMode; }
            private set { sslStartupMode = value; }
        }
        #endregion


    }
}
