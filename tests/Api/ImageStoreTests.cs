using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Common;
using Xunit;

namespace paperCMD.Tests.Api
{
    public class ImageStoreTests
    {
        [Fact]
        public void CacheAddsGetsReplacesSpillsAndReleases()
        {
            // Pixel (5,5) lies inside the 10 by 10 rectangle at the corner, which reads back red.
            var id = ImageCache.Add(Pages.Page(40, 30, new Rectangle(0, 0, 10, 10)));
            using (var processor = new InternalImageProcessor())
                Assert.Equal(Color.Red.ToArgb(), Pages.Pixel(processor, id, 5, 5).ToArgb());

            // The page is replaced under the same id, so the id now gives the 60-pixel-wide page.
            Assert.True(ImageCache.ReplaceImage(id, Pages.Page(60, 50)));
            Assert.Equal(60, ImageCache.GetBitmap(id).Width);

            // After release the id is unknown, and GetBitmap gives null for it rather than
            // throwing.
            ImageCache.ReleaseImage(id);
            Assert.False(ImageCache.Contains(id));
            Assert.Null(ImageCache.GetBitmap(id));

            // Past the limit a page is written to the temp folder and read back on use.
            var spillFolder = Path.Combine(Path.GetTempPath(), "ImageCache");
            // Files are counted first, so files left by earlier runs cannot make the check below
            // pass.
            var before = Directory.GetFiles(spillFolder).Length;
            // A limit of -1 makes every add spill to disk. The finally block restores the limit
            // even if Add throws, so later tests do not spill.
            ImageCache.SetMaxCachedBitmaps(-1);
            int spilled;
            try { spilled = ImageCache.Add(Pages.Page(40, 30, new Rectangle(0, 0, 10, 10))); }
            finally { ImageCache.SetMaxCachedBitmaps(int.MaxValue); }
            Assert.True(Directory.GetFiles(spillFolder).Length > before);
            using (var processor = new InternalImageProcessor())
                Assert.Equal(Color.Red.ToArgb(), Pages.Pixel(processor, spilled, 5, 5).ToArgb());
            ImageCache.ReleaseImage(spilled);
        }

        [Fact]
        public void CacheAddsEveryPageOfAFile()
        {
            // The ids come back in file order, so the widths read 300 then 200.
            var file = Tiff(Path.GetTempFileName(), Pages.Page(300, 400), Pages.Page(200, 300));
            var ids = ImageCache.Add(file);
            Assert.Equal(new[] { 300, 200 }, ids.Select(i => ImageCache.GetBitmap(i).Width));
            Assert.Throws<FileNotFoundException>(() => ImageCache.Add(file + ".missing"));
        }

