using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api.Common;
using de.solleNix.paperCMD.Api.Usage.Setting;
using GdPicture14;
using NLog;

namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// Image Processor wrapper class for GdPicture API
    /// </summary>
    public class ImageProcessor : IImageProcessor, IImageProcessorPlus
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly GdPictureImaging processor;

        private readonly string applicationStartupPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageProcessor"/> class.
        /// </summary>
        /// <param name="processor">gdp api processor</param>
        /// <param name="applicationStartupPath">startup path of the application</param>
        public ImageProcessor(GdPictureImaging processor, string applicationStartupPath)
        {
            this.processor = processor;
            this.applicationStartupPath = applicationStartupPath;
        }

        /// <summary>
        /// Fills the marker area by blending the colours on each side of it, on the image's raw
        /// scan lines in place.
        /// </summary>
        internal unsafe void EraseMarker(Rectangle rectangle, int imageId)
        {
            IntPtr[] lineArray = processor.GetScanLines(imageId);
            int frameLeft = rectangle.X;
            int frameRight = frameLeft + rectangle.Width;
            int frameTop = rectangle.Y;
            int frameBottom = frameTop + rectangle.Height;

            // The frame is widened by 3 pixels on each side, so the marker's own edge pixels are
            // covered too.
            const int additionalFrameOffset = 3;
            frameLeft -= additionalFrameOffset;
            frameRight += additionalFrameOffset;
            frameTop -= additionalFrameOffset;
            frameBottom += additionalFrameOffset;

            byte rU = 0;
            byte gU = 0;
            byte bU = 0;

            byte rO = 0;
            byte gO = 0;
            byte bO = 0;

            // With 24 bits per pixel this gives 3, and channels are read at offsets 0 to 2; images
            // under 24 bits give fewer than three bytes per pixel.
            var bytesPerPixel = processor.GetBitDepth(imageId) / 8;
            int currentHorPos = 0;

            int height = processor.GetHeight(imageId);
            int width = processor.GetWidth(imageId);

            // A tall marker is blended left to right; a wide one top to bottom.
            if (rectangle.Height > rectangle.Width)
            {
                // The marker is stretched to the nearest image edge: a marker in the upper half is
                // erased from the top down.
                if (frameTop < height / 2)
                {
                    frameTop = 0;
                }
                else
                {
                    frameBottom = height;
                }
                for (int yCounter = frameTop; yCounter < frameBottom; yCounter++)
                {
                    //current line pointer
                    byte* currentLinePointer = (byte*)lineArray[yCounter];
                    for (int xCounter = frameLeft; xCounter < frameRight; xCounter++)
                    {
                        rU = currentLinePointer[frameLeft * bytesPerPixel];
                        gU = currentLinePointer[frameLeft * bytesPerPixel + 1];
                        bU = currentLinePointer[frameLeft * bytesPerPixel + 2];
                        rO = currentLinePointer[frameRight * bytesPerPixel];
                        gO = currentLinePointer[frameRight * bytesPerPixel + 1];
                        bO = currentLinePointer[frameRight * bytesPerPixel + 2];
                        // Linear blend, for example rU=0, rO=200, width 10: the pixel at offset 9
                        // gets round(200/9*9)+0 = 200.
                        currentLinePointer[xCounter * bytesPerPixel] = (byte)(Math.Round(((float)(rO - rU) / (float)(frameRight - frameLeft - 1)) * (xCounter - frameLeft)) + rU);
                        currentLinePointer[xCounter * bytesPerPixel + 1] = (byte)(Math.Round(((float)(gO - gU) / (float)(frameRight - frameLeft - 1)) * (xCounter - frameLeft)) + gU);
                        currentLinePointer[xCounter * bytesPerPixel + 2] = (byte)(Math.Round(((float)(bO - bU) / (float)(frameRight - frameLeft - 1)) * (xCounter - frameLeft)) + bU);
                    }
                }
            }
            else
            {
                // A marker in the left half is erased from the left edge.
                if (frameLeft < width / 2)
                {
                    frameLeft = 0;
                }
                else
                {
                    frameRight = width;
                }
                for (int yCounter = frameTop; yCounter < frameBottom; yCounter++)
                {
                    //current line pointer
                    byte* currentLinePointer = (byte*)lineArray[yCounter];
                    for (int xCounter = frameLeft; xCounter < frameRight; xCounter++)
                    {
                        currentHorPos = xCounter * bytesPerPixel;
                        // In this branch, the colours are taken from the rows just above and below
                        // the frame at the same column.
                        rU = ((byte*)lineArray[frameTop])[currentHorPos];
                        gU = ((byte*)lineArray[frameTop])[currentHorPos + 1];
                        bU = ((byte*)lineArray[frameTop])[currentHorPos + 2];
                        rO = ((byte*)lineArray[frameBottom])[currentHorPos];
                        gO = ((byte*)lineArray[frameBottom])[currentHorPos + 1];
                        bO = ((byte*)lineArray[frameBottom])[currentHorPos + 2];
                        // Same blend as above, but down the column, so the colour runs from the
                        // top row to the bottom row.
                        currentLinePointer[currentHorPos] = (byte)(Math.Round(((float)(rO - rU) / (float)(frameBottom - frameTop - 1)) * (yCounter - frameTop)) + rU);
                        currentLinePointer[currentHorPos + 1] = (byte)(Math.Round(((float)(gO - gU) / (float)(frameBottom - frameTop - 1)) * (yCounter - frameTop)) + gU);
                        currentLinePointer[currentHorPos + 2] = (byte)(Math.Round(((float)(bO - bU) / (float)(frameBottom - frameTop - 1)) * (yCounter - frameTop)) + bU);
                    }
                }
            }
        }

        /// <summary>
        /// Creates a cloned image area out of image area.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="sourceLeft">The source left.</param>
        /// <param name="sourceTop">The source top.</param>
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <returns>The new image id of the cloned image area.</returns>
        public int CreateClonedPictureImageArea(int imageId, int sourceLeft, int sourceTop, int width, int height)
        {
            return this.processor.CreateClonedGdPictureImageArea(imageId, sourceLeft, sourceTop, width, height);
        }

        /// <summary>
        /// Crops the bottom area of the image.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="lines">The lines.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus CropBottom(int imageId, int lines)
        {
            return ToPictureStatus(this.processor.CropBottom(imageId, lines));
        }

        /// <summary>
        /// Crops the left area of the image.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="lines">The lines.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus CropLeft(int imageId, int lines)
        {
            return ToPictureStatus(this.processor.CropLeft(imageId, lines));
        }

        /// <summary>
        /// Crops the right area of the image.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="lines">The lines.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus CropRight(int imageId, int lines)
        {
            return ToPictureStatus(this.processor.CropRight(imageId, lines));
        }

        /// <summary>
        /// Crops the top area of the image.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="lines">The lines.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus CropTop(int imageId, int lines)
        {
            return ToPictureStatus(this.processor.CropTop(imageId, lines));
        }

        /// <summary>
        /// Gets the bit depth.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The bit depth.</returns>
        public int GetBitDepth(int imageId)
        {
            return this.processor.GetBitDepth(imageId);
        }

        /// <summary>
        /// Gets the height.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The height.</returns>
        public int GetHeight(int imageId)
        {
            return this.processor.GetHeight(imageId);
        }

        /// <summary>
        /// Gets the horizontal image resolution.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The horizontal resolution.</returns>
        public float GetHorizontalResolution(int imageId)
        {
            return this.processor.GetHorizontalResolution(imageId);
        }

        /// <summary>
        /// Gets the vertical image resolution.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The vertical image resolution.</returns>
        public float GetVerticalResolution(int imageId)
        {
            return this.processor.GetVerticalResolution(imageId);
        }

        /// <summary>
        /// Gets the width.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The width.</returns>
        public int GetWidth(int imageId)
        {
            return this.processor.GetWidth(imageId);
        }

        /// <summary>
        /// Gets the width of the image in inches.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The width in inches.</returns>
        public double GetWidthInches(int imageId)
        {
            return this.processor.GetWidthInches(imageId);
        }

        /// <summary>
        /// Releases the resources associated with the image.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus ReleaseImage(int imageId)
        {
            return ToPictureStatus(this.processor.ReleaseGdPictureImage(imageId));
        }

        /// <summary>
        /// Rotates an image by the given angle.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="angle">The angle.</param>
        /// <param name="backColor">The back color.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus RotateAngleBackColor(int imageId, float angle, Color backColor)
        {
            return ToPictureStatus(this.processor.RotateAngleBackColor(imageId, angle, backColor));
        }

        /// <summary>
        /// Draws an image in an other image (resize possible)
        /// </summary>
        /// <param name="sourceImageId">The source image identifier.</param>
        /// <param name="destinationImageId">The destination image identifier.</param>
        /// <param name="destinationLeft">The destination left.</param>
        /// <param name="destinationTop">The destination top.</param>
        /// <param name="destinationWidth">The destination width.</param>
        /// <param name="destinationHeight">The destination height.</param>
        /// <param name="interpolationMode">The interpolation mode.</param>
        /// <returns>The status of the new image.</returns>
        public PictureStatus DrawPictureImage(int sourceImageId, int destinationImageId, int destinationLeft, int destinationTop, int destinationWidth, int destinationHeight, System.Drawing.Drawing2D.InterpolationMode interpolationMode)
        {
            return ToPictureStatus(this.processor.DrawGdPictureImage(sourceImageId, destinationImageId, destinationLeft, destinationTop, destinationWidth, destinationHeight, interpolationMode));
        }

        /// <summary>
        /// Draws a line into an image.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="sourceLeft">The source left.</param>
        /// <param name="sourceTop">The source top.</param>
        /// <param name="destinationLeft">The destination left.</param>
        /// <param name="destinationTop">The destination top.</param>
        /// <param name="penWidth">Width of the pen.</param>
        /// <param name="penColor">Color of the pen.</param>
        /// <param name="antiAlias">if set to <c>true</c> [anti aliasing when drawing].</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus DrawLine(int imageId, int sourceLeft, int sourceTop, int destinationLeft, int destinationTop, int penWidth, Color penColor, bool antiAlias)
        {
            return ToPictureStatus(this.processor.DrawLine(imageId, sourceLeft, sourceTop, destinationLeft, destinationTop, penWidth, penColor, antiAlias));
        }

        /// <summary>
        /// Gets the scan lines.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <returns>The list of scan lines.</returns>
        public IntPtr[] GetScanLines(int imageId)
        {
            return this.processor.GetScanLines(imageId);
        }

        /// <summary>
        /// Sets color of a pixel
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="destinationLeft">The destination left.</param>
        /// <param name="destinationTop">The destination top.</param>
        /// <param name="pixelColor">Color of the pixel.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus PixelSetColor(int imageId, int destinationLeft, int destinationTop, Color pixelColor)
        {
            return ToPictureStatus(this.processor.PixelSetColor(imageId, destinationLeft, destinationTop, pixelColor));
        }

        /// <summary>
        /// Creates a new image from a file.
        /// </summary>
        /// <param name="Filename">Name of the file.</param>
        /// <returns>The new image identifier of the file.</returns>
        public int CreatePictureImageFromFile(string Filename)
        {
            return this.processor.CreateGdPictureImageFromFile(Filename);
        }

        /// <summary>
        /// Saves the image as tiff.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="fileName">Name of the file.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus SaveAsTIFF(int ImageID, string Filename)
        {
            // Always saved with CCITT4 compression, which needs a 1 bpp image.
            return ToPictureStatus(processor.SaveAsTIFF(ImageID, Filename, TiffCompression.TiffCompressionCCITT4));
        }

        public PictureStatus GetPixelArrayByte(int ImageID, ref byte[] Data, int SrcLeft, int SrcTop, int Width, int Height)
        {
            return ToPictureStatus(processor.GetPixelArrayByte(ImageID, ref Data, SrcLeft, SrcTop, Width, Height));
        }

        public PictureStatus SetPixelArrayByte(int ImageID, byte[] Data, int DstLeft, int DstTop, int Width, int Height)
        {
            return ToPictureStatus(processor.SetPixelArrayByte(ImageID, Data, DstLeft, DstTop, Width, Height));
        }

        /// <summary>
        /// Creates a new image with the specified parameters.
        /// </summary> 
        /// <param name="width">The width.</param>
        /// <param name="height">The height.</param>
        /// <param name="bitDepth">The bit depth.</param>
        /// <param name="backColor">The back color.</param>
        /// <returns>The new image identifier.</returns>
        public int CreateNewPictureImage(int Width, int Height, short BitDepth, System.Drawing.Color BackColor)
        {
            return this.processor.CreateNewGdPictureImage(Width, Height, BitDepth, BackColor);
        }

        /// <summary>
        /// Converts the image the1Bpp depth.
        /// </summary>
        /// <param name="imageId">The image identifier.</param>
        /// <param name="threshold">The threshold.</param>
        /// <returns>The status of the image.</returns>
        public PictureStatus ConvertTo1Bpp(int ImageID, byte threshold)
        {
            return ToPictureStatus(processor.ConvertTo1Bpp(ImageID, threshold));
        }

        /// <summary>
        /// Returns 0 when the pixels can't be set; the image created here is then released.
        /// Otherwise the image takes the given resolution.
        /// </summary>
        public int Add(byte[] imageData, Size size, int bitDepth, float verticalResolution, float horizontalResolution)
        {
            int id = processor.CreateNewGdPictureImage(size.Width, size.Height, (short)bitDepth, Color.White);

            GdPictureStatus r = processor.SetPixelArrayByte(id, imageData, 0, 0, size.Width, size.Height);
            if (r != GdPictureStatus.OK)
            {
                processor.ReleaseGdPictureImage(id);
            }
            else
            {
                processor.SetHorizontalResolution(id, horizontalResolution);
                processor.SetVerticalResolution(id, verticalResolution);
            }
            return r == GdPictureStatus.OK ? id : 0;
        }

        public int Add(Bitmap bitmap)
        {
            return this.processor.CreateGdPictureImageFromBitmap(bitmap);
        }

        public Bitmap GetBitmap(int imageId)
        {
            return this.processor.GetBitmapFromGdPictureImage(imageId);
        }

        public int CreateThumbnail(int imageId, int width, int height)
        {
            return processor.CreateThumbnailHQ(imageId, width, height);
        }

        public string DoOcr(int ImageID, int MarkerLeft, int MarkerTop, int MarkerRight, int MarkerBottom, IOCRSetting ocrSetting, bool secondRound = false)
        {
            // A new OCR engine is made for each call and disposed at the end, so one call's
            // settings never carry into the next.
            using (ImageProcessorPlus processor = new ImageProcessorPlus(Path.Combine(applicationStartupPath, "Dictionaries"), ocrSetting))
            {
                return processor.DoOcr(ImageID, MarkerLeft, MarkerTop, MarkerRight, MarkerBottom, secondRound);
            }
        }

        public string DoOcr(int imageID, Rectangle rectangle, IOCRSetting ocrSetting)
        {
            // Passes Right and Bottom, not width and height; DoOcr works them back into a size.
            return DoOcr(imageID, rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom, ocrSetting);
        }

        /// <summary>
        /// Lazy iterator: nothing is scanned until the result is enumerated, and an empty or null
        /// settings list yields nothing.
        /// </summary>
        public IEnumerable<BarcodeRectangle> Read(int imageId, List<BCRSetting> barcodeRecognitionSettings)
        {
            if (barcodeRecognitionSettings == null || barcodeRecognitionSettings.Count == 0)
            {
                yield break;
            }

            using (var gdp = new GdPictureImaging())
            {
                var height = gdp.GetHeight(imageId);
                var width = gdp.GetWidth(imageId);
                // Resolution in dots per inch divided by 25.4 gives dots per millimetre; 300 dpi
                // gives about 11.81.
                var hres = gdp.GetVerticalResolution(imageId) / 25.4f;

                foreach (var setting in barcodeRecognitionSettings.Where(s => s.BarcodeType != BarcodeReaderType.None))
                {
                    var area = setting.SearchArea;
                    // The search area is a fraction of the page, for example Left 0.5 on a 2480
                    // pixel wide page starts at pixel 1240.
                    var markerRectangle = new Rectangle((int)(area.Left * width), (int)(area.Top * height), (int)(area.Width * width), (int)(area.Height * height));
                    gdp.SetROI(markerRectangle.X, markerRectangle.Y, markerRectangle.Width, markerRectangle.Height);
                    if (gdp.Barcode1DReaderDoScan(imageId, Barcode1DReaderScanMode.BestQuality, setting.BarcodeType, false, 1) == GdPictureStatus.OK)
                    {
                        if (gdp.Barcode1DReaderGetBarcodeCount() > 0)
                        {
                            // Barcode indexes start at 1 in this API.
                            for (int iBarcode = 1; iBarcode <= gdp.Barcode1DReaderGetBarcodeCount(); iBarcode++)
                            {
                                var barcodeHeight = CalculateBarcodeHeight(iBarcode, hres, gdp);
                                var barcodeWidth = CalculateBarcodeWidth(iBarcode, hres, gdp);
                                var barcodeRectangle = new Rectangle(0, 0, barcodeWidth, barcodeHeight);
                                yield return new BarcodeRectangle(gdp.Barcode1DReaderGetBarcodeValue(iBarcode), setting.Area, barcodeRectangle);
                            }
                        }
                    }
                    // Results and region are cleared after each setting, so the next search area
                    // starts without them.
                    gdp.Barcode1DReaderClear();
                    gdp.ResetROI();
                }
            }
        }
        /// <summary>
        /// Height in millimetres: the vertical distance between corners Y1 and Y4 divided by dots
        /// per millimetre.
        /// </summary>
        private int CalculateBarcodeHeight(int barcodeNumber, float dotsPerMillimeter, GdPictureImaging gdp)
        {
            return (int)((gdp.Barcode1DReaderGetBarcodeY4(barcodeNumber) - gdp.Barcode1DReaderGetBarcodeY1(barcodeNumber)) / dotsPerMillimeter);
        }

        /// <summary>
        /// Width in millimetres: the distance from X1 to X2 divided by dots per millimetre.
        /// </summary>
        private int CalculateBarcodeWidth(int barcodeNumber, float dotsPerMillimeter, GdPictureImaging gdp)
        {
            return (int)((gdp.Barcode1DReaderGetBarcodeX2(barcodeNumber) - gdp.Barcode1DReaderGetBarcodeX1(barcodeNumber)) / dotsPerMillimeter);
        }

        /// <summary>
        /// The imaging status under the API's name; a status the API doesn't name is a GenericError.
        /// </summary>
        private static PictureStatus ToPictureStatus(GdPictureStatus status)
        {
            return Enum.TryParse(status.ToString(), out PictureStatus pictureStatus) ? pictureStatus : PictureStatus.GenericError;
        }

        public int GetStride(int imageId)
        {
            return processor.GetStride(imageId);
        }
    }
}
