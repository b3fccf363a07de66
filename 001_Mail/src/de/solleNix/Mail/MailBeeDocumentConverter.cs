/*
 * Translates between this library's email model and MailBee's MailMessage and Attachment types.
 * FromDocument builds a new MailMessage from an IEmailDocument, and FromAttachment wraps a MailBee
 * attachment back into an EmailAttachment. On the way out, AddAttachment routes each attachment
 * through ConvertMsgToEml. That step uses MsgConvert to turn attachments flagged as email
 * documents, or named by the suffix checks, into EML bytes. It then reloads them and rebuilds
 * their attachment lists recursively, so message attachments at every nesting level are converted
 * too. The byte[] overload does the actual conversion, and the two other overloads only rebuild
 * attachment lists around it.
 */
using MailBee.Mime;
using MailBee.Outlook;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace de.solleNix.Mail
{
    public class MailBeeDocumentConverter
    {


        public static MailMessage FromDocument(IEmailDocument document)
        {
            // Each receiver list is copied into its own new EmailAddressCollection, and an empty
            // list yields an empty collection. The sender string goes straight into an
            // EmailAddress.
            MailMessage message = new MailMessage
            {
                From = new EmailAddress(document.Sender),
                To = AddressesFromStrings(document.Receiver),
                Cc = AddressesFromStrings(document.CcReceiver),
                Bcc = AddressesFromStrings(document.BCcReceiver),
                Subject = document.Subject
            };
            // A body is set only when it is non-empty, so a document with only TextBody gives a
            // plain-text-only message. IsHtml is not read here; the presence of HtmlBody alone
            // decides.
            if (!string.IsNullOrEmpty(document.HtmlBody))
            {
                message.BodyHtmlText = document.HtmlBody;
            }
            if (!string.IsNullOrEmpty(document.TextBody))
            {
                message.BodyPlainText = document.TextBody;
            }

            foreach (IEmailAttachment attachment in document.Attachments)
            {
                AddAttachment(attachment, message.Attachments);
            }
            // SMTPServer.Send overwrites this header on every message it sends.
            message.XMailer = "solleNix.MailHelper";

            return message;
        }

        /// <summary>
        /// Adds each string to the collection unchanged and in order.
        /// </summary>
        private static EmailAddressCollection AddressesFromStrings(IEnumerable<string> addresses)
        {
            EmailAddressCollection collection = new EmailAddressCollection();
            foreach (string address in addresses)
            {
                collection.Add(address);
            }
            return collection;
        }

        /// <summary>
        /// Copies the data and flags of a MailBee attachment into a new EmailAttachment. Name is an
        /// explicit IDocument member of EmailAttachment, so it is reached through a cast.
        /// </summary>
        public static IEmailAttachment FromAttachment(Attachment attachment)
        {
            IEmailAttachment mbAttachment = new EmailAttachment(attachment.GetData());
            mbAttachment.FileName = attachment.DefaultFilename;
            mbAttachment.IsEmailDocument = attachment.IsEmailMessage;
            mbAttachment.IsInline = attachment.Inline;
            ((IDocument)mbAttachment).Name = attachment.Name;
            mbAttachment.ContentID = attachment.ContentID;
            return mbAttachment;
        }

        /// <summary>
        /// Adds the specified MimeBee EmailAttachment to the MailBee mimeAttachments
        /// </summary>
        /// <param name="emailAttachment">MimeBee IEmailAttachment</param>
        /// <param name="collection">MailBee AttachmentCollection to append the attachment to</param>
        public static void AddAttachment(IEmailAttachment emailAttachment, AttachmentCollection collection)
        {
            // The Inline option is used only when the attachment is flagged inline; otherwise no
            // option is set.
            var options = NewAttachmentOptions.None;

            if (emailAttachment.IsInline)
            {
                options = NewAttachmentOptions.Inline;
            }
            var fileName = emailAttachment.FileName;
            // "mail.msg" becomes "mail" + ".eml" = "mail.eml". A null name passes through
            // unchanged, and the comparison is case-sensitive, so "mail.MSG" is not renamed.
            if (fileName?.EndsWith(".msg") ?? false)
            {
                fileName = (fileName.Substring(0, fileName.Length - 4) + ".eml");
            }

            // Yields either converted EML bytes or the attachment's own Content untouched.
            var content = ConvertMsgToEml(emailAttachment);


            // The added attachment keeps the original ContentID, so inline references in the
            // message body still resolve to it.
            collection.Add(content, fileName, emailAttachment.ContentID, null, null, options, MailTransferEncoding.None);
        }

        /// <summary>
        /// Converts a MimeBee IEmailAttachment to a MailBee Mimeattachement
        /// </summary>
        /// <param name="emailAttachment">MimeBee IEmailAttachment</param>
        /// <returns></returns>
        private static byte[] ConvertMsgToEml(IEmailAttachment emailAttachment)
        {
            // Conversion applies when the attachment is flagged as an email document or its file
            // name matches one of the suffix checks; every other attachment keeps its bytes.
            if (emailAttachment.IsEmailDocument || (emailAttachment?.FileName?.EndsWith(".msg") ?? false) || (emailAttachment?.FileName?.EndsWith("UNREADABLE") ?? false))
            {
                var msg = new MailMessage();
                msg.LoadMessage(ConvertMsgToEml(emailAttachment.Content));
                // The attachments are taken from a clone before msg's own list is cleared. The
                // loop therefore enumerates a separate collection while adding back into
                // msg.Attachments.
                var msgAttachmentCollection = msg.Clone().Attachments;
                msg.Attachments.Clear();

                foreach (Attachment atmnt in msgAttachmentCollection)
                {
                    // Attachments that are messages themselves are converted again; all others are
                    // re-added as they are.
                    if (ShouldParseinLineAttachment(atmnt))
                    {
                        var options = NewAttachmentOptions.None;
                        if (atmnt.Inline)
                        {
                            options = NewAttachmentOptions.Inline;
                        }
                        var filename = atmnt.DefaultFilename;
                        if (filename?.EndsWith(".msg") ?? false)
                        {
                            // Path.ChangeExtension("a.b.msg", ".eml") gives "a.b.eml", the same
                            // result as the substring rename in AddAttachment.
                            filename = Path.ChangeExtension(filename, ".eml");
                        }
                        // The nested message is converted to .eml and rebuilt with its own
                        // attachments converted, so the recursion reaches every level of nesting.
                        var data = ConvertMsgToEml(atmnt);
                        msg.Attachments.Add(data, filename, atmnt.ContentID, null, null, options, MailTransferEncoding.None);
                    }
                    else
                    {
                        msg.Attachments.Add(atmnt);
                    }
                }

                // Returns the rebuilt message as raw bytes, which become the attachment content.
                return msg.GetMessageRawData();
            }
            else
            {
                return emailAttachment.Content;
            }
        }
        /// <summary>
        /// Both streams live in memory. ToArray returns everything MsgConvert wrote, whatever the
        /// stream position.
        /// </summary>
        private static byte[] ConvertMsgToEml(byte[] content)
        {
            var convert = new MsgConvert
            {
                TrimMessage = true,
            };
            var msgByteSource = new MemoryStream(content);
            var emailFileSource = new MemoryStream();
            convert.ConvertToEml(msgByteSource, emailFileSource);
            return emailFileSource.ToArray();
        }


        /// <summary>
        /// Same conversion and rebuild as the IEmailAttachment overload, for a nested attachment.
        /// </summary>
        private static byte[] ConvertMsgToEml(Attachment attachment)
        {
            // Unlike the IEmailAttachment overload there is no condition here: the caller has
            // already chosen this attachment via ShouldParseinLineAttachment.
            var msg = new MailMessage();
            msg.LoadMessage(ConvertMsgToEml(attachment.GetData()));
            var msgAttachmentCollection = msg.Clone().Attachments;
            msg.Attachments.Clear();
            foreach (Attachment atmnt in msgAttachmentCollection)
            {
                if (ShouldParseinLineAttachment(atmnt))
                {
                    var options = NewAttachmentOptions.None;
                    if (atmnt.Inline)
                    {
                        options = NewAttachmentOptions.Inline;
                    }
                    var filename = atmnt.DefaultFilename;
                    if (filename?.EndsWith(".msg") ?? false)
                    {
                        filename = Path.ChangeExtension(filename, ".eml");
                    }
                    var data = ConvertMsgToEml(atmnt);
                    msg.Attachments.Add(data, filename, atmnt.ContentID, null, null, options, MailTransferEncoding.None);
                }
                else
                {
                    msg.Attachments.Add(atmnt);
                }
            }
            return msg.GetMessageRawData();
        }





        /// <returns x = true; inLine attachment ></returns>
        /// <returns x = false; no inLine attachment ></returns>
        private static bool ShouldParseinLineAttachment(Attachment atmnt)
        {
            // Returns true when the attachment is flagged as an email message or its
            // DefaultFilename ends with ".msg" (case-sensitive).
            if (!atmnt.IsEmailMessage && (!atmnt.DefaultFilename.EndsWith(".msg")))
                return false;
            else
                return true;
        }

    }
}
