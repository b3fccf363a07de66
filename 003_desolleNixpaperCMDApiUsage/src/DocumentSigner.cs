/*
 * Signs scanned output in one of two ways. A GdPicturePDF receives a standard PDF signature
 * written to a stream. An image receives a signature embedded in its IPTC metadata. Both look up
 * the certificate through CertificationHandling and return CertificateNotFound when none is
 * usable. For images, the date and time tags are written first, then a SHA-1 hash covering those
 * tags and every scanline of every page is signed with the certificate's RSA key. The signature
 * and the certificate are stored as text in two further IPTC tags.
 */
namespace de.solleNix.paperCMD.Api.Usage
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using NLog;
    using de.solleNix.paperCMD.Common;
    using GdPicture14;

    /// <summary>
    /// Signs a document.
    /// </summary>
    public static class DocumentSigner
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Keeps every byte of the signature and certificate in the IPTC text: Windows' ANSI code
        /// page does, Mono's UTF-8 default does not, so Latin-1 stands in for it there.
        /// </summary>
        private static readonly Encoding TagEncoding = Encoding.Default.CodePage == Encoding.UTF8.CodePage ? Encoding.GetEncoding(28591) : Encoding.Default;

        /// <summary>
        /// Sign a GdPicturePdf using the given certificate.
        /// </summary>
        /// <param name="pdf">PDF to sign.</param>
        /// <param name="signingSetting">Signing settings.</param>
        /// <param name="signedPdf">Output Stream.</param>
        /// <returns>GdPictureStatus of the Sign process.</returns>
        public static GdPictureStatus Sign(GdPicturePDF pdf, SigningSetting signingSetting, Stream signedPdf, string digitizationReason = "")
        {
            // No usable certificate means the PDF is left untouched and CertificateNotFound is
            // returned.
            X509Certificate2 cert = CertificationHandling.GetCurrentCertificate(signingSetting);
            if (cert == null)
            {
                return GdPictureStatus.CertificateNotFound;
            }

            string machineName = Environment.MachineName;
            string userName = Environment.UserName;

            // The certificate is selected again inside GdPicture by its serial number, not passed
            // as an object.
            GdPictureStatus gdPictureStatus = pdf.SetSignatureCertificateFromStore(cert.SerialNumber);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                return gdPictureStatus;
            }

            // The current Windows user and machine name are recorded as the signer's name and
            // location, and the caller's reason is recorded as the reason.
            gdPictureStatus = pdf.SetSignatureInfo(userName, digitizationReason, machineName, string.Empty);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                return gdPictureStatus;
            }

            gdPictureStatus = pdf.SetSignatureHash(PdfSignatureHash.PdfSignatureHashSHA256);
            if (gdPictureStatus != GdPictureStatus.OK)
            {
                return gdPictureStatus;
            }

            // Each setup step returns early with its own status, so the first step that is not OK
            // is the one reported.
            gdPictureStatus = pdf.ApplySignature(signedPdf, PdfSignatureMode.PdfSignatureModeAdobePPKLite, false);
            return gdPictureStatus;
        }

        /// <summary>
        /// Sign an image with the certificate given in the appSettings file.
        /// </summary>
        /// <param name="imageId">GdPicture-Image-Id.</param>
        /// <param name="signingSetting">Signing settings</param>
        /// <param name="gdp">GdPictureImaging instance.</param>
        /// <returns>GdPictureStatus of the Sign process.</returns>
        public static GdPictureStatus Sign(int imageId, SigningSetting signingSetting, GdPictureImaging gdp)
        {
            X509Certificate2 cert = null;
            cert = CertificationHandling.GetCurrentCertificate(signingSetting);
            if (cert == null)
            {
                return GdPictureStatus.CertificateNotFound;
            }

            // These two tags are written before hashing, because CalculateHash reads them back, so
            // their bytes become part of what is signed.
            gdp.IPTCSetValueString(imageId, IPTCTags.IPTCTagDateCreated, DateTime.Now.ToString("yyyyMMddHHmmsszzz"));
            gdp.IPTCSetValueString(imageId, IPTCTags.IPTCTagTimeCreated, DateTime.Now.ToString("HHmmsszzz"));

            byte[] simage = CalculateHash(imageId, gdp);

            // Hashing leaves the last page selected, so page 1 is selected again.
            gdp.TiffSelectPage(imageId, 1);
            RSACryptoServiceProvider privateKey = (RSACryptoServiceProvider)cert.PrivateKey;
            // The hash was computed with SHA-1, so the SHA-1 OID must be passed to SignHash to
            // match it.
            string oid = CryptoConfig.MapNameToOID("SHA1");
            byte[] hext = privateKey.SignHash(simage, oid);
            string hex = TagEncoding.GetString(hext);
            gdp.IPTCSetValueString(imageId, IPTCTags.IPTCTagSpecialInstructions, hex);
            byte[] cer = cert.Export(X509ContentType.Cert);
            string cerstr = TagEncoding.GetString(cer);
            // The DER-encoded certificate is stored next to the signature in the caption tag.
            gdp.IPTCSetValueString(imageId, IPTCTags.IPTCTagCaption, cerstr);

            return GdPictureStatus.OK;
        }

        /// <summary>
        /// The hash is fed the date tag, then the time tag, then every scanline of every page in
        /// order. A tag that is missing is simply not included.
        /// </summary>
        private static byte[] CalculateHash(int signImage, GdPictureImaging gdp)
        {
            using (SHA1Managed sha1Managed = new SHA1Managed())
            {
                // The output buffer passed to TransformBlock is only a copy target; the running
                // hash is kept inside sha1Managed.
                var writeable = GetIPTCTagBytesByID(signImage, IPTCTags.IPTCTagDateCreated, gdp);
                byte[] hashBuffer;
                if (writeable != null)
                {
                    hashBuffer = new byte[writeable.Length];
                    sha1Managed.TransformBlock(writeable, 0, writeable.Length, hashBuffer, 0);
                }

                writeable = GetIPTCTagBytesByID(signImage, IPTCTags.IPTCTagTimeCreated, gdp);
                if (writeable != null)
                {
                    hashBuffer = new byte[writeable.Length];
                    sha1Managed.TransformBlock(writeable, 0, writeable.Length, hashBuffer, 0);
                }

                // The image must have at least one page with scanlines, since the hash is only
                // finished on the last scanline of the last page.
                int pagecount = gdp.GetPageCount(signImage);

                // https://www.gdpicture.com/developers/blog/how-to-sign-tiff-files
                // Pages are 1 based. Thank GdPicture for this... :)
                for (int i = 1; i < pagecount + 1; i++)
                {
                    gdp.TiffSelectPage(signImage, i);
                    IntPtr[] scanlines = gdp.GetScanLines(signImage);
                    int stride = gdp.GetStride(signImage);

                    // A negative stride marks a bottom-up image. Only its size is needed here, so
                    // -2480 becomes 2480 bytes copied per row.
                    if (stride < 0)
                    {
                        stride *= -1;
                    }

                    byte[] managedBuffer = new byte[stride];
                    byte[] hashPartBuffer = new byte[stride];

                    for (int j = 0; j < scanlines.Length; j++)
                    {
                        // https://www.gdpicture.com/developers/blog/how-to-sign-tiff-files#comment-7420
                        System.Runtime.InteropServices.Marshal.Copy(scanlines[j], managedBuffer, 0, stride);

                        // The last scanline of the last page closes the hash, and every earlier
                        // row is added as an intermediate block.
                        if (i == pagecount && (scanlines.Length - 1) == j)
                        {
                            sha1Managed.TransformFinalBlock(managedBuffer, 0, stride);
                        }
                        else
                        {
                            sha1Managed.TransformBlock(managedBuffer, 0, stride, hashPartBuffer, 0);
                        }
                    }
                }

                // Valid only because the final block has already been processed.
                return sha1Managed.Hash;
            }
        }

        /// <summary>
        /// Returns the raw bytes of the first IPTC entry whose id matches, or null when there is no
        /// such entry.
        /// </summary>
        private static byte[] GetIPTCTagBytesByID(int ImageID, IPTCTags TagID, GdPictureImaging gdp)
        {
            int count = gdp.IPTCCount(ImageID);
            // IPTC entry indices are 1-based, so the loop runs from 1 to the count inclusive.
            for (int index = 1; index < count + 1; index++)
            {
                var tmpid = gdp.IPTCGetID(ImageID, index);
                if (tmpid == TagID)
                {
                    byte[] value = new byte[gdp.IPTCGetLength(ImageID, index)];
                    gdp.IPTCGetValueBytes(ImageID, index, ref value);
                    return value;
                }
            }

            return null;
        }
    }
}
