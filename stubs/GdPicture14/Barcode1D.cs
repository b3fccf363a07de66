// Stand-in part of GdPicture14 (the commercial imaging library is not served by any registry):
// 1-D barcode reading for GdPictureImaging, handed on to ZXing.Net.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ZXing;
using ZXing.Common;

namespace GdPicture14
{
    internal sealed class BarcodeFound
    {
        public string Value;
        public Rectangle Bounds;
    }

    internal static class Barcode1D
    {
        /// <summary>The barcode type flags (the values of the caller's barcode type enumeration) that ZXing.Net can read.</summary>
        private static readonly KeyValuePair<long, BarcodeFormat>[] formats =
        {
            new KeyValuePair<long, BarcodeFormat>(4, BarcodeFormat.ITF),
            new KeyValuePair<long, BarcodeFormat>(32, BarcodeFormat.CODE_39),
            new KeyValuePair<long, BarcodeFormat>(64, BarcodeFormat.CODABAR),
            new KeyValuePair<long, BarcodeFormat>(4096, BarcodeFormat.CODE_128),
            new KeyValuePair<long, BarcodeFormat>(16384, BarcodeFormat.CODE_93),
            new KeyValuePair<long, BarcodeFormat>(32768, BarcodeFormat.EAN_13),
            new KeyValuePair<long, BarcodeFormat>(65536, BarcodeFormat.UPC_A),
            new KeyValuePair<long, BarcodeFormat>(131072, BarcodeFormat.EAN_8),
            new KeyValuePair<long, BarcodeFormat>(262144, BarcodeFormat.UPC_E),
            new KeyValuePair<long, BarcodeFormat>(524288, BarcodeFormat.UPC_EAN_EXTENSION),
            new KeyValuePair<long, BarcodeFormat>(1048576, BarcodeFormat.UPC_EAN_EXTENSION),
        };

        public static List<BarcodeFound> Read(Frame frame, Rectangle area, long types, bool stopAtFirst)
        {
            List<BarcodeFormat> wanted = formats.Where(f => (types & f.Key) != 0).Select(f => f.Value).Distinct().ToList();
            if (wanted.Count == 0)
            {
                throw new ArgumentException("None of the barcode types asked for can be read.");
            }

            using (Frame region = frame.CopyArea(area.X, area.Y, area.Width, area.Height))
            using (Bitmap bitmap = region.ToArgb())
            {
                var reader = new BarcodeReader
                {
                    AutoRotate = true,
                    Options = new DecodingOptions { TryHarder = true, PossibleFormats = wanted },
                };
                Result[] results = stopAtFirst ? new[] { reader.Decode(bitmap) } : reader.DecodeMultiple(bitmap);
                var found = new List<BarcodeFound>();
                foreach (Result result in (results ?? new Result[0]).Where(r => r != null && r.ResultPoints != null && r.ResultPoints.Length > 0))
                {
                    Rectangle bounds = Extent(region, result.ResultPoints);
                    bounds.Offset(area.X, area.Y);
                    found.Add(new BarcodeFound { Value = result.Text, Bounds = bounds });
                }
                return found;
            }
        }

        /// <summary>
        /// ZXing gives the line it read across the bars; the bars' other extent is found by following
        /// the rows (or columns) on both sides that match the read line.
        /// </summary>
        private static Rectangle Extent(Frame region, ResultPoint[] points)
        {
            int minX = (int)points.Min(p => p.X);
            int maxX = (int)Math.Ceiling(points.Max(p => p.X));
            int minY = (int)points.Min(p => p.Y);
            int maxY = (int)Math.Ceiling(points.Max(p => p.Y));
            minX = Clamp(minX, 0, region.Width - 1);
            maxX = Clamp(maxX, 0, region.Width - 1);
            minY = Clamp(minY, 0, region.Height - 1);
            maxY = Clamp(maxY, 0, region.Height - 1);

            bool horizontal = maxX - minX >= maxY - minY;
            Func<int, int, bool> dark = horizontal
                ? (Func<int, int, bool>)((along, across) => Frame.Luma(region.GetArgb(along, across)) < 128)
                : (along, across) => Frame.Luma(region.GetArgb(across, along)) < 128;
            int from = horizontal ? minX : minY;
            int to = horizontal ? maxX : maxY;
            int line = horizontal ? (minY + maxY) / 2 : (minX + maxX) / 2;
            int limit = horizontal ? region.Height : region.Width;

            int before = line;
            while (before - 1 >= 0 && Matches(dark, from, to, line, before - 1))
            {
                before--;
            }
            int after = line;
            while (after + 1 < limit && Matches(dark, from, to, line, after + 1))
            {
                after++;
            }

            return horizontal
                ? Rectangle.FromLTRB(minX, before, maxX, after + 1)
                : Rectangle.FromLTRB(before, minY, after + 1, maxY);
        }

        private static bool Matches(Func<int, int, bool> dark, int from, int to, int line, int other)
        {
            int same = 0;
            for (int i = from; i <= to; i++)
            {
                if (dark(i, line) == dark(i, other))
                {
                    same++;
                }
            }
            return same >= 0.9 * (to - from + 1);
        }

        private static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));
    }
}
