/*
 * Adapts one shared GdPictureImaging instance to the IImageProcessor and IImageProcessorPlus
 * interfaces, so callers can work with images without referencing the library type themselves.
 * Images are addressed by integer ids that the wrapped instance hands out from its create methods;
 * nearly every method forwards its arguments to the matching library call unchanged. The
 * exceptions are GetARGB, which reads the image's size before copying its pixels, SaveAsTIFF,
 * which fixes the compression, ReleaseImage, which maps to ReleaseGdPictureImage, and DoOcr, which
 * builds a short-lived OCR engine instead of using the wrapped instance.
 */
using de.solleNix.paperCMD;
using GdPicture14;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace de.solleNix.paperCMD.Api
{
    public class ImageProcessor : IImageProcessor, IImageProcessorPlus
    {
        /// <summary>
        /// Every call on this class goes through this one instance, so any state it keeps, such as
        /// the region set by SetROI, is shared by all callers of this object.
        /// </summary>
        private GdPictureImaging gdPictureImaging;

        /// <summary>
        /// The instance is stored as given, with no null check, so a null processor only fails when
        /// a method is first called.
        /// </summary>
        public ImageProcessor(GdPictureImaging processor)
        {
            gdPictureImaging = processor;
        }

        /// <summary>
        /// Forwards to the library and returns whatever int it gives back, used by callers as the
        /// id of the cloned area.
        /// </summary>
        public int CreateClonedPictureImageArea(int imageId, int sourceLeft, int sourceTop, int width, int height)
        {
            return gdPictureImaging.CreateClonedPictureImageArea(imageId, sourceLeft, sourceTop, width, height);
        }

        public PictureStatus CropBottom(int imageId, int lines)
        {
            return gdPictureImaging.CropBottom(imageId, lines);
        }

        public PictureStatus CropLeft(int imageId, int lines)
        {
            return gdPictureImaging.CropLeft(imageId, lines);
        }

        public PictureStatus CropRight(int imageId, int lines)
        {
            return gdPictureImaging.CropRight(imageId, lines);
        }

        public PictureStatus CropTop(int imageId, int lines)
        {
            return gdPictureImaging.CropTop(imageId, lines);
        }

        public int GetBitDepth(int imageId)
        {
            return gdPictureImaging.GetBitDepth(imageId);
        }

        public int GetHeight(int imageId)
        {
            return gdPictureImaging.GetHeight(imageId);
        }

        public float GetHorizontalResolution(int imageId)
        {
            return gdPictureImaging.GetHorizontalResolution(imageId);
        }

        public float GetVerticalResolution(int imageId)
        {
            return gdPictureImaging.GetVerticalResolution(imageId);
        }

        public int GetWidth(int imageId)
        {
            return gdPictureImaging.GetWidth(imageId);
        }

        public double GetWidthInches(int imageId)
        {
            return gdPictureImaging.GetWidthInches(imageId);
        }

        /// <summary>
        /// Ids from CreateClonedPictureImageArea, CreatePictureImageFromFile and
        /// CreateNewPictureImage are all passed back here to free them.
        /// </summary>
        public PictureStatus ReleaseImage(int imageId)
        {
            return gdPictureImaging.ReleaseGdPictureImage(imageId);
        }

        public PictureStatus RotateAngleBackColor(int imageId, float angle, Color backColor)
        {
            return gdPictureImaging.RotateAngleBackColor(imageId, angle, backColor);
        }

        public PictureStatus DrawPictureImage(int sourceImageId, int destinationImageId, int destinationLeft, int destinationTop, int destinationWidth, int destinationHeight, InterpolationMode interpolationMode)
        {
            return gdPictureImaging.DrawPictureImage(sourceImageId, destinationImageId, destinationLeft, destinationTop, destinationWidth, destinationHeight, interpolationMode);
        }

        public PictureStatus DrawLine(int imageId, int sourceLeft, int sourceTop, int destinationLeft, int destinationTop, int penWidth, Color penColor, bool antiAlias)
        {
            return gdPictureImaging.DrawLine(imageId, sourceLeft, sourceTop, destinationLeft, destinationTop, penWidth, penColor, antiAlias);
        }

        /// <summary>
        /// Copies the whole image by asking for a region that starts at the top-left corner and
        /// spans its full size, e.g. 100 by 50 for a 100x50 image.
        /// </summary>
        public byte[] GetARGB(int imageId)
        {
            // Starts as null and is filled through the ref parameter; if the library leaves it
            // unassigned, null is what the caller gets.
            byte[] dest = null;
            var width = GetWidth(imageId);
            var height = GetHeight(imageId);

            // The returned status is not passed on, so callers of GetARGB see only the array,
            // unlike GetPixelArrayByte below, which returns the status.
            gdPictureImaging.GetPixelArrayByte(imageId, ref dest, 0, 0, width, height);

            return dest;
        }

        public IntPtr[] GetScanLines(int imageId)
        {
            return gdPictureImaging.GetScanLines(imageId);
        }

        public PictureStatus PixelSetColor(int imageId, int destinationLeft, int destinationTop, Color pixelColor)
        {
            return gdPictureImaging.PixelSetColor(imageId, destinationLeft, destinationTop, pixelColor);
        }

        public int CreatePictureImageFromFile(string Filename)
        {
            return gdPictureImaging.CreatePictureImageFromFile(Filename);
        }

        /// <summary>
        /// Callers cannot choose the compression; every TIFF written through this method uses LZW.
        /// </summary>
        public PictureStatus SaveAsTIFF(int ImageID, string Filename)
        {
            return gdPictureImaging.SaveAsTIFF(ImageID, Filename, TiffCompression.TiffCompressionLZW);
        }

        public PictureStatus GetPixelArrayByte(int ImageID, ref byte[] Data, int SrcLeft, int SrcTop, int Width, int Height)
        {
            return gdPictureImaging.GetPixelArrayByte(ImageID, ref Data, SrcLeft, SrcTop, Width, Height);
        }

        public PictureStatus SetPixelArrayByte(int ImageID, byte[] Data, int DstLeft, int DstTop, int Width, int Height)
        {
            return gdPictureImaging.SetPixelArrayByte(ImageID, Data, DstLeft, DstTop, Width, Height);
        }

        public int CreateNewPictureImage(int Width, int Height, short BitDepth, Color BackColor)
        {
            return gdPictureImaging.CreateNewPictureImage(Width, Height, BitDepth, BackColor);
        }

        public PictureStatus ConvertTo1Bpp(int ImageID, byte threshold)
        {
            return gdPictureImaging.ConvertTo1Bpp(ImageID, threshold);
        }

        /// <summary>
        /// Takes no image id, so it changes the wrapped instance itself rather than any single
        /// image.
        /// </summary>
        public void SetROI(int Left, int Top, int Width, int Height)
        {
            gdPictureImaging.SetROI(Left, Top, Width, Height);
        }

        public PictureStatus RemoveLines(int ImageID, LineRemoveOrientation Orientation, int MaxLineGap, int MaxLineThickness, int MinLineLength, int MaxInterception, bool ReConnectBrokenCharacters)
        {
            return gdPictureImaging.RemoveLines(ImageID, Orientation, MaxLineGap, MaxLineThickness, MinLineLength, MaxInterception, ReConnectBrokenCharacters);
        }

        /// <summary>
        /// Unlike the other methods, this one does not use the wrapped instance; it hands the image
        /// id, the four marker coordinates and the setting to a RegionOcrEngine.
        /// </summary>
        public string DoOcr(int ImageID, int MarkerLeft, int MarkerTop, int MarkerRight, int MarkerBottom, IOCRSetting ocrSetting)
        {
            // A new Tesseract40 provider and engine are created on each call, and the using block
            // disposes the engine once its result has been returned.
            using (var ocrEngine = new RegionOcrEngine(OcrProvider.LoadNewProvider(OcrProviderTypeList.Tesseract40), ocrSetting))
            {
                return ocrEngine.DoOcr(ImageID, MarkerLeft, MarkerTop, MarkerRight, MarkerBottom);
            }
        }

        public PictureStatus DeleteBlackBorders(int ImageID, int Margin, bool SkewedBorders)
        {
            return gdPictureImaging.DeleteBlackBorders(ImageID, Margin, SkewedBorders);
        }

        /// <summary>
        /// Forwards the stride of the given image as reported by the library, alongside
        /// GetScanLines above for callers working with rows directly.
        /// </summary>
        public int GetStride(int imageId)
        {
            return gdPictureImaging.GetStride(imageId);
        }
    }
}
