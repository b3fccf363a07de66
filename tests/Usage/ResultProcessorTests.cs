/*
 * Exercises page splitting, filing and validation. UsagePages draws the pages, ImageProcessor
 * analyses them, and they are posted to a ResultProcessor. Documents turns that processor's
 * NewDocument and NewPage events into a list of documents with their pages. Settings builds the
 * common ProcessingSetting, which reads Code128 only in the marker area's middle band and names
 * files from barcode and reference. Further tests check barcode reading per area, how validators
 * link their rules, the copy constructors of settings, the resolution of raw pixels and repeated
 * disposal of an OCR engine.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Api.Usage;
using de.solleNix.paperCMD.Api.Usage.Setting;
using de.solleNix.paperCMD.Api.Usage.Validation;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using GdPicture14;
using Xunit;
using static paperCMD.Tests.Usage.UsagePages;

namespace paperCMD.Tests.Usage
{
    /// <summary>
    /// Behind the licence check: pages made here are analysed as PaperCMDApi does after the check,
    /// with 003's ImageProcessor over GdPicture imaging, and posted to a ResultProcessor.
    /// </summary>
    public class ResultProcessorTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so imaging, processor and folder are never shared
        /// between tests.
        /// </summary>
        readonly GdPictureImaging gdp = new GdPictureImaging();
        readonly ImageProcessor processor;
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());

        public ResultProcessorTests()
        {
            processor = new ImageProcessor(gdp, folder);
        }

        static AreaToSplitterIndexToFilings AreaFiling(int area, AssignedFor index, Filing filing)
        {
            // One area, one splitter index and one filing; Filings later relies on exactly one
            // filing per document.
            var a = new AreaToSplitterIndexToFilings { Area = area, ColorToFilings = { SplitterIndex = index } };
            a.ColorToFilings.Filings.Add(filing);
            return a;
        }

        /// <summary>
        /// The regex rule comes first, followed by any further rules.
        /// </summary>
        static BarcodeValidationSetting Regex(string pattern, params IValidationSetting[] more) => new BarcodeValidationSetting
        {
            ValidatorSettings = new[] { (IValidationSetting)new BCRegexValidationSetting { RegexPattern = pattern } }.Concat(more).ToList()
        };

        ProcessingSetting Settings(Filing rest, bool eachPage, ResultValidationSetting validation, params AreaToSplitterIndexToFilings[] areaFilings)
        {
            var naming = new BaseNamingSetting
            {
                Area = MarkerArea,
                BaseNamingParts = new List<IBaseNamingPart> { new BaseNamingPart(TextReplacements.Barcode, "BC"), new BaseNamingPart(TextReplacements.DocumentReference, "REF") }
            };
            // A second naming setting on area -1 with the fixed text "scan".
            var unrecognized = new BaseNamingSetting { Area = -1, BaseNamingParts = new List<IBaseNamingPart> { new BaseNamingPart(TextReplacements.None, "scan") } };
            // rest fills both single-filing positions, and validation.Settings is passed as the
            // list of rule settings. SearchArea (0, 0.3, 1, 0.4) spans the full width from 30% to
            // 70% of the height.
            return new ProcessingSetting(new List<ResultValidationSetting> { validation }, new List<IDocumentReferenceAreaOCRSetting>(), rest, rest, areaFilings,
                new[] { naming, unrecognized }, new[] { new BCRSetting { Area = MarkerArea, BarcodeType = BarcodeReaderType.Code128, SearchArea = new RectangleF(0, 0.3f, 1, 0.4f) } },
                validation.Settings, new SeparationTemplateSetting(), eachPage);
        }

        /// <summary>The documents, each with its pages, as the processor's events give them.</summary>
        static List<List<MyPageResult>> Documents(ResultProcessor resultProcessor, Action<NewDocumentEventArgs> onNewDocument = null)
        {
            var documents = new List<List<MyPageResult>>();
            // NewPage appends to the last document, so it relies on NewDocument having fired
            // first.
            resultProcessor.NewDocument += (s, e) => { documents.Add(new List<MyPageResult> { e.PageResult }); onNewDocument?.Invoke(e); };
            resultProcessor.NewPage += (s, e) => documents.Last().Add(e.PageResult);
            return documents;
        }

        /// <summary>
        /// Each document becomes its page numbers joined by spaces, for example "1 2".
        /// </summary>
        static string[] Pages(List<List<MyPageResult>> documents) => documents.Select(d => string.Join(" ", d.Select(p => p.PageNumber))).ToArray();

        /// <summary>
        /// A document's filing is read from its first page.
        /// </summary>
        static string[] Filings(List<List<MyPageResult>> documents) => documents.Select(d => d[0].AssignedSplitterIndexToFilings.Filings.Single().FilingName).ToArray();

        [Fact]
        public void SplitsFivePagesIntoDocumentsByColourAndBarcode()
        {
            Filing marked = new Filing("marked"), coded = new Filing("coded"), failed = new Filing("failed"), rest = new Filing("rest");
            var validation = new ResultValidationSetting(MarkerArea) { Settings = { Regex(@"^DOC-\d+$") }, FailureFiling = failed };
            // EraseMarker asks the processor to remove the colour marker, which the handler below
            // checks.
            var resultProcessor = new ResultProcessor(Settings(rest, false, validation, AreaFiling(MarkerArea, AssignedFor.NewDocument, marked), AreaFiling(MarkerArea, AssignedFor.BarcodeType, coded)),
                new Setting { EraseMarker = true }, gdp, processor, Path.Combine(folder, "retry"), Path.Combine(folder, "local"), "test");
            bool erased = false;
            var documents = Documents(resultProcessor, e =>
            {
                // A green channel above 200 at Marker plus (38, 10) on the colour-split first page
                // means the marker colour is gone.
                using (var image = gdp.GetBitmapFromGdPictureImage(e.PageResult.AnalyzeResult.ImageId))
                    erased |= e.PageResult.PageNumber == 1 && e.PageResult.IsSplittedByColor && image.GetPixel(Marker.X + 38, Marker.Y + 10).G > 200;
            });

            // Two batches: the second begins with an unmarked page, which starts a document too.
            foreach (var page in new[] { Page(marker: true, barcode: "DOC-1"), Page(), Page(marker: true) })
                Assert.True(resultProcessor.Post(Analyze(processor, page)));
            // Ends the first batch, and page numbers start again at 1 for the next posts.
            resultProcessor.CompleteSplittingDataFlow();
            foreach (var page in new[] { Page(), Page(barcode: "DOC-4711") })
                Assert.True(resultProcessor.Post(Analyze(processor, page)));
            resultProcessor.Complete();

            // Colour wins over the barcode on page 1; page 3 fails its area's barcode rule.
            Assert.Equal(new[] { "1 2", "3", "1", "2" }, Pages(documents));
            // Walk through the pages. Page 1, marked with DOC-1, opens "marked" and takes page 2.
            // Page 3 goes to "failed". The unmarked page 1 of batch two goes to "rest". Page 2's
            // DOC-4711 opens "coded".
            Assert.Equal(new[] { "marked", "failed", "rest", "coded" }, Filings(documents));
            Assert.True(erased);
            Assert.False(documents[0][0].IsSplittedByBarcode);
            Assert.True(documents[3][0].IsSplittedByBarcode);
            Assert.Equal("DOC-1", documents[0][0].ValidationResult.BarcodeValue);
            Assert.False(documents[1][0].ValidationResult.IsBarcodeValid);
            Assert.Equal("DOC-4711", documents[3][0].BarcodeResult.ValidBarcodeRectanglesInArea(MarkerArea).Single().Value);

            // Each document reaches its filing once, with its pages, named from the barcode.
            Assert.Equal(new[] { 2 }, marked.Items.Select(i => i.PageCount));
            Assert.Equal(new[] { 1 }, failed.Items.Select(i => i.PageCount));
            Assert.Equal(new[] { 1 }, rest.Items.Select(i => i.PageCount));
            Assert.Equal(new[] { "DOC-4711" }, coded.Items.Select(i => i.BaseName));
        }

        [Fact]
        public void SplitsEachPageWhereNoBarcodeSplitsIt()
        {
            Filing coded = new Filing("coded"), each = new Filing("each"), rest = new Filing("rest");
            // eachPage is true, and there is an EachPage area.
            var resultProcessor = new ResultProcessor(Settings(rest, true, new ResultValidationSetting(MarkerArea), AreaFiling(MarkerArea, AssignedFor.BarcodeType, coded), AreaFiling(MarkerArea, AssignedFor.EachPage, each)),
                new Setting(), gdp, processor, folder, folder, "test");
            var documents = Documents(resultProcessor);
            foreach (var page in new[] { Page(barcode: "DOC-1"), Page(), Page(marker: true) })
                Assert.True(resultProcessor.Post(Analyze(processor, page)));
            resultProcessor.Complete();

            // Page 1's barcode opens coded, and pages 2 and 3 each form their own document, the
            // marked one included.
            Assert.Equal(new[] { "1", "2", "3" }, Pages(documents));
            Assert.Equal(new[] { "coded", "each", "each" }, Filings(documents));
            // Three pages give three filed items.
            Assert.Equal(3, coded.Items.Count + each.Items.Count);
        }

        [Fact]
        public void AFailingPageGoesToTheAreasFailureFilingWhereItsRuleHasNone()
        {
            Filing marked = new Filing("marked"), failed = new Filing("failed"), rest = new Filing("rest");
            // This validation has no FailureFiling of its own, so a failing page uses the area's
            // ResultValidationFailure filing.
            var resultProcessor = new ResultProcessor(Settings(rest, false, new ResultValidationSetting(MarkerArea) { Settings = { Regex(@"^DOC-\d+$") } },
                AreaFiling(MarkerArea, AssignedFor.NewDocument, marked), AreaFiling(MarkerArea, AssignedFor.ResultValidationFailure, failed)),
                new Setting(), gdp, processor, folder, folder, "test");
            Assert.True(resultProcessor.Post(Analyze(processor, Page(marker: true))));

            // Runs on a task with a 60 s limit, so a hang fails the test instead of blocking it.
            Assert.True(System.Threading.Tasks.Task.Run(() => resultProcessor.Complete()).Wait(60000));
            Assert.Equal(new[] { 1 }, failed.Items.Select(i => i.PageCount));
            // The marked page fails its rule, so the marked filing receives nothing.
            Assert.Empty(marked.Items);
        }

        [Fact]
        public void ReadsBarcodesPerAreaAndKeepsThoseTheAreaAccepts()
        {
            // Drawn in the middle band, like the pages above.
            int id = processor.Add(Page(barcode: "DOC-42"));
            var top = new BCRSetting { Area = 0, BarcodeType = BarcodeReaderType.Code128, SearchArea = new RectangleF(0, 0, 1, 0.3f) };
            var middle = new BCRSetting { Area = 1, BarcodeType = BarcodeReaderType.Code128, SearchArea = new RectangleF(0, 0.3f, 1, 0.4f) };
            // Copies the middle setting, so it reads the same band but under area 2.
            var strict = new BCRSetting(middle) { Area = 2 };

            var found = processor.Read(id, new List<BCRSetting> { top, middle, strict }).ToList();
            // The top band finds nothing, while middle and strict both find the barcode.
            Assert.Equal(new[] { 1, 2 }, found.Select(b => b.Area));
            Assert.All(found, b => Assert.Equal("DOC-42", b.Value));

            // Only area 2 gets a validator, and DOC-42 fails it.
            var result = new BarcodeResult(found, new Dictionary<int, IValidator> { { 2, new BarcodeValidator(Regex("^X")) } }, new List<BCRSetting> { top, middle, strict });
            Assert.True(result.IsValidBarcodeInArea(1));
            Assert.False(result.IsValidBarcodeInArea(2));
            // MaxArea is the highest area read, and IsValid holds even though area 2's barcode is
            // rejected.
            Assert.Equal(2, result.MaxArea);
            Assert.True(result.IsValid);
        }

        /// <summary>
        /// Every barcode gets a 40 by 10 rectangle, which the geometry rules measure.
        /// </summary>
        static RecognitionResult Barcodes(params string[] values) => new RecognitionResult
        {
            BarcodeRectangles = values.Select(v => new BarcodeRectangle(v, 0, new Rectangle(0, 0, 40, 10))).ToList()
        };

        [Fact]
        public void BarcodeRulesLinkByAndOrAndKeepTheirLimits()
        {
            // Width 43 with tolerance 3 allows 40 to 46, so 40 passes; the height must be exactly
            // 10.
            var geometry = new BCGeometryValidationSetting { RecognitionValidator = RecognitionValidatorType.Geometry, Width = 43, WidthTolerance = 3, Height = 10, HeightTolerance = 0 };
            var and = Regex("^A", geometry);
            and.ValidationLinkType = ValidationLinkType.AND;
            var or = Regex("^A", new BCRegexValidationSetting { RegexPattern = "^B" });
            or.ValidationLinkType = ValidationLinkType.OR;

            var result = new ValidationResult();
            // Under AND, B1 fails ^A while A1 passes both rules, so A1 becomes the barcode value.
            Assert.True(new BarcodeValidator(and).Validate(Barcodes("B1", "A1"), result));
            Assert.Equal("A1", result.BarcodeValue);
            // Tolerance 2 allows only 41 to 45, so width 40 now fails.
            geometry.WidthTolerance = 2;
            Assert.False(new BarcodeValidator(and).Validate(Barcodes("A1"), new ValidationResult()));
            Assert.True(new BarcodeValidator(or).Validate(Barcodes("B2"), new ValidationResult()));
            Assert.False(new BarcodeValidator(or).Validate(Barcodes("C3"), new ValidationResult()));
            // An empty barcode list fails even a rule that matches anything.
            Assert.False(new BarcodeValidator(Regex(".")).Validate(Barcodes(), new ValidationResult()));
            // A single rule decides alone under either link type.
            var single = Regex("^A");
            single.ValidationLinkType = ValidationLinkType.OR;
            Assert.False(new BarcodeValidator(single).Validate(Barcodes("B1"), new ValidationResult()));
            single.ValidationLinkType = ValidationLinkType.AND;
            Assert.True(new BarcodeValidator(single).Validate(Barcodes("A1"), new ValidationResult()));
        }

        [Fact]
        public void ResultValidationLinksItsRulesAndBindsStoredSettings()
        {
            var failure = new Filing("failure");
            var barcode = Regex("^A");
            var reference = new DRValidationSetting { ValidatorSettings = { new DRRegexValidationSetting { RegexPattern = @"^\d+$" } } };
            // The stored result names its rules only by identifier and its failure filing only by
            // name, and one link type joins the two rules.
            var stored = new ResultValidationSetting(3) { SettingIdentifiers = { barcode.Identifier, reference.Identifier }, LinkTypes = { ValidationLinkType.OR }, ValidationFailureFilingName = "failure" };
            var processingSetting = new ProcessingSetting(new List<ResultValidationSetting> { stored }, new List<IDocumentReferenceAreaOCRSetting>(),
                failure, failure, new AreaToSplitterIndexToFilings[0], null, null, new IRecognitionResultValidationSetting[] { barcode, reference }, null, false);
            // Binds the filing name "failure" to the filing object, which Assert.Same checks
            // below.
            processingSetting.ApplyFilings(new List<IFiling> { failure });

            var or = new RecognitionResultValidator(stored, null);
            Assert.Same(failure, or.FailureFiling);
            var ocr = new List<OCRResult> { new OCRResult(null, "4711") };
            // Under OR, B fails ^A but the reference 4711 matches ^\d+$, so the result is valid.
            Assert.True(or.Validate(new RecognitionResult { BarcodeRectangles = Barcodes("B").BarcodeRectangles, OCRResults = ocr }, new ValidationResult()));
            stored.LinkTypes[0] = ValidationLinkType.AND;
            Assert.False(new RecognitionResultValidator(stored, null).Validate(new RecognitionResult { BarcodeRectangles = Barcodes("B").BarcodeRectangles, OCRResults = ocr }, new ValidationResult()));
            // Under AND both must pass, as barcode A and reference 4711 do.
            Assert.True(new RecognitionResultValidator(stored, null).Validate(new RecognitionResult { BarcodeRectangles = Barcodes("A").BarcodeRectangles, OCRResults = ocr }, new ValidationResult()));
            // A reference rule made with only its pattern checks it.
            Assert.False(new RecognitionResultValidator(stored, null).Validate(new RecognitionResult { BarcodeRectangles = Barcodes("A").BarcodeRectangles, OCRResults = { new OCRResult(null, "ABCD") } }, new ValidationResult()));
            // A single rule decides alone under either link type, in the result and in the reference rule.
            reference.ValidationLinkType = ValidationLinkType.OR;
            // Here the settings are given directly, with the filing object rather than a name.
            var alone = new ResultValidationSetting(3) { Settings = { reference }, LinkTypes = { ValidationLinkType.OR }, FailureFiling = failure };
            Assert.False(new RecognitionResultValidator(alone, null).Validate(new RecognitionResult { OCRResults = { new OCRResult(null, "ABCD") } }, new ValidationResult()));
            reference.ValidationLinkType = alone.LinkTypes[0] = ValidationLinkType.AND;
            Assert.True(new RecognitionResultValidator(alone, null).Validate(new RecognitionResult { OCRResults = ocr }, new ValidationResult()));
        }

        [Fact]
        public void CopiedSettingsKeepWhatTheOriginalHolds()
        {
            // The copy constructors are checked field by field: identifiers, AssignedFor, the KI
            // request identifier and name, a null server, and the server's API key.
            var result = new ResultValidationSetting(3) { SettingIdentifiers = { Guid.NewGuid() } };
            Assert.Equal(result.SettingIdentifiers, new ResultValidationSetting(result).SettingIdentifiers);
            var reference = new DocumentReferenceValidationSetting { AssignedFor = AssignedFor.NewDocument };
            Assert.Equal(AssignedFor.NewDocument, new DocumentReferenceValidationSetting(reference).AssignedFor);

            var request = new KIRequestSetting(3) { Name = "invoice" };
            var copy = new KIRequestSetting(request);
            Assert.Equal(new object[] { request.Identifier, "invoice", null }, new object[] { copy.Identifier, copy.Name, copy.KiServerSetting });
            request.KiServerSetting = new KIServerSetting { Server = "http://127.0.0.1", APIKey = "sk-test" };
            Assert.Equal("sk-test", new KIRequestSetting(request).KiServerSetting.APIKey);
        }

        [Fact]
        public void RawPixelsKeepTheResolutionTheyAreGiven()
        {
            // 4 by 2 pixels at 24 bits take 3 bytes each, 24 bytes in all. The 150 comes back as
            // the vertical resolution and the 200 as the horizontal one.
            int id = processor.Add(new byte[4 * 2 * 3], new Size(4, 2), 24, 150, 200);
            Assert.Equal(new[] { 200f, 150f }, new[] { gdp.GetHorizontalResolution(id), gdp.GetVerticalResolution(id) });
        }

        [Fact]
        public void AnOcrEngineThatNeverRanIsDisposedTwiceWithoutFailing()
        {
            // The engine is disposed without ever having been used.
            var ocr = new ImageProcessorPlus(folder, new OCRSetting());
            ocr.Dispose();
            ocr.Dispose();
        }
    }
}
