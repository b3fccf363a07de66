using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace de.solleNix.paperCMD.Api.Common
{
  /// <summary>
  /// The common interface definition for the processing of the images.
  /// </summary>
  public interface IImageProcessor
  {
    /// <summary>
    /// Add an image to the inner processing.
    /// </summary>
    /// <param name="imageData">The image data.</param>
    /// <param name="size">The size of the image.</param>
    /// <param name="bitDepth">The colour depth of the image.</param>
    /// <param name="verticalResolution">The vertical resolution in pixels/inch.</param>
    /// <param name="horizontalResolution">The horizontal resolution in pixels/inch.</param>
    /// <returns>The unique identification number in the inner processing.</returns>
    int Add(byte[] imageData, Size size, int bitDepth, float verticalResolution, float horizontalResolution);
    /// <summary>
    /// Add a <see cref="Bitmap"/> object to the inner processing.
    /// </summary>
    /// <param name="bitmap">The <see cref="Bitmap"/></param>
    /// <returns>The unique identification number in the inner processing.</returns>
    int Add(Bitmap bitmap);

    /// <summary>
    /// Creates a clone of an area of the picture and returns the image ID of the clone.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="sourceLeft">Left position of the cropping point in pixels.</param>
    /// <param name="sourceTop">Top position of the cropping point in pixels.</param>
    /// <param name="width">Width of the cropping image in pixels.</param>
    /// <param name="height">Height of the cropping image in pixels.</param>
    /// <returns>Returns a unique picture reference number assigned by the inner processing of the on image cropped from the original image.</returns>
    int CreateClonedPictureImageArea(int imageId, int sourceLeft, int sourceTop, int width, int height);
    /// <summary>
    /// Rotates a Picture image counter-clockwise.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="angle">The angle to rotate the picture image.</param>
    /// <param name="backColor">The background colour of the picture image.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus RotateAngleBackColor(int imageId, float angle, Color backColor);
    /// <summary>
    /// Crop lines from the top side of the image.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="lines">The number of lines to cut off.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus CropTop(int imageId, int lines);
    /// <summary>
    /// Crop lines from the bottom side of the image.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="lines">The number of lines to cut off.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus CropBottom(int imageId, int lines);
    /// <summary>
    /// Crop lines from the left side of the image.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="lines">The number of lines to cut off.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus CropLeft(int imageId, int lines);
    /// <summary>
    /// Crop lines from the right side of the image.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="lines">The number of lines to cut off.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus CropRight(int imageId, int lines);

    /// <summary>
    /// Releases captured memory by this Picture and free this id for next uses.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus ReleaseImage(int imageId);

    /// <summary>
    /// Retrieve the image width in pixels.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Returns a picture width in pixels or PictureStatus enumeration value indicating whether the function was successful.</returns>
    int GetWidth(int imageId);
    /// <summary>
    /// Retrieve the image width in inches
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Returns a picture width in inches or PictureStatus enumeration value indicating whether the function was successful.</returns>
    double GetWidthInches(int imageId);
    /// <summary>
    /// Retrieve the image height in pixels.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Returns a picture height in pixels or PictureStatus enumeration value indicating whether the function was successful.</returns>
    int GetHeight(int imageId);
    /// <summary>
    /// Retrieve the bit depth.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Returns a Picture depth or PictureStatus enumeration value indicating whether the function was successful.</returns>
    int GetBitDepth(int imageId);
    /// <summary>
    /// Retrieve the vertical resolution in Pixels/Inch.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Returns a picture vertical resoution in pixels/inch or PictureStatus enumeration value indicating whether the function was successful.</returns>
    float GetVerticalResolution(int imageId);
    /// <summary>
    /// Retrieve the Horizontal resolution in Pixels/Inch.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Returns a picture Horizontal resoution in pixels/inch or PictureStatus enumeration value indicating whether the function was successful.</returns>
    float GetHorizontalResolution(int imageId);

    /// <summary>
    /// Retrieve the scan lines of a Picture image. Please note that the returned pointer points to the actual data of the picture image and should not be freed.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <returns>Array of image memory pointers.</returns>
    IntPtr[] GetScanLines(int imageId);

    /// <summary>
    /// Sets a pixel to colour. This function can be used to add a logo or other pictural effects.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="destinationLeft">Left position of the pixel in pixels.</param>
    /// <param name="destinationTop">Top position of the pixel in pixels.</param>
    /// <param name="pixelColor">The Color of the pixel.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus PixelSetColor(int imageId, int destinationLeft, int destinationTop, Color pixelColor);

    /// <summary>
    /// Draws a straight line on the picture image.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="sourceLeft">Left position of the pixel in pixels.</param>
    /// <param name="sourceTop">Top position of the pixel in pixels.</param>
    /// <param name="destinationLeft">Position to the destination left in pixels.</param>
    /// <param name="destinationTop">Position to the destination top in pixels.</param>
    /// <param name="penWidth">The pen Width of the line.</param>
    /// <param name="penColor">The Color of the line.</param>
    /// <param name="antiAlias">Whether to use anti-aliasing or not.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus DrawLine(int imageId, int sourceLeft, int sourceTop, int destinationLeft, int destinationTop, int penWidth, Color penColor, bool antiAlias);

    /// <summary>
    /// Pastes an <see cref="Image"/> to an <see cref="Image"/>.
    /// </summary>
    /// <param name="sourceImageId">The unique identification number of the picture.</param>
    /// <param name="destinationImageId">Id to the Destination image.</param>
    /// <param name="destinationLeft">Position to the destination left in pixels.</param>
    /// <param name="destinationTop">Position to the destination top in pixels.</param>
    /// <param name="destinationWidth">Width size in pixels of the image portion to draw at the destination.</param>
    /// <param name="destinationHeight">Height size in pixels of the image portion to draw at the destination</param>
    /// <param name="interpolationMode">The interpolation mode used for drawing.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus DrawPictureImage(int sourceImageId, int destinationImageId, int destinationLeft, int destinationTop, int destinationWidth, int destinationHeight, InterpolationMode interpolationMode);

    /// <summary>
    /// Creates a picture from a disk based file.
    /// </summary>
    /// <param name="filename">Full path to the file.</param>
    /// <returns>Returns a unique picture reference number assigned from the image in the file or PictureStatus enumeration value indicating whether the function was unsuccessful.</returns>
    int CreatePictureImageFromFile(string filename);

    /// <summary>
    /// Saves the picture image as TIFF file.
    /// </summary>
    /// <param name="imageId">The unique identification number of the picture.</param>
    /// <param name="filename">The full path and file name to save to disk.</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus SaveAsTIFF(int imageId, string filename);

    /// <summary>
    /// gets the bitmap data
    /// </summary>
    /// <param name="imageId">unique id to use (return value from a create or load procedure).</param>
    /// <param name="data">a byte array that will contain all image data as requested</param>
    /// <param name="sourceLeft">left coordinate of the area (pixel, 0 as first pixel)</param>
    /// <param name="sourceTop">top coordinate of the area (pixel, 0 as first pixel)</param>
    /// <param name="width">the width of the area (pixel)</param>
    /// <param name="height">the height of the area (pixel)</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus GetPixelArrayByte(int imageId, ref byte[] data, int sourceLeft, int sourceTop, int width, int height);

    /// <summary>
    /// sets the bitmap data
    /// </summary>
    /// <param name="imageId">unique id to use (return value from a create or load procedure).</param>
    /// <param name="data">a byte array that will contain all image data, will only be used as specfied</param>
    /// <param name="destinationLeft">left coordinate of the area (pixel, 0 as first pixel)</param>
    /// <param name="destinationTop">top coordinate of the area (pixel, 0 as first pixel)</param>
    /// <param name="width">the width of the area (pixel)</param>
    /// <param name="height">the height of the area (pixel)</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus SetPixelArrayByte(int imageId, byte[] data, int destinationLeft, int destinationTop, int width, int height);

    /// <summary>
    /// Create new picture image with specified width, height, bit depth and background colour.
    /// </summary>
    /// <param name="width">The width of the new image</param>
    /// <param name="height">The height of the new image</param>
    /// <param name="bitDepth">bit depth of the image</param>
    /// <param name="backColor">The background colour of the new picture image.</param>
    /// <returns>Returns a unique picture reference number assigned from the new created image.</returns>
    int CreateNewPictureImage(int width, int height, short bitDepth, Color backColor);
    /// <summary>
    /// converts the picture to 1 bpp
    /// </summary>
    /// <param name="imageId">unique id to use (return value from a create or load procedure).</param>
    /// <param name="threshold">the threshold for the black/white detection</param>
    /// <returns>Returns a <see cref="PictureStatus"/> enumeration indicating the status of the function.</returns>
    PictureStatus ConvertTo1Bpp(int imageId, byte threshold);

    /// <summary>
    /// Returns the picture for the given id as a System.Drawing Bitmap.
    /// </summary>
    Bitmap GetBitmap(int imageId);

    /// <summary>
    /// Returns the id of a new picture of the given width and height made from the source picture.
    /// </summary>
    int CreateThumbnail(int imageId, int width, int height);

    /// <summary>
    /// Returns the byte length of one stored scan line, which can exceed width times bytes per
    /// pixel because of row padding; use it when stepping through the pointers from GetScanLines or
    /// sizing buffers.
    /// </summary>
    int GetStride(int imageId);
  }
}
