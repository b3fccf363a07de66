/*
 * Holds the OCR options for one area: deskew and despeckle, orientation detection with its
 * accuracy, white and black character lists, language, mode, text replacements, a path character
 * replacement and a minimum character confidence.
 */
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IOCRSetting
    {
        int Area { get; set; }
        AssignedFor AssignedFor { get; set; }
        bool DeskewEnabled { get; set; }
        bool DespeckleEnabled { get; set; }
        bool DetectOrientation { get; set; }
        float OrientationDetectionAccuracy { get; set; }
        string WhiteList { get; set; }
        string BlackList { get; set; }
        OCRLanguage OcrLanguage { get; set; }
        OCRMode OcrMode { get; set; }
        OCRTextReplacements OcrTextReplacements { get; set; }
        char IlligalPathCharsReplacement { get; set; }
        float MinOcrCharConfidence { get; set; }
    }
}
