// Stand-in for GdPicture14.GdPictureOCR (the commercial imaging library is not served by any
// registry): OCR of an image region held by id, handed on to Debian's `tesseract` command, with
// the words and characters, their boxes (in image coordinates) and confidences (0 to 100). Only
// the members that the project's code calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace GdPicture14
{
    public class GdPictureOCR : IDisposable
    {
        private GdPictureStatus stat = GdPictureStatus.OK;
        private int imageId;
        private Rectangle? roi;
        private readonly List<string> languages = new List<string>();
        private readonly Dictionary<string, string> variables = new Dictionary<string, string>();
        private readonly Dictionary<string, List<OcrWord>> results = new Dictionary<string, List<OcrWord>>();

        public OCRContext Context { get; set; } = OCRContext.OCRContextDocument;

        public OCRMode OCRMode { get; set; } = OCRMode.OCRModeBest;

        /// <summary>Folder with tesseract's language files; the system's are used when it lacks one.</summary>
        public string ResourceFolder { get; set; } = string.Empty;

        /// <summary>Only these characters are recognised (all when empty).</summary>
        public string CharacterSet { get; set; } = string.Empty;

        /// <summary>These characters are never recognised.</summary>
        public string CharacterBlackList { get; set; } = string.Empty;

        public bool EnableOrientationDetection { get; set; }

        public float OrientationDetectionAccuracyLevel { get; set; }

        public bool EnableVigorousDespeckle { get; set; }

        public bool EnableSkewDetection { get; set; }

        public GdPictureStatus GetStat() => stat;

        /// <summary>Passes an engine variable on to tesseract.</summary>
        public GdPictureStatus SetVariable(string name, string value)
        {
            variables[name] = value;
            return stat = GdPictureStatus.OK;
        }

        /// <summary>Adds a language by its name (an enumeration value named after the language, such as English or German).</summary>
        public GdPictureStatus AddLanguage(Enum language)
        {
            string name = language?.ToString();
            if (string.IsNullOrEmpty(name) || name.Equals("None", StringComparison.OrdinalIgnoreCase))
            {
                return stat = GdPictureStatus.InvalidParameter;
            }
            languages.Add(Tesseract.Languages(name));
            return stat = GdPictureStatus.OK;
        }

        public GdPictureStatus ResetSelectedDictionaries()
        {
            languages.Clear();
            return stat = GdPictureStatus.OK;
        }

        public GdPictureStatus ResetParameters()
        {
            variables.Clear();
            CharacterSet = string.Empty;
            CharacterBlackList = string.Empty;
            return stat = GdPictureStatus.OK;
        }

        public GdPictureStatus SetImage(int imageId)
        {
            if (ImageStore.Get(imageId) == null)
            {
                return stat = GdPictureStatus.InvalidParameter;
            }
            this.imageId = imageId;
            return stat = GdPictureStatus.OK;
        }

        public void SetROI(int left, int top, int width, int height)
        {
            roi = new Rectangle(left, top, width, height);
        }

        public void ResetROI()
        {
            roi = null;
        }

        /// <summary>Recognises the region of the image; returns the id of the result (empty on failure, see GetStat).</summary>
        public string RunOCR()
        {
            StoredImage image = ImageStore.Get(imageId);
            if (image == null)
            {
                stat = GdPictureStatus.InvalidParameter;
                return string.Empty;
            }

            Frame frame = image.Frame;
            Rectangle area = Rectangle.Intersect(roi ?? new Rectangle(0, 0, frame.Width, frame.Height), new Rectangle(0, 0, frame.Width, frame.Height));
            if (area.Width <= 0 || area.Height <= 0)
            {
                stat = GdPictureStatus.InvalidParameter;
                return string.Empty;
            }

            var settings = new Dictionary<string, string>(variables);
            if (!string.IsNullOrEmpty(CharacterSet))
            {
                // The space keeps tesseract separating words.
                settings["tessedit_char_whitelist"] = CharacterSet + " ";
            }
            if (!string.IsNullOrEmpty(CharacterBlackList))
            {
                settings["tessedit_char_blacklist"] = CharacterBlackList;
            }

            List<OcrWord> words;
            using (Frame region = frame.CopyArea(area.X, area.Y, area.Width, area.Height))
            using (Bitmap bitmap = region.ToArgb())
            {
                words = Tesseract.Recognize(bitmap, string.Join("+", languages), ResourceFolder, frame.DpiX, 6, settings, out stat);
            }
            if (words == null)
            {
                return string.Empty;
            }

            foreach (OcrWord word in words)
            {
                word.Box.Offset(area.Location);
                foreach (OcrCharacter character in word.Characters)
                {
                    character.Box.Offset(area.Location);
                }
            }

            string id = Guid.NewGuid().ToString("N");
            results[id] = words;
            return id;
        }

        private List<OcrWord> Result(string resultId)
        {
            if (resultId != null && results.TryGetValue(resultId, out List<OcrWord> words))
            {
                stat = GdPictureStatus.OK;
                return words;
            }
            stat = GdPictureStatus.InvalidParameter;
            return new List<OcrWord>();
        }

        private OcrCharacter Character(string resultId, int characterIndex)
        {
            OcrCharacter character = Result(resultId).SelectMany(w => w.Characters).ElementAtOrDefault(characterIndex);
            if (character == null)
            {
                stat = GdPictureStatus.InvalidParameter;
                return new OcrCharacter();
            }
            return character;
        }

        public int GetWordCount(string resultId) => Result(resultId).Count;

        public int GetCharacterCount(string resultId) => Result(resultId).Sum(w => w.Characters.Count);

        /// <summary>Index (among all characters of the result) of the word's first character.</summary>
        public int GetWordFirstCharacterIndex(string resultId, int wordIndex) => Result(resultId).Take(wordIndex).Sum(w => w.Characters.Count);

        public int GetWordCharacterCount(string resultId, int wordIndex) => Result(resultId).ElementAtOrDefault(wordIndex)?.Characters.Count ?? 0;

        /// <summary>Spaces between the word and the one before it: 0 for the first word, else 1.</summary>
        public int GetWordSpacesBefore(string resultId, int wordIndex) => wordIndex > 0 && wordIndex < Result(resultId).Count ? 1 : 0;

        public char GetCharacterValue(string resultId, int characterIndex) => Character(resultId, characterIndex).Value;

        public float GetCharacterConfidence(string resultId, int characterIndex) => Character(resultId, characterIndex).Confidence;

        public int GetCharacterLeft(string resultId, int characterIndex) => Character(resultId, characterIndex).Box.Left;

        public int GetCharacterTop(string resultId, int characterIndex) => Character(resultId, characterIndex).Box.Top;

        public int GetCharacterRight(string resultId, int characterIndex) => Character(resultId, characterIndex).Box.Right;

        public int GetCharacterBottom(string resultId, int characterIndex) => Character(resultId, characterIndex).Box.Bottom;

        public GdPictureStatus ReleaseOCRResults()
        {
            results.Clear();
            return stat = GdPictureStatus.OK;
        }

        public void Dispose()
        {
            results.Clear();
        }
    }
}
