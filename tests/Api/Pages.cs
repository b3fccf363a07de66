using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using de.solleNix.paperCMD.Api.Common;
using de.solleNix.paperCMD.Core;

namespace paperCMD.Tests.Api
{
    /// <summary>Page images made in the tests: white, 96 dpi, with coloured strokes.</summary>
    internal static class Pages
    {
        // At 96 dpi a millimetre is 3.78 px: the default setting takes markers 3-30 mm long and 3-11 mm thick.
        internal static Bitmap Page(int width, int height, params Rectangle[] strokes) =>
            Page(PixelFormat.Format32bppArgb, width, height, strokes);

        internal static Bitmap Page(PixelFormat format, int width, int height, params Rectangle[] strokes)
        {
            var page = new Bitmap(width, height, format);
            page.SetResolution(96, 96);
            using (var g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                foreach (var stroke in strokes) g.FillRectangle(Brushes.Red, stroke);
            }
            return page;
        }

        /// <summary>A pixel read from the image's scan lines (blue, green, red).</summary>
        internal static unsafe Color Pixel(IImageProcessor processor, int id, int x, int y)
        {
            var row = (byte*)processor.GetScanLines(id)[y].ToPointer() + x * processor.GetBitDepth(id) / 8;
            return Color.FromArgb(row[2], row[1], row[0]);
        }

        private static ColorDefinition rainbow;

        /// <summary>The calibration's colour definition: every colour that is no grey.</summary>
        internal static ColorDefinition Rainbow
        {
            get
            {
                if (rainbow == null)
                {
                    var definition = new ColorDefinition();
                    definition.Accel.GenerateRainbow(12);
                    rainbow = definition;
                }
                return rainbow;
            }
        }

        internal static PaperCMDSetting Setting(bool erase = false, bool writeLog = false) =>
            new PaperCMDSetting(new List<ColorDefinition> { Rainbow }, 30, 3, 11, 3, 1.5f, erase, writeLog, 0.7f);
    }
}
