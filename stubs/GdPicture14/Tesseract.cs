// Stand-in part of GdPicture14 (the commercial imaging library is not served by any registry):
// OCR handed on to Debian's `tesseract` command (package tesseract-ocr), read back from its hOCR
// output with the boxes and confidences of words and characters.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace GdPicture14
{
    internal sealed class OcrCharacter
    {
        public char Value;
        public Rectangle Box;
        public float Confidence;
    }

    internal sealed class OcrWord
    {
        public int Line;
        public Rectangle Box;
        public float Confidence;
        public readonly List<OcrCharacter> Characters = new List<OcrCharacter>();
        public string Text => new string(Characters.Select(c => c.Value).ToArray());
    }

    internal static class Tesseract
    {
        private static readonly Regex hocr = new Regex(
            "class='ocr_line'|class='ocr_header'|class='ocr_caption'|class='ocr_textfloat'"
            + "|class='ocrx_word'[^>]*title='bbox (?<wb>\\d+ \\d+ \\d+ \\d+); x_wconf (?<wc>[\\d.]+)'"
            + "|class='ocrx_cinfo' title='x_bboxes (?<cb>\\d+ \\d+ \\d+ \\d+); x_conf (?<cc>[\\d.]+)'>(?<ct>.*?)</span>",
            RegexOptions.Compiled);

        /// <summary>
        /// Languages as tesseract names them ("eng+deu"): tesseract codes are kept, the language name
        /// English (003's only language) is turned into its code, and nothing at all means English.
        /// </summary>
        public static string Languages(string languages)
        {
            string[] parts = (languages ?? string.Empty).Split(new[] { '+', ',', ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Equals("English", StringComparison.OrdinalIgnoreCase) ? "eng" : p.ToLowerInvariant())
                .Distinct().ToArray();
            return parts.Length == 0 ? "eng" : string.Join("+", parts);
        }

        /// <summary>Runs tesseract on the bitmap; the words found, or null with the reason in the status.</summary>
        public static List<OcrWord> Recognize(Bitmap bitmap, string languages, string resourceFolder, float dpi, int pageSegmentation, IEnumerable<KeyValuePair<string, string>> variables, out GdPictureStatus status)
        {
            string folder = Path.Combine(Path.GetTempPath(), "gdp-ocr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string input = Path.Combine(folder, "page.png");
                bitmap.Save(input, ImageFormat.Png);
                string langs = Languages(languages);
                var arguments = new StringBuilder();
                arguments.Append(Quote(input)).Append(' ').Append(Quote(Path.Combine(folder, "out")));
                arguments.Append(" -l ").Append(Quote(langs)).Append(" --psm ").Append(pageSegmentation);
                if (dpi > 0)
                {
                    arguments.Append(" --dpi ").Append(((int)Math.Round(dpi)).ToString(CultureInfo.InvariantCulture));
                }
                if (!string.IsNullOrEmpty(resourceFolder) && langs.Split('+').All(l => File.Exists(Path.Combine(resourceFolder, l + ".traineddata"))))
                {
                    arguments.Append(" --tessdata-dir ").Append(Quote(resourceFolder));
                }
                arguments.Append(" -c hocr_char_boxes=1");
                foreach (var variable in variables ?? Enumerable.Empty<KeyValuePair<string, string>>())
                {
                    arguments.Append(" -c ").Append(Quote(variable.Key + "=" + variable.Value));
                }
                arguments.Append(" hocr");

                var start = new ProcessStartInfo("tesseract", arguments.ToString())
                {
                    UseShellExecute = false,
                    RedirectStandardError = true,
                    RedirectStandardOutput = true,
                    CreateNoWindow = true,
                };
                using (Process process = Process.Start(start))
                {
                    process.StandardOutput.ReadToEndAsync();
                    process.StandardError.ReadToEnd();
                    process.WaitForExit();
                    string output = Path.Combine(folder, "out.hocr");
                    if (process.ExitCode != 0 || !File.Exists(output))
                    {
                        status = GdPictureStatus.GenericError;
                        return null;
                    }

                    status = GdPictureStatus.OK;
                    return Parse(File.ReadAllText(output, Encoding.UTF8));
                }
            }
            catch (Exception)
            {
                status = GdPictureStatus.GenericError;
                return null;
            }
            finally
            {
                try
                {
                    Directory.Delete(folder, true);
                }
                catch (IOException)
                {
                }
            }
        }

        private static List<OcrWord> Parse(string text)
        {
            var words = new List<OcrWord>();
            int line = -1;
            OcrWord word = null;
            foreach (Match match in hocr.Matches(text))
            {
                if (match.Groups["wb"].Success)
                {
                    word = new OcrWord { Line = Math.Max(line, 0), Box = Box(match.Groups["wb"].Value), Confidence = Number(match.Groups["wc"].Value) };
                    words.Add(word);
                }
                else if (match.Groups["cb"].Success)
                {
                    if (word == null)
                    {
                        continue;
                    }
                    foreach (char c in WebUtility.HtmlDecode(match.Groups["ct"].Value))
                    {
                        word.Characters.Add(new OcrCharacter { Value = c, Box = Box(match.Groups["cb"].Value), Confidence = Number(match.Groups["cc"].Value) });
                    }
                }
                else
                {
                    line++;
                    word = null;
                }
            }
            words.RemoveAll(w => w.Characters.Count == 0);
            return words;
        }

        private static Rectangle Box(string value)
        {
            int[] n = value.Split(' ').Select(int.Parse).ToArray();
            return Rectangle.FromLTRB(n[0], n[1], n[2], n[3]);
        }

        private static float Number(string value) => float.Parse(value, CultureInfo.InvariantCulture);

        private static string Quote(string value) => "\"" + value.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
    }
}
