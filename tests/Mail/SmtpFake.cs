/*
 * Accepts SMTP sessions on a loopback port picked by the system and plays the server side of each
 * session. For every message it stores the envelope sender, the recipients and the parsed MIME
 * content in Mails. One background thread serves connections one after another. Tests read Port to
 * connect, and can set RefuseSender, RefuseRecipient, OfferAuth or OfferStartTls beforehand to
 * steer the replies; they then lock Mails to read what arrived. STARTTLS and AUTH are always
 * declined, so a client offered either has to carry on without it or fail.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MimeKit;

namespace paperCMD.Tests.Mail
{
    /// <summary>An SMTP server on 127.0.0.1 that records what arrives.</summary>
    internal sealed class SmtpFake : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        /// <summary>
        /// The session thread writes to this list, so readers should lock it the same way.
        /// </summary>
        public readonly List<(string From, List<string> To, MimeMessage Message)> Mails = new List<(string, List<string>, MimeMessage)>();
        public string RefuseSender, RefuseRecipient;
        public bool OfferAuth, OfferStartTls, StartTlsAsked;

        public SmtpFake()
        {
            listener.Start();
            // Port 0 lets the system pick a free port, and the listener is started first so Port
            // can read it.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        private void Serve()
        {
            while (true)
            {
                TcpClient client;
                // Dispose stops the listener, which makes the accept throw and ends this thread.
                try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                using (client) { try { Session(client.GetStream()); } catch (IOException) { } }
            }
        }

        private void Session(Stream stream)
        {
            // Latin-1 maps every byte to one char and back, so message bytes reach
            // MimeMessage.Load unchanged.
            Encoding latin1 = Encoding.GetEncoding(28591);
            StreamReader reader = new StreamReader(stream, latin1);
            StreamWriter writer = new StreamWriter(stream, latin1) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 fake ESMTP");
            string from = null, line;
            List<string> to = new List<string>();
            while ((line = reader.ReadLine()) != null)
            {
                // Commands match case-insensitively, and unknown ones such as RSET get 250 OK.
                // MAIL FROM stores the sender even when it refuses it.
                string command = line.ToUpperInvariant();
                // For example, "MAIL FROM:<a@b>" gives "a@b": everything after the first '<', with
                // the trailing '>' trimmed.
                string address = line.Contains("<") ? line.Substring(line.IndexOf('<') + 1).TrimEnd('>') : null;
                if (command.StartsWith("EHLO"))
                    writer.WriteLine(OfferAuth ? "250-fake\r\n250 AUTH PLAIN" : OfferStartTls ? "250-fake\r\n250 STARTTLS" : "250 fake");
                else if (command == "STARTTLS")
                { StartTlsAsked = true; writer.WriteLine("454 4.7.0 TLS not available"); }
                else if (command.StartsWith("AUTH"))
                    writer.WriteLine("535 5.7.8 Authentication credentials invalid");
                else if (command.StartsWith("MAIL FROM:"))
                    writer.WriteLine((from = address) == RefuseSender ? "550 5.7.1 Sender refused" : "250 OK");
                else if (command.StartsWith("RCPT TO:") && address == RefuseRecipient)
                    writer.WriteLine("550 5.1.1 No such user");
                else if (command.StartsWith("RCPT TO:"))
                { to.Add(address); writer.WriteLine("250 OK"); }
                else if (command == "DATA")
                {
                    writer.WriteLine("354 Go ahead");
                    StringBuilder data = new StringBuilder();
                    // Dot-unstuffing: a lone "." ends the data, and other lines lose one leading
                    // ".".
                    while ((line = reader.ReadLine()) != ".")
                        data.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                    lock (Mails) Mails.Add((from, to, MimeMessage.Load(new MemoryStream(latin1.GetBytes(data.ToString())))));
                    // A fresh list leaves the stored mail's recipients intact while the next
                    // transaction starts empty.
                    to = new List<string>();
                    writer.WriteLine("250 Queued");
                }
                else if (command == "QUIT")
                { writer.WriteLine("221 Bye"); return; }
                else
                    writer.WriteLine("250 OK");
            }
        }

        public void Dispose() => listener.Stop();
    }
}
