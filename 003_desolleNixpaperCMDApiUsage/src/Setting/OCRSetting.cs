/*
 * Holds the options for one OCR pass: area, minimum character confidence, text replacements, the
 * IlligalPathCharsReplacement character, deskew and despeckle, orientation detection and its
 * accuracy, white and black character lists, language, mode and assignment. Each is a plain
 * get/set over a field with a default. The copying constructor reads its values from any
 * IOCRSetting implementation.
 */
namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class OCRSetting : IOCRSetting
    {
        /// <summary>
        /// Area defaults to 0 here, whereas the request and result validation settings start at -1.
        /// </summary>
        private int area = 0;

        public int Area
        {
            get
            {
                return area;
            }
            set
            {
                area = value;
            }
        }

        /// <summary>
        /// Defaults to 65.0. The setter stores any float with no range check, so values above 100
        /// or below 0 are kept as given.
        /// </summary>
        private float minOcrCharConfidence = 65.0F;

        public float MinOcrCharConfidence
        {
            get
            {
                return minOcrCharConfidence;
            }
            set
            {
                minOcrCharConfidence = value;
            }
        }

        /// <summary>
        /// Defaults to DeleteAllSpaces, and the copying constructor carries the source's value
        /// over.
        /// </summary>
        private OCRTextReplacements ocrTextReplacementsEnum = OCRTextReplacements.DeleteAllSpaces;

        public OCRTextReplacements OcrTextReplacements
        {
            get
            {
                return ocrTextReplacementsEnum;
            }
            set
            {
                ocrTextReplacementsEnum = value;
            }
        }

        /// <summary>
        /// Defaults to a single space character.
        /// </summary>
        private char illigalPathCharsReplacement = ' ';

        public char IlligalPathCharsReplacement
        {
            get
            {
                return illigalPathCharsReplacement;
            }
            set
            {
                illigalPathCharsReplacement = value;
            }
        }

        /// <summary>
        /// Deskew and despeckle are both on unless switched off.
        /// </summary>
        private bool deskewEnabled = true;

        public bool DeskewEnabled
        {
            get { return deskewEnabled; }
            set
            {
                deskewEnabled = value;
            }
        }

        private bool despeckleEnabled = true;

#pragma warning disable CS0108 // Member hides inherited member; missing new keyword
        public bool DespeckleEnabled
        {
            get { return despeckleEnabled; }
            set
            {
                despeckleEnabled = value;
            }
        }
#pragma warning restore CS0108 // Member hides inherited member; missing new keyword

        /// <summary>
        /// Orientation detection is off by default because the field has no initializer. Its
        /// accuracy below defaults to 5.
        /// </summary>
        private bool detectOrientation;

        public bool DetectOrientation
        {
            get { return detectOrientation; }
            set
            {
                detectOrientation = value;
            }
        }

        private float orientationDetectionAccuracy = 5f;

        public float OrientationDetectionAccuracy
        {
            get { return orientationDetectionAccuracy; }
            set
            {
                orientationDetectionAccuracy = value;
            }
        }

        /// <summary>
        /// Both character lists start empty rather than null.
        /// </summary>
        private string whitelist = string.Empty;

        public string WhiteList
        {
            get
            {
                return whitelist;
            }
            set
            {
                whitelist = value;
            }
        }

        private string blackList = string.Empty;
       

        public string BlackList
        {
            get { return blackList; }
            set
            {
                blackList = value;
            }
        }

        private de.solleNix.paperCMD.Common.OCRLanguage ocrLanguage = de.solleNix.paperCMD.Common.OCRLanguage.English;

        public de.solleNix.paperCMD.Common.OCRLanguage OcrLanguage
        {
            get { return ocrLanguage; }
            set
            {
                ocrLanguage = value;
            }
        }

        /// <summary>
        /// With no initializer, OcrMode starts at the type's default value.
        /// </summary>
        private OCRMode ocrModeEnum;

        public OCRMode OcrMode
        {
            get { return ocrModeEnum; }
            set
            {
                ocrModeEnum = value;
            }
        }

        /// <summary>
        /// Defaults to AssignedFor.Universal.
        /// </summary>
        private de.solleNix.paperCMD.Common.AssignedFor assignedFor = de.solleNix.paperCMD.Common.AssignedFor.Universal;

        public de.solleNix.paperCMD.Common.AssignedFor AssignedFor
        {
            get
            {
                return assignedFor;
            }
            set
            {
                assignedFor = value;
            }
        }

        public OCRSetting()
        {
        }

        /// <summary>
        /// A null setting throws NullReferenceException on the first property read, before anything
        /// is copied. The result is a separate object, so later assignments to its properties do
        /// not reach the source.
        /// </summary>
        public OCRSetting(IOCRSetting setting)
        {
            Area = setting.Area;
            DeskewEnabled = setting.DeskewEnabled;
            DespeckleEnabled = setting.DespeckleEnabled;
            DetectOrientation = setting.DetectOrientation;
            OrientationDetectionAccuracy = setting.OrientationDetectionAccuracy;
            WhiteList = setting.WhiteList;
            BlackList = setting.BlackList;
            OcrLanguage = setting.OcrLanguage;
            OcrMode = setting.OcrMode;
            OcrTextReplacements = setting.OcrTextReplacements;
            IlligalPathCharsReplacement = setting.IlligalPathCharsReplacement;
            MinOcrCharConfidence = setting.MinOcrCharConfidence;
        }
    }
}
