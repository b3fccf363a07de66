/*
 * Runs GdPicture OCR on a rectangular part of an image and returns the recognized text as one
 * string. The constructor copies the OCR settings onto one GdPictureOCR instance that the object
 * keeps for its lifetime. Each DoOcr call reuses that instance: it clears old results, limits
 * recognition to the region, and walks the words and characters. Each character must pass
 * IsRecognizedCharValid, which applies a confidence threshold and then a bounding-box overlap test
 * in IsCharInRegion. The collected text then has the characters in s_invalidChars replaced, is cut
 * at a separator, and has control characters rewritten according to the text-replacement setting.
 */
using GdPicture14;
using System;
using System.Linq;
using System.Text;

namespace de.solleNix.paperCMD.Api {
    /// <summary>
    /// Encapsulates the GdPicture ocr engine, adds a region property
    /// </summary>
    public partial class RegionOcrEngine : IDisposable {
        /// <summary>
        /// Kept so DoOcr can read the separator, fallback and replacement options on every call.
        /// </summary>
        private IOCRSetting m_setting;
        /// <summary>
        /// One engine is shared by all DoOcr calls, so it holds the results of the latest run until
        /// the next call releases them.
        /// </summary>
        private GdPictureOCR m_gpOCR;
        private float m_minOcrCharConfidence;

        /// <summary>
        /// The shorter overloads chain to the five-argument constructor and default to
        /// OCRLanguage.Number and OCRContextDocument.
        /// </summary>
        public RegionOcrEngine(string dictionaryLocation, IOCRSetting ocrSetting) :
            this(dictionaryLocation, "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ", OCRLanguage.Number, OCRContext.OCRContextDocument, ocrSetting) {
        }
        public RegionOcrEngine(string dictionaryLocation, string characterSet, IOCRSetting ocrSetting) :
            this(dictionaryLocation, characterSet, OCRLanguage.Number, OCRContext.OCRContextDocument, ocrSetting) {
        }
        public RegionOcrEngine(string dictionaryLocation, string characterSet, OCRLanguage language, IOCRSetting ocrSetting) :
            this(dictionaryLocation, characterSet, language, OCRContext.OCRContextDocument, ocrSetting) {
        }
        public RegionOcrEngine(string dictionaryLocation, string characterSet, OCRLanguage language, OCRContext ocrContext, IOCRSetting ocrSetting) {
            this.m_gpOCR = new GdPictureOCR();
            this.m_gpOCR.Context = ocrContext;
            // Pure and Industrial modes map to FavorAccuracy, and every other mode maps to
            // FavorSpeed.
            if (ocrSetting.OcrMode == OCRMode.Pure || ocrSetting.OcrMode == OCRMode.Industrial) {
                this.m_gpOCR.OCRMode = GdPicture14.OCRMode.FavorAccuracy;
            } else {
                this.m_gpOCR.OCRMode = GdPicture14.OCRMode.FavorSpeed;
            }
            this.m_gpOCR.SetVariable("VARIABLE_NAME", "VARIABLE_VALUE");
            this.m_gpOCR.ResourceFolder = dictionaryLocation;
            this.m_setting = ocrSetting;
            this.m_gpOCR.EnableSkewDetection = ocrSetting.EnableSkewDetection;
            this.m_gpOCR.EnableOrientationDetection = ocrSetting.EnableOrientationDetection;
            this.m_gpOCR.CharacterSet = ocrSetting.CharacterSet;
            this.m_gpOCR.MaximumThreadCount = ocrSetting.MaximumThreadCount;
            this.m_gpOCR.Timeout = ocrSetting.Timeout;
            this.m_gpOCR.DPI = ocrSetting.DPI;
            this.m_gpOCR.PageSegmentationMode = ocrSetting.PageSegmentationMode;
            this.MinOcrCharConfidence = ocrSetting.MinOcrCharConfidence;
        }

        /// <summary>
        /// IsRecognizedCharValid drops characters whose confidence is below this value; it can be
        /// changed between DoOcr calls.
        /// </summary>
        public float MinOcrCharConfidence {
            get { return this.m_minOcrCharConfidence; }
            set { this.m_minOcrCharConfidence = value; }
        }

