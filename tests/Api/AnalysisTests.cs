using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;
using Xunit;

namespace paperCMD.Tests.Api
{
    public class AnalysisTests
    {
        /// <summary>What InternalAnalyze(int) builds once the page is read and the licence counter is charged.</summary>
        private static AnalyzeResult Analyze(PaperCMDApi api, int id)
        {
            var references = (IEnumerable<ColoredRectangle>)api.Step("ReadDocumentReferences", id);
            var template = (SeparationTemplate)api.Step("CreateSeparationTemplate", id, new SeparationTemplateSetting());
            return new AnalyzeResult(new InterimResult(id, references), api.Processor(), template);
        }

        [Fact]
        public void StrokesNearTheBordersAreFoundSortedAndCropped()
        {
            var api = BehindGate.Api(Pages.Setting());
            var processor = api.Processor();
            // A stroke from the top edge, one from the left edge, one inside the page; 5 mm border = 19 px.
            var id = processor.Add(Pages.Page(500, 700, new Rectangle(200, 0, 19, 76), new Rectangle(0, 300, 60, 20), new Rectangle(150, 300, 80, 20)));

            var result = Analyze(api, id);

            Assert.Null(result.Exception);
            Assert.Equal(3, result.DocumentReferences.Count);
            var top = Assert.Single(result.AreaResults[0].ColoredRectangles);
            Assert.Equal(new Rectangle(200, 19, 19, 57), top.FoundRectangle);
            Assert.Equal(Color.Red.ToArgb(), top.FoundColor.ToArgb());
            Assert.Equal(0, top.FoundColorIndex);
            Assert.Equal(new Rectangle(19, 300, 41, 20), Assert.Single(result.AreaResults[8].ColoredRectangles).FoundRectangle);
            Assert.Equal(new Rectangle(150, 300, 80, 20), Assert.Single(result.AreaResults[10].ColoredRectangles).FoundRectangle);
            Assert.Empty(result.AmbiguousBorderRectangles);

            // The cleaned crop has the marker colour taken out; the OCR crop adds a 25 px white margin.
            Assert.Equal(Color.White.ToArgb(), Pages.Pixel(processor, top.CleanedImageId, 9, 30).ToArgb());
            Assert.Equal(new[] { 69, 107 }, new[] { processor.GetWidth(top.OCRableImageId), processor.GetHeight(top.OCRableImageId) });
        }

        [Fact]
        public void MarkersAreFoundOnAPageSpilledToDisk()
        {
            var api = BehindGate.Api(Pages.Setting());
            int id;
            // Past the limit the store writes the page to disk; its limits in px rest on its resolution.
            ImageCache.SetMaxCachedBitmaps(-1);
            try { id = api.Processor().Add(Pages.Page(500, 700, new Rectangle(200, 0, 19, 76))); }
            finally { ImageCache.SetMaxCachedBitmaps(int.MaxValue); }

            var found = (IEnumerable<ColoredRectangle>)api.Step("ReadDocumentReferences", id);

            Assert.Equal(new Rectangle(200, 19, 19, 57), Assert.Single(found).FoundRectangle);
        }

        [Fact]
        public void OnlyStrokesWithinTheSettingsLimitsAreMarkers()
        {
            var api = BehindGate.Api(Pages.Setting());
            var processor = api.Processor();
            var page = Pages.Page(600, 700,
                new Rectangle(100, 100, 19, 76),    // a marker
                new Rectangle(200, 100, 19, 8),     // shorter than 3 mm
                new Rectangle(300, 100, 57, 100),   // thicker than 11 mm
                new Rectangle(400, 100, 30, 30));   // square: below the aspect ratio
            using (var g = Graphics.FromImage(page))
            {
                g.FillRectangle(Brushes.Gray, 100, 300, 19, 76);                   // no marker colour
                g.DrawRectangle(new Pen(Color.Red, 3), 200, 300, 30, 76);          // a frame: below the fill ratio
            }
            var id = processor.Add(page);
            var command = new PaperCOMMAND(processor, id, Pages.Setting(), 5);

            var found = command.SearchForVerticalMarkers().Concat(command.SearchForHorizontalMarkers());

            Assert.Equal(new Rectangle(100, 100, 19, 76), Assert.Single(found).FoundRectangle);
        }

        [Fact]
        public void LoggingLeavesTheSearchAndThePageAsTheyAre()
        {
            var processor = new InternalImageProcessor();
            var id = processor.Add(Pages.Page(200, 200, new Rectangle(60, 60, 19, 76)));
            var command = new PaperCOMMAND(processor, id, Pages.Setting(writeLog: true), 5);

            var found = command.SearchForVerticalMarkers().Concat(command.SearchForHorizontalMarkers());

            Assert.Equal(new Rectangle(60, 60, 19, 76), Assert.Single(found).FoundRectangle);
            var painted = Enumerable.Range(0, 200 * 200).Count(i => Pages.Pixel(processor, id, i % 200, i / 200).ToArgb() != Color.White.ToArgb());
            Assert.Equal(19 * 76, painted);
        }

        [Fact]
        public void TemplateSortsRectanglesIntoAreasAndSetsAmbiguousOnesApart()
        {
            var processor = new InternalImageProcessor();
            var id = processor.Add(Pages.Page(500, 700));
            var rectangles = new[]
            {
                new Rectangle(440, 300, 41, 20),   // reaches the right border: right area 3
                new Rectangle(240, 19, 20, 57),    // across the two top areas: ambiguous
                new Rectangle(100, 19, 60, 20),    // lies along the top border: no border marker, kept as a reference
            }.Select(r => new ColoredRectangle(r, Color.Red, 0)).ToList();
            var template = new SeparationTemplate(new SeparationTemplateSetting(), 500, 700, 96);

            var result = new AnalyzeResult(new InterimResult(id, rectangles), processor, template);

            Assert.Same(rectangles[0], Assert.Single(result.AreaResults[3].ColoredRectangles));
            Assert.Same(rectangles[1], Assert.Single(result.AmbiguousBorderRectangles));
            Assert.Same(rectangles[2], Assert.Single(result.AreaResults[10].ColoredRectangles));
            Assert.Equal(new[] { rectangles[2], rectangles[0] }, result.DocumentReferences);
        }

        [Fact]
        public void AnalyzeReturnsErrorsAsResultsAndChargesTheLicenceCounter()
        {
            var api = BehindGate.Api(Pages.Setting());

            Assert.IsType<System.ArgumentNullException>(api.Analyze(null).Exception);
            Assert.IsType<System.ArgumentException>(api.Analyze(new Bitmap(50, 50, PixelFormat.Format16bppRgb565)).Exception);
            // A readable page is charged against the licence counter, which the refusing licence does not allow.
            var refused = api.AnalyzeAsync(Pages.Page(500, 700, new Rectangle(200, 0, 19, 76))).Result;
            Assert.IsType<InvalidLicenseException>(refused.Exception);
            Assert.Empty(refused.DocumentReferences);
        }
    }
}
