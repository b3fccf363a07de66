using System.Collections.Generic;

namespace de.solleNix.Mail
{
    /// <summary>
    /// A configured email server that sends documents.
    /// </summary>
    public interface IEmailServer : IBaseServer
    {
        string ServerAddress { get; }

        int ServerPort { get; }

        AuthenticationMethods AuthenticationMethods { get; }

        SecurityProtocol SecurityProtocol { get; }

        SslStartupMode SslStartupMode { get; }

        bool Send(IEmailDocument document);

        int Send(IEnumerable<IEmailDocument> documents);

        SendResult SendTestmessage(string subject, string body, string sender, string receiver);
    }
}
