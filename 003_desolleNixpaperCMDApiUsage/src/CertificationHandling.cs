namespace de.solleNix.paperCMD.Api.Usage
{
    using System;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using NLog;
    using de.solleNix.paperCMD.Common;

    /// <summary>
    /// A static class holding methods concerning certification handling.
    /// </summary>
    public static class CertificationHandling
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Tries to get the current certificate form the Windows Certificate Handling using the specified signing settings.
        /// </summary>
        /// <param name="signingSetting">Signing settings.</param>
        /// <returns>Certificate if present in the certificates.</returns>
        internal static X509Certificate2 GetCurrentCertificate(SigningSetting signingSetting)
        {
            // The store must already exist; OpenExistingOnly does not create it.
            var store = new X509Store(signingSetting.StoreName, signingSetting.StoreLocation);
            store.Open(OpenFlags.OpenExistingOnly);
            var certificates = store.Certificates.Find(X509FindType.FindByThumbprint, signingSetting.SignatureCertificateThumbPrint, false);
            store.Close();

            // Returns null when no certificate has the thumbprint or the match has no private key.
            if ((certificates.Count == 0) || !certificates[0].HasPrivateKey)
            {
                return null;
            }

            try
            {
                // The cast only probes the key. Keys that cannot be read or are not an
                // RSACryptoServiceProvider give null rather than an exception.
                RSACryptoServiceProvider key = (RSACryptoServiceProvider)certificates[0].PrivateKey;
            }
            catch (Exception ex) when (ex is CryptographicException || ex is InvalidCastException || ex is NotSupportedException)
            {
                return null;
            }

            return certificates[0];
        }
    }
}
