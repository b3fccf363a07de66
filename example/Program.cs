/*
 * Picks the example from the first argument and returns its exit code; no argument or an unknown
 * one prints the usage and returns 1.
 */
using System;

namespace paperCMD.Example
{
    /// <summary>One short example per library group: mono Example.exe mail|scan|license ...</summary>
    public static class Program
    {
        /// <summary>
        /// Windows Forms expects a single-threaded apartment for the license example's forms.
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            switch (args.Length > 0 ? args[0] : "")
            {
                case "mail": return MailExample.Run(args);
                case "scan": return ScanExample.Run(args);
                case "license": return LicenseExample.Run(args);
                default:
                    Console.WriteLine("usage: Example.exe mail HOST PORT | scan SETTINGFILE | license");
                    return 1;
            }
        }
    }
}
