/*
 * Keeps a private copy of a bitmap with its pixels locked and hands out one pointer per row, so
 * callers can read and write raw bytes. On top of that it offers drawing, rotation, cropping,
 * thresholding to 1 bpp and TIFF saving. AssignProperties is the hub: it copies the given bitmap,
 * records size, depth, resolution and palette, locks the copy, rebuilds Scanlines and then
 * disposes the copy it replaced. Methods that draw with Graphics first call UnlockBitmap, draw on
 * lockedBitmap and then call AssignProperties again to relock. Only 1, 24 and 32 bpp formats are
 * accepted, and every Bitmap handed out is a new object.
 */
#region Using Directives

using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Runtime.InteropServices;

using NLog;

using de.solleNix.paperCMD.Api.Common;

#endregion

namespace de.solleNix.paperCMD.Api
{
/// <summary>
/// Row pointers from Scanlines point into lockedBitmap's locked buffer. They become stale after any
/// call that relocks or releases it: DrawLine, DrawPictureImage, RotateAngleBackColor, the Crop
/// methods, PixelSetColor, SetPixelArrayByte on a 24 bpp image, and Dispose.
/// </summary>
internal sealed class Image : IDisposable
{
   private int cz;
   /// <summary>
   /// Byte length of one row in the locked buffer as GDI+ reports it, row padding included; it is
   /// refreshed on every relock.
   /// </summary>
   public int Stride
   {
      get
      {
         return cz;
      }
      internal set
      {
        cz = value;
      }
   } 
   private int da;
   public int Width
   {
      get
      {
         return da;
      }
      internal set
      {
        da = value;
      }
   }
   private int db;
   public int Height
   {
      get
      {
         return db;
      }
      internal set
      {
        db = value;
      }
   }
   private long dc;
   /// <summary>
   /// Bits per pixel, 1, 24 or 32, set only by AssignProperties; the byte-based methods divide it
   /// by 8 to get bytes per pixel.
   /// </summary>
   public long BitDepth
   {
      get
      {
         return dc;
      }
      private set
      {
        dc = value;
      }
   }
   private float dd;
   public float VerticalResolution
   {
      get
      {
         return dd;
      }
      private set
      {
        dd = value;
      }
   }
   private float df;
   public float HorizontalResolution
   {
      get
      {
         return df;
      }
      private set
      {
        df = value;
      }
   }
   private PixelFormat dg;
   public PixelFormat Pixelformat
   {
      get
      {
         return dg;
      }
      private set
      {
        dg = value;
      }
   }
   private IntPtr[] dh;
   /// <summary>
   /// One address per row, Scanlines[i] = Scan0 + i·|Stride|. It is null between UnlockBitmap and
   /// the next AssignProperties.
   /// </summary>
   public IntPtr[] Scanlines
   {
      get
      {
         return dh;
      }
      private set
      {
        dh = value;
      }
   }
   private BitmapData _BitmapData;
   /// <summary>
   /// The returned bitmap is new on every read and belongs to the caller; whole rows of its stride
   /// are copied, so row padding comes along too.
   /// </summary>
   public Bitmap Bitmap
   {
      get
      {
         // Each call copies the locked rows into a new Bitmap: one built over the locked buffer
         // itself reads 24 bpp rows as 32 bpp under Mono's GDI+.
         var bitmap = new Bitmap(Width, Height, Pixelformat);
         var data = bitmap.LockBits(new Rectangle(0, 0, Width, Height), ImageLockMode.WriteOnly, Pixelformat);
         for (var row = 0; row < Height; row++)
         {
            NativeMethods.CopyMemory(data.Scan0 + (row * data.Stride), Scanlines[row], (uint)data.Stride);
         }
         bitmap.UnlockBits(data);
         bitmap.SetResolution(HorizontalResolution, VerticalResolution);
         // A 1 bpp result gets the palette captured at lock time, so its indices map to the same
         // colors as the locked copy.
         if (BitDepth == 1)
         {
            bitmap.Palette = palette;
         }
         return bitmap;
      }
   }

