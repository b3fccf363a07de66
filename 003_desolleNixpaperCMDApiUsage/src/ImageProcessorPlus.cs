/*
 * Runs GdPicture OCR over one rectangular region of an image and returns a single line of
 * cleaned-up text. Each DoOcr call rebuilds the engine through InitOcr from the stored IOCRSetting
 * and limits it to the region. It keeps only characters that meet the minimum confidence and lie
 * inside the region, replaces invalid path and file name characters, cuts the text at the first
 * carriage return, then treats spaces according to the setting's replacement mode. The engine is
 * kept between calls and released by Dispose or the finalizer.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using de.solleNix.paperCMD.Api.Usage.Setting;
using GdPicture14;
using NLog;

namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// Default image processor plus which wraps image operations of GdPicture 
    /// </summary>
    public class ImageProcessorPlus : IDisposable
    {
        private IOCRSetting ocrSetting;
        private OCRContext ocrContext;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private string dictionaryLocation;

        private string characterSet;

        private GdPictureOCR ocr;

        /// <summary>
        /// Union of the characters invalid in paths and in file names with duplicates removed,
        /// built once and shared by all instances.
        /// </summary>
        private static readonly char[] illigalCharacters = Path.GetInvalidPathChars().Concat(Path.GetInvalidFileNameChars()).Distinct().ToArray();

        /// <summary>
        /// Characters with a confidence below this are dropped. InitOcr overwrites it from the
        /// setting on every DoOcr, so a value set through the property beforehand does not survive
        /// a run.
        /// </summary>
        private float minOcrCharConfidence;      
                
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageProcessorPlus"/> class.
        /// </summary>
        /// <param name="dictionaryLocation">The dictionary location.</param>
        public ImageProcessorPlus(string dictionaryLocation, IOCRSetting ocrSetting)
            : this(dictionaryLocation, "ABCDEFGHIJKLMNOPQRSTUVWXYZaäbcdefghijklmnoöpqrstuüvwxyzÄÖÜß-&0123456789+", OCRContext.OCRContextDocument, ocrSetting)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ImageProcessorPlus"/> class.
        /// </summary>
        /// <param name="dictionaryLocation">The dictionary location.</param>
        /// <param name="characterSet">The character set.</param>
        public ImageProcessorPlus(string dictionaryLocation, string characterSet, IOCRSetting ocrSetting) : this(dictionaryLocation, characterSet, OCRContext.OCRContextDocument, ocrSetting)
        {
        }
               
        /// <summary>
        /// Initializes a new instance of the <see cref="ImageProcessorPlus"/> class.
        /// </summary>
        /// <param name="dictionaryLocation">The dictionary location.</param>
        /// <param name="characterSet">The character set.</param>
        public ImageProcessorPlus(string dictionaryLocation, string characterSet, OCRContext ocrContext, IOCRSetting ocrSetting)
        {
            // Only stores the arguments; no engine exists until DoOcr calls InitOcr, so a Dispose
            // before any OCR returns early.
            this.ocrContext = ocrContext;
            this.dictionaryLocation = dictionaryLocation;
            this.characterSet = characterSet;
            this.ocrSetting = ocrSetting;
        }

        /// <summary>
        /// Inits the ocr component.
        /// </summary>
        private void InitOcr(bool secondRound = false)
        {
            // Sets up the engine for one run; the second round always uses best mode, whatever the
            // setting says. A previous run's engine and results are released first.
            if (this.ocr != null)
            {
                this.ocr.ReleaseOCRResults();
                this.ocr.Dispose();
            }
            // Only the context comes from the constructor; the options below are read from the OCR
            // setting, so the setting must be non-null when DoOcr runs, which it no longer is
            // after Dispose(true) has cleared it.
            this.ocr = new GdPictureOCR { Context = this.ocrContext};
            this.ocr.GetStat();

            if (secondRound)
            {
                this.ocr.OCRMode = GdPicture14.OCRMode.OCRModeBest;
            }
            else
            {
                 // Any mode other than Fast falls back to best.
                 if (ocrSetting.OcrMode == OCRMode.Fast)
                {
                    this.ocr.OCRMode = GdPicture14.OCRMode.OCRModeFast;    
                }
                else
                {
                    this.ocr.OCRMode = GdPicture14.OCRMode.OCRModeBest;
                }                
            }
            
            this.ocr.GetStat();
            this.ocr.SetVariable("save_blob_choices", "T");            
            this.ocr.ResourceFolder = this.dictionaryLocation;
            this.ocr.GetStat();
            this.ocr.CharacterSet = ocrSetting.WhiteList;                
            this.ocr.CharacterBlackList = ocrSetting.BlackList;                
            this.ocr.EnableOrientationDetection = ocrSetting.DetectOrientation;            
            this.ocr.OrientationDetectionAccuracyLevel = ocrSetting.OrientationDetectionAccuracy;            
            this.ocr.EnableVigorousDespeckle = ocrSetting.DespeckleEnabled;            
            this.ocr.EnableSkewDetection = ocrSetting.DeskewEnabled;            
            this.ocr.GetStat();
            this.ocr.AddLanguage(ocrSetting.OcrLanguage);    
            this.MinOcrCharConfidence = ocrSetting.MinOcrCharConfidence;
        }

        public float MinOcrCharConfidence
        {
            get { return minOcrCharConfidence; }
            set { minOcrCharConfidence = value; }
        }
        
        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ocrSetting = null;
            }

            // The engine is released even when called from the finalizer; there is none before
            // DoOcr has run, nor after a first Dispose.
            if (this.ocr == null)
            {
                return;
            }
            this.ocr.ReleaseOCRResults();
            this.ocr.ResetSelectedDictionaries();
            this.ocr.ResetParameters();
            this.ocr.ResetROI();
            this.ocr.Dispose();
            this.ocr = null;
        }

        ~ImageProcessorPlus()
        {
            Dispose(false);
        }

        #endregion
        
        public string DoOcr(int imageID, int regionLeft, int regionTop, int regionRight, int regionBottom, bool secondRound = false)
        {      
            // A fresh engine is built for every call, so options from a previous run do not carry
            // over. The region arrives as edges but the engine takes left, top, width and height:
            // edges 10, 20, 110, 70 become 10, 20, 100, 50.
            InitOcr(secondRound);
            this.ocr.ResetROI();
            this.ocr.SetROI(regionLeft, regionTop, regionRight - regionLeft, regionBottom - regionTop);
            // A failed image load, a cancelled run and a run with no words all yield an empty
            // string rather than an error.
            var status = this.ocr.SetImage(imageID);
            if(status != GdPictureStatus.OK)
            {
                return string.Empty;
            }

            string id = this.ocr.RunOCR();
            if (this.ocr.GetStat() == GdPictureStatus.Canceled)
            {
                return string.Empty;
            }
            int wordCount = this.ocr.GetWordCount(id);

            if (wordCount == 0)
            {
                return string.Empty;
            }

            var stringBuilder = new StringBuilder(this.ocr.GetCharacterCount(id));
            // Spaces between words are inserted only when the mode keeps spaces; in
            // DeleteAllSpaces mode none are added, and the later Replace removes any the engine
            // itself returned.
            var addSpaceRequired = ocrSetting.OcrTextReplacements != OCRTextReplacements.DeleteAllSpaces;

            for (int i = 0; i < wordCount; i++)
            {
                var startIndex = this.ocr.GetWordFirstCharacterIndex(id, i);
                var characterCount = this.ocr.GetWordCharacterCount(id, i);

                //addSpaceRequired => GDPicture bug
                if (addSpaceRequired && (this.ocr.GetWordSpacesBefore(id, i) > 0))
                {
                    stringBuilder.Append(' ');
                }

                // Characters are addressed by a global index, so a word covers startIndex through
                // startIndex + characterCount - 1. Null characters and those failing the
                // confidence or region test are dropped, so a word can vanish while its leading
                // space stays.
                for (int j = startIndex; j < characterCount + startIndex; j++)
                {
                    var value = this.ocr.GetCharacterValue(id, j);

                    if (value != '\0' && this.IsRecognizedCharValid(id, j, regionLeft, regionTop, regionRight, regionBottom))
                    {
                        stringBuilder.Append(value);
                    }
                }
            }

            // Invalid characters are replaced before the split; only the text before the first
            // carriage return is then kept, or the whole text if there is none.
            ReplaceIlligalCharacters(stringBuilder, ocrSetting.IlligalPathCharsReplacement);
            var splittedResult = stringBuilder.ToString().Split('\r')[0];

            {
                if (ocrSetting.OcrTextReplacements == OCRTextReplacements.None)
                {
                    return splittedResult;
                }

                if (ocrSetting.OcrTextReplacements == OCRTextReplacements.DeleteAllSpaces)
                {
                    return splittedResult.Replace(" ", "");
                }

                // ReplaceDoubleSpacesBySingle makes one pass; any other mode reaching here repeats
                // until no double space remains. For "a    b" with four spaces, one pass gives "a
                // b" and repeating gives "a b".
                while (true)
                {
                    splittedResult = splittedResult.Replace("  ", " ");
                    if (ocrSetting.OcrTextReplacements == OCRTextReplacements.ReplaceDoubleSpacesBySingle)
                    {
                        break;
                    }

                    if (!splittedResult.Contains("  "))
                    {
                        break;
                    }
                }
            }

            return splittedResult;
        }

        public bool IsRecognizedCharValid(string ocrID, int charIndex, int regionLeft, int regionTop, int regionRight, int regionBottom)
        {
            // Confidence is checked first, so the region test runs only for characters that pass
            // it; a character exactly at the minimum passes.
            if (ocr.GetCharacterConfidence(ocrID, charIndex) < this.MinOcrCharConfidence)
            {
                return false;
            }

            return IsRecognizedCharInRegion(ocrID, charIndex, regionLeft, regionTop, regionRight, regionBottom);
        }
        
        private bool IsRecognizedCharInRegion(string ocrID, int charIndex, int regionLeft, int regionTop, int regionRight, int regionBottom)
        {
            // Top, bottom and left must lie strictly inside the region, while the right edge may
            // touch it: with left 10 and right 100, a character starting at x 10 is rejected but
            // one ending at x 100 is kept.
            if (ocr.GetCharacterTop(ocrID, charIndex) <= regionTop)
            {
                return false;
            }

            if (ocr.GetCharacterBottom(ocrID, charIndex) >= regionBottom)
            {
                return false;
            }

            if (ocr.GetCharacterLeft(ocrID, charIndex) <= regionLeft)
            {
                return false;
            }

            return ocr.GetCharacterRight(ocrID, charIndex) <= regionRight;
        }
        
        /// <summary>
        /// Works in place on the builder; each invalid character, wherever it appears, becomes the
        /// same replacement character.
        /// </summary>
        private static void ReplaceIlligalCharacters(StringBuilder source, char replacement = '_')
        {
            foreach (var illigalCharacter in illigalCharacters)
            {
                source.Replace(illigalCharacter, replacement);
            }
        }
    }
}
