using de.solleNix.paperCMD.Api.Usage;
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// What a filing does with a document before it is written: OCR, top-down processing, signing.
    /// </summary>
    public class FilingSetting
    {
        public bool NeedsOcr { get; set; }

        public bool NeedsTopDown { get; set; }

        public bool NeedsSigning { get; set; }

        public OCRLanguage OCRLanguage { get; set; }

        public SigningSetting SigningSetting { get; set; } = new SigningSetting();

        public TopDownSettingX TopDownSetting { get; set; } = new TopDownSettingX();
    }
}