   private static readonly Logger logger = LogManager.GetCurrentClassLogger();
   /// <summary>
   /// Owned by this instance: it is created by AssignProperties, stays locked between public calls,
   /// and is disposed when replaced or by ClearBitmap.
   /// </summary>
   private Bitmap lockedBitmap;
   /// <summary>
   /// Captured from lockedBitmap on every AssignProperties and only applied to 1 bpp output.
   /// </summary>
   private ColorPalette palette;
   private bool isDisposed;

   #region Constructors And Destructors

   public Image(Bitmap bitmap) : this(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height))
   {
   }

   /// <summary>
   /// With a smaller rect, Width and Height become the rect's size and Scanlines[0] points at the
   /// rect's top-left pixel, so row and column indices are relative to the rect.
   /// </summary>
   public Image(Bitmap bitmap, Rectangle rect)
   {
      AssignProperties(bitmap, rect);
   }

   #endregion

   #region Methods

   /// <summary>
   /// Used after drawing, when lockedBitmap itself is passed in; the full-size rectangle relocks
   /// the whole copy.
   /// </summary>
   private void AssignProperties(Bitmap bitmap)
   {
      AssignProperties(bitmap, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
   }

   private void AssignProperties(Bitmap bitmap, Rectangle rect)
   {
      // Works on a copy, so the caller keeps ownership of the passed bitmap and may dispose it
      // right after. The copy it replaces is disposed once the new one is locked.
      var previousBitmap = lockedBitmap;
      // The copy must be taken before previousBitmap is disposed, because DrawLine,
      // DrawPictureImage and PixelSetColor pass lockedBitmap itself as bitmap.
      lockedBitmap = SafeClone(bitmap);

      Width = rect.Width;
      Height = rect.Height;
      // The format decides BitDepth; e.g. Format24bppRgb gives 24, so the byte methods use 3 bytes
      // per pixel.
      switch (bitmap.PixelFormat)
      {
         case PixelFormat.Format1bppIndexed:
            BitDepth = 1;
            break;
         case PixelFormat.Format24bppRgb:
            BitDepth = 24;
            break;
         case PixelFormat.Format32bppArgb:
            BitDepth = 32;
            break;
         default:
            throw new ArgumentException("Wrong Pixelformat", nameof(bitmap));
      }
      VerticalResolution = bitmap.VerticalResolution;
      HorizontalResolution = bitmap.HorizontalResolution;
      Pixelformat = bitmap.PixelFormat;
      palette = lockedBitmap.Palette;

      // A ReadWrite lock, so writes through Scanlines land in lockedBitmap's pixels and are kept
      // when it is later unlocked.
      _BitmapData = lockedBitmap.LockBits(rect, ImageLockMode.ReadWrite, bitmap.PixelFormat);
      Stride = _BitmapData.Stride;
      Scanlines = new IntPtr[Height];
      var st = Math.Abs(_BitmapData.Stride);

      for (var index = 0; index < Height; index++)
      {
        Scanlines[index] = _BitmapData.Scan0 + (index * st);
      }
      previousBitmap?.Dispose();
   }

   private Bitmap SafeClone(Bitmap bitmap)
   {
      return Imaging.DeepClone(bitmap, bitmap.PixelFormat);
   }

   /// <summary>
   /// Unlocking must come before Dispose. lockedBitmap is left null, which Crop relies on so the
   /// following AssignProperties has no previous copy to dispose.
   /// </summary>
   private void ClearBitmap()
   {
      UnlockBitmap();
      lockedBitmap.Dispose();
      lockedBitmap = null;
   }

   /// <summary>
   /// Leaves lockedBitmap alive but unlocked so Graphics can draw on it; Scanlines is cleared at
   /// the same time, so no row pointers are served until AssignProperties rebuilds them.
   /// </summary>
   private void UnlockBitmap()
   {
      Scanlines = null;
      lockedBitmap.UnlockBits(_BitmapData);
      _BitmapData = null;
   }

   public PictureStatus DrawLine(int x, int y, int xDestination, int yDestination, int penWidth, Color penColor, bool antialias)
   {
      // Coordinates equal to Width or Height pass; only negative or larger values throw.
      if ((x < 0) || (x > Width))
      {
         throw new ArgumentOutOfRangeException("x");
      }
      if ((y < 0) || (y > Height))
      {
         throw new ArgumentOutOfRangeException("y");
      }
      if ((xDestination < 0) || (xDestination > Width))
      {
         throw new ArgumentOutOfRangeException("xDestination");
      }
      if ((yDestination < 0) || (yDestination > Height))
      {
         throw new ArgumentOutOfRangeException("yDestination");
      }
      // Graphics cannot draw on an indexed bitmap, so a 1 bpp image is refused before it is
      // unlocked.
      if (BitDepth == 1)
      {
         return PictureStatus.UnsupportedPixelFormat;
      }
      // Graphics needs the bits unlocked. After drawing, AssignProperties copies the drawn
      // lockedBitmap, relocks the copy and disposes the drawn one.
      UnlockBitmap();
      using (var penObject = new Pen(penColor, penWidth))
      using (var graph = Graphics.FromImage(lockedBitmap))
      {
         if (antialias)
         {
            graph.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
         }
         graph.DrawLine(penObject, x, y, xDestination, yDestination);
      }
      AssignProperties(lockedBitmap);
      return PictureStatus.OK;
   }

   /// <summary>
   /// Draws source scaled into the rectangle x, y, width, height of this image with the given
   /// interpolation; source is read through its Bitmap property, which makes a fresh copy.
   /// </summary>
   public PictureStatus DrawPictureImage(Image source, int x, int y, int width, int height, System.Drawing.Drawing2D.InterpolationMode interpolationMode)
   {
      if (BitDepth == 1)
      {
         return PictureStatus.UnsupportedPixelFormat;
      }
      UnlockBitmap();
      using (var gr = Graphics.FromImage(lockedBitmap))
      {
         gr.InterpolationMode = interpolationMode;
         gr.DrawImage(source.Bitmap, x, y, width, height);
      }
      AssignProperties(lockedBitmap);
      return PictureStatus.OK;
   }


   public PictureStatus SaveAsTIFF(string filename)
   {
      if (filename == null)
      {
         return PictureStatus.InvalidParameter;
      }
      if (string.IsNullOrWhiteSpace(filename))
      {
         return PictureStatus.InvalidParameter;
      }
      // 1 bpp uses CCITT4, a bilevel compression; the other depths use LZW with ColorDepth set to
      // BitDepth.
      if (BitDepth == 1)
      {
         return SaveAsBWTIFF(filename);
      }
      var encoder = GetEncoderInfo("image/tiff");
      var encoderParameters = new EncoderParameters(2);
      encoderParameters.Param[0] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionLZW);
      encoderParameters.Param[1] = new EncoderParameter(Encoder.ColorDepth, BitDepth);
      Bitmap.Save(filename, encoder, encoderParameters);
      return PictureStatus.OK;
   }

