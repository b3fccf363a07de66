using NLog;

namespace de.solleNix.paperCMD.Api.Setting
{
    /// <summary>
    /// Provides detection settings
    /// </summary>
    public sealed class DetectionSetting
    {
        /// <summary>
        /// Marker detection limits in millimetres, plus colour tolerances. None of the setters
        /// checks its range or that the minimum values stay below the maximum values.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private float detectionMaxLength;
        private float detectionMinLength;
        private float detectionMaxThickness;
        private float detectionMinThickness;
        private float detectionAspectRatio;
        private float detectionMinFillRatio;
        private int greyDistance;
        private int colorTolerance;

        /// <summary>
        /// Max length of a marker to be detected
        /// </summary>
        public float DetectionMaxLength {
            get {
                return this.detectionMaxLength;
            }
            set {
                this.detectionMaxLength = value;
            }
        }

        /// <summary>
        /// Min length of a marker to be detected
        /// </summary>
        public float DetectionMinLength {
            get {
                return this.detectionMinLength;
            }
            set {
                this.detectionMinLength = value;
            }
        }

        /// <summary>
        /// Max thickness of a marker to be detected
        /// </summary>
        public float DetectionMaxThickness {
            get {
                return this.detectionMaxThickness;
            }
            set {
                this.detectionMaxThickness = value;
            }
        }

        /// <summary>
        /// Min thickness of a marker to be detected
        /// </summary>
        public float DetectionMinThickness {
            get {
                return this.detectionMinThickness;
            }
            set {
                this.detectionMinThickness = value;
            }
        }

        /// <summary>
        /// The aspect ratio of the bounding box of the marker shape to be detected
        /// Defined by length / thickness
        /// </summary>
        public float DetectionAspectRatio {
            get {
                return this.detectionAspectRatio;
            }
            set {
                this.detectionAspectRatio = value;
            }
        }

        /// <summary>
        /// The min ratio of the expected area to be coloured for a marker to be detected
        /// </summary>
        public float DetectionMinFillRatio {
            get {
                return this.detectionMinFillRatio;
            }
            set {
                this.detectionMinFillRatio = value;
            }
        }

        /// <summary>
        /// Grey distance
        /// </summary>
        public int GreyDistance {
            get {
                return this.greyDistance;
            }
            set {
                this.greyDistance = value;
            }
        }

        /// <summary>
        /// Color tolerance
        /// </summary>
        public int ColorTolerance {
            get {
                return this.colorTolerance;
            }
            set {
                this.colorTolerance = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the DetectionSetting class
        /// </summary>
        public DetectionSetting()
        {
            // Defaults: markers 3 to 30 long, 3 to 11 thick, length at least 1.5 times thickness,
            // at least 70 % filled. GreyDistance 12 and ColorTolerance 300 are passed to the
            // colour definition builders.
            this.DetectionMaxLength = 30;
            this.DetectionMinLength = 3;
            this.DetectionMaxThickness = 11;
            this.DetectionMinThickness = 3;
            // With the defaults, a marker 11 thick needs a length of at least 16.5.
            this.DetectionAspectRatio = 1.5f;
            this.DetectionMinFillRatio = 0.7f;
            // GreyDistance sets the rainbow used to find grey outlines during calibration, and is
            // also used when a calibration colour is recreated.
            this.GreyDistance = 12;
            // ColorTolerance is applied only when a calibration colour is turned into a colour
            // definition.
            this.ColorTolerance = 300;
        }

        /// <summary>
        /// Creates a new DetectionSetting object
        /// </summary>
        /// <param name="detectionMaxLength"> Set the maximum length of markers to be detected </param>
        /// <param name="detectionMinLength"> Set the minimum length of markers to be detected </param>
        /// <param name="detectionMaxThickness"> Set the maximum thickness of markers to be detected </param>
        /// <param name="detectionMinThickness"> Set the minimum thickness of markers to be detected </param>
        /// <param name="detectionAspectRatio"> Set the ratio between length and thickness of markers to be detected (E.g.: 1.5 = Length is 150 % of Thickness) </param>
        /// <param name="detectionMinFillRatio">Sets the ratio of the expected area to be coloured for marker detection
        /// and a to keep tolerance over rounded corners/deformities in the marker shape.</param>
        /// <param name="greyDistance">Sets the max distance to search for grey colours.
        /// This can help you find the correct colours if your image is not sharp.</param>
        /// <param name="colorTolerance">Sets the max tolerance for marker-colour detection.</param>
        public DetectionSetting(float detectionMaxLength, float detectionMinLength, float detectionMaxThickness, float detectionMinThickness, float detectionAspectRatio, float detectionMinFillRatio, int greyDistance, int colorTolerance)
        {
            // Values are taken as given; no range or ordering is checked.
            this.DetectionMaxLength = detectionMaxLength;
            this.DetectionMinLength = detectionMinLength;
            this.DetectionMaxThickness = detectionMaxThickness;
            this.DetectionMinThickness = detectionMinThickness;
            this.DetectionAspectRatio = detectionAspectRatio;
            this.DetectionMinFillRatio = detectionMinFillRatio;
            this.GreyDistance = greyDistance;
            this.ColorTolerance = colorTolerance;
        }
    }
}
