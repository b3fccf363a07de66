// Stand-in for the licence server's activation web service proxy. The licence calls that use it
// (WritableLicense.DeactivateInstallation) refuse, so it never sends a request.
using System.Web.Services;
using System.Web.Services.Protocols;

namespace com.softwarekey.Client.WebService.XmlActivationService
{
    [WebServiceBinding(Name = "XmlActivationServiceSoap")]
    public class XmlActivationService : SoapHttpClientProtocol
    {
    }
}
