// Stand-in for MailBee's e-mail addresses: parsed and held by MimeKit.
using System.Collections.Generic;
using MimeKit;

namespace MailBee.Mime
{
    public class EmailAddress
    {
        public EmailAddress(string address)
        {
            Address = MailboxAddress.Parse(address);
        }

        internal EmailAddress(MailboxAddress address)
        {
            Address = address;
        }

        internal MailboxAddress Address { get; }
    }

    public class EmailAddressCollection
    {
        public EmailAddressCollection()
        {
        }

        internal EmailAddressCollection(IEnumerable<InternetAddress> addresses)
        {
            List.AddRange(addresses);
        }

        internal InternetAddressList List { get; } = new InternetAddressList();

        /// <summary>Adds one address, or several separated by commas.</summary>
        public void Add(string addresses)
        {
            List.AddRange(InternetAddressList.Parse(addresses));
        }
    }
}