   private PictureStatus SaveAsBWTIFF(string fileName)
   {
      var encoder = GetEncoderInfo("image/tiff");
      var encoderParameters = new EncoderParameters(1);
      encoderParameters.Param[0] = new EncoderParameter(Encoder.Compression, (long)EncoderValue.CompressionCCITT4);
      Bitmap.Save(fileName, encoder, encoderParameters);
      return PictureStatus.OK;
   }
   /// <summary>
   /// Returns null when no installed encoder has that MIME type.
   /// </summary>
   private static ImageCodecInfo GetEncoderInfo(string mimeType)
   {
      return ImageCodecInfo.GetImageEncoders().FirstOrDefault(encoder => encoder.MimeType == mimeType);
   }

   /// <summary>
   /// Copies a rectangle out row by row into a new, tightly packed array without row padding; data
   /// is replaced, not filled.
   /// </summary>
   public PictureStatus GetPixelArrayByte(ref byte[] data, int x, int y, int width, int height)
   {
      if ((x < 0) || (x > Width))
      {
         throw new ArgumentOutOfRangeException("x");
      }
      if ((y < 0) || (y > Height))
      {
         throw new ArgumentOutOfRangeException("y");
      }
      // An x equal to Width passes the x check but fails here, since width is at least 1.
      if (((x + width) > Width) || (width < 1))
      {
         throw new ArgumentOutOfRangeException("width");
      }
      if (((y + height) > Height) || (height < 1))
      {
         throw new ArgumentOutOfRangeException("height");
      }
      var startpos = 0;
      // Example: 24 bpp with x 2, width 3 and height 4 gives bytes 3, xAxisStart 6, lineoffset 9
      // and an array of 36 bytes, with the rows stored back to back.
      var bytes = (int)BitDepth / 8;
      var lineoffset = width * bytes;
      var xAxisStart = x * bytes;
      data = new byte[width * height * bytes];
      for (var yAxis = y; yAxis < (height + y); yAxis++)
      {
         Marshal.Copy(Scanlines[yAxis] + xAxisStart, data, startpos, lineoffset);
         startpos += lineoffset;
      }
      return PictureStatus.OK;
   }

