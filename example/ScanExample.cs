using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Api.Usage;
using de.solleNix.paperCMD.Api.Usage.Setting;
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using GdPicture14;

namespace paperCMD.Example
{
    /// <summary>
    /// scan SETTINGFILE [IMAGEFILE]: the host's wiring. GdPicture imaging is the image store, 003's
    /// ImageProcessor hands it to the marker analyser, and each analysed page goes on to the
    /// ResultProcessor, which splits the pages into documents and files them as TIFFs in a folder.
    /// The licence is checked first; without a valid licence the analyser refuses to start.
    /// </summary>
    internal static class ScanExample
    {
        /// <summary>The host's filing: writes each document to a folder under its base name.</summary>
        private class FolderFiling : IFiling, IFilingDestination
        {
            private readonly string folder;
            public FolderFiling(string folder) { this.folder = folder; }
            public string FilingName => "folder";
            public FilingSetting FilingSetting { get; } = new FilingSetting();
            public FileHandling FileHandling { get; } = new FileHandling { FileType = FileType.Tiff, FileCompression = FileCompression.TiffLzw };
            public IFilingDestination Destination => this;

            public bool Save(IFilingItem item, bool saveFullTextSeparately)
            {
                using (var file = File.Create(Path.Combine(folder, item.BaseName + ".tif")))
                {
                    item.DocumentStream.Position = 0;
                    item.DocumentStream.CopyTo(file);
                }
                return true;
            }
        }

        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example.exe scan SETTINGFILE [IMAGEFILE]");
                return 1;
            }

            var setting = Setting.ReadSetting(args[1]);
            var detection = setting.DetectionSetting;
            Console.WriteLine($"Setting {args[1]}: markers {detection.DetectionMinLength}-{detection.DetectionMaxLength} mm long, " +
                $"{detection.DetectionMinThickness}-{detection.DetectionMaxThickness} mm thick, {setting.MarkerColors.Count} marker colour(s)");
            var output = Path.Combine(Path.GetTempPath(), "paperCMD-scan");
            Directory.CreateDirectory(output);
            using (var gdp = new GdPictureImaging())
            {
                var imageProcessor = new ImageProcessor(gdp, AppDomain.CurrentDomain.BaseDirectory);
                try
                {
                    using (var api = new PaperCMDApi(setting, new SeparationTemplateSetting(), imageProcessor))
                    {
                        // A marker of the first colour in any area starts a document; so does a batch's first page.
                        var filing = new FolderFiling(output);
                        var areas = Enumerable.Range(-1, 12).ToList();
                        var processingSetting = new ProcessingSetting(null, new List<IDocumentReferenceAreaOCRSetting>(), filing, filing,
                            areas.Select(a => new AreaToSplitterIndexToFilings { Area = a, ColorToFilings = { SplitterIndex = AssignedFor.NewDocument, Filings = { filing } } }),
                            areas.Select(a => new BaseNamingSetting { Area = a, DateFormat = "yyyy-MM-dd", TimeFormat = "HHmmssfff", BaseNamingParts = new List<IBaseNamingPart> { new BaseNamingPart(TextReplacements.Time, "time") } }),
                            null, null, new SeparationTemplateSetting(), false);
                        var resultProcessor = new ResultProcessor(processingSetting, setting, gdp, imageProcessor,
                            Path.Combine(output, "retry"), Path.Combine(output, "local"), Path.GetFileNameWithoutExtension(args[1]));
                        api.AnalyzeItemFinished += (sender, e) => resultProcessor.Post(e.Result);
                        if (args.Length > 2)
                        {
                            api.Post(args[2]);
                        }
                        api.Complete();
                        resultProcessor.Complete();
                        Console.WriteLine($"Documents filed in {output}");
                        return 0;
                    }
                }
                catch (InvalidLicenseException ex)
                {
                    Console.WriteLine($"The analyser refuses to start without a valid licence: {ex.GetType().Name}: {ex.Message}");
                    return 2;
                }
            }
        }
    }
}
