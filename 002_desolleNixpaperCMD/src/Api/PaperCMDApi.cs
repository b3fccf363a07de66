using de.solleNix.paperCMD.Api.Common;
using de.solleNix.paperCMD.Api.Native;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Core;
using de.solleNix.paperCMD.License;
using NLog;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;

namespace de.solleNix.paperCMD.Api
{
    /// <summary>
    /// Provides methods for reading document references from image markers
    /// </summary>
    public sealed class PaperCMDApi : IDisposable
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the PaperCMDApi class
        /// </summary>
        /// <param name="imageProcessor"></param>
        internal PaperCMDApi(IImageProcessor imageProcessor)
        {
            // The licence is checked before anything else, so an invalid licence throws before any
            // pipeline or processor exists.
            if (!this.license.IsValid())
            {
                throw new InvalidLicenseException();
            }

            this.processor = imageProcessor ?? new InternalImageProcessor();

            // The licence caps the pipeline's degree of parallelism.
            this.maxDegreeOfParallelismFromLicense = license.MaxNumberOfCores;

            this.SetupDataflow(this.maxDegreeOfParallelismFromLicense);
        }

        /// <summary>
        /// Initializes a new instance of the PaperCMDApi class
        /// </summary>
        /// <param name="setting">Settings for tag detection</param>
        /// <param name="imageProcessor"></param>
        public PaperCMDApi(Setting.Setting setting, IImageProcessor imageProcessor = null)
            : this(imageProcessor)
        {
            this.setting = setting;
            this.paperCMDSetting = SettingConverter.ToPaperCMDSetting(this.Setting);
            this.separationTemplateSetting = new SeparationTemplateSetting();
        }

        /// <summary>
        /// Initializes a new instance of the PaperCMDApi class
        /// </summary>
        /// <param name="setting">Settings for tag detection</param>
        /// <param name="templateSetting"></param>
        /// <param name="imageProcessor"></param>
        public PaperCMDApi(Setting.Setting setting, SeparationTemplateSetting templateSetting, IImageProcessor imageProcessor = null)
            : this(imageProcessor)
        {
            // Unlike the other public constructor, this one rejects a null template setting
            // instead of creating a default one.
            this.separationTemplateSetting = templateSetting ?? throw new ArgumentNullException("templateSetting");
            this.setting = setting;
            this.paperCMDSetting = SettingConverter.ToPaperCMDSetting(this.Setting);
        }

        #endregion

        #region Properties - Private

        private readonly PaperCMDLicense license = new PaperCMDLicense();

        private readonly int serverPenaltyMilliSeconds;

        private readonly int maxDegreeOfParallelismFromLicense;

        private readonly IImageProcessor processor;

        private readonly SeparationTemplateSetting separationTemplateSetting;

        private readonly Setting.Setting documentReferenceSetting;
        private readonly Setting.Setting setting;

        #endregion

        #region Properties - Public

        /// <summary>
        /// Settings for tag detection
        /// </summary>
        public Setting.Setting DocumentReferenceSetting => this.documentReferenceSetting;

        /// <summary>
        /// Settings for tag detection
        /// </summary>
        public Setting.Setting Setting => this.setting;

        #endregion

        #region Post Methods

        /// <summary>
        /// Posts an image to the dataflow.
        /// </summary>
        /// <param name="bmp">The image to be posted.</param>
        /// <returns>If the image was successfully posted.</returns>
        public bool Post(Bitmap bmp)
        {
            // Blocks the caller until at least about 250 MB of physical memory is free, so posting
            // pauses instead of queueing more bitmaps than the machine can hold.
            this.Throttle().Wait();
            return DataflowBlock.Post(this.imageLoaderBlock, bmp);
        }

        /// <summary>
        /// Posts the filename of an image or pdf, pdf files will be converted in multiple bitmaps and sent as separate images.
        /// </summary>
        /// <param name="fileName">The filename of the image or pdf to be posted.</param>
        /// <returns>True if all images were sucessfully posted.</returns>
        public bool Post(string fileName)
        {
            // Every page of the file is posted, even after an earlier page is declined. The result
            // is true only if every page was accepted.
            var allSuccess = true;
            foreach (var image in Imaging.OpenFile(fileName))
            {
                this.Throttle().Wait();   
                // Post returns false when the block declines the message, for example after it has
                // been completed.
                allSuccess &= DataflowBlock.Post(this.imageLoaderBlock, image);
            }

            return allSuccess;
        }