   /// <summary>
   /// Rotates by angle degrees onto a larger canvas that fits the whole rotated image and fills the
   /// uncovered corners with backColor; 1 bpp is refused as in DrawLine.
   /// </summary>
   public PictureStatus RotateAngleBackColor(float angle, Color backColor)
   {
      if (BitDepth == 1)
      {
         return PictureStatus.UnsupportedPixelFormat;
      }
      var newRect = CalculateDimension(angle);
      UnlockBitmap();
      // The canvas size is truncated from the float bounds; e.g. 111.6 × 93.3 becomes 111 × 93.
      var drawImage = new Bitmap((int)newRect.Width, (int)newRect.Height, Pixelformat);
      drawImage.SetResolution(HorizontalResolution, VerticalResolution);
      using (var gp = Graphics.FromImage(drawImage))
      {
         gp.Clear(backColor);
         gp.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
         // Translate, then rotate: the original top-left corner lands at newRect's offset and the
         // image turns about it. Example: 100 × 50 at 90 degrees gives a 50 × 100 canvas and
         // offset (50, 0), and pixel (x, y) goes to (50 − y, x).
         gp.TranslateTransform(newRect.X, newRect.Y);

         gp.RotateTransform(angle);

         gp.DrawImageUnscaled(lockedBitmap, 0, 0);
      }
      // AssignProperties copies the canvas and disposes the old lockedBitmap, so the canvas itself
      // is disposed right after.
      AssignProperties(drawImage);
      drawImage.Dispose();
      return PictureStatus.OK;
   }
   /// <summary>
   /// Returns the bounding size of the image rotated by angle as Width and Height. X and Y give the
   /// point where the original top-left corner goes, so that every rotated corner has non-negative
   /// coordinates.
   /// </summary>
   private RectangleF CalculateDimension(float angle)
   {
      // Normalizes the angle into [-180, 180]; e.g. 270 becomes -90, which picks the negative
      // branch below, and -270 becomes 90.
      angle %= 360f;
      if (angle > 180f)
      {
         angle -= 360f;
      }
      else if (angle < -180f)
      {
         angle += 360f;
      }
      var angleRadian = (angle * Math.PI) / 180.0;
      // The variable named cos holds |sin θ| and sin holds |cos θ|, so newWidth is H·|sin θ| +
      // W·|cos θ|. Example: W 100, H 50 and θ 30° give 0.5·50 + 0.866·100 ≈ 111.6 wide and 0.5·100
      // + 0.866·50 ≈ 93.3 high.
      var cos = (float)Math.Abs(Math.Sin(angleRadian));
      var sin = (float)Math.Abs(Math.Cos(angleRadian));

      var newWidth = (cos * Height) + (sin * Width);
      var newHeigth = (cos * Width) + (sin * Height);

      var offsetX = 0.0f;
      var offsetY = 0.0f;
      // Each quadrant shifts the corner that would go most negative onto the origin. Example: 30°
      // on 100 × 50 gives offset (25, 0), and 180° gives (W, H), so pixel (x, y) maps to (W − x, H
      // − y).
      if (angle > 0)
      {
         if (angle <= 90f)
         {
            offsetX = cos * Height;
         }
         else
         {
            offsetX = newWidth;
            offsetY = newHeigth - (cos * Width);
         }
      }
      else
      {
         if (angle >= -90f)
         {
            offsetY = cos * Width;
         }
         else
         {
            offsetX = newWidth - (cos * Height);
            offsetY = newHeigth;
         }
      }

      var newRect = new RectangleF(offsetX, offsetY, newWidth, newHeigth);
      return newRect;
   }

