// Stand-in for GdPicture14.GdPicturePDF (the commercial imaging library is not served by any
// registry): PDF handed on to PDFsharp. Builds image-only PDFs from images held by id, saves and
// loads them through streams, replaces page images, OCRs pages with Debian's `tesseract` into an
// invisible text layer (standard Helvetica, text render mode 3) that is read back as page text,
// and signs with a certificate from the store. Only the members that the project's code calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using PdfSharp.Pdf;
using PdfSharp.Pdf.Advanced;
using PdfSharp.Pdf.Content;
using PdfSharp.Pdf.Content.Objects;
using PdfSharp.Pdf.Filters;
using PdfSharp.Pdf.IO;
using PdfSharp.Pdf.Signatures;

namespace GdPicture14
{
    public class GdPicturePDF : IDisposable
    {
        private static readonly Encoding latin1 = Encoding.GetEncoding("ISO-8859-1");
        private const string TextFont = "/GdpOcrFont";

        private PdfDocument document;
        private int page;
        private GdPictureStatus stat = GdPictureStatus.OK;
        private bool compression = true;
        private PdfCompression colorCompression = PdfCompression.PdfCompressionFlate;
        private PdfCompression bitonalCompression = PdfCompression.PdfCompressionFlate;
        private X509Certificate2 certificate;
        private string signerName = string.Empty;
        private string signatureReason = string.Empty;
        private string signatureLocation = string.Empty;
        private string signatureContact = string.Empty;
        private PdfMessageDigestType digest = PdfMessageDigestType.SHA256;
        private bool disposed;

        /// <summary>Raised when OcrPages has finished all pages.</summary>
        public event OcrPagesDoneEventHandler OcrPagesDone;

        public GdPictureStatus GetStat() => stat;

