/*
 * Tests the de.solleNix.Mail classes. SMTPServer sends to an SmtpFake on a local port, and each
 * test checks what reached it (read back with MimeKit) or the SendResult that a refusal maps to.
 * MailBeeDocumentConverter is checked both ways: documents holding Outlook .msg files built with
 * MsgKit become MIME messages with .eml parts, and MailBee attachments become IEmailAttachment
 * objects. SecureStringHelper is checked on protected bytes and on secure strings.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using de.solleNix.Mail;
using MimeKit;
using Xunit;

namespace paperCMD.Tests.Mail
{
    public class MailTests
    {
        /// <summary>
        /// A few ASCII bytes with a PDF header, used as attachment content and later as an inline
        /// image's bytes.
        /// </summary>
        private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4 scan");

        /// <summary>
        /// Builds a document with one sender, one receiver and the given attachments; tests add a
        /// CC receiver or replace the receiver as they need.
        /// </summary>
        private static EmailDocument Document(string subject, params IEmailAttachment[] attachments)
        {
            EmailDocument doc = new EmailDocument { Sender = "scanner@example.test", Subject = subject, TextBody = "Scanned." };
            doc.Receiver.Add("office@example.test");
            doc.Attachments.AddRange(attachments);
            return doc;
        }

        private static IEmailAttachment File(string name, byte[] content)
        {
            IEmailAttachment attachment = new EmailAttachment(content);
            attachment.FileName = name;
            return attachment;
        }

        /// <summary>
        /// Builds an Outlook message in memory with one recipient, a body and one attachment, so
        /// one .msg can be put inside another.
        /// </summary>
        private static byte[] OutlookMessage(string subject, string fileName, byte[] content)
        {
            MsgKit.Sender sender = new MsgKit.Sender("a@example.test", "A", MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MessageFormat.TextOnly, false, false);
            using (MsgKit.Email email = new MsgKit.Email(sender, subject, false, false, false))
            {
                email.Recipients.AddTo("b@example.test", "B", MsgKit.Enums.AddressType.Smtp, MsgKit.Enums.MapiObjectType.MAPI_MAILUSER, MsgKit.Enums.RecipientRowDisplayType.MessagingUser);
                email.BodyText = subject + " body";
                email.Attachments.Add(new MemoryStream(content), fileName, -1, false, "");
                MemoryStream stream = new MemoryStream();
                email.Save(stream);
                return stream.ToArray();
            }
        }

        private static byte[] Raw(MimeMessage message)
        {
            MemoryStream stream = new MemoryStream();
            message.WriteTo(stream);
            return stream.ToArray();
        }

        /// <summary>
        /// Decodes the part's transfer encoding so the bytes can be compared with what was
        /// attached; the cast fails for a part that is not a MimePart.
        /// </summary>
        private static byte[] Data(MimeEntity part)
        {
            MemoryStream stream = new MemoryStream();
            ((MimePart)part).Content.DecodeTo(stream);
            return stream.ToArray();
        }

        [Fact]
        public void Send_DeliversDocumentsWithAttachments()
        {
            using (SmtpFake fake = new SmtpFake())
            {
                SMTPServer server = new SMTPServer();
                // ChainSetServer takes a host and a port, here the port the SmtpFake listens on.
                server.ChainSetServer("127.0.0.1", fake.Port);
                EmailDocument doc = Document("Invoice 1", File("invoice.pdf", Pdf));
                doc.CcReceiver.Add("archive@example.test");

                // Sending one document gives a bool, while sending several gives the number sent,
                // here 2.
                Assert.True(server.Send(doc));
                Assert.Equal(2, server.Send(new[] { Document("Invoice 2"), Document("Invoice 3") }));

                Assert.Equal(new[] { "Invoice 1", "Invoice 2", "Invoice 3" }, fake.Mails.Select(m => m.Message.Subject));
                var first = fake.Mails[0];
                Assert.Equal("scanner@example.test", first.From);
                // The envelope recipients hold the receiver first, then the CC receiver.
                Assert.Equal(new[] { "office@example.test", "archive@example.test" }, first.To);
                MimeEntity pdf = first.Message.Attachments.Single();
                Assert.Equal("invoice.pdf", pdf.ContentDisposition.FileName);
                // The attachment keeps its file name and its exact bytes.
                Assert.Equal(Pdf, Data(pdf));
            }
        }

        [Fact]
        public void Send_SkipsARefusedDocumentAndSendsTheRest()
        {
            using (SmtpFake fake = new SmtpFake { RefuseRecipient = "nobody@example.test" })
            {
                SMTPServer server = new SMTPServer();
                server.ChainSetServer("127.0.0.1", fake.Port);
                EmailDocument refused = Document("Invoice 2");
                refused.Receiver[0] = "nobody@example.test";

                // The refused second document is skipped rather than stopping the batch: the first
                // and third are still sent, so the count is 2 of 3.
                Assert.Equal(2, server.Send(new[] { Document("Invoice 1"), refused, Document("Invoice 3") }));
                Assert.Equal(new[] { "Invoice 1", "Invoice 3" }, fake.Mails.Select(m => m.Message.Subject));
            }
        }

        [Fact]
        public void SendTestmessage_DeliversTestMail()
        {
            using (SmtpFake fake = new SmtpFake())
            {
                SMTPServer server = new SMTPServer();
                server.ChainSetServer("127.0.0.1", fake.Port);

                Assert.Equal(SendResult.Success, server.SendTestmessage("Test", "It works.", "scanner@example.test", "admin@example.test"));
                var mail = fake.Mails.Single();
                Assert.Equal(new[] { "admin@example.test" }, mail.To);
                Assert.Equal("Test", mail.Message.Subject);
                // Trimmed so that line breaks around the body do not count.
                Assert.Equal("It works.", mail.Message.TextBody.Trim());
            }
        }

        [Fact]
        public void SendTestmessage_ClosedPort_ServerNotFound()
        {
            // Port 0 lets the system pick a free port, and stopping the listener leaves nothing
            // listening there, so the connection fails and the result is ServerNotFound.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            SMTPServer server = new SMTPServer();
            server.ChainSetServer("127.0.0.1", port);

            Assert.Equal(SendResult.ServerNotFound, server.SendTestmessage("Test", "", "scanner@example.test", "admin@example.test"));
        }

        [Fact]
        public void SendTestmessage_UseStartTls_AsksForStartTlsAfterAPlainGreeting()
        {
            using (SmtpFake fake = new SmtpFake { OfferStartTls = true })
            {
                SMTPServer server = new SMTPServer();
                server.ChainSetServer("127.0.0.1", fake.Port);
                // With UseStartTls the client asks for STARTTLS after the plain greeting; only
                // that request is checked, not the send result.
                server.ChainConfigureConnection(SecurityProtocol.Auto, SslStartupMode.UseStartTls);

                server.SendTestmessage("Test", "", "scanner@example.test", "admin@example.test");

                Assert.True(fake.StartTlsAsked);
            }
        }

        /// <summary>
        /// Each row sets what the SmtpFake refuses or offers, the login method, the user and the
        /// expected result. A refused sender gives SenderRefused and a refused receiver gives
        /// ReceiverRefused. An offered login with a wrong password gives ServerBadCredentials, and
        /// an offered login without a user gives NoLoginCredentialsSet. Auto login with a user when
        /// no login is offered gives LoginNeccessaryOrNoSupportedMethods.
        /// </summary>
        [Theory]
        [InlineData("scanner@example.test", null, false, AuthenticationMethods.None, null, SendResult.SenderRefused)]
        [InlineData(null, "admin@example.test", false, AuthenticationMethods.None, null, SendResult.ReceiverRefused)]
        [InlineData(null, null, true, AuthenticationMethods.Auto, "user", SendResult.ServerBadCredentials)]
        [InlineData(null, null, true, AuthenticationMethods.Auto, null, SendResult.NoLoginCredentialsSet)]
        [InlineData(null, null, false, AuthenticationMethods.Auto, "user", SendResult.LoginNeccessaryOrNoSupportedMethods)]
        public void SendTestmessage_ReportsRefusals(string refuseSender, string refuseRecipient, bool offerAuth, AuthenticationMethods login, string user, SendResult expected)
        {
            using (SmtpFake fake = new SmtpFake { RefuseSender = refuseSender, RefuseRecipient = refuseRecipient, OfferAuth = offerAuth })
            {
                SMTPServer server = new SMTPServer();
                server.ChainSetServer("127.0.0.1", fake.Port);
                server.ChainConfigureAuthentication(login);
                // A user always comes with a wrong password, so an offered login is always
                // rejected.
                if (user != null)
                    server.ChainSetCredentials(user, "wrong");

                Assert.Equal(expected, server.SendTestmessage("Test", "", "scanner@example.test", "admin@example.test"));
                // In every row the refusal stops the send, so no mail arrives.
                Assert.Empty(fake.Mails);
            }
        }

        [Fact]
        public void FromDocument_ConvertsOutlookMessagesToEml()
        {
            // The inner message carries a text file, and the outer message carries the inner one
            // as its attachment.
            byte[] inner = OutlookMessage("Inner", "note.txt", Encoding.ASCII.GetBytes("note"));
            EmailDocument doc = Document("Forward", File("outer.msg", OutlookMessage("Outer", "inner.msg", inner)));

            byte[] raw = MailBeeDocumentConverter.FromDocument(doc).GetMessageRawData();

            MimeMessage sent = MimeMessage.Load(new MemoryStream(raw));
            MessagePart outer = (MessagePart)sent.Attachments.Single();
            // Each .msg becomes an attached message with an .eml name, the nested one too, and
            // keeps its subject and attachment.
            Assert.Equal("outer.eml", outer.ContentDisposition.FileName);
            Assert.Equal("Outer", outer.Message.Subject);
            MessagePart nested = (MessagePart)outer.Message.Attachments.Single();
            Assert.Equal("inner.eml", nested.ContentDisposition.FileName);
            Assert.Equal("Inner", nested.Message.Subject);
            Assert.Equal("note", Encoding.ASCII.GetString(Data(nested.Message.Attachments.Single())));
        }

        [Fact]
        public void FromAttachment_CopiesMessageAttachment()
        {
            // The received message has an attached .eml, an HTML body and an inline image linked
            // by content ID.
            BodyBuilder body = new BodyBuilder { HtmlBody = "<img src=\"cid:logo@example.test\">" };
            body.Attachments.Add("forwarded.eml", Raw(new MimeMessage { Subject = "Forwarded", Body = new TextPart("plain") { Text = "hi" } }));
            body.LinkedResources.Add("logo.png", Pdf).ContentId = "logo@example.test";
            MailBee.Mime.MailMessage received = new MailBee.Mime.MailMessage();
            // MailBee loads the message that MimeKit wrote, so the attachments below come from
            // MailBee's own parsing.
            received.LoadMessage(Raw(new MimeMessage { Body = body.ToMessageBody() }));

            // The attached message and the inline image are picked by their MailBee flags.
            IEmailAttachment message = MailBeeDocumentConverter.FromAttachment(received.Attachments.First(a => a.IsEmailMessage));
            IEmailAttachment logo = MailBeeDocumentConverter.FromAttachment(received.Attachments.First(a => a.Inline));

            Assert.True(message.IsEmailDocument);
            Assert.Equal("forwarded.eml", message.FileName);
            Assert.Equal("Forwarded", MimeMessage.Load(new MemoryStream(message.Content)).Subject);
            Assert.True(logo.IsInline);
            Assert.Equal("logo@example.test", logo.ContentID);
            Assert.Equal(Pdf, logo.Content);
            // The Name seen through IDocument is the file name.
            Assert.Equal("logo.png", ((IDocument)logo).Name);
            // Sent on again, the attached message stays an attached message.
            MimeMessage sent = MimeMessage.Load(new MemoryStream(MailBeeDocumentConverter.FromDocument(Document("Fwd", message)).GetMessageRawData()));
            Assert.Equal("Forwarded", ((MessagePart)sent.Attachments.Single()).Message.Subject);
        }

        [Fact]
        public void SecureStringHelper_ReadsProtectedBytesAndSecureStrings()
        {
            SecureStringHelper helper = new SecureStringHelper();
            // Text protected for the current user as UTF-16 bytes, which the helper turns back
            // into the string.
            byte[] protectedBytes = ProtectedData.Protect(Encoding.Unicode.GetBytes("geheim"), new byte[6], DataProtectionScope.CurrentUser);

            Assert.Equal("geheim", helper.ConvertToUnsecureString(protectedBytes));
            // Round trips through a SecureString made from a string and from a char array.
            Assert.Equal("pa55", helper.ConvertToUnsecureString(helper.ConvertToSecureString("pa55")));
            Assert.Equal("pa55", helper.ConvertToUnsecureString(helper.ConvertToSecureString("pa55".ToCharArray())));
        }
    }
}
