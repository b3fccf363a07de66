/*
 * Converts between a live filing item and the serializable RetryItem, carrying the document stream
 * as a byte array and the other values one to one; null converts to null in both directions.
 */
using System.IO;
using de.solleNix.paperCMD.IO;

namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// Extension methods to convert between item classes
    /// </summary>
    public static class ItemExtension
    {
        /// <summary>
        /// Converts IFilingItem to serializable type
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static RetryItem Convert(this IFilingItem item)
        {
            if (item == null)
            {
                return null;
            }

            // The stream must be a MemoryStream or the cast throws; ToArray copies its whole
            // contents regardless of position. PageCount and BaseNamingSetting are not carried
            // over.
            return new RetryItem
            { 
                BarcodeResult = item.BarcodeResult,
                BaseName = item.BaseName,
                Content = ((MemoryStream)item.DocumentStream).ToArray(),
                DocumentReferenceOcrResult = item.DocumentReferenceOcrResult,
                FileType = item.FileType,
                FormatSetting = item.FormatSetting,
                FullText = item.FullText,
                ProcessingDate = item.ProcessingDate,
                ProcessingTime = item.ProcessingTime
            };
        }

        /// <summary>
        /// Converts serialized RetryItem to filing item
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public static IFilingItem Convert(this RetryItem item)
        {
            if (item == null)
            {
                return null;
            }

            // Built with the parameterless constructor, so BaseName is copied rather than
            // regenerated, PageCount stays 0 and BaseNamingSetting stays null; the new stream
            // starts at position 0 over the stored bytes.
            var result = new FilingItem
            {
                BarcodeResult = item.BarcodeResult,
                BaseName = item.BaseName,
                DocumentStream = new MemoryStream(item.Content),
                DocumentReferenceOcrResult = item.DocumentReferenceOcrResult,
                FileType = item.FileType,
                FormatSetting = item.FormatSetting,
                FullText = item.FullText,
                ProcessingDate = item.ProcessingDate,
                ProcessingTime = item.ProcessingTime
            };

            return result;
        }
    }
}