        [Fact]
        public void ProcessorWorksOnStoredImages()
        {
            using (var processor = new InternalImageProcessor())
            {
                var id = processor.Add(Pages.Page(100, 80, new Rectangle(10, 20, 30, 5)));

                // The clone covers exactly the red 30 by 5 rectangle, so its last pixel (29,4) is
                // red.
                var clone = processor.CreateClonedPictureImageArea(id, 10, 20, 30, 5);
                Assert.Equal(new[] { 30, 5 }, new[] { processor.GetWidth(clone), processor.GetHeight(clone) });
                Assert.Equal(Color.Red.ToArgb(), Pages.Pixel(processor, clone, 29, 4).ToArgb());

                // A quarter turn swaps the sides: 30 by 5 becomes 5 by 30.
                Assert.Equal(PictureStatus.OK, processor.RotateAngleBackColor(clone, 90, Color.White));
                Assert.Equal(new[] { 5, 30 }, new[] { processor.GetWidth(clone), processor.GetHeight(clone) });
                // Turning back by -270 degrees keeps the image on its canvas.
                Assert.Equal(PictureStatus.OK, processor.RotateAngleBackColor(clone, -270, Color.White));
                // After 90 and then -270 degrees the clone is 30 by 5 again, so (15,2) lies inside
                // the all-red area.
                Assert.Equal(Color.Red.ToArgb(), Pages.Pixel(processor, clone, 15, 2).ToArgb());

                // Cropping 20 rows off the top and 10 columns off the left moves the rectangle's
                // corner from (10,20) to (0,0).
                Assert.Equal(PictureStatus.OK, processor.CropTop(id, 20));
                Assert.Equal(PictureStatus.OK, processor.CropLeft(id, 10));
                Assert.Equal(Color.Red.ToArgb(), Pages.Pixel(processor, id, 0, 0).ToArgb());

                // Pixel arrays and TIFF files round-trip, as the colour accelerators need.
                var blank = processor.CreateNewPictureImage(4, 2, 32, Color.Black);
                // 4 by 2 pixels at 32 bits take 4 * 2 * 4 = 32 bytes. The values i * 7 run from 0
                // to 217, so each fits a byte and no two are alike.
                var data = Enumerable.Range(0, 32).Select(i => (byte)(i * 7)).ToArray();
                Assert.Equal(PictureStatus.OK, processor.SetPixelArrayByte(blank, data, 0, 0, 4, 2));
                var file = Path.GetTempFileName();
                Assert.Equal(PictureStatus.OK, processor.SaveAsTIFF(blank, file));
                var loaded = processor.CreatePictureImageFromFile(file);
                var read = new byte[32];
                Assert.Equal(PictureStatus.OK, processor.GetPixelArrayByte(loaded, ref read, 0, 0, 4, 2));
                Assert.Equal(data, read);
                // A missing file gives id 0 here, not an exception.
                Assert.Equal(0, processor.CreatePictureImageFromFile(file + ".missing"));
                // Raw pixels keep the resolution they are given.
                var raw = processor.Add(new byte[4 * 2 * 3], new Size(4, 2), 24, 150, 200);
                Assert.Equal(new[] { 200f, 150f }, new[] { processor.GetHorizontalResolution(raw), processor.GetVerticalResolution(raw) });

                Assert.Equal(PictureStatus.OK, processor.ConvertTo1Bpp(id, 128));
                Assert.Equal(1, processor.GetBitDepth(id));
                // A black-and-white page is cloned and cropped bit by bit; rotating it is refused and leaves it whole.
                int black = Color.Black.ToArgb(), white = Color.White.ToArgb();
                // After the crops the red area spans columns 0 to 29 and rows 0 to 4. The clone's
                // (4,4) is page pixel (29,4), the last red corner. Its (5,4) and (4,5) fall just
                // outside, so they are white.
                var oneBit = processor.CreateClonedPictureImageArea(id, 25, 0, 10, 8);
                using (var bitmap = processor.GetBitmap(oneBit))
                    Assert.Equal(new[] { black, white, white }, new[] { bitmap.GetPixel(4, 4), bitmap.GetPixel(5, 4), bitmap.GetPixel(4, 5) }.Select(c => c.ToArgb()));
                // Cutting 25 columns moves page column 29 to column 4, so the same edge is checked
                // at (4,4) and (5,4).
                Assert.Equal(PictureStatus.OK, processor.CropLeft(id, 25));
                Assert.Equal(PictureStatus.UnsupportedPixelFormat, processor.RotateAngleBackColor(id, 90, Color.White));
                using (var bitmap = processor.GetBitmap(id))
                    Assert.Equal(new[] { black, white }, new[] { bitmap.GetPixel(4, 4), bitmap.GetPixel(5, 4) }.Select(c => c.ToArgb()));
            }
        }

        [Fact]
        public void OneBitPagesKeepTheirPalette()
        {
            // Pages scanned min-is-white hold white at index 0.
            var page = new Bitmap(16, 4, PixelFormat.Format1bppIndexed);
            page.SetResolution(96, 96);
            // Palette gives a copy, so the edited entries take effect only when assigned back.
            var palette = page.Palette;
            palette.Entries[0] = Color.White;
            palette.Entries[1] = Color.Black;
            page.Palette = palette;

            // A new bitmap holds index 0 everywhere, so every pixel reads white only if the
            // palette was kept.
            var id = ImageCache.Add(page);
            using (var bitmap = ImageCache.GetBitmap(id))
                Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(3, 2).ToArgb());
            ImageCache.ReleaseImage(id);
        }

