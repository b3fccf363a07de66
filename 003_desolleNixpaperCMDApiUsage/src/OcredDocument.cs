using de.solleNix.paperCMD.Common;
using GdPicture14;
using System;
namespace de.solleNix.paperCMD.Api.Usage
{
    /// <summary>
    /// Pairs a PDF with the OCR language used for it. The PDF passed in replaces the default
    /// instance, which is released, and the object takes ownership of it.
    /// </summary>
    public class OcredDocument : IDisposable
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public OCRLanguage OCRLanguage { get; private set; }
        public GdPicturePDF Pdf { get; private set; } = new GdPicturePDF();

        /// <summary>
        /// New instance of an OCRDocument
        /// </summary>
        /// <param name="language">The language which was used to OCR the pdf</param>
        /// <param name="pdf">A pdf which has been OCR-ed by gdp with the language.</param>
        public OcredDocument(OCRLanguage language, GdPicturePDF pdf)
        {
            OCRLanguage = language;
            Pdf.Dispose();
            Pdf = pdf;
        }

        #region IDisposable Support

        private bool disposedValue = false; // Ermittelt, ob Dispose bereits aufgerufen wurde.

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The PDF is closed and disposed only on an explicit Dispose, then set to null, so
                // Pdf must not be used afterwards.
                if (disposing)
                {
                    Pdf.CloseDocument();
                    Pdf.Dispose();
                    Pdf = null;
                }

                disposedValue = true;
            }
        }

        ~OcredDocument()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) weiter oben ein.
            Dispose(false);
        }

        // Dieser Code wird hinzugefügt, um das verworfene Muster richtig zu implementieren.
        public void Dispose()
        {
            // Ändern Sie diesen Code nicht. Fügen Sie Bereinigungscode in Dispose(bool disposing) weiter oben ein.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion IDisposable Support
    }
}
