#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using NLog;

#endregion

namespace de.solleNix.paperCMD.Api
{
/// <summary>
/// This class stores pictures in an internal disc array
/// </summary>
public static class ImageCache
{
   #region Static Fields
    static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

   private static int currentId;

   private static readonly ConcurrentDictionary<int, ImageOrFilename> images = new ConcurrentDictionary<int, ImageOrFilename>();

   /// <summary>
   /// All spilled pages are written to one shared ImageCache folder under the user's temp path.
   /// </summary>
   private static readonly string tempPath;

   private static int maxCachedBitmaps = 40;

   private static readonly ImageCodecInfo tiffCodecInfo;

   #endregion

   #region Constructors and Destructors

   static ImageCache()
   {
      tempPath = Path.Combine(Path.GetTempPath(), "ImageCache");
      tiffCodecInfo = GetEncoderInfo("image/tiff");
      Directory.CreateDirectory(tempPath);
      // A 64-bit process never spills to disk unless SetMaxCachedBitmaps lowers the limit.
      if (Environment.Is64BitProcess)
      {
         maxCachedBitmaps = int.MaxValue;
      }
   }

   #endregion

   #region Public Methods

   /// <summary>
   /// Sets the maximum bitmaps holded in memory.
   /// </summary>
   /// <param name="max">The max images.</param>
   public static void SetMaxCachedBitmaps(int max)
   {
      maxCachedBitmaps = max;
   }

   /// <summary>
   /// Checks if the	images	array	contains	a	picture	with	that id
   /// </summary>
   /// <param name="imageId">A valid Image id.</param>
   /// <returns>True	if the	id	exists, otherwise	false</returns>
   public static bool Contains(int imageId)
   {
      ImageOrFilename image;
      return images.TryGetValue(imageId, out image);
   }

   /// <summary>
   /// Releases an	Image	object associated with	the	id,	it will be	deleted
   /// </summary>
   /// <remarks>Any other	calls	to methods or	function,	using the particular	Image	id, will fail after	calling	this call.</remarks>
   /// <param name="imageId">Image	ID to	delete	that was	returned by a	function call</param>
   public static void ReleaseImage(int imageId)
   {
      ReleaseImageOrFileName(imageId);
   }

   private static void ReleaseImageOrFileName(int id)
   {
      ImageOrFilename image;
      if (images.TryRemove(id, out image))
      {
         image.Dispose();
         image = null;
      }
   }

   /// <summary>
   /// Releases all Image	objects of	the	Image	object	array
   /// </summary>
   public static void ReleaseAllImages()
   {
      // Iterates over a snapshot of the keys, so removing entries during the loop is allowed.
      var idKeys = images.Keys;
      foreach (var key in idKeys)
      {
         ReleaseImageOrFileName(key);
      }
   }

   /// <summary>
   /// This function	return the pointer	of	a	bitmap	array
   /// </summary>
   /// <param name="id">A valid	Image	id</param>
   /// <returns>
   /// Pointer to	bitmap	array, otherwise	NULL
   /// </returns>
   internal static Image GetImage(int id)
   {
       ImageOrFilename imageOrFileName;
       if (images.TryGetValue(id, out imageOrFileName))
       {
           // For a spilled entry, Content loads the file into memory on first access and keeps it
           // there afterwards.
           return imageOrFileName.Content;
       }
       return null;
   }

   /// <summary>
   /// Returns the cached image by id
   /// </summary>
   /// <param name="imageId">A valid image id.</param>
   public static System.Drawing.Bitmap GetBitmap(int imageId)
   {
      ImageOrFilename imageOrFilename;
      if (images.TryGetValue(imageId, out imageOrFilename) && imageOrFilename.Content != null)
      {
         // Returns a new copy of the cached Image on every call.
         return imageOrFilename.Content.Bitmap;
      }
      return null;
   }

