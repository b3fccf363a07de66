using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Api.Usage;
using de.solleNix.paperCMD.Api.Usage.Setting;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using GdPicture14;
using Xunit;
using static paperCMD.Tests.Usage.UsagePages;

namespace paperCMD.Tests.Usage
{
    /// <summary>
    /// Behind the licence check: documents read, built, OCR'd, signed and filed by the document chain.
    /// </summary>
    public class DocumentFilingTests
    {
        readonly GdPictureImaging gdp = new GdPictureImaging();
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        ResultProcessor Processor(ImageProcessor processor, params Filing[] filings)
        {
            var byMarker = new AreaToSplitterIndexToFilings { Area = MarkerArea, ColorToFilings = { SplitterIndex = AssignedFor.NewDocument } };
            byMarker.ColorToFilings.Filings.AddRange(filings);
            var naming = new BaseNamingSetting
            {
                Area = MarkerArea,
                DateFormat = "yyyyMMdd",
                BaseNamingParts = new List<IBaseNamingPart>
                {
                    new BaseNamingPart(TextReplacements.Date, "{date}"), new BaseNamingPart(TextReplacements.None, "_"),
                    new BaseNamingPart(TextReplacements.DocumentReference, "{ref}"), new BaseNamingPart(TextReplacements.None, "_"),
                    new BaseNamingPart(TextReplacements.Barcode, "{bc}"), new BaseNamingPart(TextReplacements.Page_count, "{n}")
                }
            };
            var setting = new ProcessingSetting(null, new List<IDocumentReferenceAreaOCRSetting>(), filings[0], filings[0], new[] { byMarker }, new[] { naming },
                new[] { new BCRSetting { Area = MarkerArea, BarcodeType = BarcodeReaderType.Code128 } }, null, new SeparationTemplateSetting(), false);
            return new ResultProcessor(setting, new Setting(), gdp, processor, Path.Combine(folder, "retry"), Path.Combine(folder, "local"), "test");
        }

        [Fact]
        public void FilesADocumentAsPdfAndTiffWithTextNameAndRetry()
        {
            var processor = new ImageProcessor(gdp, folder);
            Filing pdf = new Filing("pdf", FileType.Pdf) { FilingSetting = { NeedsOcr = true, OCRLanguage = OCRLanguage.English } };
            Filing tiff = new Filing("tiff"), refused = new Filing("refused") { Refuses = true };
            var resultProcessor = Processor(processor, tiff, pdf, refused);
            Directory.CreateDirectory(Path.Combine(folder, "retry"));
            foreach (var page in new[] { Page(marker: true, barcode: "DOC-7", reference: "4711", text: "Invoice"), Page(text: "Second page") })
                Assert.True(resultProcessor.Post(Analyze(processor, page)));
            resultProcessor.Complete();

            var name = $"{DateTime.Now:yyyyMMdd}_4711_DOC-72";
            Assert.Equal(new[] { name }, pdf.Items.Select(i => i.BaseName));
            Assert.Equal(FileType.Pdf, pdf.Items[0].FileType);
            Assert.Equal("%PDF", System.Text.Encoding.ASCII.GetString(pdf.Files[0], 0, 4));
            Assert.Contains("Invoice", pdf.Items[0].FullText);
            Assert.Contains("Second", pdf.Items[0].FullText);
            using (var image = Image.FromStream(new MemoryStream(tiff.Files.Single())))
                Assert.Equal(2, image.GetFrameCount(FrameDimension.Page));
            Assert.Equal(name, tiff.Items[0].BaseName);

            var retried = Directory.GetFiles(Path.Combine(folder, "retry"), "*.xml");
            Assert.Contains(name, File.ReadAllText(retried.Single()));
            var item = tiff.Items[0].Convert();
            item.Destination = tiff;
            Assert.True(resultProcessor.Retry(item));
            Assert.Equal(tiff.Files[0], tiff.Files[1]);
        }
    }
}
