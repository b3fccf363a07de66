/*
 * Runs pages through the document chain from analysis to filed bytes. A shared helper builds a
 * ResultProcessor whose marker area starts a new document sent to the given filings. The same
 * helper names files from date, reference, barcode and page count, and reads Code128 barcodes in
 * the marker area. The tests check the filed PDF and TIFF bytes, the OCR text, the retry record, a
 * retry, and signing with a certificate made on the fly and put into the current user's store,
 * then removed again. A last test shows that signing reports a status rather than throwing when
 * the thumbprint matches no certificate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Api.Usage;
using de.solleNix.paperCMD.Api.Usage.Setting;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using GdPicture14;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;
using static paperCMD.Tests.Usage.UsagePages;

namespace paperCMD.Tests.Usage
{
    /// <summary>Runs alone: Mono keeps certificate keys beside the data protection keys of other tests.</summary>
    [CollectionDefinition("store", DisableParallelization = true)]
    public class StoreCollection { }

    /// <summary>
    /// Behind the licence check: documents read, built, OCR'd, signed and filed by the document chain.
    /// </summary>
    [Collection("store")]
    public class DocumentFilingTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own imaging object and its
        /// own temp folder.
        /// </summary>
        readonly GdPictureImaging gdp = new GdPictureImaging();
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        ResultProcessor Processor(ImageProcessor processor, params Filing[] filings)
        {
            var byMarker = new AreaToSplitterIndexToFilings { Area = MarkerArea, ColorToFilings = { SplitterIndex = AssignedFor.NewDocument } };
            byMarker.ColorToFilings.Filings.AddRange(filings);
            var naming = new BaseNamingSetting
            {
                Area = MarkerArea,
                DateFormat = "yyyyMMdd",
                BaseNamingParts = new List<IBaseNamingPart>
                {
                    new BaseNamingPart(TextReplacements.Date, "{date}"), new BaseNamingPart(TextReplacements.None, "_"),
                    new BaseNamingPart(TextReplacements.DocumentReference, "{ref}"), new BaseNamingPart(TextReplacements.None, "_"),
                    new BaseNamingPart(TextReplacements.Barcode, "{bc}"), new BaseNamingPart(TextReplacements.Page_count, "{n}")
                }
            };
            // The first filing fills both single-filing positions of the setting, besides heading
            // the marker area's list.
            var setting = new ProcessingSetting(null, new List<IDocumentReferenceAreaOCRSetting>(), filings[0], filings[0], new[] { byMarker }, new[] { naming },
                new[] { new BCRSetting { Area = MarkerArea, BarcodeType = BarcodeReaderType.Code128 } }, null, new SeparationTemplateSetting(), false);
            // Retry records and local copies go to subfolders of the test's own folder.
            return new ResultProcessor(setting, new Setting(), gdp, processor, Path.Combine(folder, "retry"), Path.Combine(folder, "local"), "test");
        }

        [Fact]
        public void FilesADocumentAsPdfAndTiffWithTextNameAndRetry()
        {
            var processor = new ImageProcessor(gdp, folder);
            Filing pdf = new Filing("pdf", FileType.Pdf) { FilingSetting = { NeedsOcr = true, OCRLanguage = OCRLanguage.English } };
            // Resolution 48 and threshold 50 produce the 48 dpi, one-bit pages checked below.
            Filing tiff = new Filing("tiff") { FilingSetting = { NeedsTopDown = true, TopDownSetting = { ColorFormat = ColorFormat.BlackAndWhite, Resolution = 48, Threshhold = 50 } } };
            Filing refused = new Filing("refused") { Refuses = true };
            var resultProcessor = Processor(processor, tiff, pdf, refused);
            // Made before posting: the refused filing's document is expected to leave exactly one
            // XML record here.
            Directory.CreateDirectory(Path.Combine(folder, "retry"));
            foreach (var page in new[] { Page(marker: true, barcode: "DOC-7", reference: "4711", text: "Invoice"), Page(text: "Second page") })
                Assert.True(resultProcessor.Post(Analyze(processor, page)));
            resultProcessor.Complete();

            // Worked name: today in yyyyMMdd, "_", reference 4711, "_", barcode DOC-7, then page
            // count 2 with no separator, so the name ends in DOC-72.
            var name = $"{DateTime.Now:yyyyMMdd}_4711_DOC-72";
            Assert.Equal(new[] { name }, pdf.Items.Select(i => i.BaseName));
            Assert.Equal(FileType.Pdf, pdf.Items[0].FileType);
            using (var reader = new GdPicturePDF())
            {
                Assert.Equal(GdPictureStatus.OK, reader.LoadFromStream(new MemoryStream(pdf.Files[0]), false));
                Assert.Equal(2, reader.GetPageCount());
            }
            Assert.Contains("Invoice", pdf.Items[0].FullText);
            Assert.Contains("Second", pdf.Items[0].FullText);
            // The TIFF filing's pages are made black and white at half the resolution first; the
            // host's imaging still works once the document is disposed.
            int id = gdp.CreateGdPictureImageFromStream(new MemoryStream(tiff.Files.Single()));
            // The four values are boxed into one array so that one assert reports them all: page
            // count 2, bit depth 1, width 397 and 48 dpi.
            Assert.Equal(new object[] { 2, 1, 397, 48f }, new object[] { gdp.GetPageCount(id), gdp.GetBitDepth(id), gdp.GetWidth(id), gdp.GetHorizontalResolution(id) });
            Assert.Equal(name, tiff.Items[0].BaseName);

            var retried = Directory.GetFiles(Path.Combine(folder, "retry"), "*.xml");
            Assert.Contains(name, File.ReadAllText(retried.Single()));
            // Converting the filed item gives a retry item, and pointing it at the TIFF filing
            // sends the document there again.
            var item = tiff.Items[0].Convert();
            item.Destination = tiff;
            Assert.True(resultProcessor.Retry(item));
            // The retried TIFF is byte for byte the same as the first one.
            Assert.Equal(tiff.Files[0], tiff.Files[1]);
        }

        /// <summary>A self-signed certificate with its key, put into the user's personal store.</summary>
        static X509Certificate2 StoreCertificate(out CspParameters container)
        {
            // A 1024-bit RSA key pair from BouncyCastle signs its own certificate.
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            var pair = keys.GenerateKeyPair();
            var generator = new X509V3CertificateGenerator();
            // Using the ticks gives each run a different serial number.
            generator.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.Now.Ticks));
            generator.SetIssuerDN(new X509Name("CN=paperCMD test"));
            generator.SetSubjectDN(new X509Name("CN=paperCMD test"));
            // Valid from a day before to a day after now, in UTC, so small clock differences don't
            // matter.
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(pair.Public);
            var certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private));
            // A round trip through PKCS#12 with the password "pw" yields an X509Certificate2
            // holding the private key. Exportable lets ExportParameters(true) read that key below.
            var pkcs12 = new Pkcs12StoreBuilder().Build();
            pkcs12.SetKeyEntry("key", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(certificate) });
            var bytes = new MemoryStream();
            pkcs12.Save(bytes, "pw".ToCharArray(), new SecureRandom());
            var result = new X509Certificate2(bytes.ToArray(), "pw", X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.Exportable);
            // Mono's store finds a certificate's key in the key container named by its hash.
            container = new CspParameters { KeyContainerName = BitConverter.ToString(SHA256.Create().ComputeHash(certificate.GetTbsCertificate())).Replace("-", "") };
            // PersistKeyInCsp keeps the key in the named container after the provider is disposed.
            // The caller must delete it with the same CspParameters.
            using (var key = new RSACryptoServiceProvider(container))
            {
                key.ImportParameters(((RSA)result.PrivateKey).ExportParameters(true));
                key.PersistKeyInCsp = true;
            }
            // The certificate stays in the store until the caller removes it.
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(result);
            store.Close();
            return result;
        }

        [Fact]
        public void SignsPdfAndTiffWithAStoreCertificate()
        {
            // The container comes back so the finally block can delete the key.
            var certificate = StoreCertificate(out var container);
            try
            {
                var processor = new ImageProcessor(gdp, folder);
                // The signer looks the certificate up in the store by this thumbprint.
                var signing = new SigningSetting { SignatureCertificateThumbPrint = certificate.Thumbprint };
                Filing pdf = new Filing("pdf", FileType.Pdf) { FilingSetting = { NeedsSigning = true, SigningSetting = signing } };
                Filing tiff = new Filing("tiff") { FilingSetting = { NeedsSigning = true, SigningSetting = signing } };
                var resultProcessor = Processor(processor, pdf, tiff);
                foreach (var page in new[] { Page(marker: true), Page(text: "Second page") })
                    Assert.True(resultProcessor.Post(Analyze(processor, page)));
                resultProcessor.Complete();

                // Signed after the document's OCR PDFs are disposed.
                var signedPdf = System.Text.Encoding.ASCII.GetString(pdf.Files.Single());
                Assert.StartsWith("%PDF", signedPdf);
                Assert.Contains("/ByteRange", signedPdf);
                // The signature's digest is SHA-256 (2.16.840.1.101.3.4.2.1 in DER).
                Assert.Contains("0609608648016503040201", Regex.Match(signedPdf, "/Contents *<([0-9A-Fa-f]+)>").Groups[1].Value.ToUpperInvariant());
                int id = gdp.CreateGdPictureImageFromStream(new MemoryStream(tiff.Files.Single()));
                Assert.Equal(2, gdp.GetPageCount(id));
                // The TIFF's signature verifies against its hash with the certificate stored beside it.
                byte[] Tag(IPTCTags tag)
                {
                    // IPTC entries are indexed from 1, and Single throws if the tag is missing or
                    // repeated.
                    int index = Enumerable.Range(1, gdp.IPTCCount(id)).Single(i => gdp.IPTCGetID(id, i) == tag);
                    var value = new byte[gdp.IPTCGetLength(id, index)];
                    gdp.IPTCGetValueBytes(id, index, ref value);
                    return value;
                }
                // The private static CalculateHash is reached by reflection and yields the hash
                // that the stored signature must match.
                var hash = (byte[])typeof(DocumentSigner).GetMethod("CalculateHash", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { id, gdp });
                var stored = new X509Certificate2(Tag(IPTCTags.IPTCTagCaption));
                Assert.Equal(certificate.RawData, stored.RawData);
                // The certificate comes from the caption tag and the signature from the special
                // instructions tag; the signature is checked as SHA1.
                Assert.True(((RSACryptoServiceProvider)stored.PublicKey.Key).VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), Tag(IPTCTags.IPTCTagSpecialInstructions)));
            }
            finally
            {
                // Runs even when an assert fails, so no test certificate or key stays behind for
                // later runs.
                var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
                store.Open(OpenFlags.ReadWrite);
                store.Remove(certificate);
                store.Close();
                // With PersistKeyInCsp false, Clear removes the key container.
                using (var key = new RSACryptoServiceProvider(container) { PersistKeyInCsp = false })
                    key.Clear();
            }
        }

        [Fact]
        public void SigningATiffWithoutItsCertificateFails()
        {
            // The store is there, but not the configured certificate: the failure is reported.
            using (var store = new X509Store(StoreName.My, StoreLocation.CurrentUser))
                store.Open(OpenFlags.ReadWrite);
            // "00" is a thumbprint that no certificate in the store has.
            Filing tiff = new Filing("tiff") { FilingSetting = { NeedsSigning = true, SigningSetting = { SignatureCertificateThumbPrint = "00" } } };
            using (var document = new MyFilingDocument(tiff, gdp, folder, folder, DateTime.Now, DateTime.Now, "test"))
            {
                int id = new ImageProcessor(gdp, folder).Add(Page());
                // The page is written as an LZW multi-page TIFF into the document's own stream,
                // which Sign then works on. Closing finishes the file before signing.
                gdp.TiffSaveAsMultiPageFile(id, document.documentStream, TiffCompression.TiffCompressionLZW);
                gdp.TiffCloseMultiPageFile(id);
                // The failure arrives as a status, not as an exception.
                Assert.Equal(GdPictureStatus.CertificateNotFound, document.Sign());
            }
        }
    }
}
