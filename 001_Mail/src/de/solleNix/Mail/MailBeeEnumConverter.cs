/*
 * Maps this library's connection and authentication enums onto MailBee's by plain numeric casts.
 * Each member must therefore have the same underlying value in both enums, because names are never
 * compared.
 */
using MailBee.Security;


namespace de.solleNix.Mail
{
    public class MailBeeEnumConverter
    {

        public static MailBee.Security.SslStartupMode ToSslStartupMode(de.solleNix.Mail.SslStartupMode value)
        {
            return (MailBee.Security.SslStartupMode)value;
        }

        public static MailBee.Security.SecurityProtocol ToSecurityProtocol(de.solleNix.Mail.SecurityProtocol value)
        {
            return (MailBee.Security.SecurityProtocol)value;
        }

        public static MailBee.AuthenticationMethods ToAuthenticationMethods(de.solleNix.Mail.AuthenticationMethods value)
        {
            return (MailBee.AuthenticationMethods)value;
        }
    }
}