   /// <summary>
   /// data must hold width·height·bytes-per-pixel bytes laid out as GetPixelArrayByte returns them;
   /// each row is written straight into the locked buffer.
   /// </summary>
   public PictureStatus SetPixelArrayByte(byte[] data, int x, int y, int width, int height)
   {
      if ((x < 0) || (x > Width))
      {
         throw new ArgumentOutOfRangeException("x");
      }
      if ((y < 0) || (y > Height))
      {
         throw new ArgumentOutOfRangeException("y");
      }
      if (((x + width) > Width) || (width < 1))
      {
         throw new ArgumentOutOfRangeException("width");
      }
      if (((y + height) > Height) || (height < 1))
      {
         throw new ArgumentOutOfRangeException("height");
      }
      var startpos = 0;
      var bytes = (int)BitDepth / 8;
      var lineoffset = width * bytes;
      var xAxisStart = x * bytes;
      for (var yAxis = y; yAxis < (height + y); yAxis++)
      {
         Marshal.Copy(data, startpos, Scanlines[yAxis] + xAxisStart, lineoffset);
         startpos += lineoffset;
      }
      // A 24 bpp image leaves this call as 32 bpp ARGB, so later byte offsets use 4 bytes per
      // pixel and Scanlines points to a new buffer.
      if (BitDepth == 24)
      {
         ConvertTo32bppArgb();
      }
      return PictureStatus.OK;
   }


   private void ConvertTo32bppArgb()
   {
      UnlockBitmap();
      // new Bitmap(Bitmap) creates a 32bpp ARGB copy, and AssignProperties adopts that format;
      // the copy takes no resolution of its own, so the image's is set on it.
      using (var tmp = new Bitmap(lockedBitmap))
      {
         if (HorizontalResolution > 0 && VerticalResolution > 0)
         {
            tmp.SetResolution(HorizontalResolution, VerticalResolution);
         }
         AssignProperties(tmp);
      }
   }
   /// <summary>
   /// Builds a new 1 bpp bitmap by thresholding luminance, and sets each processed pixel of this
   /// image's own buffer to white as it goes; the caller owns the result.
   /// </summary>
   public unsafe Bitmap ConvertTo1Bpp(byte threshold)
   {
       var src1Bit = new Bitmap(Width, Height, PixelFormat.Format1bppIndexed);
       src1Bit.SetResolution(HorizontalResolution, VerticalResolution);
       var data1Bit = src1Bit.LockBits(new Rectangle(0, 0, src1Bit.Width, src1Bit.Height), ImageLockMode.WriteOnly, PixelFormat.Format1bppIndexed);
       // result covers every stride byte, so the padding at the end of each row stays zero.
       var size = data1Bit.Stride * data1Bit.Height;
       var result = new byte[size];

       var bitDepth = (int)BitDepth / 8;
       var idx = 0;
       byte actByte = 0;
       // x is the mask for the next bit; it starts at 128, so the leftmost pixel sits in the
       // byte's top bit.
       int x = 128;
       for (var y = 0; y < Height; y++)
       {
           idx = y * data1Bit.Stride;
           actByte = 0;
           x = 128;
           var row = (byte*)Scanlines[y].ToPointer();
           for (var cx = 0; cx< Width; cx++)
           {
               var cxHelper = cx * bitDepth;
               var B = row[cxHelper];
               var G = row[cxHelper + 1];
               var R = row[cxHelper + 2];

               byte gray = 0xff;
               // These are Rec. 709 luma weights, and a pixel brighter than threshold sets its
               // bit. Example with threshold 128: R = G = B = 200 gives 200, so the bit is set; R
               // = 255 with G = B = 0 gives about 54, so it stays clear.
               if (0.2126 * R + 0.7152 * G + 0.0722 * B > threshold)
                   actByte += (byte)x;
               
               // After eight pixels the byte is full and gets stored; e.g. pixel 7 uses mask 1 and
               // completes byte 0.
               if (x == 1)
               {
                   result[idx] = actByte;
                   idx++;
                   actByte = 0;
                   x = 128;
               }
               else
               {
                   x = x >> 1;
               }
               
               row[cxHelper] = gray; //B
               row[cxHelper + 1] = gray; //G
               row[cxHelper + 2] = gray; //R
           }
           // A row whose width is not a multiple of 8 stores its partial last byte; e.g. Width 10
           // leaves pixels 8 and 9 under masks 128 and 64 of byte 1.
           if (x != 128)
               result[idx] = actByte;
       }
       // One copy writes all rows, padding included, since result was sized stride × height.
       Marshal.Copy(result, 0, data1Bit.Scan0, size);

       src1Bit.UnlockBits(data1Bit);
       return src1Bit;
   }

