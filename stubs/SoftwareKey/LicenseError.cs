// Stand-in for the licence client library's error object (number, extended number, text).
namespace com.softwarekey.Client.Licensing
{
    public class LicenseError
    {
        public LicenseError(int errorNumber)
        {
            ErrorNumber = errorNumber;
            ErrorString = string.Empty;
        }

        public int ErrorNumber { get; set; }

        public int ExtendedErrorNumber { get; set; }

        public string ErrorString { get; set; }
    }
}
