namespace de.solleNix.paperCMD.Common
{
    public static class OCRLanguageToStringConverter
    {
        /// <summary>
        /// The dictionary name OCR expects for the language.
        /// </summary>
        public static string Convert(OCRLanguage language)
        {
            switch (language)
            {
                case OCRLanguage.English:
                    return "eng";
                default:
                    return string.Empty;
            }
        }
    }
}
