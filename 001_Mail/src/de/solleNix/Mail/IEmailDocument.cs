using System.Collections.Generic;

namespace de.solleNix.Mail
{
    /// <summary>
    /// Model representing an email document.
    /// </summary>
    public interface IEmailDocument
    {
        string Subject { get; set; }

        string HtmlBody { get; set; }

        string TextBody { get; set; }

        string Sender { get; set; }

        List<string> Receiver { get; }

        List<IEmailAttachment> Attachments { get; }

        List<string> CcReceiver { get; }

        bool IsHtml { get; set; }

        List<string> BCcReceiver { get; }
    }
}
