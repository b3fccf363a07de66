// Stand-in for the licence server and its client library: the refusal every call of the stand-in
// reports. No file, setting or date makes the stand-in pass.
namespace com.softwarekey.Client.Licensing
{
    internal static class Refusal
    {
        /// <summary>Error number of every refusal; nonzero, so no caller takes it for success.</summary>
        internal const int ErrorNumber = -1;

        internal static LicenseError Error(string call)
        {
            return new LicenseError(ErrorNumber) { ErrorString = "The licence stand-in refuses " + call + ": no licence server or client library is available." };
        }
    }
}
