using System.Collections.Generic;
using NLog;
using de.solleNix.paperCMD.IO;

namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// Comparer for filings The <c>Object.Equals</c> method compares the OCR-Language setting
    /// </summary>
    public class FilingOcrEqualityComparer : IEqualityComparer<IFiling>
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Compares the OCR-Language setting
        /// </summary>
        /// <param name="x">one filing</param>
        /// <param name="y">another filing</param>
        /// <returns>
        /// true if the OCR languages are the same; otherwise, false.
        /// </returns>
        public bool Equals(IFiling x, IFiling y)
        {
            if (x == null && y == null)
            {
                return true;
            }

            if (x == null || y == null)
            {
                return false;
            }

            // Two filings count as equal when they share an OCR language, so filings can be
            // grouped by the OCR engine setup they need.
            return x.FilingSetting.OCRLanguage == y.FilingSetting.OCRLanguage;
        }

        /// <summary>
        /// Gets the hash code of the OCR-Language setting
        /// </summary>
        /// <param name="obj">filing which is hashed</param>
        /// <returns>hash code for the OCR-Language setting</returns>
        public int GetHashCode(IFiling obj)
        {
            // Throws if the filing or its setting is null, even though Equals accepts null
            // filings.
            return obj.FilingSetting.OCRLanguage.GetHashCode();
        }
    }
}
