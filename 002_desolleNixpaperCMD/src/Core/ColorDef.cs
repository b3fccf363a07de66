using de.solleNix.paperCMD.Api.Common;
using de.solleNix.paperCMD.HCL;
using NLog;
using System;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;

namespace de.solleNix.paperCMD.Core
{
    /// <summary>
    /// A class to carry color correspondence definition
    /// </summary>
    sealed class ColorDefinition
    {
        #region protected members
        static private Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region internal Properties
        internal string AccelImageName;
        internal Byte BaseColorR;
        internal Byte BaseColorG;
        internal Byte BaseColorB;
        /// <summary>
        /// The accelerator and its image id are runtime state. Only the base colour and file name
        /// are serialized.
        /// </summary>
        [XmlIgnore]
        internal RGBfromHCLAccelerator Accel;
        [XmlIgnore]
        internal int AccelImageID;
        #endregion

        #region Constructor
        /// <summary>
        /// Defaults to mid grey.
        /// </summary>
        internal ColorDefinition() : this(Color.FromArgb(255, 128, 128, 128))
        { }
        internal ColorDefinition (Color baseColor)
        {
            BaseColorR = baseColor.R;
            BaseColorG = baseColor.G;
            BaseColorB = baseColor.B;
            AccelImageID = 0;
            AccelImageName = "";
            Accel = new RGBfromHCLAccelerator();
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Load the accelerator if possible
        /// </summary>
        /// <param name="imageProcessor">The ImageProcessor object</param>
        /// <param name="path">The default path</param>
        internal void LoadAccelerator(IImageProcessor imageProcessor, string path)
        {
            // With no file name nothing is loaded, and AccelImageID keeps its value. A failed load
            // sets it to 0.
            if (AccelImageName.Length > 0)
			{
				if (Path.IsPathRooted(AccelImageName))  AccelImageID = Accel.LoadFromFile(imageProcessor, AccelImageName);
				else AccelImageID = Accel.LoadFromFile(imageProcessor, Path.Combine(path, AccelImageName));
			}
        }

		/// <summary>
		/// Recreate up the accelerator if needed
		/// </summary>
		internal void RecreateFromColor(Color newColor, int tolerance, Action<int> progressCallBack, double greyDistance)
		{
			BaseColorR = newColor.R;
			BaseColorG = newColor.G;
			BaseColorB = newColor.B;
			// Alpha is dropped. AccelImageID is untouched, so a later save can reuse the existing
			// image.
			Accel.GenerateFromRGB(Color.FromArgb(BaseColorR, BaseColorG, BaseColorB), tolerance, progressCallBack, greyDistance);
		}
        #endregion

    }

    #region PageResult
    /// <summary>
    /// This class holds all infomration about number of data found
    /// for one page.
    /// </summary>
    sealed class PageResult
    {
        #region protected members
        Boxcounts[] arearesults; //Quadrants
        string DocumentReference;
        static private Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor
        internal PageResult()
        {
            // Boxes 0 to 9 are valid. Any other index throws IndexOutOfRangeException.
            arearesults = new Boxcounts[10];
            DocumentReference = "";
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Get all counts for Red
        /// </summary>
        internal int GetRed(byte box)
        {
            return arearesults[box].red;
        }

        /// <summary>
        /// Get all counts for Green
        /// </summary>
        internal int GetGreen(byte box)
        {
            return arearesults[box].green;
        }

        /// <summary>
        /// Get all counts for Blue
        /// </summary>
       internal int GetBlue(byte box)
        {
            return arearesults[box].blue;
        }

        /// <summary>
        /// Set a box Count;
        /// </summary>
       internal void SetResult(byte box, Boxcounts result)
        {
            arearesults[box] = result;
        }

        /// <summary>
        /// Widens to boxes 0 to 12. Replacing the array discards results already set, so call this
        /// before SetResult.
        /// </summary>
        internal void AllowSpecialAreas()
        {
            arearesults = new Boxcounts[13];
        }
        #endregion
    }
    #endregion

    #region PaperCMDSetting
    /// <summary>
    /// This class holds all the settings for paper cmd
    /// </summary>
    sealed class PaperCMDSetting
    {
        #region protected members
        static private Logger logger = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region Public Properties
        public float  DetectionMaxLength { get; private set; }
        public float DetectionMinLength { get; private set; }
        public float DetectionMaxThickness { get; private set; }
        public float DetectionMinThickness { get; private set; }
        public float DetectionAspectRatio { get; private set; }
		public float DetectionMinFillRatio { get; private set; }
        public bool WriteLog { get; private set; }
        /// <summary>
        /// Paints the search's scan lines, outlines and clones into the page; nothing sets it.
        /// </summary>
        public bool Debug { get; private set; }
        public bool EraseMarker { get; private set; }
        public System.Collections.Generic.List<ColorDefinition> ValidColors { get; private set; }
        /// <summary>
        /// Per area, the colour indices whose markers AnalyseArea paints out.
        /// </summary>
        internal AreaConfig MarkerConfig { get; set; }
        #endregion

        #region Constructor
        public PaperCMDSetting(System.Collections.Generic.List<ColorDefinition> validColors, 
            float detectionMaxLength, 
            float detectionMinLength, 
            float detectionMaxThickness, 
            float detectionMinThickness, 
            float detectionAspectRatio, 
            bool eraseMarker = false, 
            bool writeLog = false,
			float minFillRatio = 0.75f)
        {
            // The list is stored as given, so later changes by the caller are seen here.
            ValidColors = validColors;
            DetectionMaxLength = detectionMaxLength;
            DetectionMinLength = detectionMinLength;
            DetectionMaxThickness = detectionMaxThickness;
            DetectionMinThickness = detectionMinThickness;
            DetectionAspectRatio = detectionAspectRatio;
            WriteLog = writeLog;
            EraseMarker = eraseMarker;
			DetectionMinFillRatio = minFillRatio;
			EraseMarker = eraseMarker;
			WriteLog = writeLog;
        }
        #endregion
    }
    #endregion
}
