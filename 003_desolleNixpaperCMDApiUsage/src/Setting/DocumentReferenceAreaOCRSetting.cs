/*
 * Holds OCR options for one area, with AssignedFor defaulting to BaseNamingPart, the area at -1
 * and a new OCRSetting. The copy constructor builds its own OCRSetting from the source instead of
 * reusing the source's object.
 */
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class DocumentReferenceAreaOCRSetting : IDocumentReferenceAreaOCRSetting
    {
        #region Private Fields

        private AssignedFor assignedFor = AssignedFor.BaseNamingPart;

        private int area = -1;

        private IOCRSetting ocrSetting = new OCRSetting();
        #endregion Private Fields

        #region Public Properties

        public AssignedFor AssignedFor { get => assignedFor; set => assignedFor = value; }

        public int Area { get => area; set => area = value; }

        public IOCRSetting OcrSetting { get => ocrSetting; set => ocrSetting = value; }

        #endregion Public Properties

        #region Public Constructors

        public DocumentReferenceAreaOCRSetting()
        {
        }

        public DocumentReferenceAreaOCRSetting(IDocumentReferenceAreaOCRSetting copy)
        {
            // Unlike the other copy constructors, this one has no null guard, so the source must
            // not be null.
            AssignedFor = copy.AssignedFor;
            Area = copy.Area;
            // A new OCRSetting is created, so this setting and the source do not share the
            // OCRSetting object.
            OcrSetting = new OCRSetting(copy.OcrSetting);
        }

        #endregion Public Constructors
    }
}
