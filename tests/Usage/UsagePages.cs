/*
 * Builds test pages and runs them through marker search and OCR preparation, with a filing that
 * keeps whatever it is given. Filing records each saved item and the bytes of its document stream,
 * or returns false when Refuses is set. Page draws an A4 page with an optional red marker, Code
 * 128 barcode, text and yellow reference box. Analyze registers that page with an ImageProcessor,
 * collects its markers, prepares it for OCR and wraps the outcome in an AnalyzeResult.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Api.Usage;
using de.solleNix.paperCMD.Core;
using de.solleNix.paperCMD.IO;

namespace paperCMD.Tests.Usage
{
    /// <summary>A filing that records what it is handed, or refuses it.</summary>
    internal class Filing : IFiling, IFilingDestination
    {
        public readonly List<FilingItem> Items = new List<FilingItem>();
        public readonly List<byte[]> Files = new List<byte[]>();
        public bool Refuses;
        /// <summary>
        /// The file type defaults to Tiff; compression is always TiffLzw from the FileHandling
        /// initializer.
        /// </summary>
        public Filing(string name, FileType fileType = FileType.Tiff) { FilingName = name; FileHandling.FileType = fileType; }
        public string FilingName { get; }
        public FilingSetting FilingSetting { get; } = new FilingSetting();
        public FileHandling FileHandling { get; } = new FileHandling { FileCompression = FileCompression.TiffLzw };
        public IFilingDestination Destination => this;
        /// <summary>
        /// Casts the item to FilingItem and its stream to MemoryStream, so any other implementation
        /// throws InvalidCastException.
        /// </summary>
        public bool Save(IFilingItem item, bool saveFullTextSeparately)
        {
            if (Refuses) return false;
            Items.Add((FilingItem)item);
            Files.Add(((MemoryStream)item.DocumentStream).ToArray());
            return true;
        }
    }

    /// <summary>Pages made in the tests (A4 at 96 dpi), analysed as PaperCMDApi does once the licence is valid.</summary>
    internal static class UsagePages
    {
        // Left border, top third: the template's area 9.
        internal const int MarkerArea = 9;
        /// <summary>
        /// In pixels: x 5 to 81, y 200 to 220, well inside the top third of a 1123-pixel-high page,
        /// which ends near y 374.
        /// </summary>
        internal static readonly Rectangle Marker = new Rectangle(5, 200, 76, 20);

        internal static Bitmap Page(bool marker = false, string barcode = null, string text = null, string reference = null)
        {
            // 210 mm and 297 mm at 96 dpi give 793.7 and 1122.5 pixels, rounded here to 794 by
            // 1123.
            var page = new Bitmap(794, 1123, PixelFormat.Format24bppRgb);
            page.SetResolution(96, 96);
            using (var g = Graphics.FromImage(page))
            using (var font = new Font("DejaVu Sans", 20))
            {
                g.Clear(Color.White);
                if (marker) g.FillRectangle(Brushes.Red, Marker);
                if (barcode != null)
                {
                    var writer = new ZXing.BarcodeWriter { Format = ZXing.BarcodeFormat.CODE_128, Options = { Width = 300, Height = 80, Margin = 10 } };
                    // The 300 by 80 barcode spans x 250 to 550 and y 500 to 580, clear of the text
                    // drawn at y 750.
                    g.DrawImage(writer.Write(barcode), 250, 500);
                }
                if (text != null) g.DrawString(text, font, Brushes.Black, 200, 750);
                if (reference != null)
                {
                    g.FillRectangle(Brushes.Yellow, 300, 300, 100, 30);
                    g.DrawString(reference, font, Brushes.Black, 305, 298);
                }
            }
            return page;
        }

        internal static AnalyzeResult Analyze(ImageProcessor processor, Bitmap page)
        {
            int id = processor.Add(page);
            var definition = new ColorDefinition();
            definition.Accel.GenerateRainbow(12);
            var setting = new PaperCMDSetting(new List<ColorDefinition> { definition }, 30, 3, 11, 3, 1.5f, false, false, 0.7f);
            var template = new SeparationTemplateSetting();
            var tagReader = new PaperCOMMAND(processor, id, setting, template.PermittedBorder);
            // Union drops any marker that both searches return, by default equality.
            var markers = tagReader.SearchForVerticalMarkers().Union(tagReader.SearchForHorizontalMarkers()).ToList();
            new Imaging(setting).MakeOcrAble(id, markers, processor);
            return new AnalyzeResult(new InterimResult(id, markers), processor,
                new SeparationTemplate(template, page.Width, page.Height, page.HorizontalResolution));
        }
    }
}
