// Stand-in for the licence server's licence-file web service proxy. The licence call that uses it
// (WritableLicense.RefreshLicense) refuses, so it never sends a request.
using System.Web.Services;
using System.Web.Services.Protocols;

namespace com.softwarekey.Client.WebService.XmlLicenseFileService
{
    [WebServiceBinding(Name = "XmlLicenseFileServiceSoap")]
    public class XmlLicenseFileService : SoapHttpClientProtocol
    {
    }
}
