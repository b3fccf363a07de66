// Stand-in for MailBee's Global settings (MailBee is not served by the package registry).
// It checks no licence key: the key is only stored, and there is no expiry date to report.
using System;

namespace MailBee
{
    public static class Global
    {
        public static DateTime ExpirationDate
        {
            get { return default(DateTime); }
        }

        public static string LicenseKey { get; set; }
    }
}
