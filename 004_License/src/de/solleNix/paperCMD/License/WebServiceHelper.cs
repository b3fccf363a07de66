/*
 * Creates SOAP clients for the activation and license-file services, each aimed at a fixed path
 * under a base address read from application settings, and attaches a web proxy when the
 * connection needs one. The constructor sets the initial error and connection information that
 * later calls depend on. Each Get…Service call goes through ApplyProxy and TryGetProxy. If a proxy
 * is required and no credentials are held, TryGetProxy loops raising ProxyCredentialsRequested
 * until the connection check passes or a handler leaves Credentials null. Credentials obtained
 * this way are kept and reused until ClearCredentials drops them.
 */
using System;
using System.Net;
using System.Web.Services.Protocols;
using com.softwarekey.Client.Utils;
using com.softwarekey.Client.WebService.XmlActivationService;
using com.softwarekey.Client.WebService.XmlLicenseFileService;

namespace de.solleNix.paperCMD.License
{
    /// <summary>
    /// Provides a helper class for interacting with the License Server web services.
    /// </summary>
    public sealed class WebServiceHelper
    {
        /// <summary>
        /// Set once in the constructor and never changed in this class; read through
        /// GetLicenseError and LastError.
        /// </summary>
        private com.softwarekey.Client.Licensing.LicenseError licenseError;

        private InternetConnectionInformation connectionInformation;

        /// <summary>
        /// Null until a ProxyCredentialsRequested handler supplies credentials; while it is set,
        /// TryGetProxy skips prompting entirely.
        /// </summary>
        private NetworkCredential proxyCredentials;

        // The endpoints below are relative; they resolve against the licence server's address.
        private static readonly Uri serverAddress = new Uri(System.Configuration.ConfigurationManager.AppSettings["LicenseServerUrl"] ?? "http://127.0.0.1/");

        #region Properties
        /// <summary>
        /// Gets the license error.
        /// </summary>
        internal com.softwarekey.Client.Licensing.LicenseError GetLicenseError()
        {
            return licenseError;
        }

        internal com.softwarekey.Client.Licensing.LicenseError LastError => GetLicenseError();
        #endregion

        /// <summary>
        /// Occurs when the application needs to authenticate to the proxy server.
        /// </summary>
        public event EventHandler<ProxyCredentialsRequestedEventArgs> ProxyCredentialsRequested;

        // Constructors

        /// <summary>
        /// Creates a WebServiceHelper object.
        /// </summary>
        public WebServiceHelper()
        {
            // connectionInformation must be assigned before any Get…Service call, because
            // TryGetProxy passes it to every proxy helper.
            licenseError = SingletonHolder192.asv(0);
            InitializeConnectionInformation();
        }

        // Methods

        private void InitializeConnectionInformation()
        {
            connectionInformation = SingletonHolder194.asz("");
        }

        /// <summary>
        /// Raises the ProxyCredentialsRequested event.
        /// </summary>
        /// <param name="args">A ProxyCredentialsRequestedEventArgs that contains the event data.</param>
        private void OnProxyCredentialsRequested(ProxyCredentialsRequestedEventArgs args)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            EventHandler<ProxyCredentialsRequestedEventArgs> eventHandler = ProxyCredentialsRequested;
            if (eventHandler == null)
            {
                return;
            }
            eventHandler(this, args);
        }

        /// <summary>
        /// Returns false when no handler is attached or when handlers leave Credentials null; in
        /// that case the stored credentials are left unchanged.
        /// </summary>
        private bool RequestProxyCredentials()
        {
            ProxyCredentialsRequestedEventArgs proxyCredentialsRequestedEventArgs = new ProxyCredentialsRequestedEventArgs();
            OnProxyCredentialsRequested(proxyCredentialsRequestedEventArgs);
            if (proxyCredentialsRequestedEventArgs.Credentials == null)
            {
                return false;
            }
            proxyCredentials = proxyCredentialsRequestedEventArgs.Credentials;
            return true;
        }

        /// <summary>
        /// A false result means credentials could not be obtained, and the caller then returns
        /// null; true with a null proxy leaves the service's Proxy at its default.
        /// </summary>
        private bool ApplyProxy(ref SoapHttpClientProtocol service)
        {
            IWebProxy webProxy = null;
            bool proxyAvailable = TryGetProxy(out webProxy);
            if (!proxyAvailable)
            {
                return false;
            }
            if (webProxy != null)
            {
                service.Proxy = webProxy;
            }
            return true;
        }

        private bool TryGetProxy(out IWebProxy proxy)
        {
            proxy = null;
            // When no proxy is required, this reports success with a null proxy, so nothing is
            // attached to the service.
            bool proxyRequired = SingletonHolder203.atr(connectionInformation);
            if (!proxyRequired)
            {
                return true;
            }
            // Credentials already held skip both prompting and the connection check, and the proxy
            // is read straight from the connection information.
            NetworkCredential networkCredential = proxyCredentials;
            if (networkCredential == null)
            {
                bool connected = false;
                // Each pass calls att, asks for credentials, applies them to the proxy from atx
                // and tests the connection with aub. The loop ends only when aub returns true or a
                // handler returns no credentials, so a handler that keeps supplying credentials
                // that fail the check keeps it running.
                while (!connected)
                {
                    SingletonHolder204.att(this);
                    if (!RequestProxyCredentials())
                    {
                        return false;
                    }
                    SingletonHolder207.atz(SingletonHolder206.atx(connectionInformation), proxyCredentials);
                    connected = SingletonHolder208.aub(connectionInformation);
                }
            }
            proxy = SingletonHolder206.atx(connectionInformation);
            return true;
        }

        /// <summary>
        /// Gets an XmlActivationService.
        /// </summary>
        internal XmlActivationService GetActivationService()
        {
            SoapHttpClientProtocol soapHttpClientProtocol = new XmlActivationService();
            soapHttpClientProtocol.Url = new Uri(serverAddress, "LicenseManager/XmlActivationService.asmx").AbsoluteUri;
            // A null result means proxy credentials were not supplied, so callers must check for
            // null before using the service.
            if (!ApplyProxy(ref soapHttpClientProtocol))
            {
                return null;
            }
            // The cast succeeds because the object was created as an XmlActivationService above.
            return (XmlActivationService)soapHttpClientProtocol;
        }

        /// <summary>
        /// Gets an XmlLicenseFileService.
        /// </summary>
        internal XmlLicenseFileService GetLicenseFileService()
        {
            SoapHttpClientProtocol soapHttpClientProtocol = new XmlLicenseFileService();
            // Resolves the same way as the activation URL, but under a different path prefix.
            soapHttpClientProtocol.Url = new Uri(serverAddress, "PaperCMD/XmlLicenseFileService.asmx").AbsoluteUri;
            if (!ApplyProxy(ref soapHttpClientProtocol))
            {
                return null;
            }
            // The cast succeeds because the object was created as an XmlLicenseFileService above.
            return (XmlLicenseFileService)soapHttpClientProtocol;
        }

        /// <summary>
        /// The next TryGetProxy call that needs a proxy will raise ProxyCredentialsRequested again.
        /// </summary>
        internal void ClearCredentials()
        {
            proxyCredentials = null;
        }
    }
}
