using System.Security.Cryptography.X509Certificates;

namespace de.solleNix.paperCMD.Common
{
    /// <summary>
    /// Which certificate of the certificate store signs a document.
    /// </summary>
    public class SigningSetting
    {
        public StoreName StoreName { get; set; } = StoreName.My;

        public StoreLocation StoreLocation { get; set; } = StoreLocation.CurrentUser;

        public string SignatureCertificateThumbPrint { get; set; } = string.Empty;
    }
}