   /// <summary><br />
   /// Add a bitmap to the internal cache.
   /// </summary>
   /// <param name="bitmap">The bitmap to add.</param>
   /// <returns>The image Id of the added bitmap or 0 if it failed, e.g. the bitmap is null.</returns>
   public static int Add(System.Drawing.Bitmap bitmap)
   {
      if (bitmap == null)
      {
         return 0;
      }
      string filePath = null;
      try
      {
         // Ids start at 1, so 0 can mean failure.
         var id = Interlocked.Increment(ref currentId);

         // The count is checked without a lock, so concurrent adds can go slightly past the limit.
         if (images.Count >= maxCachedBitmaps)
         {
            // A GUID file name with CreateNew ensures an existing file is never overwritten.
            filePath = Path.Combine(tempPath, string.Concat(Guid.NewGuid().ToString(), ".tif"));
            using (var stream = new FileStream(filePath, FileMode.CreateNew))
            {
               var encoderParameters = GetEncoderParameters(GetBitDepth(bitmap));
               bitmap.Save(stream, tiffCodecInfo, encoderParameters);
            }
            images.TryAdd(id, new ImageOrFilename(filePath, bitmap.HorizontalResolution, bitmap.VerticalResolution));
         }
         else
         {
            // Image copies the bitmap, so the caller still owns and may dispose the one passed in.
            images.TryAdd(id, new ImageOrFilename(bitmap));
         }
         return id;
      }
      catch (Exception ex)
      {
         logger.Error(ex);
         Console.WriteLine(ex.Message);
         // A spill file that could not be written completely is not kept.
         if (filePath != null)
         {
            File.Delete(filePath);
         }
      }
      return 0;
   }

   /// <summary>
   /// Adds an image file to the memory cache.
   /// </summary>
   /// <param name="fileName">The picture form file name.</param>
   /// <returns>The internal memory identifiers of the added images.</returns>
   public static IList<int> Add(string fileName)
   {
      if (fileName == null)
      {
         throw new ArgumentNullException("fileName");
      }
      if (string.IsNullOrWhiteSpace(fileName))
      {
         throw new ArgumentException("Parameter may not be empty.", "fileName");
      }
      if (!File.Exists(fileName))
      {
         throw new FileNotFoundException("A file represented by the passed parameter fileName does not exist.", fileName);
      }
      if (!Imaging.IsValidImageFormat(fileName))
      {
         throw new ArgumentException("Invalid image format.", "fileName");
      }
      IList<int> ids = new List<int>();
      var images = Imaging.OpenFile(fileName);
      foreach (var image in images)
      {
         // A page that fails to add appears in the list as id 0. The cache keeps its own copy or
         // file, so the page is disposed.
         using (image)
         {
            ids.Add(Add(image));
         }
      }
      return ids;
   }

   /// <summary>
   /// Replaces the image in the	internal	cache with the specific id.
   /// </summary>
   /// <param name="imageId">The	image	identifier of	the image.</param>
   /// <param name="bitmap">The bitmap	to	replace.</param>
   /// <returns>True	if	the	specific id	exists,	otherwise false.</returns>
   public static bool ReplaceImage(int imageId, System.Drawing.Bitmap bitmap)
   {
      ImageOrFilename imageOrFilename;
      if (!images.TryGetValue(imageId, out imageOrFilename))
      {
         return false;
      }
      // The previous Content is not disposed here, and a spill file name is kept and still deleted
      // on release.
      imageOrFilename.Content = new Image(bitmap);
      return true;
   }
   #endregion

   #region Methods

   private static long GetBitDepth(System.Drawing.Bitmap bitmap)
   {
      switch (bitmap.PixelFormat)
      {
         case System.Drawing.Imaging.PixelFormat.Format24bppRgb:
            return 24;
         case System.Drawing.Imaging.PixelFormat.Format32bppArgb:
            return 32;
         case System.Drawing.Imaging.PixelFormat.Format1bppIndexed:
            return 1;
         default:
            throw new NotSupportedException(string.Format("The pixelformat {0} is not supported", bitmap.PixelFormat));
      }
   }

   private static EncoderParameters GetEncoderParameters(long bitDepth)
   {
      var encoderParameters = new EncoderParameters(2);
      encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
      encoderParameters.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, bitDepth);
      return encoderParameters;
   }

   private static ImageCodecInfo GetEncoderInfo(string mimeType)
   {
      return ImageCodecInfo.GetImageEncoders().FirstOrDefault(encoder => encoder.MimeType == mimeType);
   }

   #endregion
}
}