        private GdPictureStatus Run(Action action, GdPictureStatus failure = GdPictureStatus.GenericError)
        {
            if (document == null)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }
            try
            {
                action();
                return stat = GdPictureStatus.OK;
            }
            catch (ArgumentException)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }
            catch (Exception)
            {
                return stat = failure;
            }
        }

        /// <summary>
        /// The conformance argument is ignored in this stub, so the new document carries no PDF/A
        /// or other conformance level, whereas GdPicture creates the document at the requested
        /// level.
        /// </summary>
        public GdPictureStatus NewPDF(PdfConformance conformance)
        {
            if (disposed)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }
            CloseDocument();
            document = new PdfDocument();
            page = 0;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>Loads a PDF from the stream's current position to its end.</summary>
        public GdPictureStatus LoadFromStream(Stream stream, bool ownStream)
        {
            if (disposed)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }
            CloseDocument();
            try
            {
                // The ownStream flag is ignored in this stub: the rest of the stream is copied
                // into memory and the caller's stream is neither kept nor closed, whereas
                // GdPicture can keep reading from a stream it is given ownership of until the
                // document is closed.
                var copy = new MemoryStream();
                stream.CopyTo(copy);
                copy.Position = 0;
                document = PdfReader.Open(copy, PdfDocumentOpenMode.Modify);
                page = document.PageCount > 0 ? 1 : 0;
                return stat = GdPictureStatus.OK;
            }
            catch (Exception)
            {
                document = null;
                return stat = GdPictureStatus.PDFCorruptedOrUnsupported;
            }
        }

        /// <summary>Writes the PDF at the stream's position; the document stays open for further work.</summary>
        public GdPictureStatus SaveToStream(Stream stream)
        {
            return Run(() => SaveAndReopen(stream));
        }

        /// <summary>PDFsharp writes a document only once, so it is read back from what was written.</summary>
        private void SaveAndReopen(Stream stream)
        {
            var written = new MemoryStream();
            document.Save(written, false);
            byte[] bytes = written.ToArray();
            stream.Write(bytes, 0, bytes.Length);
            document.Dispose();
            document = PdfReader.Open(new MemoryStream(bytes), PdfDocumentOpenMode.Modify);
        }

        public GdPictureStatus CloseDocument()
        {
            document?.Dispose();
            document = null;
            page = 0;
            return stat = GdPictureStatus.OK;
        }

        public GdPictureStatus EnableCompression(bool enable)
        {
            compression = enable;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>Colour and grey images are stored with Flate unless no compression is chosen.</summary>
        public GdPictureStatus SetCompressionForColorImage(PdfCompression pdfCompression)
        {
            // Only the choice between no compression and Flate takes effect in this stub. Any
            // other value, such as JPEG or JPEG 2000, still stores the image with Flate, whereas
            // GdPicture encodes colour images with the chosen codec.
            colorCompression = pdfCompression;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>Bitonal images are stored with Flate unless no compression is chosen.</summary>
        public GdPictureStatus SetCompressionForBitonalImage(PdfCompression pdfCompression)
        {
            // Only the choice between no compression and Flate takes effect in this stub. Bitonal
            // codecs such as CCITT or JBIG2 fall back to Flate, whereas GdPicture uses the chosen
            // codec.
            bitonalCompression = pdfCompression;
            return stat = GdPictureStatus.OK;
        }

        public int GetPageCount()
        {
            stat = document == null ? GdPictureStatus.InvalidParameter : GdPictureStatus.OK;
            return document?.PageCount ?? 0;
        }

        /// <summary>Selects the page (from 1) that the page calls work on.</summary>
        public GdPictureStatus SelectPage(int pageNo)
        {
            return Run(() =>
            {
                if (pageNo < 1 || pageNo > document.PageCount)
                {
                    throw new ArgumentException("No such page.");
                }
                page = pageNo;
            });
        }

        /// <summary>Adds a page the size of the image at its resolution, showing the image.</summary>
        public GdPictureStatus AddImageFromGdPictureImage(int imageId, PdfAdvancedImageCompression advancedCompression)
        {
            return Run(() =>
            {
                // The advanced compression argument is ignored in this stub. The page always holds
                // one plain image object, with no mixed raster content split, whereas GdPicture
                // applies the requested advanced compression.
                Frame frame = ImageStore.Get(imageId)?.Frame ?? throw new ArgumentException("No such image.");
                PdfPage newPage = document.AddPage();
                double width = frame.Width * 72.0 / frame.DpiX;
                double height = frame.Height * 72.0 / frame.DpiY;
                newPage.Width = PdfSharp.Drawing.XUnit.FromPoint(width);
                newPage.Height = PdfSharp.Drawing.XUnit.FromPoint(height);
                string name = "/Im" + document.PageCount;
                XObjects(newPage, true).Elements[name] = ImageObject(frame).Reference;
                AppendContent(newPage, Ascii(string.Format(CultureInfo.InvariantCulture, "q {0:0.###} 0 0 {1:0.###} 0 0 cm {2} Do Q\n", width, height, name)));
                page = document.PageCount;
            });
        }

        /// <summary>The resource name of the selected page's image with the index (from 0).</summary>
        public string GetPageImageResName(int imageIndex)
        {
            string name = null;
            Run(() => name = PageImages(Page()).ElementAtOrDefault(imageIndex).Key ?? throw new ArgumentException("No such image."));
            return name ?? string.Empty;
        }

        /// <summary>Puts the image held by id in place of the selected page's image resource, drawn where the old one was.</summary>
        public GdPictureStatus ReplaceImage(string imageResName, int imageId, bool keepSize)
        {
            return Run(() =>
            {
                Frame frame = ImageStore.Get(imageId)?.Frame ?? throw new ArgumentException("No such image.");
                PdfDictionary xObjects = XObjects(Page(), false);
                if (xObjects == null || !xObjects.Elements.ContainsKey(imageResName))
                {
                    throw new ArgumentException("No such image resource.");
                }
                // The keepSize flag is ignored in this stub. Only the XObject reference is
                // swapped, so the new image is drawn in the old image's rectangle whatever its own
                // size.
                xObjects.Elements[imageResName] = ImageObject(frame).Reference;
            });
        }

        /// <summary>The text of the selected page: the strings of each text object, one line each.</summary>
        public string GetPageText()
        {
            string text = string.Empty;
            Run(() => text = PageText(Page()));
            return text;
        }

        /// <summary>
        /// OCRs the pages ("*" for all, else e.g. "1-3;5") in the given languages (tesseract codes or
        /// language names joined by "+") and lays the text invisibly over each page image. Raises
        /// OcrPagesDone at the end.
        /// </summary>
        public GdPictureStatus OcrPages(string pageRange, int threadCount, string dictionary, string dictionaryPath, string charWhiteList, float imageResolution)
        {
            // The threadCount argument is ignored in this stub, which recognises the pages one
            // after another on the calling thread, whereas GdPicture spreads the work over the
            // requested number of threads.
            GdPictureStatus result = Run(() =>
            {
                var variables = new Dictionary<string, string>();
                if (!string.IsNullOrEmpty(charWhiteList))
                {
                    variables["tessedit_char_whitelist"] = charWhiteList + " ";
                }

                foreach (int pageNo in Pages(pageRange))
                {
                    PdfPage pdfPage = document.Pages[pageNo - 1];
                    KeyValuePair<string, PdfDictionary> image = PageImages(pdfPage).FirstOrDefault();
                    if (image.Value == null)
                    {
                        continue;
                    }

                    using (Bitmap bitmap = DecodeImage(image.Value))
                    {
                        double pageWidth = pdfPage.Width.Point;
                        double pageHeight = pdfPage.Height.Point;
                        float dpi = imageResolution > 0 ? imageResolution : (float)(bitmap.Width * 72 / pageWidth);
                        List<OcrWord> words = Tesseract.Recognize(bitmap, dictionary, dictionaryPath, dpi, 3, variables, out GdPictureStatus status);
                        if (words == null)
                        {
                            throw new InvalidOperationException("OCR failed: " + status);
                        }
                        AddTextLayer(pdfPage, words, pageWidth / bitmap.Width, pageHeight / bitmap.Height);
                    }
                }
            });
            OcrPagesDone?.Invoke(result);
            return result;
        }

        // ---- signing ----------------------------------------------------------------------------

        /// <summary>Takes the certificate with this serial number and a private key from the user's, else the machine's, personal store.</summary>
        public GdPictureStatus SetSignatureCertificateFromStore(string serialNumber)
        {
            foreach (StoreLocation location in new[] { StoreLocation.CurrentUser, StoreLocation.LocalMachine })
            {
                var store = new X509Store(StoreName.My, location);
                try
                {
                    store.Open(OpenFlags.ReadOnly);
                    X509Certificate2 found = store.Certificates.Find(X509FindType.FindBySerialNumber, serialNumber ?? string.Empty, false)
                        .OfType<X509Certificate2>().FirstOrDefault(c => c.HasPrivateKey);
                    if (found != null)
                    {
                        certificate = found;
                        return stat = GdPictureStatus.OK;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    store.Close();
                }
            }
            return stat = GdPictureStatus.CertificateNotFound;
        }

        public GdPictureStatus SetSignatureInfo(string signerName, string reason, string location, string contactInfo)
        {
            this.signerName = signerName ?? string.Empty;
            signatureReason = reason ?? string.Empty;
            signatureLocation = location ?? string.Empty;
            signatureContact = contactInfo ?? string.Empty;
            return stat = GdPictureStatus.OK;
        }

        public GdPictureStatus SetSignatureHash(PdfSignatureHash hash)
        {
            // The hash argument is ignored in this stub and every signature uses SHA-256, whereas
            // GdPicture signs with the chosen hash algorithm.
            digest = PdfMessageDigestType.SHA256;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>Writes the document, signed (an invisible signature field on page 1), to the stream.</summary>
        public GdPictureStatus ApplySignature(Stream signedStream, PdfSignatureMode mode, bool linearize)
        {
            if (certificate == null)
            {
                return stat = GdPictureStatus.CertificateNotFound;
            }
            return Run(() =>
            {
                // The signature mode and linearize arguments are ignored in this stub. PDFsharp's
                // default signer decides the signature format, and the output is never linearized,
                // whereas GdPicture honours both choices.
                var options = new DigitalSignatureOptions
                {
                    ContactInfo = signatureContact,
                    Location = signatureLocation,
                    Reason = signatureReason,
                    AppName = signerName,
                    PageIndex = 0,
                };
                DigitalSignatureHandler.ForDocument(document, new PdfSharpDefaultSigner(certificate, digest, null), options);
                SaveAndReopen(signedStream);
            });
        }

        // ---- helpers ----------------------------------------------------------------------------

        private PdfPage Page()
        {
            if (page < 1 || page > document.PageCount)
            {
                throw new ArgumentException("No page selected.");
            }
            return document.Pages[page - 1];
        }

        private IEnumerable<int> Pages(string pageRange)
        {
            if (string.IsNullOrWhiteSpace(pageRange) || pageRange.Trim() == "*")
            {
                return Enumerable.Range(1, document.PageCount);
            }

            var pages = new List<int>();
            foreach (string part in pageRange.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] bounds = part.Split('-');
                int from = int.Parse(bounds[0].Trim(), CultureInfo.InvariantCulture);
                int to = bounds.Length > 1 ? int.Parse(bounds[1].Trim(), CultureInfo.InvariantCulture) : from;
                if (from < 1 || to > document.PageCount || from > to)
                {
                    throw new ArgumentException("No such page.");
                }
                pages.AddRange(Enumerable.Range(from, to - from + 1));
            }
            return pages;
        }

        private static PdfDictionary Resources(PdfPage pdfPage, bool create)
        {
            PdfDictionary resources = pdfPage.Elements.GetDictionary("/Resources");
            if (resources == null && create)
            {
                resources = new PdfDictionary(pdfPage.Owner);
                pdfPage.Elements["/Resources"] = resources;
            }
            return resources;
        }

        private static PdfDictionary SubDictionary(PdfDictionary parent, string key, bool create)
        {
            PdfDictionary dictionary = parent?.Elements.GetDictionary(key);
            if (dictionary == null && create && parent != null)
            {
                dictionary = new PdfDictionary(parent.Owner);
                parent.Elements[key] = dictionary;
            }
            return dictionary;
        }

        private static PdfDictionary XObjects(PdfPage pdfPage, bool create) => SubDictionary(Resources(pdfPage, create), "/XObject", create);

        private static IEnumerable<KeyValuePair<string, PdfDictionary>> PageImages(PdfPage pdfPage)
        {
            PdfDictionary xObjects = XObjects(pdfPage, false);
            if (xObjects == null)
            {
                yield break;
            }
            foreach (string key in xObjects.Elements.Keys)
            {
                PdfDictionary xObject = xObjects.Elements.GetDictionary(key);
                if (xObject != null && xObject.Elements.GetName("/Subtype") == "/Image")
                {
                    yield return new KeyValuePair<string, PdfDictionary>(key, xObject);
                }
            }
        }

        private static void AppendContent(PdfPage pdfPage, byte[] content)
        {
            PdfContent pdfContent = pdfPage.Contents.AppendContent();
            pdfContent.CreateStream(content);
        }

        private static byte[] Ascii(string text) => Encoding.ASCII.GetBytes(text);

        /// <summary>An image XObject with the frame's pixels: 1-bit or 8-bit grey, else 8-bit RGB.</summary>
        private unsafe PdfDictionary ImageObject(Frame frame)
        {
            bool bitonal = frame.BitDepth == 1;
            bool grey = bitonal || (frame.BitDepth == 8 && frame.Palette.All(c => c.R == c.G && c.G == c.B));
            int rowBytes = bitonal ? (frame.Width + 7) / 8 : frame.Width * (grey ? 1 : 3);
            var raw = new byte[rowBytes * frame.Height];
            bool invert = bitonal && frame.Palette[0].GetBrightness() > frame.Palette[1].GetBrightness();
            for (int y = 0; y < frame.Height; y++)
            {
                int at = y * rowBytes;
                if (bitonal)
                {
                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)frame.Row(y), raw, at, rowBytes);
                    continue;
                }
                for (int x = 0; x < frame.Width; x++)
                {
                    int argb = frame.GetArgb(x, y);
                    if (grey)
                    {
                        raw[at + x] = (byte)argb;
                    }
                    else
                    {
                        raw[at + x * 3] = (byte)(argb >> 16);
                        raw[at + x * 3 + 1] = (byte)(argb >> 8);
                        raw[at + x * 3 + 2] = (byte)argb;
                    }
                }
            }

            var image = new PdfDictionary(document);
            image.Elements["/Type"] = new PdfName("/XObject");
            image.Elements["/Subtype"] = new PdfName("/Image");
            image.Elements["/Width"] = new PdfInteger(frame.Width);
            image.Elements["/Height"] = new PdfInteger(frame.Height);
            image.Elements["/BitsPerComponent"] = new PdfInteger(bitonal ? 1 : 8);
            image.Elements["/ColorSpace"] = new PdfName(grey ? "/DeviceGray" : "/DeviceRGB");
            if (invert)
            {
                image.Elements["/Decode"] = new PdfLiteral("[1 0]");
            }

            PdfCompression chosen = bitonal ? bitonalCompression : colorCompression;
            if (compression && chosen != PdfCompression.PdfCompressionNone)
            {
                image.Elements["/Filter"] = new PdfName("/FlateDecode");
                image.CreateStream(Filtering.FlateDecode.Encode(raw, PdfFlateEncodeMode.Default));
            }
            else
            {
                image.CreateStream(raw);
            }
            document.Internals.AddObject(image);
            return image;
        }

        /// <summary>The image XObject's pixels (grey or RGB, as this class writes them, or JPEG).</summary>
        private static Bitmap DecodeImage(PdfDictionary image)
        {
            string filter = image.Elements.GetName("/Filter");
            if (filter == "/DCTDecode")
            {
                return new Bitmap(new MemoryStream(image.Stream.Value));
            }

            int width = image.Elements.GetInteger("/Width");
            int height = image.Elements.GetInteger("/Height");
            int bits = image.Elements.GetInteger("/BitsPerComponent");
            string colorSpace = image.Elements.GetName("/ColorSpace");
            bool rgb = colorSpace == "/DeviceRGB";
            if (!(colorSpace == "/DeviceGray" || rgb) || !(bits == 1 || bits == 8) || (rgb && bits != 8))
            {
                throw new NotSupportedException("Unsupported page image.");
            }

            byte[] raw = image.Stream.UnfilteredValue;
            bool inverted = image.Elements["/Decode"] != null && image.Elements["/Decode"].ToString().Replace(" ", string.Empty).StartsWith("[1");
            int rowBytes = bits == 1 ? (width + 7) / 8 : width * (rgb ? 3 : 1);
            var bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            var data = bitmap.LockBits(new Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            try
            {
                var row = new int[width];
                for (int y = 0; y < height; y++)
                {
                    int at = y * rowBytes;
                    for (int x = 0; x < width; x++)
                    {
                        int r, g, b;
                        if (bits == 1)
                        {
                            int bit = (raw[at + (x >> 3)] >> (7 - (x & 7))) & 1;
                            r = g = b = (bit == 1) != inverted ? 255 : 0;
                        }
                        else if (rgb)
                        {
                            r = raw[at + x * 3];
                            g = raw[at + x * 3 + 1];
                            b = raw[at + x * 3 + 2];
                        }
                        else
                        {
                            r = g = b = raw[at + x];
                        }
                        row[x] = unchecked((int)0xFF000000) | (r << 16) | (g << 8) | b;
                    }
                    System.Runtime.InteropServices.Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, width);
                }
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            return bitmap;
        }

        /// <summary>Each OCR line as one invisible text object, its words placed over their boxes.</summary>
        private void AddTextLayer(PdfPage pdfPage, List<OcrWord> words, double scaleX, double scaleY)
        {
            if (words.Count == 0)
            {
                return;
            }

            PdfDictionary fonts = SubDictionary(Resources(pdfPage, true), "/Font", true);
            if (fonts.Elements[TextFont] == null)
            {
                var font = new PdfDictionary(document);
                font.Elements["/Type"] = new PdfName("/Font");
                font.Elements["/Subtype"] = new PdfName("/Type1");
                font.Elements["/BaseFont"] = new PdfName("/Helvetica");
                font.Elements["/Encoding"] = new PdfName("/WinAnsiEncoding");
                document.Internals.AddObject(font);
                fonts.Elements[TextFont] = font.Reference;
            }

            double pageHeight = pdfPage.Height.Point;
            var content = new MemoryStream();
            void Write(string text)
            {
                byte[] bytes = Ascii(text);
                content.Write(bytes, 0, bytes.Length);
            }

            foreach (IGrouping<int, OcrWord> line in words.GroupBy(w => w.Line))
            {
                double size = Math.Max(1, line.Max(w => w.Box.Height) * scaleY);
                double baseline = pageHeight - line.Max(w => w.Box.Bottom) * scaleY + 0.2 * size;
                Write("BT 3 Tr\n");
                foreach (OcrWord word in line)
                {
                    byte[] text = latin1.GetBytes(word.Text);
                    double natural = text.Sum(b => b >= 32 && b < 127 ? HelveticaWidths[b - 32] : 556) * size / 1000;
                    double stretch = natural > 0 ? 100 * word.Box.Width * scaleX / natural : 100;
                    Write(string.Format(CultureInfo.InvariantCulture, "{0} {1:0.##} Tf {2:0.##} Tz 1 0 0 1 {3:0.##} {4:0.##} Tm (", TextFont, size, stretch, word.Box.Left * scaleX, baseline));
                    foreach (byte b in text)
                    {
                        if (b == '(' || b == ')' || b == '\\')
                        {
                            content.WriteByte((byte)'\\');
                        }
                        content.WriteByte(b);
                    }
                    Write(") Tj\n");
                }
                Write("ET\n");
            }
            AppendContent(pdfPage, content.ToArray());
        }

        /// <summary>Advance widths (1/1000 em) of the standard Helvetica font for the characters 32 to 126, so each word can be stretched over its box.</summary>
        private static readonly int[] HelveticaWidths =
        {
            278, 278, 355, 556, 556, 889, 667, 191, 333, 333, 389, 584, 278, 333, 278, 278,
            556, 556, 556, 556, 556, 556, 556, 556, 556, 556, 278, 278, 584, 584, 584, 556,
            1015, 667, 667, 722, 722, 667, 611, 778, 722, 278, 500, 667, 556, 833, 722, 778,
            667, 778, 722, 667, 611, 722, 667, 944, 667, 667, 611, 278, 278, 278, 469, 556,
            333, 556, 556, 500, 556, 556, 278, 556, 556, 222, 222, 500, 222, 833, 556, 556,
            556, 556, 333, 500, 278, 556, 500, 722, 500, 500, 500, 334, 260, 334, 584,
        };

        private static string PageText(PdfPage pdfPage)
        {
            var lines = new List<string>();
            var line = new List<string>();
            foreach (CObject item in ContentReader.ReadContent(pdfPage))
            {
                if (!(item is COperator op))
                {
                    continue;
                }
                switch (op.OpCode.Name)
                {
                    case "BT":
                        line.Clear();
                        break;
                    case "ET":
                        if (line.Count > 0)
                        {
                            lines.Add(string.Join(" ", line));
                        }
                        line.Clear();
                        break;
                    case "Tj":
                    case "'":
                    case "\"":
                        if (op.Operands.Count > 0 && op.Operands[op.Operands.Count - 1] is CString text)
                        {
                            line.Add(text.Value);
                        }
                        break;
                    case "TJ":
                        if (op.Operands.Count > 0 && op.Operands[0] is CArray array)
                        {
                            line.Add(string.Concat(array.OfType<CString>().Select(s => s.Value)));
                        }
                        break;
                }
            }
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Releases the document; a disposed instance loads and makes none again.</summary>
        public void Dispose()
        {
            CloseDocument();
            certificate = null;
            disposed = true;
        }
    }
}
