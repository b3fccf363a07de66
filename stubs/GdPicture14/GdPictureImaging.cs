// Stand-in for GdPicture14.GdPictureImaging (the commercial imaging library is not served by any
// registry): imaging on images held by integer id (see ImageStore), multi-page TIFF (TiffCodec),
// IPTC data sets, and 1-D barcode reading handed on to ZXing.Net. Only the members that the
// project's code calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;

namespace GdPicture14
{
    public class GdPictureImaging : IDisposable
    {
        private GdPictureStatus stat = GdPictureStatus.OK;
        private Rectangle? roi;
        private readonly List<BarcodeFound> barcodes = new List<BarcodeFound>();
        private bool disposed;

        /// <summary>Status of the last call made on this instance.</summary>
        public GdPictureStatus GetStat() => stat;

        private GdPictureStatus Run(int imageId, Action<StoredImage> action)
        {
            StoredImage image = disposed ? null : ImageStore.Get(imageId);
            if (image == null)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }

            try
            {
                action(image);
                return stat = GdPictureStatus.OK;
            }
            catch (ArgumentException)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }
            catch (Exception)
            {
                return stat = GdPictureStatus.GenericError;
            }
        }

        private T Get<T>(int imageId, Func<StoredImage, T> read, T failed = default(T))
        {
            T result = failed;
            Run(imageId, image => result = read(image));
            return result;
        }

        private int Create(Func<Frame> make)
        {
            try
            {
                int id = ImageStore.Add(make());
                stat = GdPictureStatus.OK;
                return id;
            }
            catch (ArgumentException)
            {
                stat = GdPictureStatus.InvalidParameter;
            }
            catch (Exception)
            {
                stat = GdPictureStatus.GenericError;
            }
            return 0;
        }

        private int CreateFrom(int imageId, Func<Frame, Frame> make)
        {
            StoredImage image = ImageStore.Get(imageId);
            if (image == null)
            {
                stat = GdPictureStatus.InvalidParameter;
                return 0;
            }
            return Create(() => make(image.Frame));
        }

        // ---- creating and releasing -------------------------------------------------------------

        public int CreateNewGdPictureImage(int width, int height, short bitDepth, Color backColor)
        {
            return Create(() =>
            {
                var frame = new Frame(width, height, Frame.FormatFor(bitDepth));
                frame.Fill(backColor);
                return frame;
            });
        }

        public int CreateGdPictureImageFromBitmap(Bitmap bitmap)
        {
            return Create(() => Frame.FromBitmap(bitmap));
        }

        public int CreateGdPictureImageFromFile(string filePath)
        {
            try
            {
                using (var stream = File.OpenRead(filePath))
                {
                    return CreateGdPictureImageFromStream(stream);
                }
            }
            catch (IOException)
            {
                stat = GdPictureStatus.InvalidParameter;
                return 0;
            }
        }

        /// <summary>Reads an image (all pages of a TIFF) from the stream's current position.</summary>
        public int CreateGdPictureImageFromStream(Stream stream)
        {
            try
            {
                var buffer = new MemoryStream();
                stream.CopyTo(buffer);
                StoredImage image = TiffCodec.Read(buffer.ToArray());
                if (image == null)
                {
                    stat = GdPictureStatus.InvalidParameter;
                    return 0;
                }
                stat = GdPictureStatus.OK;
                return ImageStore.Add(image);
            }
            catch (Exception)
            {
                stat = GdPictureStatus.InvalidParameter;
                return 0;
            }
        }

        public int CreateClonedGdPictureImage(int imageId)
        {
            return CreateFrom(imageId, frame => frame.Copy());
        }

        public int CreateClonedGdPictureImageArea(int imageId, int left, int top, int width, int height)
        {
            return CreateFrom(imageId, frame =>
            {
                CheckArea(frame, left, top, width, height);
                return frame.CopyArea(left, top, width, height);
            });
        }

        /// <summary>A new 24 bpp image of the given size holding the image scaled to fit, centred on white.</summary>
        public int CreateThumbnailHQ(int imageId, int width, int height)
        {
            return CreateFrom(imageId, frame =>
            {
                using (Bitmap source = frame.ToArgb())
                using (var thumb = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                {
                    float factor = Math.Min((float)width / frame.Width, (float)height / frame.Height);
                    int w = Math.Max(1, (int)Math.Round(frame.Width * factor));
                    int h = Math.Max(1, (int)Math.Round(frame.Height * factor));
                    using (Graphics g = Graphics.FromImage(thumb))
                    {
                        g.Clear(Color.White);
                        g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                        g.DrawImage(source, new Rectangle((width - w) / 2, (height - h) / 2, w, h));
                    }
                    return Frame.FromArgb(thumb, PixelFormat.Format24bppRgb, null, frame.DpiX * factor, frame.DpiY * factor);
                }
            });
        }

        /// <summary>An independent copy of the selected page as a bitmap; the caller owns it.</summary>
        public Bitmap GetBitmapFromGdPictureImage(int imageId)
        {
            return Get(imageId, image => image.Frame.ToBitmap());
        }

        public GdPictureStatus ReleaseGdPictureImage(int imageId)
        {
            return stat = ImageStore.Remove(imageId) ? GdPictureStatus.OK : GdPictureStatus.InvalidParameter;
        }

        // ---- properties -------------------------------------------------------------------------

        public int GetWidth(int imageId) => Get(imageId, image => image.Frame.Width);

        public int GetHeight(int imageId) => Get(imageId, image => image.Frame.Height);

        public int GetBitDepth(int imageId) => Get(imageId, image => image.Frame.BitDepth);

        public int GetStride(int imageId) => Get(imageId, image => image.Frame.Stride);

        public float GetHorizontalResolution(int imageId) => Get(imageId, image => image.Frame.DpiX);

        public float GetVerticalResolution(int imageId) => Get(imageId, image => image.Frame.DpiY);

        public float GetWidthInches(int imageId) => Get(imageId, image => image.Frame.Width / image.Frame.DpiX);

        public GdPictureStatus SetHorizontalResolution(int imageId, float resolution)
        {
            return Run(imageId, image => image.Frame.DpiX = CheckPositive(resolution));
        }

        public GdPictureStatus SetVerticalResolution(int imageId, float resolution)
        {
            return Run(imageId, image => image.Frame.DpiY = CheckPositive(resolution));
        }

        /// <summary>Pointers to each row of the selected page, top first; writes through them change the image.</summary>
        public IntPtr[] GetScanLines(int imageId)
        {
            return Get(imageId, image =>
            {
                Frame frame = image.Frame;
                var lines = new IntPtr[frame.Height];
                for (int y = 0; y < lines.Length; y++)
                {
                    lines[y] = frame.Data + y * frame.Stride;
                }
                return lines;
            });
        }

        // ---- pixels -----------------------------------------------------------------------------

        public GdPictureStatus PixelSetColor(int imageId, int left, int top, Color color)
        {
            return Run(imageId, image =>
            {
                CheckArea(image.Frame, left, top, 1, 1);
                image.Frame.SetArgb(left, top, color.ToArgb());
            });
        }

        /// <summary>The area's pixel bytes, rows packed without padding (a 1 bpp row takes (width + 7) / 8 bytes).</summary>
        public unsafe GdPictureStatus GetPixelArrayByte(int imageId, ref byte[] data, int left, int top, int width, int height)
        {
            byte[] result = null;
            GdPictureStatus status = Run(imageId, image =>
            {
                Frame area = AreaOf(image.Frame, left, top, width, height);
                int rowBytes = (width * area.BitDepth + 7) / 8;
                result = new byte[rowBytes * height];
                for (int y = 0; y < height; y++)
                {
                    System.Runtime.InteropServices.Marshal.Copy((IntPtr)area.Row(y), result, y * rowBytes, rowBytes);
                }
                if (!ReferenceEquals(area, image.Frame))
                {
                    area.Dispose();
                }
            });
            if (status == GdPictureStatus.OK)
            {
                data = result;
            }
            return status;
        }

        /// <summary>Writes packed pixel rows (as GetPixelArrayByte gives them) into the area.</summary>
        public unsafe GdPictureStatus SetPixelArrayByte(int imageId, byte[] data, int left, int top, int width, int height)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                CheckArea(frame, left, top, width, height);
                int rowBytes = (width * frame.BitDepth + 7) / 8;
                if (data == null || data.Length < rowBytes * height)
                {
                    throw new ArgumentException("Too few pixel bytes.");
                }

                if (frame.BitDepth >= 8)
                {
                    for (int y = 0; y < height; y++)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(data, y * rowBytes, (IntPtr)(frame.Row(top + y) + left * frame.BitDepth / 8), rowBytes);
                    }
                    return;
                }

                using (var area = frame.Like(width, height, frame.Format))
                {
                    for (int y = 0; y < height; y++)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(data, y * rowBytes, (IntPtr)area.Row(y), rowBytes);
                    }
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            frame.SetArgb(left + x, top + y, area.GetArgb(x, y));
                        }
                    }
                }
            });
        }

        private static Frame AreaOf(Frame frame, int left, int top, int width, int height)
        {
            CheckArea(frame, left, top, width, height);
            return left == 0 && top == 0 && width == frame.Width && height == frame.Height ? frame : frame.CopyArea(left, top, width, height);
        }

        // ---- geometry ---------------------------------------------------------------------------

        public GdPictureStatus CropTop(int imageId, int lines) => Crop(imageId, 0, lines, 0, 0);

        public GdPictureStatus CropBottom(int imageId, int lines) => Crop(imageId, 0, 0, 0, lines);

        public GdPictureStatus CropLeft(int imageId, int lines) => Crop(imageId, lines, 0, 0, 0);

        public GdPictureStatus CropRight(int imageId, int lines) => Crop(imageId, 0, 0, lines, 0);

        private GdPictureStatus Crop(int imageId, int left, int top, int right, int bottom)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                image.Frame = frame.CopyArea(left, top, frame.Width - left - right, frame.Height - top - bottom);
            });
        }

        /// <summary>Rotates clockwise by the angle; the image grows to hold the rotated page, and uncovered corners get the back colour.</summary>
        public GdPictureStatus RotateAngleBackColor(int imageId, float angle, Color backColor)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                using (Bitmap source = frame.ToArgb())
                {
                    float normalized = ((angle % 360) + 360) % 360;
                    if (normalized % 90 == 0)
                    {
                        source.RotateFlip(normalized == 90 ? RotateFlipType.Rotate90FlipNone : normalized == 180 ? RotateFlipType.Rotate180FlipNone : normalized == 270 ? RotateFlipType.Rotate270FlipNone : RotateFlipType.RotateNoneFlipNone);
                        bool swap = normalized == 90 || normalized == 270;
                        image.Frame = Frame.FromArgb(source, frame.Format, frame.Palette, swap ? frame.DpiY : frame.DpiX, swap ? frame.DpiX : frame.DpiY);
                        return;
                    }

                    double radians = angle * Math.PI / 180;
                    double cos = Math.Abs(Math.Cos(radians));
                    double sin = Math.Abs(Math.Sin(radians));
                    int width = (int)Math.Ceiling(frame.Width * cos + frame.Height * sin);
                    int height = (int)Math.Ceiling(frame.Width * sin + frame.Height * cos);
                    using (var rotated = new Bitmap(width, height, PixelFormat.Format32bppArgb))
                    {
                        using (Graphics g = Graphics.FromImage(rotated))
                        {
                            g.Clear(backColor);
                            g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                            g.TranslateTransform(width / 2f, height / 2f);
                            g.RotateTransform(angle);
                            g.DrawImage(source, -frame.Width / 2f, -frame.Height / 2f, frame.Width, frame.Height);
                        }
                        image.Frame = Frame.FromArgb(rotated, frame.Format, frame.Palette, frame.DpiX, frame.DpiY);
                    }
                }
            });
        }

        /// <summary>Scales the image by a percentage (150 makes it half as large again).</summary>
        public GdPictureStatus Scale(int imageId, float percent, InterpolationMode interpolationMode)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                int width = (int)Math.Round(frame.Width * CheckPositive(percent) / 100);
                int height = (int)Math.Round(frame.Height * percent / 100);
                using (Bitmap source = frame.ToArgb())
                using (var scaled = new Bitmap(Math.Max(1, width), Math.Max(1, height), PixelFormat.Format32bppArgb))
                {
                    using (Graphics g = Graphics.FromImage(scaled))
                    {
                        g.InterpolationMode = interpolationMode;
                        g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                        using (var attributes = new ImageAttributes())
                        {
                            attributes.SetWrapMode(WrapMode.TileFlipXY);
                            g.DrawImage(source, new Rectangle(0, 0, scaled.Width, scaled.Height), 0, 0, frame.Width, frame.Height, GraphicsUnit.Pixel, attributes);
                        }
                    }
                    image.Frame = Frame.FromArgb(scaled, frame.Format, frame.Palette, frame.DpiX, frame.DpiY);
                }
            });
        }

        // ---- drawing ----------------------------------------------------------------------------

        /// <summary>Draws on the selected page through a 32 bpp copy, then writes the result back in the page's format.</summary>
        private GdPictureStatus Draw(int imageId, Action<Graphics> draw)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                using (Bitmap canvas = frame.ToArgb())
                {
                    using (Graphics g = Graphics.FromImage(canvas))
                    {
                        draw(g);
                    }
                    frame.SetFromArgb(canvas);
                }
            });
        }

        public GdPictureStatus DrawGdPictureImage(int sourceImageId, int destinationImageId, int destinationLeft, int destinationTop, int destinationWidth, int destinationHeight, InterpolationMode interpolationMode)
        {
            StoredImage source = ImageStore.Get(sourceImageId);
            if (source == null)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }

            using (Bitmap sourceBitmap = source.Frame.ToArgb())
            {
                return Draw(destinationImageId, g =>
                {
                    g.InterpolationMode = interpolationMode;
                    g.DrawImage(sourceBitmap, new Rectangle(destinationLeft, destinationTop, destinationWidth, destinationHeight), 0, 0, sourceBitmap.Width, sourceBitmap.Height, GraphicsUnit.Pixel);
                });
            }
        }

        public GdPictureStatus DrawLine(int imageId, int sourceLeft, int sourceTop, int destinationLeft, int destinationTop, int penWidth, Color penColor, bool antiAlias)
        {
            return Draw(imageId, g =>
            {
                g.SmoothingMode = antiAlias ? SmoothingMode.AntiAlias : SmoothingMode.None;
                using (var pen = new Pen(penColor, penWidth))
                {
                    g.DrawLine(pen, sourceLeft, sourceTop, destinationLeft, destinationTop);
                }
            });
        }

        // ---- colour -----------------------------------------------------------------------------

        /// <summary>To 1 bpp: pixels whose luminance is below the threshold become black, the others white.</summary>
        public GdPictureStatus ConvertTo1Bpp(int imageId, byte threshold)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                Frame bitonal = frame.Like(frame.Width, frame.Height, PixelFormat.Format1bppIndexed);
                for (int y = 0; y < frame.Height; y++)
                {
                    for (int x = 0; x < frame.Width; x++)
                    {
                        bitonal.SetArgb(x, y, Frame.Luma(frame.GetArgb(x, y)) < threshold ? Black : White);
                    }
                }
                image.Frame = bitonal;
            });
        }

        /// <summary>To 1 bpp by Sauvola's local threshold m * (1 + k * (s / 128 - 1)) over a window about a sixth of an inch wide.</summary>
        public GdPictureStatus ConvertTo1BppSauvola(int imageId, float k)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                int w = frame.Width;
                int h = frame.Height;
                var sum = new double[(w + 1) * (h + 1)];
                var squares = new double[(w + 1) * (h + 1)];
                var luma = new byte[w * h];
                for (int y = 0; y < h; y++)
                {
                    double rowSum = 0;
                    double rowSquares = 0;
                    for (int x = 0; x < w; x++)
                    {
                        int l = Frame.Luma(frame.GetArgb(x, y));
                        luma[y * w + x] = (byte)l;
                        rowSum += l;
                        rowSquares += l * l;
                        sum[(y + 1) * (w + 1) + x + 1] = sum[y * (w + 1) + x + 1] + rowSum;
                        squares[(y + 1) * (w + 1) + x + 1] = squares[y * (w + 1) + x + 1] + rowSquares;
                    }
                }

                int half = Math.Max(7, (int)(frame.DpiX / 12));
                Frame bitonal = frame.Like(w, h, PixelFormat.Format1bppIndexed);
                for (int y = 0; y < h; y++)
                {
                    int y0 = Math.Max(0, y - half);
                    int y1 = Math.Min(h, y + half + 1);
                    for (int x = 0; x < w; x++)
                    {
                        int x0 = Math.Max(0, x - half);
                        int x1 = Math.Min(w, x + half + 1);
                        double n = (x1 - x0) * (y1 - y0);
                        double s1 = sum[y1 * (w + 1) + x1] - sum[y0 * (w + 1) + x1] - sum[y1 * (w + 1) + x0] + sum[y0 * (w + 1) + x0];
                        double s2 = squares[y1 * (w + 1) + x1] - squares[y0 * (w + 1) + x1] - squares[y1 * (w + 1) + x0] + squares[y0 * (w + 1) + x0];
                        double mean = s1 / n;
                        double deviation = Math.Sqrt(Math.Max(0, s2 / n - mean * mean));
                        double threshold = mean * (1 + k * (deviation / 128 - 1));
                        bitonal.SetArgb(x, y, luma[y * w + x] <= threshold ? Black : White);
                    }
                }
                image.Frame = bitonal;
            });
        }

        public GdPictureStatus ConvertTo8BppGrayScale(int imageId)
        {
            return Run(imageId, image =>
            {
                Frame frame = image.Frame;
                Frame grey = frame.Like(frame.Width, frame.Height, PixelFormat.Format8bppIndexed);
                for (int y = 0; y < frame.Height; y++)
                {
                    for (int x = 0; x < frame.Width; x++)
                    {
                        int l = Frame.Luma(frame.GetArgb(x, y));
                        grey.SetArgb(x, y, Color.FromArgb(l, l, l).ToArgb());
                    }
                }
                image.Frame = grey;
            });
        }

        /// <summary>True when at least the given percentage of the pixels is light (luminance of 128 or more).</summary>
        public bool IsBlank(int imageId, float confidence)
        {
            return Get(imageId, image =>
            {
                Frame frame = image.Frame;
                long dark = 0;
                for (int y = 0; y < frame.Height; y++)
                {
                    for (int x = 0; x < frame.Width; x++)
                    {
                        if (Frame.Luma(frame.GetArgb(x, y)) < 128)
                        {
                            dark++;
                        }
                    }
                }
                return 100.0 * (1 - (double)dark / ((long)frame.Width * frame.Height)) >= confidence;
            });
        }

        private static readonly int Black = Color.Black.ToArgb();
        private static readonly int White = Color.White.ToArgb();

        // ---- TIFF -------------------------------------------------------------------------------

        public GdPictureStatus SaveAsTIFF(int imageId, string filePath, TiffCompression compression)
        {
            return Run(imageId, image =>
            {
                using (var file = File.Create(filePath))
                {
                    TiffCodec.Write(file, new[] { image.Frame }, image.Iptc, compression);
                }
            });
        }

        /// <summary>A new multi-page image whose first page is a copy of the image's selected page.</summary>
        public int TiffCreateMultiPageFromGdPictureImage(int imageId)
        {
            StoredImage source = ImageStore.Get(imageId);
            if (source == null)
            {
                stat = GdPictureStatus.InvalidParameter;
                return 0;
            }

            var image = new StoredImage(source.Frame.Copy());
            image.Iptc.AddRange(source.Iptc);
            stat = GdPictureStatus.OK;
            return ImageStore.Add(image);
        }

        /// <summary>Starts writing the image's pages to the stream; pages added later follow, and closing writes the file.</summary>
        public GdPictureStatus TiffSaveAsMultiPageFile(int imageId, Stream stream, TiffCompression compression)
        {
            return Run(imageId, image =>
            {
                image.TiffTarget = stream ?? throw new ArgumentException("No stream.");
                image.TiffCompression = compression;
            });
        }

        public GdPictureStatus TiffAddToMultiPageFile(int multiPageImageId, int imageId)
        {
            StoredImage added = ImageStore.Get(imageId);
            if (added == null)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }

            return Run(multiPageImageId, image => image.Pages.Add(added.Frame.Copy()));
        }

        public GdPictureStatus TiffCloseMultiPageFile(int imageId)
        {
            return Run(imageId, image =>
            {
                if (image.TiffTarget == null)
                {
                    throw new ArgumentException("No multi-page file was started.");
                }

                TiffCodec.Write(image.TiffTarget, image.Pages, image.Iptc, image.TiffCompression);
                image.TiffTarget = null;
            });
        }

        public int GetPageCount(int imageId) => Get(imageId, image => image.Pages.Count);

        /// <summary>Selects the page (from 1) that the other calls work on.</summary>
        public GdPictureStatus TiffSelectPage(int imageId, int page)
        {
            return Run(imageId, image =>
            {
                if (page < 1 || page > image.Pages.Count)
                {
                    throw new ArgumentException("No such page.");
                }
                image.Current = page - 1;
            });
        }

        // ---- IPTC (application record data sets, written to and read from TIFF files) ------------

        /// <summary>
        /// Sets the data set (replacing an earlier value of the same tag) to the text's single-byte
        /// form: the ANSI code page on Windows, Latin-1 where the default is UTF-8 (Mono).
        /// </summary>
        public GdPictureStatus IPTCSetValueString(int imageId, IPTCTags tag, string value)
        {
            return Run(imageId, image =>
            {
                byte[] bytes = (Encoding.Default.CodePage == Encoding.UTF8.CodePage ? Encoding.GetEncoding(28591) : Encoding.Default).GetBytes(value ?? string.Empty);
                int index = image.Iptc.FindIndex(entry => entry.Key == tag);
                var entry = new KeyValuePair<IPTCTags, byte[]>(tag, bytes);
                if (index >= 0)
                {
                    image.Iptc[index] = entry;
                }
                else
                {
                    image.Iptc.Add(entry);
                }
            });
        }

        public int IPTCCount(int imageId) => Get(imageId, image => image.Iptc.Count);

        /// <summary>The tag of the data set at the index (from 1).</summary>
        public IPTCTags IPTCGetID(int imageId, int index) => Get(imageId, image => image.Iptc[CheckIndex(image, index)].Key);

        public int IPTCGetLength(int imageId, int index) => Get(imageId, image => image.Iptc[CheckIndex(image, index)].Value.Length);

        /// <summary>Copies the data set's bytes into the array, as far as it is long.</summary>
        public GdPictureStatus IPTCGetValueBytes(int imageId, int index, ref byte[] data)
        {
            byte[] target = data;
            GdPictureStatus status = Run(imageId, image =>
            {
                byte[] value = image.Iptc[CheckIndex(image, index)].Value;
                if (target == null)
                {
                    target = (byte[])value.Clone();
                }
                else
                {
                    Array.Copy(value, target, Math.Min(value.Length, target.Length));
                }
            });
            data = target;
            return status;
        }

        private static int CheckIndex(StoredImage image, int index)
        {
            if (index < 1 || index > image.Iptc.Count)
            {
                throw new ArgumentException("No such IPTC entry.");
            }
            return index - 1;
        }

        // ---- 1-D barcodes -----------------------------------------------------------------------

        /// <summary>Limits barcode reading to this area of the image.</summary>
        public void SetROI(int left, int top, int width, int height)
        {
            // In this stub only Barcode1DReaderDoScan reads this region; in GdPicture the region
            // of interest also limits other image processing calls.
            roi = new Rectangle(left, top, width, height);
        }

        public void ResetROI()
        {
            roi = null;
        }

        /// <summary>
        /// Reads the 1-D barcodes of the given types (flags with the values of the caller's barcode
        /// type enumeration) in the region of interest, or the whole page, through ZXing.Net.
        /// </summary>
        public GdPictureStatus Barcode1DReaderDoScan(int imageId, Barcode1DReaderScanMode scanMode, Enum barcodeTypes, bool stopAtFirst, int expectedCount)
        {
            // This stub ignores scanMode and expectedCount and returns every barcode ZXing.Net
            // finds, or the first when stopAtFirst is set; GdPicture uses scanMode to trade speed
            // for quality and expectedCount to stop once that many barcodes are found.
            List<BarcodeFound> found = null;
            GdPictureStatus status = Run(imageId, image =>
            {
                Frame frame = image.Frame;
                Rectangle area = Rectangle.Intersect(roi ?? new Rectangle(0, 0, frame.Width, frame.Height), new Rectangle(0, 0, frame.Width, frame.Height));
                if (area.Width <= 0 || area.Height <= 0)
                {
                    throw new ArgumentException("The region lies outside the image.");
                }

                found = Barcode1D.Read(frame, area, Convert.ToInt64(barcodeTypes), stopAtFirst);
            });
            if (status == GdPictureStatus.OK)
            {
                barcodes.AddRange(found);
            }
            return status;
        }

        public int Barcode1DReaderGetBarcodeCount() => barcodes.Count;

        /// <summary>The value of the barcode at the index (from 1).</summary>
        public string Barcode1DReaderGetBarcodeValue(int barcodeNo) => Barcode(barcodeNo)?.Value ?? string.Empty;

        public int Barcode1DReaderGetBarcodeX1(int barcodeNo) => Barcode(barcodeNo)?.Bounds.Left ?? 0;

        public int Barcode1DReaderGetBarcodeX2(int barcodeNo) => Barcode(barcodeNo)?.Bounds.Right ?? 0;

        public int Barcode1DReaderGetBarcodeY1(int barcodeNo) => Barcode(barcodeNo)?.Bounds.Top ?? 0;

        public int Barcode1DReaderGetBarcodeY4(int barcodeNo) => Barcode(barcodeNo)?.Bounds.Bottom ?? 0;

        public void Barcode1DReaderClear()
        {
            barcodes.Clear();
        }

        private BarcodeFound Barcode(int barcodeNo)
        {
            if (barcodeNo < 1 || barcodeNo > barcodes.Count)
            {
                stat = GdPictureStatus.InvalidParameter;
                return null;
            }
            stat = GdPictureStatus.OK;
            return barcodes[barcodeNo - 1];
        }

        // ---- helpers ----------------------------------------------------------------------------

        private static void CheckArea(Frame frame, int left, int top, int width, int height)
        {
            if (left < 0 || top < 0 || width <= 0 || height <= 0 || left + width > frame.Width || top + height > frame.Height)
            {
                throw new ArgumentException("The area lies outside the image.");
            }
        }

        private static float CheckPositive(float value)
        {
            if (!(value > 0))
            {
                throw new ArgumentException("Value must be positive.");
            }
            return value;
        }

        /// <summary>Images live in the process-wide store and stay there; the instance drops its barcode results and works on no image any more.</summary>
        public void Dispose()
        {
            barcodes.Clear();
            roi = null;
            disposed = true;
        }
    }
}