   public PictureStatus CropTop(int lines)
   {
      if (lines > Height)
      {
         return PictureStatus.InvalidParameter;
      }
      var rect = new Rectangle(0, lines, Width, Height - lines);
      return Crop(rect);
   }

   public PictureStatus CropBottom(int lines)
   {
      if (lines > Height)
      {
         return PictureStatus.InvalidParameter;
      }
      var rect = new Rectangle(0, 0, Width, Height - lines);
      return Crop(rect);
   }

   public PictureStatus CropLeft(int lines)
   {
      if (lines > Width)
      {
         return PictureStatus.InvalidParameter;
      }
      var rect = new Rectangle(lines, 0, Width - lines, Height);
      return Crop(rect);
   }

   public PictureStatus CropRight(int lines)
   {
      if (lines > Width)
      {
         return PictureStatus.InvalidParameter;
      }
      var rect = new Rectangle(0, 0, Width - lines, Height);
      return Crop(rect);
   }

   private PictureStatus Crop(Rectangle rect)
   {
      // Copies the region out before ClearBitmap releases the buffer.
      var clonedBitmap = new Bitmap(rect.Width, rect.Height, Bitmap.PixelFormat);
      clonedBitmap.SetResolution(HorizontalResolution, VerticalResolution);
      CopyRegionIntoImage(Bitmap, rect, clonedBitmap, new Rectangle(0, 0, rect.Width, rect.Height));
      // ClearBitmap leaves lockedBitmap null, so AssignProperties disposes nothing and adopts a
      // copy of clonedBitmap, which is then disposed here.
      ClearBitmap();
      AssignProperties(clonedBitmap);
      clonedBitmap.Dispose();
      return PictureStatus.OK;
   }

   /// <summary>
   /// Copies srcRegion of srcBitmap into destRegion of destBitmap; formats other than 1 bpp go
   /// through Graphics.DrawImage measured in pixels.
   /// </summary>
   private static unsafe void CopyRegionIntoImage(Bitmap srcBitmap, Rectangle srcRegion, Bitmap destBitmap, Rectangle destRegion)
   {
      // Graphics cannot draw on an indexed bitmap, so a 1 bpp region is copied bit by bit, with
      // its palette; the part past the source's edge keeps index 0.
      if (destBitmap.PixelFormat == PixelFormat.Format1bppIndexed)
      {
         // Only the part of srcRegion inside srcBitmap is visited, so the source row and byte
         // indices stay within the source.
         var part = Rectangle.Intersect(srcRegion, new Rectangle(0, 0, srcBitmap.Width, srcBitmap.Height));
         var srcData = srcBitmap.LockBits(new Rectangle(0, 0, srcBitmap.Width, srcBitmap.Height), ImageLockMode.ReadOnly, srcBitmap.PixelFormat);
         var destData = destBitmap.LockBits(new Rectangle(0, 0, destBitmap.Width, destBitmap.Height), ImageLockMode.ReadWrite, destBitmap.PixelFormat);
         for (var y = part.Top; y < part.Bottom; y++)
         {
            var srcRow = (byte*)srcData.Scan0 + (y * srcData.Stride);
            // The destination row shifts by the offset between the two regions; e.g. srcRegion.Y
            // 20 with destRegion.Y 0 writes source row 25 to row 5.
            var destRow = (byte*)destData.Scan0 + ((y - srcRegion.Y + destRegion.Y) * destData.Stride);
            for (var x = part.Left; x < part.Right; x++)
            {
               var destX = x - srcRegion.X + destRegion.X;
               // Bits run from the top bit down: pixel x lives in byte x / 8 under mask 0x80 >> (x
               // % 8); e.g. x 10 is byte 1, mask 0x20.
               if ((srcRow[x / 8] & (0x80 >> (x % 8))) != 0)
               {
                  destRow[destX / 8] |= (byte)(0x80 >> (destX % 8));
               }
               else
               {
                  destRow[destX / 8] &= (byte)~(0x80 >> (destX % 8));
               }
            }
         }
         destBitmap.UnlockBits(destData);
         srcBitmap.UnlockBits(srcData);
         destBitmap.Palette = srcBitmap.Palette;
         return;
      }
      using (var grD = Graphics.FromImage(destBitmap))
      {
         grD.DrawImage(srcBitmap, destRegion, srcRegion, GraphicsUnit.Pixel);
      }
   }

