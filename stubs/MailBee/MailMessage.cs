// Stand-in for MailBee's MIME message: the message is held as fields and written and read as
// MIME by MimeKit.
using System;
using System.IO;
using System.Linq;
using MimeKit;

namespace MailBee.Mime
{
    public class MailMessage : IDisposable
    {
        public EmailAddress From { get; set; }

        public EmailAddressCollection To { get; set; } = new EmailAddressCollection();

        public EmailAddressCollection Cc { get; set; } = new EmailAddressCollection();

        public EmailAddressCollection Bcc { get; set; } = new EmailAddressCollection();

        public string Subject { get; set; }

        public string BodyHtmlText { get; set; }

        public string BodyPlainText { get; set; }

        public string XMailer { get; set; }

        public AttachmentCollection Attachments { get; } = new AttachmentCollection();

        /// <summary>Reads a MIME message (.eml bytes) into this message.</summary>
        public bool LoadMessage(byte[] data)
        {
            MimeMessage m = MimeMessage.Load(new MemoryStream(data));
            From = m.From.Mailboxes.Select(a => new EmailAddress(a)).FirstOrDefault();
            To = new EmailAddressCollection(m.To);
            Cc = new EmailAddressCollection(m.Cc);
            Bcc = new EmailAddressCollection(m.Bcc);
            Subject = m.Subject;
            BodyPlainText = m.TextBody;
            BodyHtmlText = m.HtmlBody;
            XMailer = m.Headers[HeaderId.XMailer];
            Attachments.Clear();
            // Every leaf part but the text bodies: attachments, inline parts and attached messages.
            foreach (MimeEntity part in m.BodyParts.Where(p => p.IsAttachment || !(p is TextPart)))
            {
                Attachments.Add(new Attachment(part));
            }
            return true;
        }

        public MailMessage Clone()
        {
            MailMessage copy = new MailMessage();
            copy.LoadMessage(GetMessageRawData());
            return copy;
        }

        public byte[] GetMessageRawData()
        {
            MemoryStream stream = new MemoryStream();
            ToMimeMessage().WriteTo(stream);
            return stream.ToArray();
        }

        internal MimeMessage ToMimeMessage()
        {
            MimeMessage m = new MimeMessage();
            if (From != null)
            {
                m.From.Add(From.Address);
            }
            m.To.AddRange(To.List);
            m.Cc.AddRange(Cc.List);
            m.Bcc.AddRange(Bcc.List);
            m.Subject = Subject ?? string.Empty;
            if (XMailer != null)
            {
                m.Headers[HeaderId.XMailer] = XMailer;
            }
            BodyBuilder body = new BodyBuilder { TextBody = BodyPlainText, HtmlBody = BodyHtmlText };
            foreach (Attachment attachment in Attachments)
            {
                attachment.AddTo(body);
            }
            m.Body = body.ToMessageBody();
            return m;
        }

        public void Dispose()
        {
        }
    }
}