        [Fact]
        public void TwentyFourBitPagesReadTheSameInCropsAndBitmaps()
        {
            using (var processor = new InternalImageProcessor())
            {
                // Scans are mostly 24-bit: crops and the page bitmap are made from the held page.
                var id = processor.Add(Pages.Page(PixelFormat.Format24bppRgb, 100, 80, new Rectangle(10, 20, 30, 5)));
                // The clone starts at (5,15), so its (0,0) is white. Its (34,9) is page pixel
                // (39,24), the rectangle's last red pixel.
                var clone = processor.CreateClonedPictureImageArea(id, 5, 15, 40, 15);
                var bitmap = processor.GetBitmap(id);

                var red = Color.Red.ToArgb();
                var white = Color.White.ToArgb();
                Assert.Equal(new[] { white, red, white, red },
                    new[] { Pages.Pixel(processor, clone, 0, 0), Pages.Pixel(processor, clone, 34, 9), bitmap.GetPixel(50, 50), bitmap.GetPixel(39, 24) }.Select(c => c.ToArgb()));
            }
        }

        /// <summary>Writes the pages as an uncompressed multi-page RGB TIFF (Mono's GDI+ cannot add frames).</summary>
        internal static string Tiff(string file, params Bitmap[] pages)
        {
            using (var w = new BinaryWriter(File.Create(file)))
            {
                // Little-endian byte order, the TIFF number 42, and the first directory at offset
                // 8.
                w.Write((ushort)0x4949); w.Write((ushort)42); w.Write(8u);
                for (var p = 0; p < pages.Length; p++)
                {
                    var page = pages[p];
                    // Each directory is a 2-byte count, 12 entries of 12 bytes and a 4-byte next
                    // offset. The first page gives bits = 8 + 2 + 144 + 4 = 158.
                    uint size = (uint)(page.Width * page.Height * 3), bits = (uint)w.BaseStream.Position + 2 + 12 * 12 + 4;
                    // Three 2-byte sample sizes come first, then two 8-byte resolutions. For the
                    // first page that gives xres 164, yres 172 and pixels 180.
                    uint xres = bits + 6, yres = xres + 8, pixels = yres + 8;
                    // Bits per sample holds one value per RGB channel, so its count is 3. A single
                    // short sits in the low bytes of the 4-byte value.
                    void Entry(ushort tag, ushort type, uint value) { w.Write(tag); w.Write(type); w.Write(tag == 258 ? 3u : 1u); w.Write(value); }
                    w.Write((ushort)12);
                    // The tags go in ascending order, as TIFF requires. Compression 1 means
                    // uncompressed, and photometric 2 means RGB.
                    Entry(256, 4, (uint)page.Width); Entry(257, 4, (uint)page.Height); Entry(258, 3, bits); Entry(259, 3, 1);
                    // Rows per strip equal the height, so each page is a single strip at the
                    // pixels offset.
                    Entry(262, 3, 2); Entry(273, 4, pixels); Entry(277, 3, 3); Entry(278, 4, (uint)page.Height);
                    // Resolution unit 2 means inch.
                    Entry(279, 4, size); Entry(282, 5, xres); Entry(283, 5, yres); Entry(296, 3, 2);
                    // The next page's directory starts right after this page's pixels, for example
                    // 180 + 300 * 400 * 3 = 360180. An offset of 0 ends the chain.
                    w.Write(p == pages.Length - 1 ? 0u : pixels + size);
                    // Sample sizes of 8, 8 and 8 bits, then both resolutions as the fraction 96 /
                    // 1.
                    w.Write((ushort)8); w.Write((ushort)8); w.Write((ushort)8); w.Write(96u); w.Write(1u); w.Write(96u); w.Write(1u);
                    for (var y = 0; y < page.Height; y++)
                        for (var x = 0; x < page.Width; x++)
                        {
                            var c = page.GetPixel(x, y);
                            // The channels are written red, green, blue, to match photometric RGB
                            // with interleaved samples.
                            w.Write(c.R); w.Write(c.G); w.Write(c.B);
                        }
                }
            }
            return file;
        }
    }
}
