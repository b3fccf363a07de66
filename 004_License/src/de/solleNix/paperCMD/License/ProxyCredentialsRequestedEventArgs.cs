using System;
using System.Net;

namespace de.solleNix.paperCMD.License
{
    /// <summary>
    /// Provides data for the ProxyCredentialsRequested event.
    /// </summary>
    public class ProxyCredentialsRequestedEventArgs : EventArgs
    {
        private NetworkCredential credentials;

        /// <summary>
        /// Gets or sets the Credentials property.
        /// </summary>
        public NetworkCredential Credentials
        {
            get => credentials;
            set => credentials = value;
        }

        // Constructors

        /// <summary>
        /// Creates a ProxyCredentialsRequestedEventArgs object.
        /// </summary>
        public ProxyCredentialsRequestedEventArgs()
        {
        }
    }
}
