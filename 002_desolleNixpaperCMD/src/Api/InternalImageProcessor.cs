/*
 * Implements the image processor interface on top of the shared ImageCache, which keeps images
 * under integer ids. Every id this instance adds is recorded so that Dispose can release exactly
 * those ids. Most methods look the id up in the cache. On a miss they set lastStatus to
 * InvalidParameter and return 0, an empty array or that status; on a hit they delegate to the
 * cached image. Images arrive from raw pixel arrays, files, area clones, blank canvases and
 * thumbnails, and every path registers them through Add(Bitmap).
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api.Common;

namespace de.solleNix.paperCMD.Api
{
    internal sealed class InternalImageProcessor : IImageProcessor, IDisposable
    {
        #region Private fields

        /// <summary>
        /// Used as a thread-safe set of ids; the byte value has no meaning.
        /// </summary>
        private readonly ConcurrentDictionary<int, byte> imageIDs = new ConcurrentDictionary<int, byte>();

        /// <summary>
        /// Lookup failures write this, and so do Add, CreatePictureImageFromFile and ConvertTo1Bpp.
        /// Plain delegating calls do not, so it can still hold an earlier error.
        /// </summary>
        private PictureStatus lastStatus;

        // There must be only one instance of Logger for every class - especially ImageCache
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        #endregion

        internal InternalImageProcessor()
        {
        }

        /// <summary>
        /// The data must be tightly packed rows with no stride padding. For example, 10 × 5 pixels
        /// at 24 bpp need exactly 150 bytes. A length mismatch returns 0 with InvalidParameter.
        /// </summary>
        public int Add(byte[] imageData, Size size, int bitDepth, float verticalResolution, float horizontalResolution)
        {
            // The length is checked before the depth, so a depth other than 24 or 32 only throws
            // when the length happens to match.
            if (imageData.Length != size.Height * size.Width * bitDepth / 8)
            {
                //set status to error
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }

            Bitmap bmp;

            switch (bitDepth)
            {
                case 24:
                    {
                        var pxl = PixelFormat.Format24bppRgb; //no alpha
                        bmp = new Bitmap(size.Width, size.Height, pxl);
                        break;
                    }
                case 32:
                    {
                        var pxl = PixelFormat.Format32bppArgb; //alpha
                        bmp = new Bitmap(size.Width, size.Height, pxl);
                        break;
                    }
                default:
                    throw new ArgumentException(@"Only 24 or 32-bit are allowed", nameof(bitDepth));
            }
            // Note the order: SetResolution takes horizontal first, while this method's parameters
            // list vertical first.
            bmp.SetResolution(horizontalResolution, verticalResolution);

            // The id is registered before the pixels are written so that SetPixelArrayByte can
            // find the image; on failure it is released again.
            var id = Add(bmp);

            lastStatus = SetPixelArrayByte(id, imageData, 0, 0, size.Width, size.Height);

            if (lastStatus != PictureStatus.OK)
            {
                ReleaseImage(id);
                return 0;
            }

            return id;
        }

        #region Own Methods

        /// <summary>
        /// Only positive ids are tracked; 0 is passed back unchanged as the failure value.
        /// </summary>
        public int Add(Bitmap bitmap)
        {
            var id = ImageCache.Add(bitmap);
            if (id > 0)
            {
                imageIDs.TryAdd(id, 0);
            }
            return id;
        }

        #endregion

        #region IImageProcessor comforming methods

        public int CreateClonedPictureImageArea(int imageId, int x, int y, int width, int height)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }

            var newBmp = img.CreateClonedPictureImageArea(x, y, width, height);
            // The clone is always marked 300 dpi, whatever the source resolution is.
            newBmp.SetResolution(300, 300);
            return Add(newBmp);
        }

        public PictureStatus RotateAngleBackColor(int imageId, float angle, Color backColor)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            return img.RotateAngleBackColor(angle, backColor);
        }

        /// <summary>
        /// The image's own status is returned as is and is not copied into lastStatus; the other
        /// crop methods below work the same way.
        /// </summary>
        public PictureStatus CropTop(int imageId, int lines)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            return img.CropTop(lines);
        }

        public PictureStatus CropBottom(int imageId, int lines)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            return img.CropBottom(lines);
        }

        public PictureStatus CropLeft(int imageId, int lines)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            return img.CropLeft(lines);
        }

        public PictureStatus CropRight(int imageId, int lines)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            return img.CropRight(lines);
        }

        /// <summary>
        /// Any id present in the cache is released, even one this instance did not add; in that
        /// case the TryRemove simply finds nothing.
        /// </summary>
        public PictureStatus ReleaseImage(int imageId)
        {
            if (!ImageCache.Contains(imageId))
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            ImageCache.ReleaseImage(imageId);
            imageIDs.TryRemove(imageId, out _);
            return PictureStatus.OK;
        }

        public int GetWidth(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }
            return img.Width;
        }

        public int GetHeight(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }
            return img.Height;
        }

        public int GetBitDepth(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }
            return (int)img.BitDepth;
        }

        public float GetVerticalResolution(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }
            return img.VerticalResolution;
        }

        public float GetHorizontalResolution(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }
            return img.HorizontalResolution;
        }

        public IntPtr[] GetScanLines(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                // An empty array on a miss, so a caller that indexes rows must check the id first.
                return new IntPtr[0];
            }
            return img.Scanlines;
        }

        public PictureStatus PixelSetColor(int imageId, int x, int y, Color pixelColor)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            return img.PixelSetColor(x, y, pixelColor);
        }

        public PictureStatus DrawLine(int imageId, int x, int y, int xDestination, int yDestination, int penWidth, Color penColor, bool antiAlias)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }
            return img.DrawLine(x, y, xDestination, yDestination, penWidth, penColor, antiAlias);
        }

        public PictureStatus DrawPictureImage(int sourceImageId, int destinationImageId,
                                              int destinationLeft, int destinationTop,
                                              int destinationWidth, int destinationHeight,
                                              InterpolationMode interpolationMode)
        {
            var sourceImage = ImageCache.GetImage(sourceImageId);
            if (sourceImage == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }

            var destinationImage = ImageCache.GetImage(destinationImageId);
            if (destinationImage == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }

            return destinationImage
                .DrawPictureImage(sourceImage, destinationLeft, destinationTop, destinationWidth, destinationHeight, interpolationMode);
        }

        /// <summary>
        /// OpenFile's checks run inside First(), so every exception it raises lands in these
        /// handlers. The more specific ArgumentException subclasses are caught before their base.
        /// </summary>
        public int CreatePictureImageFromFile(string filename)
        {
            try
            {
                // Only the first page is read; the cache keeps its own copy of it.
                using (var bitmap = Imaging.OpenFile(filename).First())
                {
                    lastStatus = PictureStatus.OK;
                    return Add(bitmap);
                }
            }
            catch (ArgumentNullException)
            {
                lastStatus = PictureStatus.InvalidParameter;
            }
            catch (ArgumentOutOfRangeException)
            {
                // A header that matches no known marker surfaces here.
                lastStatus = PictureStatus.UnsupportedPixelFormat;
            }
            catch (ArgumentException)
            {
                lastStatus = PictureStatus.InvalidParameter;
            }
            catch (FileNotFoundException)
            {
                lastStatus = PictureStatus.FileNotFound;
            }
            catch (Exception)
            {
                lastStatus = PictureStatus.GenericError;
            }

            // Every failure returns 0 and leaves the reason in lastStatus.
            return 0;
        }

        public PictureStatus SaveAsTIFF(int imageId, string filename)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }

            return img.SaveAsTIFF(filename);
        }

        public PictureStatus GetPixelArrayByte(int imageId, ref byte[] data, int x, int y, int width, int height)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }

            return img.GetPixelArrayByte(ref data, x, y, width, height);
        }

        public PictureStatus SetPixelArrayByte(int imageId, byte[] data, int x, int y, int width, int height)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }

            return img.SetPixelArrayByte(data, x, y, width, height);
        }

        /// <summary>
        /// An unsupported depth throws instead of returning a status; RemoveColor's canvas depth
        /// comes from this check.
        /// </summary>
        public int CreateNewPictureImage(int width, int height, short bitDepth, Color backColor)
        {
            PixelFormat pixelFormat;
            switch (bitDepth)
            {
                case 24:
                    pixelFormat = PixelFormat.Format24bppRgb; //no alpha
                    break;
                case 32:
                    pixelFormat = PixelFormat.Format32bppArgb; // alpha
                    break;
                default:
                    throw new ArgumentException(@"Only 24 or 32-bit are allowed", nameof(bitDepth));
            }

            using (var bitmap = new Bitmap(width, height, pixelFormat))
            {
                // New canvases are always marked 300 dpi.
                bitmap.SetResolution(300, 300);
                using (var gfx = Graphics.FromImage(bitmap))
                {
                    gfx.Clear(backColor);
                    return Add(bitmap);
                }
            }
        }

        public PictureStatus ConvertTo1Bpp(int imageId, byte threshold)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }

            var newImage = img.ConvertTo1Bpp(threshold);

            // The converted image replaces the old one under the same id, so the id stays tracked
            // and is released by Dispose.
            if (!ImageCache.ReplaceImage(imageId, newImage))
            {
                lastStatus = PictureStatus.InvalidParameter;
                return lastStatus;
            }

            lastStatus = PictureStatus.OK;
            return lastStatus;
        }

        public double GetWidthInches(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }
            // This is float division because the resolution is a float; for example, 2480 pixels
            // at 300 dpi gives about 8.27 inches.
            return img.Width / img.HorizontalResolution;
        }

        #endregion

        #region IDisposable Support
        /// <summary>
        /// Releases only the ids this instance added. Clearing the set means a second call releases
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            foreach (var id in imageIDs.Keys)
            {
                ImageCache.ReleaseImage(id);
            }
            imageIDs.Clear();
        }
        #endregion

        /// <summary>
        /// Does not touch lastStatus; CreateThumbnail disposes the bitmap it gets from here once it
        /// has finished drawing.
        /// </summary>
        public Bitmap GetBitmap(int imageId)
        {
            return ImageCache.GetBitmap(imageId);
        }

        /// <summary>
        /// Stretches the image to exactly width × height without keeping the aspect ratio. The
        /// canvas is created first and disposed if the lookup fails.
        /// </summary>
        public int CreateThumbnail(int imageId, int width, int height)
        {
            var image = new Bitmap(width, height);

            var bmp = ImageCache.GetBitmap(imageId);
            if (bmp == null)
            {
                image.Dispose();
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }

            // The thumbnail keeps the source's dpi values even though its pixel size changes.
            image.SetResolution(bmp.HorizontalResolution, bmp.VerticalResolution);

            using (var graph = Graphics.FromImage(image))
            {
                graph.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graph.PixelOffsetMode = PixelOffsetMode.HighQuality;
                graph.SmoothingMode = SmoothingMode.HighQuality;
                graph.CompositingQuality = CompositingQuality.HighQuality;
                graph.DrawImage(bmp, new Rectangle(0, 0, width, height));
            }

            // The source bitmap is no longer needed once it has been drawn.
            bmp.Dispose();

            // The id is tracked like every other, so Dispose releases it.
            return Add(image);
        }

        /// <summary>
        /// Gets the stride which is the number of bytes in a scan line.
        /// </summary>
        /// <param name="imageId">The id of the cached picture image.</param>
        /// <returns>number of bytes per scan line of picture image</returns>
        public int GetStride(int imageId)
        {
            var img = ImageCache.GetImage(imageId);
            // The assert only fires in debug builds; release builds rely on the null check below.
            Debug.Assert(img != null, "img != null");
            if (img == null)
            {
                lastStatus = PictureStatus.InvalidParameter;
                return 0;
            }
            return img.Stride;
        }
    }
}