        /// <summary>
        /// Posts raster image id to the dataflow for image analysing.
        /// </summary>
        /// <param name="imageId">The id of the raster image to be posted to the analysing dataflow.</param>
        /// <returns></returns>
        public bool Post(int imageId)
        {
            this.Throttle().Wait();
            return DataflowBlock.Post(this.penaltyBlock, imageId);
        }

        /// <summary>
        /// Polls free physical memory every 100 ms and completes only once it reaches 1024 * 256000
        /// = 262,144,000 bytes. The callers block on this task with Wait(), so
        /// ConfigureAwait(false) keeps the continuation off any captured synchronization context
        /// that the blocked caller would otherwise deadlock on.
        /// </summary>
        private async Task<bool> Throttle()
        {
            //If there is not enough physical memory to continue, then sleep until memory is free.
            var statEX = new MEMORYSTATUSEX();
            MEMORYSTATUSEX.GlobalMemoryStatusEx(statEX);
            while (statEX.ullAvailPhys < 1024 * 256000)
            {
                await Task.Delay(100).ConfigureAwait(false);
                MEMORYSTATUSEX.GlobalMemoryStatusEx(statEX);
            }

            return true;
        }

        #endregion

        #region Dataflow

        /// <summary>
        /// Builds the pipeline fileLoader, imageLoader, penalty, read and result. Every transform
        /// block runs up to the licensed number of cores at once. MaxMessagesPerTask = 1 gives
        /// every message its own task. The links propagate completion, so completing the first
        /// block eventually completes the whole chain. This is called again after each Complete,
        /// because a completed block accepts no more messages.
        /// </summary>
        private void SetupDataflow(int maxDegreeOfParallelism)
        {
            var asyncOptions = new ExecutionDataflowBlockOptions() { MaxDegreeOfParallelism = maxDegreeOfParallelism, MaxMessagesPerTask = 1 };

            this.fileLoaderBlock = new TransformBlock<string, Bitmap>(fileName => (Bitmap)System.Drawing.Image.FromFile(fileName), asyncOptions);

            this.imageLoaderBlock = new TransformBlock<Bitmap, int>(image => this.processor.Add(image), asyncOptions);

            this.penaltyBlock = new TransformBlock<int, int>(async (imageId) =>
            {
                if (this.serverPenaltyMilliSeconds > 0)
                {
                    await Task.Delay(this.serverPenaltyMilliSeconds);
                }
                else
                {
                    await Task.Yield();
                }

                return imageId;
            }, asyncOptions);

            // Exceptions from reading are stored in the result rather than thrown, so one bad page
            // does not fault the block and stop every later page in the pipeline.
            this.readBlock = new TransformBlock<int, Tuple<int, InterimResult>>(imageId =>
            {
                var result = new InterimResult(imageId, Enumerable.Empty<ColoredRectangle>());
                try
                {
                    result.SetResult(this.ReadDocumentReferences(imageId));
                }
                catch (Exception e)
                {
                    result.Exception = e;
                }

                return Tuple.Create(imageId, result);

            }, asyncOptions);

            // The ActionBlock uses default options, so it processes one message at a time. The
            // licence counter and the AnalyzeItemFinished handlers are therefore never run in
            // parallel from here.
            this.resultBlock = new ActionBlock<Tuple<int, InterimResult>>(t =>
            {

                var interimResult = t.Item2;
                var imageId = t.Item1;
                // Only a successful read is charged against the licence. A failed read keeps its
                // own exception and costs nothing. Once the counter is exhausted, a successful
                // read is reported as InvalidLicenseException instead of its markers.
                if (interimResult.Exception == null && !this.license.DecrementCounter(1))
                {
                    logger.Trace("Invalid License");
                    interimResult = new InterimResult(imageId, new InvalidLicenseException());
                }

                var result = new AnalyzeResult(interimResult, this.processor, this.CreateSeparationTemplate(imageId, this.separationTemplateSetting));
                // A throwing subscriber must not fault the block: the read block could then hand on
                // nothing more, never complete, and Complete would wait forever.
                try
                {
                    this.OnFinished(result);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                }

            });

            this.fileLoaderBlock.LinkTo(this.imageLoaderBlock, new DataflowLinkOptions() { PropagateCompletion = true });
            this.imageLoaderBlock.LinkTo(this.penaltyBlock, new DataflowLinkOptions() { PropagateCompletion = true });
            this.penaltyBlock.LinkTo(this.readBlock, new DataflowLinkOptions() { PropagateCompletion = true });
            this.readBlock.LinkTo(this.resultBlock, new DataflowLinkOptions() { PropagateCompletion = true });
        }