        /// <summary>
        /// Dispose the internal GdPictureOCR object
        /// </summary>
        public void Dispose() {
            // Calls the bool overload with true, then tells the GC not to call a finalizer for
            // this object.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Run OCR recognition within region
        /// </summary>
        /// <param name="imageID">ocr image ID</param>
        /// <param name="regionLeft">recognition region</param>
        /// <param name="regionTop">recognition region</param>
        /// <param name="regionRight">recognition region</param>
        /// <param name="regionBottom">recognition region</param>
        /// <returns>ocr result</returns>
        public string DoOcr(int imageID, int regionLeft, int regionTop, int regionRight, int regionBottom) {
            // Releasing the previous run's results first keeps them from piling up in the shared
            // engine.
            this.m_gpOCR.ReleaseOCRResults();
            // SetROI takes a width and height derived from the corners; for example, (10,20) to
            // (110,60) gives a 100 by 40 area.
            this.m_gpOCR.SetROI(regionLeft, regionTop, regionRight - regionLeft, regionBottom - regionTop);
            // Failures return an empty string instead of throwing, so callers see the same result
            // as for a region with no text.
            if (this.m_gpOCR.SetImage(imageID) != GdPictureStatus.OK) {
                return string.Empty;
            }
            string ocrID = this.m_gpOCR.RunOCR();
            if (this.m_gpOCR.GetStat() != GdPictureStatus.OK) {
                return string.Empty;
            }
            int wordCount = this.m_gpOCR.GetWordCount(ocrID);
            if (wordCount == 0) {
                return string.Empty;
            }
            // The capacity is preset to the recognized character count, which is an upper bound on
            // what gets appended.
            StringBuilder stringBuilder = new StringBuilder(this.m_gpOCR.GetCharacterCount(ocrID));
            // A word separator is written in every mode except All.
            bool addSeparator = this.m_setting.OcrTextReplacements != OCRTextReplacements.All;
            for (int wordIndex = 0; wordIndex < wordCount; wordIndex++) {
                int firstCharIndex = this.m_gpOCR.GetWordFirstCharacterIndex(ocrID, wordIndex);
                int charCount = this.m_gpOCR.GetWordCharacterCount(ocrID, wordIndex);
                // The separator goes only between words, never before the first one, and it is
                // added even if all of the previous word's characters were filtered out.
                if (addSeparator && wordIndex > 0) {
                    stringBuilder.Append((char)EmbeddedData.GetInt(24));
                }
                // Character indexes run across the whole result; a word with first index 5 and
                // count 3 covers indexes 5, 6 and 7.
                for (int charIndex = firstCharIndex; charIndex < charCount + firstCharIndex; charIndex++) {
                    char letter = this.m_gpOCR.GetCharacterValue(ocrID, charIndex);
                    if (letter != '\0' && this.IsRecognizedCharValid(ocrID, charIndex, regionLeft, regionTop, regionRight, regionBottom)) {
                        stringBuilder.Append(letter);
                    }
                }
            }
            // Each character listed in s_invalidChars is swapped in place for the configured
            // fallback character.
            ReplaceInvalidChars(stringBuilder, this.m_setting.FallbackDigitReplacement);
            // Keeps only the text before the first separator occurrence; if there is none, the
            // whole string is kept, and an empty builder yields "".
            string str = stringBuilder.ToString().Split(new char[] { (char)EmbeddedData.GetInt(25) })[0];
            if (this.m_setting.OcrTextReplacements == OCRTextReplacements.None) {
                return str;
            }
            if (this.m_setting.OcrTextReplacements == OCRTextReplacements.All) {
                // In All mode every '<' is removed and no control-character rewriting happens.
                return str.Replace("<", "");
            }
            // In the remaining modes each U+0011 becomes '<'; ReplaceDivider stops after the first
            // pass.
            while (str.Contains("\u0011")) {
                str = str.Replace("\u0011", "<");
                if (this.m_setting.OcrTextReplacements == OCRTextReplacements.ReplaceDivider) {
                    break;
                }
            }
            return str;
        }

        /// <summary>
        /// Check if one OCR recognized char is valid or not.
        /// </summary>
        /// <param name="ocrID">ocr result id</param>
        /// <param name="charIndex">the char index to check</param>
        /// <param name="regionLeft">recognition region</param>
        /// <param name="regionTop">recognition region</param>
        /// <param name="regionRight">recognition region</param>
        /// <param name="regionBottom">recognition region</param>
        /// <returns>false, if the char is out of the recognition region</returns>
        public bool IsRecognizedCharValid(string ocrID, int charIndex, int regionLeft, int regionTop, int regionRight, int regionBottom) {
            // Confidence is checked first, so position lookups happen only for characters above
            // the threshold.
            if (this.m_gpOCR.GetCharacterConfidence(ocrID, charIndex) < MinOcrCharConfidence) {
                return false;
            }
            return this.IsCharInRegion(ocrID, charIndex, regionLeft, regionTop, regionRight, regionBottom);
        }

        /// <summary>
        /// True if the char is in the region
        /// </summary>
        /// <param name="ocrID">ocr result id</param>
        /// <param name="charIndex">the char index to check</param>
        /// <param name="regionLeft">recognition region</param>
        /// <param name="regionTop">recognition region</param>
        /// <param name="regionRight">recognition region</param>
        /// <param name="regionBottom">recognition region</param>
        /// <returns>false, if the char is out of the recognition region</returns>
        private bool IsCharInRegion(string ocrID, int charIndex, int regionLeft, int regionTop, int regionRight, int regionBottom) {
            // This is an overlap test: a character is rejected only when it lies wholly above,
            // below, left or right of the region. For example, with regionTop 20, a character
            // whose bottom is 20 is rejected.
            int charBottom = this.m_gpOCR.GetCharacterBottom(ocrID, charIndex);
            if (charBottom <= regionTop) {
                return false;
            }
            if (this.m_gpOCR.GetCharacterTop(ocrID, charIndex) >= regionBottom) {
                return false;
            }
            if (this.m_gpOCR.GetCharacterRight(ocrID, charIndex) <= regionLeft) {
                return false;
            }
            return this.m_gpOCR.GetCharacterLeft(ocrID, charIndex) <= regionRight;
        }

        /// <summary>
        /// Modifies the builder in place; '_' is used only when no replacement is passed.
        /// </summary>
        private static void ReplaceInvalidChars(StringBuilder text, char replacement = '_') {
            foreach (char invalidChar in s_invalidChars) {
                text.Replace(invalidChar, replacement);
            }
        }

        private static char[] s_checkedChars = Enumerable.ToArray(Enumerable.Distinct(Enumerable.Concat(GdpGraphicsHelper.GetAllNumbers(), GdpGraphicsHelper.GetAllLowerCasedLetters())));

        /// <summary>
        /// Built once when the type initializes, with duplicates removed.
        /// </summary>
        private static char[] s_invalidChars = Enumerable.ToArray(Enumerable.Distinct(GdpGraphicsHelper.GetAllLowerCasedLetters()));
    }
}
