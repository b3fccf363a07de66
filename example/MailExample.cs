/*
 * Sends one fixed message with a small UTF-8 text attachment to the SMTP server named on the
 * command line and reports the outcome on the console. Exit code 0 means Send returned true; bad
 * arguments, a false result or any exception from Send give 1.
 */
using System;
using System.Text;
using de.solleNix.Mail;

namespace paperCMD.Example
{
    /// <summary>mail HOST PORT: sends a document with one attachment to the SMTP server at HOST:PORT.</summary>
    internal static class MailExample
    {
        public static int Run(string[] args)
        {
            // args[0] is the verb itself, so HOST is args[1] and PORT args[2]: "mail localhost 25"
            // gives host localhost and port 25.
            if (args.Length < 3 || !int.TryParse(args[2], out int port))
            {
                Console.WriteLine("usage: Example.exe mail HOST PORT");
                return 1;
            }
            IEmailAttachment attachment = new EmailAttachment(Encoding.UTF8.GetBytes("Scanned page 1\n"));
            attachment.FileName = "scan.txt";
            EmailDocument document = new EmailDocument { Sender = "scanner@example.test", Subject = "Scanned document", TextBody = "The scanned document is attached." };
            document.Receiver.Add("office@example.test");
            document.Attachments.Add(attachment);

            SMTPServer server = new SMTPServer();
            server.ChainSetServer(args[1], port);
            bool sent;
            try
            {
                sent = server.Send(document);
            }
            catch (Exception e)
            {
                Console.WriteLine("not sent: " + e.GetType().Name + ": " + e.Message);
                return 1;
            }
            Console.WriteLine(sent ? "sent \"Scanned document\" with scan.txt to " + args[1] + ":" + port : "not sent");
            return sent ? 0 : 1;
        }
    }
}
