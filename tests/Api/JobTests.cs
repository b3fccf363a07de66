using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;
using Xunit;

namespace paperCMD.Tests.Api
{
    public class JobTests
    {
        [Fact]
        public void PipelineReportsEveryPageOfAFileAndEveryPostedImage()
        {
            var api = BehindGate.Api(Pages.Setting());
            var results = new ConcurrentBag<AnalyzeResult>();
            api.AnalyzeItemFinished += (s, e) => results.Add(e.Result);
            var file = ImageStoreTests.Tiff(Path.GetTempFileName(), Pages.Page(300, 400, new Rectangle(100, 0, 19, 76)), Pages.Page(200, 300));

            Assert.True(api.Post(file));
            api.Complete();

            Assert.Equal(new[] { 200, 300 }, results.Select(r => api.Processor().GetWidth(r.ImageId)).OrderBy(w => w));
            // Each read page is charged against the licence counter, which the refusing licence does not allow.
            Assert.All(results, r => Assert.IsType<InvalidLicenseException>(r.Exception));

            // Completing rebuilds the pipeline, so a later batch is taken as well.
            Assert.True(api.Post(api.Processor().Add(Pages.Page(100, 100))));
            api.CompleteAsync().Wait();
            Assert.Equal(3, results.Count);
        }

        [Fact]
        public void PipelineCompletesAndTakesTheNextBatchWhenASubscriberThrows()
        {
            var api = BehindGate.Api(Pages.Setting());
            var results = new ConcurrentBag<AnalyzeResult>();
            api.AnalyzeItemFinished += (s, e) => { results.Add(e.Result); throw new System.InvalidOperationException("subscriber"); };

            Assert.True(api.Post(api.Processor().Add(Pages.Page(100, 100))));
            Assert.True(api.Post(api.Processor().Add(Pages.Page(120, 100))));
            Assert.True(System.Threading.Tasks.Task.Run(() => api.Complete()).Wait(30000));

            Assert.True(api.Post(api.Processor().Add(Pages.Page(140, 100))));
            api.Complete();
            Assert.Equal(3, results.Count);
        }

        [Fact]
        public void EraseMarkerPaintsTheFoundMarkerOutWhenTheSettingRemovesMarkers()
        {
            foreach (var erase in new[] { true, false })
            {
                var api = BehindGate.Api(Pages.Setting(erase));
                var processor = api.Processor();
                var id = processor.Add(Pages.Page(500, 700, new Rectangle(200, 0, 19, 76)));
                var marker = ((IEnumerable<ColoredRectangle>)api.Step("ReadDocumentReferences", id)).Single();

                Assert.Equal(erase ? 1 : 0, api.EraseMarker(id, marker));

                // Stretched to the top edge, the part within the border is painted out too.
                var expected = (erase ? Color.White : Color.Red).ToArgb();
                Assert.Equal(new[] { expected, expected }, new[] { Pages.Pixel(processor, id, 209, 40), Pages.Pixel(processor, id, 209, 5) }.Select(c => c.ToArgb()));
            }
        }

        [Fact]
        public void CalibrationSearchesItsThreeAreasAndSavesColoursThatLoadBack()
        {
            var api = BehindGate.Api(Pages.Setting());
            var found = new List<Color>();
            api.CalibrationColorFound += (s, e) => found.Add(e.Color);

            // Calibration strokes across the page's centre column, in its upper and middle third.
            var colors = api.CalibrateColors(Pages.Page(500, 700, new Rectangle(200, 50, 100, 40), new Rectangle(200, 300, 100, 40)));

            Assert.False(colors.IsFaulted);
            Assert.Equal(3, found.Count);
            // Whether a stroke is taken rests on the hidden angle limits; their stand-in (0) takes none.
            Assert.Empty(colors);
            Assert.IsType<System.ArgumentNullException>(api.CalibrateColors((Bitmap)null).Exception);

            // A found colour is saved as an accelerator file that a setting loads back.
            var file = (string)api.Step("SaveCalibrationColor", Color.FromArgb(200, 30, 40), null);
            var engine = new Setting(new DetectionSetting(), new[] { new MarkerColor(0, file, Color.FromArgb(200, 30, 40)) }).ToPaperCMDSetting();
            Assert.NotEqual(0, engine.ValidColors[0].AccelImageID);
            Assert.True(engine.ValidColors[0].Accel.GetSimilarRGB(200, 30, 40));
            Assert.False(engine.ValidColors[0].Accel.GetSimilarRGB(40, 30, 200));
        }
    }
}
