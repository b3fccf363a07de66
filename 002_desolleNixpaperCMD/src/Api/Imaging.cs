/*
 * Recognises image files by their leading bytes, loads each page of an image file as a separate
 * bitmap, and prepares coloured rectangles for OCR. The static part checks a file's header against
 * the marker list built by the static constructor, then OpenFile yields a deep copy of each page
 * frame. The instance part keeps the configured colours. For each rectangle, MakeOcrAble clones
 * that area through the image processor, whitens every pixel that matches a configured colour, and
 * pastes the cleaned clone onto a white canvas 50 pixels larger in each dimension. The second step
 * reads the id that the first step stores on the rectangle, so their order matters.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;

namespace de.solleNix.paperCMD.Api
{
    internal sealed class Imaging
    {
        #region Constructor

        /// <summary>
        /// Runs once before any static member is used, so IsValidImageFormat always finds the list
        /// filled; each entry pairs a leading byte sequence with a label.
        /// </summary>
        static Imaging()
        {
            headerMarkers = new List<ImageHeaderMarker>
            {
                new ImageHeaderMarker(new byte[] {0x47, 0x49, 0x46, 0x38, 0x37, 0x61}, "GIF87a"),
                new ImageHeaderMarker(new byte[] {0x47, 0x49, 0x46, 0x38, 0x39, 0x61}, "GIF89a"),
                new ImageHeaderMarker(new byte[] {0x49, 0x49, 0x2A, 0x00}, "tiff-Little-endian"),
                new ImageHeaderMarker(new byte[] {0x4D, 0x4D, 0x00, 0x2A}, "tiff-Big-endian"),
                new ImageHeaderMarker(new byte[] {0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A}, "png"),
                new ImageHeaderMarker(new byte[] {0x42, 0x4D}, "bmp"),
                new ImageHeaderMarker(new byte[] {0xFF, 0xD8, 0xFF, 0xE0}, "jpg-JFIF"),
                new ImageHeaderMarker(new byte[] {0xFF, 0xD8, 0xFF, 0xE1}, "jpg-with-exif"),
                new ImageHeaderMarker(new byte[] {0xFF, 0xD8, 0xFF, 0xE2}, "jpg-canon"),
                new ImageHeaderMarker(new byte[] {0xFF, 0xD8, 0xFF, 0xE3}, "jpg-???"),
                new ImageHeaderMarker(new byte[] {0xFF, 0xD8, 0xFF, 0xEE}, "jpg3")
            };
        }

        #endregion

        /// <summary>
        /// This is an iterator, so none of the checks run when it is called; they run on the first
        /// MoveNext, and the source bitmap stays open until enumeration ends or the enumerator is
        /// disposed. Each yielded bitmap belongs to the caller.
        /// </summary>
        internal static IEnumerable<Bitmap> OpenFile(string fileName)
        {
            // Null is tested before blank text so that the two cases raise different exception
            // types, which callers map to statuses.
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));

            if (string.IsNullOrWhiteSpace(fileName))
                throw new ArgumentException("Parameter may not be empty.", nameof(fileName));

            // The existence test comes before the header read, which opens the file and would
            // otherwise fail with a different exception.
            if (!System.IO.File.Exists(fileName))
                throw new System.IO.FileNotFoundException(
                    "A file represented by the passed parameter fileName does not exist.",
                    fileName);

            // The header is checked before GDI+ decodes anything; CreatePictureImageFromFile turns
            // this exception type into UnsupportedPixelFormat.
            if (!IsValidImageFormat(fileName))
                throw new ArgumentOutOfRangeException(nameof(fileName), "Invalid image format.");

            using (var img = new Bitmap(fileName))
            {
                // SelectActiveFrame changes the shared bitmap in place, so each page must be
                // copied before the next one is selected.
                var pageCount = img.GetFrameCount(FrameDimension.Page);

                for (var pageNumber = 0; pageNumber < pageCount; pageNumber++)
                {
                    img.SelectActiveFrame(FrameDimension.Page, pageNumber);
                    // A deep copy is needed because the frame's pixels belong to img, which is
                    // disposed when the loop ends.
                    yield return DeepClone(img, img.PixelFormat);
                }
            }
        }

        /// <summary>
        /// Copies the raw pixel buffer into a new bitmap of the same size, format, palette and
        /// resolution, so the result does not depend on the source or its file.
        /// </summary>
        internal static Bitmap DeepClone(Bitmap bitmap, PixelFormat pixelFormat)
        {
            // The rectangle covers the whole bitmap, so the lock below exposes every row.
            var rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            var palette = bitmap.Palette;
            // OpenFile passes the bitmap's own format; a different format would make GDI+ convert
            // the pixels while locking.
            var bitmapData = bitmap.LockBits(rect, ImageLockMode.ReadOnly, pixelFormat);
            try
            {
                // The clone has the same size and format, so both locked buffers have the same
                // stride.
                var clonedBitmap = new Bitmap(bitmap.Width, bitmap.Height, pixelFormat);
                var bitmapData2 = clonedBitmap.LockBits(rect, ImageLockMode.WriteOnly, pixelFormat);
                try
                {
                    // Because both strides match, the pixels can be copied in one block of Stride
                    // × Height bytes; for example, a 101-pixel-wide 24 bpp row is 303 bytes,
                    // padded to a 304-byte stride.
                    NativeMethods.CopyMemory(bitmapData2.Scan0, bitmapData.Scan0,
                        (uint)(bitmapData.Stride * bitmapData.Height));
                }
                finally
                {
                    // The clone is unlocked even if the copy throws, so it is never returned or
                    // left locked.
                    clonedBitmap.UnlockBits(bitmapData2);
                }

                // Indexed pixels are palette indices, which show the right colours only with the
                // source's palette.
                if ((pixelFormat & PixelFormat.Indexed) != 0)
                    clonedBitmap.Palette = palette;

                // Mono's GDI+ writes TIFF files without a resolution and reads them back as 0 dpi,
                // which SetResolution refuses.
                if (bitmap.HorizontalResolution > 0 && bitmap.VerticalResolution > 0)
                    clonedBitmap.SetResolution(bitmap.HorizontalResolution, bitmap.VerticalResolution);
                // The value is returned before the outer finally unlocks the source, and that
                // unlock still runs.
                return clonedBitmap;
            }
            finally
            {
                // The source is unlocked on every path, so OpenFile can select the next frame
                // afterwards.
                bitmap.UnlockBits(bitmapData);
            }
        }

        /// <summary>
        /// Reads 8 bytes, the length of the longest marker. A match against any marker is enough.
        /// </summary>
        internal static bool IsValidImageFormat(string fileName)
        {
            var headerBytes = ReadHeaderBytes(fileName, 8);
            return headerMarkers.Any(h => h.IsValid(headerBytes));
        }

        private static byte[] ReadHeaderBytes(string fileName, int length)
        {
            using (var fileStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                var fileHeader = new byte[length];
                // Read's return count is not used, so for a file shorter than length the remaining
                // array entries stay zero.
                fileStream.Read(fileHeader, 0, length);
                return fileHeader;
            }
        }

        #region Private Fields

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Filled once by the static constructor and only read after that.
        /// </summary>
        private static readonly IList<ImageHeaderMarker> headerMarkers;

        #endregion

        #region OCR specific

        #region Private Fields

        /// <summary>
        /// Entries may be null; IsPixelColored skips them.
        /// </summary>
        private readonly List<de.solleNix.paperCMD.Core.ColorDefinition> colors;

        #endregion

        internal Imaging(de.solleNix.paperCMD.Core.PaperCMDSetting setting)
        {
            colors = setting.ValidColors;
        }

        /// <summary>
        /// Each rectangle ends up with CleanedImageId and OCRableImageId set to new images
        /// registered with the processor. The processor, not this class, has to release them.
        /// </summary>
        internal void MakeOcrAble(int imageId, List<ColoredRectangle> documentReferences, de.solleNix.paperCMD.Api.Common.IImageProcessor processor)
        {
            foreach (var reference in documentReferences)
            {
                RemoveColor(imageId, reference, processor);
                ResizeForOcr(reference, processor);
            }
        }

        /// <summary>
        /// If the processor cannot clone the area it returns 0. In that case the method returns
        /// without setting CleanedImageId, and ResizeForOcr then has nothing to work on.
        /// </summary>
        private unsafe void RemoveColor(int imageId, ColoredRectangle coloredRectangle, de.solleNix.paperCMD.Api.Common.IImageProcessor processor)
        {
            var r = coloredRectangle.FoundRectangle;
            var cloneId = processor.CreateClonedPictureImageArea(imageId, r.Left, r.Top, r.Width, r.Height);
            
            if (cloneId == 0)
                return;

            // Each entry points to the start of one row, so indexing per row never has to deal
            // with stride padding.
            var scanlines = processor.GetScanLines(cloneId);
            var bitDepth = processor.GetBitDepth(cloneId);
            // 24 bpp gives 3 bytes per pixel and 32 bpp gives 4; GDI+ stores these as blue, green,
            // red, then alpha for 32 bpp.
            var bytesPerPixel = bitDepth / 8;

            // The loops run over the rectangle's size, which is the size requested for the clone.
            for (var line = 0; line < r.Height; line++)
            {
                var pData = (byte*)scanlines[line].ToPointer();
                for (var column = 0; column < r.Width; column++)
                {
                    // For example, column 10 starts at byte 30 at 24 bpp and at byte 40 at 32 bpp.
                    var currentIndex = column * bytesPerPixel;
                    if(IsPixelColored(pData, currentIndex))
                    {
                        // set to white
                        pData[currentIndex    ] = 0xFF;
                        // Only the three colour bytes are written; at 32 bpp the alpha byte is
                        // left as it was.
                        pData[currentIndex + 1] = 0xFF;
                        pData[currentIndex + 2] = 0xFF;
                    }
                }
            }

            // Set only after every pixel has been processed; ResizeForOcr uses it as its signal to
            // proceed.
            coloredRectangle.CleanedImageId = cloneId;
        }

        /// <summary>
        /// Returns true at the first configured colour whose similarity check accepts the pixel. It
        /// returns false when no colours are configured or all of them are null.
        /// </summary>
        private unsafe bool IsPixelColored(byte* pData, int currentIndex)
        {
            byte blue = pData[currentIndex    ];
            byte green = pData[currentIndex + 1];
            byte red = pData[currentIndex + 2];

            foreach (var cd in colors.Where(c => c != null))
            {
                if (cd.Accel.GetSimilarRGB(red, green, blue))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the cleaned pixels at their own size and adds a white margin around them. For a
        /// 200 × 80 rectangle the canvas is 250 × 130, and the image is drawn at (25, 25).
        /// </summary>
        private void ResizeForOcr(ColoredRectangle coloredRectangle, de.solleNix.paperCMD.Api.Common.IImageProcessor processor)
        {
            if (coloredRectangle.CleanedImageId == 0)
                return;

            var r = coloredRectangle.FoundRectangle;

            var cleanedId = coloredRectangle.CleanedImageId;
            int border = 50;
            // The canvas takes the cleaned image's bit depth. CreateNewPictureImage accepts only
            // 24 or 32 and throws for anything else.
            var ocrDoneId = processor.CreateNewPictureImage(r.Width + border, r.Height + border,
                (short)processor.GetBitDepth(coloredRectangle.CleanedImageId), Color.White);

            // Half the border on each side puts the cleaned image in the centre of the canvas.
            processor.DrawPictureImage(cleanedId, ocrDoneId, border / 2, border / 2, r.Width, r.Height, InterpolationMode.Default);

            coloredRectangle.OCRableImageId = ocrDoneId;
        }

        #endregion
    }
}
