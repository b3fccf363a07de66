using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO.Compression;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Threading.Tasks.Dataflow;

using de.solleNix.paperCMD.Core;
using de.solleNix.paperCMD.Api.Common;

namespace de.solleNix.paperCMD.Api
{
    /// <summary>
    /// Has only an internal constructor, so code outside this assembly cannot create it.
    /// </summary>
    [Serializable]
    public class InvalidLicenseException : Exception, ISerializable
    {
        internal InvalidLicenseException() { }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Represents a class that contains information about a barcode separator sheet colors and where it comes from.
    /// </summary>
    public sealed class MarkerColor
    {
        /// <summary>
        /// Gets or sets a value indicating whether this marker is empty.
        /// </summary>
        public bool IsEmpty { get; set; }

        // Initializer for serialization
        internal MarkerColor() { }

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkerColor"/> class with the specified values.
        /// </summary>
        /// <param name="index">The index of this instance inside the MarkerColors collection.</param>
        /// <param name="fileName">The name of the file from which this instance comes from.</param>
        /// <param name="color">The color this instance represents.</param>
        public MarkerColor(int index, string fileName, Color color)
        {
            ColorIndex = index;
            FileName = fileName;
            ObjectColor = color;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MarkerColor"/> class with the specified values.
        /// </summary>
        /// <param name="index">The index of this instance inside the MarkerColors collection.</param>
        /// <param name="fileName">The name of the file from which this instance comes from.</param>
        public MarkerColor(int index, string fileName) : this(index, fileName, Color.White) { }

        /// <summary>
        ///  Marker color in System.Drawing.Color format. Not serialiable.
        /// </summary>
        [XmlIgnore]
        public Color ObjectColor
        {
            // Alpha is always 255 when read back, since only R, G and B are stored. Values outside
            // 0 to 255 make FromArgb throw.
            get { return Color.FromArgb(R, G, B); }
            set { R = value.R; G = value.G; B = value.B; }
        }

        /// <summary>
        /// Red part of marker color.
        /// </summary>
        public int R { get; set; }

        /// <summary>
        /// Green part of marker color.
        /// </summary>
        public int G { get; set; }

        /// <summary>
        /// Blue part of marker color.
        /// </summary>
        public int B { get; set; }

        /// <summary>
        /// The index of this marker in the global MarkerColors collection.
        /// </summary>
        public int ColorIndex { get; set; }

        /// <summary>
        /// The file name from which this marker comes from.
        /// </summary>
        public string FileName { get; set; }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }

    /// <summary>
    /// Represents a collection of marker colors.
    /// </summary>
    public sealed class MarkerColors : IEnumerable<MarkerColor>
    {
        internal MarkerColors(Exception ex)
        {
            Exception = ex;
            colors = new Dictionary<int, MarkerColor>();
        }

        /// <summary>
        /// Keyed by ColorIndex, so two colours with the same index make ToDictionary throw. A null
        /// array gives an empty collection.
        /// </summary>
        internal MarkerColors(params MarkerColor[] markerColors)
        {
            if (markerColors != null)
                colors = markerColors.ToDictionary(TKey => TKey.ColorIndex, TValue => TValue);
            else
                colors = new Dictionary<int, MarkerColor>();
        }

        /// <summary>
        /// Gets the exception that was thrown when the marker color(s) could no be loaded.
        /// </summary>
        public Exception Exception { get; internal set; }

        /// <summary>
        /// Gets a value indicating whether an exception was thrown while the marker colors were loaded.
        /// </summary>
        public bool IsFaulted => Exception != null;

        /// <summary>
        /// Gets a specific marker color identified by its index.
        /// </summary>
        /// <param name="index">The index of the marker color.</param>
        /// <returns>The marker color, or null if no marker color has this index.</returns>
        public MarkerColor this[int index]
        {
            // An unknown index returns null instead of throwing.
            get
            {
                MarkerColor c;
                colors.TryGetValue(index, out c);
                return c;
            }
        }

        private readonly Dictionary<int, MarkerColor> colors;

        /// <summary>
        /// Enumeration order follows the dictionary and is not guaranteed to be sorted by index.
        /// </summary>
        public IEnumerator<MarkerColor> GetEnumerator()
        {
            return colors.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
