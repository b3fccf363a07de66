// Stand-in for MailBee's attachments: data and names held here, read from and written to MIME
// parts by MimeKit.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using MimeKit;

namespace MailBee.Mime
{
    public class Attachment
    {
        private readonly byte[] data;
        private readonly string filename;
        private readonly string contentType;

        internal Attachment(byte[] data, string filename, string contentID, string contentType, bool inline)
        {
            this.data = data;
            this.filename = filename;
            this.contentType = contentType ?? MimeTypes.GetMimeType(filename ?? string.Empty);
            ContentID = contentID;
            Inline = inline;
            IsEmailMessage = this.contentType == "message/rfc822";
        }

        internal Attachment(MimeEntity part)
        {
            MemoryStream stream = new MemoryStream();
            if (part is MessagePart message)
            {
                message.Message?.WriteTo(stream);
            }
            else
            {
                ((MimePart)part).Content?.DecodeTo(stream);
            }
            data = stream.ToArray();
            filename = part.ContentDisposition?.FileName ?? part.ContentType.Name;
            contentType = part.ContentType.MimeType;
            Name = part.ContentType.Name;
            ContentID = part.ContentId;
            Inline = !part.IsAttachment;
            IsEmailMessage = part is MessagePart;
        }

        public string Name { get; }

        public string ContentID { get; }

        public bool Inline { get; }

        public bool IsEmailMessage { get; }

        /// <summary>The file name, else a name made from the kind of content.</summary>
        public string DefaultFilename
        {
            get { return filename ?? (IsEmailMessage ? "message.eml" : "attachment.dat"); }
        }

        public byte[] GetData()
        {
            return data;
        }

        internal void AddTo(BodyBuilder body)
        {
            MimeEntity part = (Inline ? body.LinkedResources : body.Attachments).Add(DefaultFilename, data, ContentType.Parse(contentType));
            part.ContentId = ContentID;
        }
    }

    public class AttachmentCollection : IEnumerable<Attachment>
    {
        private readonly List<Attachment> items = new List<Attachment>();

        /// <summary>contentType null: taken from the file name; description: not used.</summary>
        public void Add(byte[] data, string filename, string contentID, string contentType, string description, NewAttachmentOptions options, MailTransferEncoding encoding)
        {
            items.Add(new Attachment(data, filename, contentID, contentType, options == NewAttachmentOptions.Inline));
        }

        public void Add(Attachment attachment)
        {
            items.Add(attachment);
        }

        public void Clear()
        {
            items.Clear();
        }

        public IEnumerator<Attachment> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
