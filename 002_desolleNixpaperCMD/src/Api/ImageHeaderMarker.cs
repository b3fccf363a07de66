#region Using Directives

using System.Linq;

using NLog;

#endregion

namespace de.solleNix.paperCMD.Api
{
/// <summary>
/// Describes a marker of an image header
/// </summary>
internal sealed class ImageHeaderMarker
{
   #region Static Fields

   private static Logger logger = LogManager.GetCurrentClassLogger();

   #endregion

   #region Fields

   /// <summary>
   /// Describes the buffer marker
   /// </summary>
   public readonly byte[] Header;

   /// <summary>
   /// Reads the length of the marker
   /// </summary>
   public readonly int Length;

   /// <summary>
   /// Gets the name of the marker header
   /// </summary>
   public readonly string Name;

   #endregion

   #region Constructors and Destructors

   /// <summary>
   /// Initializes a new instance of the <see cref="ImageHeaderMarker"/> class.
   /// </summary>
   /// <param name="header">The header buffer.</param>
   /// <param name="name">The name describes a marker header/image format.</param>
   public ImageHeaderMarker(byte[] header, string name)
   {
      this.Header = new byte[header.Length];
      header.CopyTo(this.Header, 0);
      this.Length = this.Header.Length;
      this.Name = name;
   }

   #endregion

   #region Public Methods

   /// <summary>
   /// Indicates the passed in buffer is equal to the header.
   /// </summary>
   /// <param name="buffer">The buffer to match.</param>
   /// <returns>True if the buffer equals the current header.</returns>
   public bool IsValid(byte[] buffer)
   {
      // A buffer shorter than the header yields fewer elements and so never matches.
      return this.Header.SequenceEqual(buffer.Take(this.Length));
   }

   #endregion
}
}