        private SeparationTemplate CreateSeparationTemplate(int imageId, SeparationTemplateSetting templateSetting)
        {
            var width = this.processor.GetWidth(imageId);
            var height = this.processor.GetHeight(imageId);
            var resolution = this.processor.GetHorizontalResolution(imageId);
            return new SeparationTemplate(templateSetting, width, height, resolution);
        }

        /// <summary>
        /// Tells the dataflow to read the posted image and waits for its completion.
        /// </summary>
        /// <returns>Awaitable task.</returns>
        public async Task CompleteAsync()
        {
            // Only the first block is completed; its completion propagates through the links. All
            // five completions are awaited so every result event has fired before the pipeline is
            // rebuilt.
            this.fileLoaderBlock.Complete();

            await Task.WhenAll(this.fileLoaderBlock.Completion,
                this.imageLoaderBlock.Completion,
                this.penaltyBlock.Completion,
                this.readBlock.Completion,
                this.resultBlock.Completion);

            // The old blocks are completed and cannot be reused, so a fresh pipeline is built for
            // the next batch of posts.
            this.SetupDataflow(this.maxDegreeOfParallelismFromLicense);
        }

        /// <summary>
        /// Tells the dataflow to read the posted image and waits for its completion.
        /// </summary>
        public void Complete()
        {
            // Synchronous counterpart of CompleteAsync. It blocks the calling thread until every
            // posted item has raised AnalyzeItemFinished.
            this.fileLoaderBlock.Complete();

            Task.WaitAll(
                this.fileLoaderBlock.Completion,
                this.imageLoaderBlock.Completion,
                this.penaltyBlock.Completion,
                this.readBlock.Completion,
                this.resultBlock.Completion);

            this.SetupDataflow(this.maxDegreeOfParallelismFromLicense);
        }

        #endregion

        #region Actions

        /// <summary>
        /// Is triggered after completion of an asynchronous action.
        /// </summary>
        public event EventHandler<AnalyzeItemFinishedEventArgs> AnalyzeItemFinished;

        private void OnFinished(AnalyzeResult analyzeResult)
        {
            var handler = this.AnalyzeItemFinished;
            handler?.Invoke(this, new AnalyzeItemFinishedEventArgs(analyzeResult));
        }

        /// <summary>
        /// Finds a marker on a given picture
        /// </summary>
        /// <param name="imageId">An image loaded into the ImageLoader</param>
        /// <param name="coloredRectangle"></param>
        /// <returns>Number of erased markers (0 o 1)</returns>
        public int EraseMarker(int imageId, ColoredRectangle coloredRectangle)
        {
            var tagReader = new PaperCOMMAND(this.processor, imageId, this.paperCMDSetting, this.separationTemplateSetting.PermittedBorder);
            return tagReader.EraseMarker(imageId, coloredRectangle);
        }

        /// <summary>
        /// Analyzes the given bitmap and searches for the specified markers within the document references.
        /// </summary>
        /// <param name="bitmap">The bitmap to analyze</param>
        /// <returns>AnalyzeResult</returns>
        public AnalyzeResult Analyze(Bitmap bitmap)
        {
            return this.InternalAnalyze(bitmap);
        }

        /// <summary>
        /// A null bitmap or an unsupported pixel format is returned as an error result, never
        /// thrown. The image is added to the processor only for this call and released in finally,
        /// including on failure.
        /// </summary>
        private AnalyzeResult InternalAnalyze(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                logger.Error("bitmap is null");
                return new AnalyzeResult(new ArgumentNullException(nameof(bitmap)));
            }