   /// <summary>
   /// x and y must lie inside the image, but width and height may reach past its edge, where the
   /// copy takes no source pixels. The caller owns the returned bitmap.
   /// </summary>
   public Bitmap CreateClonedPictureImageArea(int x, int y, int width, int height)
   {
      if ((x < 0) || (x >= Width))
      {
         throw new ArgumentOutOfRangeException("x");
      }
      if ((y < 0) || (y >= Height))
      {
         throw new ArgumentOutOfRangeException("y");
      }
      if (width < 1)
      {
         throw new ArgumentOutOfRangeException("width");
      }
      if (height < 1)
      {
         throw new ArgumentOutOfRangeException("height");
      }
      var clonedBitmap = new Bitmap(width, height, Pixelformat);  
      clonedBitmap.SetResolution(HorizontalResolution, VerticalResolution);
      CopyRegionIntoImage(Bitmap, new Rectangle(x, y, width, height), clonedBitmap, new Rectangle(0, 0, width, height));
      return clonedBitmap;
   }
   /// <summary>
   /// Writes straight into the locked row in memory order B, G, R, plus A for 32 bpp. It then
   /// relocks through AssignProperties, so Scanlines points to a new copy afterwards.
   /// </summary>
   public unsafe PictureStatus PixelSetColor(int x, int y, Color color)
   {
      if ((x < 0) || (x >= Width))
      {
         throw new ArgumentOutOfRangeException("x");
      }
      if ((y < 0) || (y >= Height))
      {
         throw new ArgumentOutOfRangeException("y");
      }
      // A 1 bpp row holds eight pixels a byte, which this byte write would overwrite.
      if (BitDepth == 1)
      {
         return PictureStatus.UnsupportedPixelFormat;
      }
      var bytes = (int)BitDepth / 8;
      var row = (byte*)Scanlines[y].ToPointer();
      var cx = x * bytes;
      row[cx] = color.B;
      row[cx + 1] = color.G;
      row[cx + 2] = color.R;
      if (bytes == 4)
      {
         row[cx + 3] = color.A;
      }
      UnlockBitmap();
      AssignProperties(lockedBitmap);
      return PictureStatus.OK;
   }
   #region Implementation of IDisposable

   public void Dispose()
   {
	   this.Dispose(true);
      GC.SuppressFinalize(this);
   }

    /// <summary>
    /// Use C#'s destructor syntax for finalization code
    /// </summary>
    ~Image()
    {
        this.Dispose(false);
    }

    /// <summary>
    /// Frees the image buffer and its metadata
    /// </summary>        
    private void Dispose(bool disposing)
    {
        // A repeated Dispose returns here without touching lockedBitmap again.
        if (this.isDisposed)
            return;

        // Only an explicit Dispose releases lockedBitmap; the finalizer path just marks the
        // instance disposed.
        if (disposing)
        {
            this.ClearBitmap();
        }

        this.isDisposed = true;
    }

    #endregion
   #endregion
}
}
