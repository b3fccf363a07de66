// Stand-in for the licence client library's connection information: the machine's web proxy and a
// connection test to the licence server. A proxy is required when the machine has one set (on Mono
// the http_proxy variable); the connection test always fails, as the stand-in server refuses.
using System.Net;

namespace com.softwarekey.Client.Utils
{
    public class InternetConnectionInformation
    {
        public InternetConnectionInformation(string url)
        {
            Proxy = WebRequest.GetSystemWebProxy();
        }

        public IWebProxy Proxy { get; }

        public bool ProxyRequired => Proxy is WebProxy proxy && proxy.Address != null;

        public bool TestConnection()
        {
            return false;
        }
    }
}
