/*
 * Pairs one area and what it is assigned for with the OCR settings used to read it.
 */
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IDocumentReferenceAreaOCRSetting
    {
        AssignedFor AssignedFor { get; set; }
        int Area { get; set; }
        IOCRSetting OcrSetting { get; set; }
    }
}