            // Only 24-bit RGB and 32-bit ARGB pixel layouts are accepted.
            if (!this.IsValidImageFormat(bitmap))
            {
                logger.Error("Is no valid image format");
                return new AnalyzeResult(new ArgumentException("The image needs to be either Format24bppRgb or Format32bppArgb", nameof(bitmap)));
            }

            var imageId = 0;
            try
            {
                imageId = this.processor.Add(bitmap);
                return this.InternalAnalyze(imageId);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                return new AnalyzeResult(ex);
            }
            finally
            {
                this.processor.ReleaseImage(imageId);
            }
        }

        /// <summary>
        /// Analyzes the given bitmap and searches for the specified markers within the document references.
        /// </summary>
        /// <param name="bitmap">The bitmap to analyze</param>
        /// <param name="analyzeResult">The result that was analyzed from the given image.</param>
        public void Analyze(Bitmap bitmap, out AnalyzeResult analyzeResult)
        {
            analyzeResult = this.InternalAnalyze(bitmap);
        }

        /// <summary>
        /// Analyzes the given bitmap and searches for the specified markers within the document references.
        /// </summary>
        /// <param name="imageId">The id of the image to analyse.</param>
        /// <param name="analyzeResult">The result that was analyzed from the given image.</param>
        public void Analyze(int imageId, out AnalyzeResult analyzeResult)
        {
            analyzeResult = this.InternalAnalyze(imageId);
        }

        /// <summary>
        /// Analyzes the given image and searches for the specified markers within the document references.
        /// </summary>
        /// <param name="imageId">The id of the image to analyse.</param>
        /// <returns>AnalyzeResult.</returns>
        public AnalyzeResult Analyze(int imageId)
        {
            return this.InternalAnalyze(imageId);
        }

        private AnalyzeResult InternalAnalyze(int imageId)
        {
            var interimResult = new InterimResult(imageId, Enumerable.Empty<ColoredRectangle>());
            try
            {
                interimResult.SetResult(this.ReadDocumentReferences(imageId));
                // The counter is decremented only after the markers were read without an
                // exception. If it is exhausted, the found markers are replaced by an
                // InvalidLicenseException result.
                if (!this.license.DecrementCounter(1))
                {
                    interimResult = new InterimResult(imageId, new InvalidLicenseException());
                }
            }
            catch (Exception ex)
            {
                interimResult = new InterimResult(imageId, ex);
            }

            return new AnalyzeResult(interimResult, this.processor, this.CreateSeparationTemplate(imageId, this.separationTemplateSetting));
        }

        private IEnumerable<ColoredRectangle> ReadDocumentReferences(int imageId)
        {
            var tagReader = new PaperCOMMAND(this.processor, imageId, this.paperCMDSetting, this.separationTemplateSetting.PermittedBorder);

            // Union drops a marker that the vertical and the horizontal search both return, as far
            // as ColoredRectangle equality matches it. MakeOcrAble then works on the combined
            // list.
            var markerList = tagReader.SearchForVerticalMarkers().Union(tagReader.SearchForHorizontalMarkers()).ToList();
            var imaging = new Imaging(this.paperCMDSetting);
            imaging.MakeOcrAble(imageId, markerList, this.processor);

            return markerList;
        }

        /// <summary>
        /// Analyzes the given Bitmap and searches for the given Colors as document references.
        /// </summary>
        /// <param name="imageId">The id of the image to analyse.</param>
        /// <returns>AnalyzeResult</returns>
        public async Task<AnalyzeResult> AnalyzeAsync(int imageId)
        {
            AnalyzeResult analyzeResult = null;
            await Task.Run(() =>
            {
                analyzeResult = this.InternalAnalyze(imageId);
            }).ConfigureAwait(false);
            return analyzeResult;
        }

        /// <summary>
        /// Analyzes the given Bitmap and searches for the given Colors as document references.
        /// </summary>
        /// <param name="bitmap">The bitmap to analyze</param>
        /// <returns>AnalyzeResult</returns>
        public async Task<AnalyzeResult> AnalyzeAsync(Bitmap bitmap)
        {
            AnalyzeResult analyzeResult = null;
            await Task.Run(() =>
            {
                analyzeResult = this.InternalAnalyze(bitmap);
            }).ConfigureAwait(false);
            return analyzeResult;
        }

        #endregion

        #region Colors

        /// <summary>
        /// Analyzes a given picture for the document reference colors
        /// </summary>
        /// <param name="bitmap">The picture to analyze</param>
        /// <returns>The found marker colors are returned</returns>
        public MarkerColors CalibrateColors(Bitmap bitmap)
        {
            return this.InternalCalibrateColors(bitmap);
        }

        /// <summary>
        /// Analyzes a given picture for the document reference colors
        /// </summary>
        /// <param name="imageId">The picture to analyze</param>
        /// <returns>The found marker colors are returned</returns>
        public MarkerColors CalibrateColors(int imageId)
        {
            return this.InternalCalibrateColors(imageId);
        }

        private MarkerColors InternalCalibrateColors(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return new MarkerColors(new ArgumentNullException(nameof(bitmap)));
            }

            if (!this.IsValidImageFormat(bitmap))
            {
                return new MarkerColors(new ArgumentException("The image needs to be either Format24bppRgb or Format32bppArgb", nameof(bitmap)));
            }

            var imageId = 0;
            try
            {
                imageId = this.processor.Add(bitmap);
                return this.InternalCalibrateColors(imageId);
            }
            catch (Exception ex)
            {
                return new MarkerColors(ex);
            }
            finally
            {
                this.processor.ReleaseImage(imageId);
            }
        }

        /// <summary>
        /// Areas 10 to 12 give up to three colours, each indexed by its area offset 0 to 2. A slot
        /// left at default(Color) was not found or was declined by a handler, and is skipped. The
        /// other colours are saved to temp files in parallel.
        /// </summary>
        private MarkerColors InternalCalibrateColors(int imageId)
        {
            try
            {
                var foundRgbs = this.SearchCalibrationColors(imageId);

                var foundColors = new List<MarkerColor>();

                Parallel.For(0, 3, i =>
                {
                    var rgb = foundRgbs[i];
                    if (rgb.Equals(default(Color)))
                    {
                        return;
                    }

                    var pathName = this.SaveCalibrationColor(rgb);
                    // List<T> is not thread-safe, so additions from the parallel loop are locked.
                    // The order of the added colours is not fixed, but each one keeps its index i.
                    lock (foundColors)
                    {
                        foundColors.Add(new MarkerColor(i, pathName, rgb));
                    }
                });

                return new MarkerColors(foundColors.ToArray());
            }
            catch (Exception ex)
            {
                return new MarkerColors(ex);
            }
        }

        /// <summary>
        /// Searches the three calibration areas 10 to 12 with a grey-outline rainbow definition and
        /// relaxed limits. Returns an array of three colours in which default(Color) means none.
        /// </summary>
        internal Color[] SearchCalibrationColors(int imageId)
        {
            var colorDefinitions = new List<ColorDefinition>();

            //Creates a rainbow to find grey outlines
            var colorDefinition = new ColorDefinition();
            colorDefinition.Accel.GenerateRainbow(this.Setting.DetectionSetting.GreyDistance);

            colorDefinitions.Add(colorDefinition);

            AreaConfig config;
            // Thirteen area slots are set up, matching the highest calibration area index 12.
            config.Area = new MarkerConfig[13];

            for (var i = 0; i < 13; i++)
            {
                config.Area[i].MarkerColor = null;
            }

            //All settings in mm here, so no cms
            var paperCMDSetting = new PaperCMDSetting(colorDefinitions,
                (float)(this.processor.GetWidthInches(imageId) * 25.4f), this.paperCMDSetting.DetectionMinLength,
                this.paperCMDSetting.DetectionMaxThickness * 5, this.paperCMDSetting.DetectionMinThickness / 2.0f, 
                this.paperCMDSetting.DetectionAspectRatio / 2.0f, false, this.paperCMDSetting.WriteLog,
                this.paperCMDSetting.DetectionMinFillRatio - 0.15f) { MarkerConfig = config };

            var paperCommand = new PaperCOMMAND(this.processor, imageId, paperCMDSetting, this.separationTemplateSetting.PermittedBorder);
            var result = new PageResult();
            result.AllowSpecialAreas();
            var colors = new Color[3];
            for (byte i = 10; i < 13; i++)
            {
                paperCommand.AnalyseArea(i, ref result);
                // An all-zero RGB result means nothing was found in the area. Handlers still get
                // an event, with Black, for that area.
                if (result.GetRed(i) > 0 || result.GetGreen(i) > 0 || result.GetBlue(i) > 0)
                {
                    colors[i - 10] = Color.FromArgb((byte)result.GetRed(i), (byte)result.GetGreen(i), (byte)result.GetBlue(i));
                    this.OnCalibrationColorFound(colors[i - 10]);
                    // A handler may set ShouldBeSaved to false to drop the colour. Without a
                    // handler the value stays true.
                    if (!this.currentColorShouldBeSaved)
                    {
                        colors[i - 10] = default(Color);
                    }
                }
                else
                {
                    this.OnCalibrationColorFound(Color.Black);
                }
            }

            return colors;
        }

        /// <summary>
        /// Iff the search of calibration colors return a valid color, this event handler
        /// provides the color.
        /// </summary>
        public event EventHandler<CalibrationColorEventArgs> CalibrationColorFound;

        /// <summary>
        /// Exceptions from handlers are swallowed so calibration continues. If a handler throws,
        /// currentColorShouldBeSaved keeps its previous value.
        /// </summary>
        private void OnCalibrationColorFound(Color color)
        {
            try
            {
                var eventHandler = this.CalibrationColorFound;
                var args = new CalibrationColorEventArgs(color, true);
                eventHandler?.Invoke(this, args);
                this.currentColorShouldBeSaved = args.ShouldBeSaved;
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Saves the given color as calibration color.
        /// </summary>
        /// <param name="calibrationColor">The color to save</param>
        /// <param name="progressCallback">The callback for progress</param>
        private string SaveCalibrationColor(Color calibrationColor, Action<int> progressCallback = null)
        {
            // Builds a colour definition from the colour with the configured tolerance and grey
            // distance, and writes it to a new temp .tif named by a GUID. The caller receives the
            // path and owns the file.
            var progress = progressCallback ?? (x => { });
            var colorDef = new ColorDefinition();

            colorDef.RecreateFromColor(calibrationColor, this.Setting.DetectionSetting.ColorTolerance, progress, this.Setting.DetectionSetting.GreyDistance);

            var path = System.IO.Path.GetTempPath();
            var filename = Guid.NewGuid().ToString() + ".tif";
            filename = Path.Combine(path, filename);
            colorDef.Accel.SaveToFile(this.processor, filename, 0);
            return filename;
        }

        private bool IsValidImageFormat(Bitmap bitmap)
        {
            return bitmap.PixelFormat.Equals(PixelFormat.Format24bppRgb) || bitmap.PixelFormat.Equals(PixelFormat.Format32bppArgb);
        }

        #endregion

        #region License - Online-Activation

        /// <summary>
        /// Registers the API with the provided license code.
        /// </summary>
        /// <param name="licenseId">The license ID.</param>
        /// <param name="password">The password.</param>
        /// <returns><see cref="bool"/> indicator of successful registration/activation.</returns>
        public static bool ActivateLicenseOnline(int licenseId, string password)
        {
            // Each static licence call works on its own new PaperCMDLicense, independent of any
            // API instance.
            PaperCMDLicense license = new PaperCMDLicense();
            return license.ActivateOnline(licenseId, password);
        }

        /// <summary>
        /// Deactivates the API with current license.
        /// Any API-calls after calling this method will result in an Exception.
        /// To use the API again, a new Id and Password have to be obtained.
        /// </summary>
        /// <returns><see cref="bool"/> indicator of successful deactivation.</returns>
        public static bool DeactivateLicenseOnline()
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.DeactivateOnline();
        }

        /// <summary>
        /// Refreshes (synchronizes) the license with the license-server.
        /// </summary>
        /// <returns><see cref="bool"/> indicator of success.</returns>
        public static bool RefreshLicenseOnline()
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.RefreshOnline();
        }
        #endregion

        #region License - Offline-Activation
        /// <summary>
        /// Generates a Activation Request, which must be sent to the license-server for activation.
        /// </summary>
        /// <param name="licenseId">The license ID.</param>
        /// <param name="password">The license password.</param>
        /// <param name="request">Out: Contains Activation Request String after successful execution.</param>
        /// <returns></returns>
        public static bool GenerateLicenseActivationRequest(int licenseId, string password, ref string request)
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.GenerateLicenseActivationRequest(licenseId, password, ref request);
        }

        /// <summary>
        /// Generates a Deactivation Request, which must be sent to the license-server for deactivation.
        /// </summary>
        /// <param name="request">Out: The Deactivation Request String.</param>
        /// <returns><see cref="bool"/> indicator of success.</returns>
        public static bool GenerateLicenseDeactivationRequest(ref string request)
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.GenerateDeactivationRequest(ref request);
        }

        /// <summary>
        /// Generates a Refresh Request, which must be sent to the license-server for refresh.
        /// </summary>
        /// <param name="request">Out: The Refresh Request String.</param>
        /// <returns><see cref="bool"/> indicator of success.</returns>
        public static bool GenerateLicenseRefreshRequest(ref string request)
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.GenerateLicenseRefreshRequest(ref request);
        }

        /// <summary>
        /// Activates the API by providing the license response, which was sent by the license-server, 
        /// to the activation request generated by <see cref="PaperCMDApi.GenerateLicenseActivationRequest(int, string, ref string)"/>.        
        /// </summary>
        /// <param name="response">The messages of the license-server, including activation token.</param>
        /// <returns><see cref="bool"/> indicator of successful activation.</returns>
        public static bool ActivateLicenseOffline(string response)
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.ActivateOffline(response);
        }

        /// <summary>
        /// Refreshes the API by providing the refresh messages of the license-server, including refresh token.
        /// </summary>
        /// <param name="response">The server-response of the refresh-request.</param>
        /// <returns><see cref="bool"/> indicator of successful refresh.</returns>
        public static bool RefreshLicenseOffline(string response)
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.RefreshOffline(response);
        }

        /// <summary>
        /// Deactivates the API by providing the deactivation messages of the license-server, including deactivation token.
        /// </summary>
        /// <param name="response">The server-response of the withdrawal-request.</param>
        /// <returns><see cref="bool"/> indicator of successful deactivation.</returns>
        public static bool DeactivateLicenseOffline(string response)
        {
            PaperCMDLicense license = new PaperCMDLicense();
            return license.DeactivateOffline(response);
        }
        #endregion

        #region License - Validate
        /// <summary>
        /// The number of remaining possible analyzations.
        /// </summary>
        /// <returns>The current value of the license counter.</returns>
        public int LicenseCount()
        {
            // Returns the value currently held by this instance's licence object.
            return this.license.LicenseCounter;
        }

        /// <summary>
        /// The date, when the license will expire.
        /// </summary>
        /// <returns><see cref="DateTime"/> of expiring license.</returns>
        public DateTime LicenseExpiresOn()
        {
            return license.ExpiresOn;
        }
        #endregion

        #region IDisposable Support
        private bool disposedValue = false;

        /// <summary>
        /// The colour images are released only on explicit Dispose, not from the finalizer, since
        /// the processor is a managed object that may already be gone.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposedValue)
            {
                if (disposing)
                {
                    if (this.paperCMDSetting != null)
                    {
                        foreach (var colorCode in this.paperCMDSetting.ValidColors.Where(c => c != null))
                        {
                            this.processor.ReleaseImage(colorCode.AccelImageID);
                        }
                    }
                }

                this.disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            this.Dispose(true);

            GC.SuppressFinalize(this);
        }

        ~PaperCMDApi()
        {
            this.Dispose(false);
        }


        private TransformBlock<string, Bitmap> fileLoaderBlock;
        private TransformBlock<Bitmap, int> imageLoaderBlock;
        private TransformBlock<int, int> penaltyBlock;
        private TransformBlock<int, Tuple<int, InterimResult>> readBlock;
        private ActionBlock<Tuple<int, InterimResult>> resultBlock;
        private PaperCMDSetting paperCMDSetting;
        private bool currentColorShouldBeSaved;

#endregion
    }

}
