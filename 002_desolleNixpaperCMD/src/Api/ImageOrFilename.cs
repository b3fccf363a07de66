/*
 * Holds one cached page either as an in-memory Image or as the path of a TIFF file written to
 * disk, loading the file into an Image the first time Content is read and keeping that Image
 * afterwards. Disposing frees any loaded Image and deletes the file when a path is set, so the
 * file lives as long as this object.
 */
#region Using Directives

using System;
using System.IO;

using NLog;

#endregion

namespace de.solleNix.paperCMD.Api
{
internal sealed class ImageOrFilename : IDisposable
{
   private static Logger logger = LogManager.GetCurrentClassLogger();


   /// <summary>
   /// Null for a file-backed entry until Content is first read; from then on the loaded Image is
   /// reused.
   /// </summary>
   private Image _Content;
   public Image Content
   {
      get
      {
         if (_Content == null)
         {
            using (var bitmap = new System.Drawing.Bitmap(FileName))
            {
               // Mono's GDI+ writes TIFF files without a resolution, so the page's own is set again.
               if (horizontalResolution > 0 && verticalResolution > 0)
               {
                  bitmap.SetResolution(horizontalResolution, verticalResolution);
               }
               // Image works on its own copy, so the bitmap read from the file can be disposed as
               // the block ends.
               _Content = new Image(bitmap);
            }
         }
         return _Content;
      }
      internal set
      {
        _Content = value;
      }
   }
   private string _FileName;
   public string FileName
   {
      get
      {
         return _FileName;
      }
      private set
      {
        _FileName = value;
      }
   }

   /// <summary>
   /// Resolutions of the bitmap that was written to the file, applied again when it is loaded.
   /// </summary>
   private readonly float horizontalResolution;
   private readonly float verticalResolution;

   public ImageOrFilename(string fileName, float horizontalResolution, float verticalResolution)
   {
      FileName = fileName;
      this.horizontalResolution = horizontalResolution;
      this.verticalResolution = verticalResolution;
   }

   public ImageOrFilename(System.Drawing.Bitmap content)
   {
      Content = new Image(content);
   }

   #region IDisposable Support
   private bool disposedValue;

   private void Dispose(bool disposing)
   {
      // Only explicit disposal frees the Image and deletes the file; the finalizer path just marks
      // the object disposed and leaves the file in place.
      if (!disposedValue)
      {
         if (disposing)
         {
            if (_Content != null)
            {
               _Content.Dispose();
               _Content = null;
            }
            // An in-memory entry has no FileName, so only file-backed entries delete a file.
            if (!string.IsNullOrWhiteSpace(FileName))
            {
               File.Delete(FileName);
            }
         }

         disposedValue = true;
      }
   }

   ~ImageOrFilename() {
     this.Dispose(false);
   }

   public void Dispose() {
      this.Dispose(true);
      GC.SuppressFinalize(this);
   }
   #endregion
}
}
