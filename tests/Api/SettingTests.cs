/*
 * Checks that a Setting written with SaveSetting and read back with ReadSetting keeps its
 * detection limits, flags and marker colours. It also checks that ToPaperCMDSetting turns a
 * Setting into the engine's PaperCMDSetting, keeping null colour slots and finding marker files by
 * their names.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;
using Xunit;

namespace paperCMD.Tests.Api
{
    public class SettingTests
    {
        [Fact]
        public void SettingRoundTripsThroughItsXmlFile()
        {
            // Arguments in order: max and min length, max and min thickness, aspect ratio, min
            // fill ratio, grey distance and colour tolerance; the assertions below read them back
            // in that order.
            var detection = new DetectionSetting(25, 4, 9, 2, 2.5f, 0.6f, 10, 250);
            // The third argument becomes EraseMarker and WriteLog is set on its own, so the
            // read-back check covers both flags.
            var setting = new Setting(detection, new[] { new MarkerColor(0, "red.tif", Color.Red), new MarkerColor(1, "blue.tif", Color.Blue) }, true) { WriteLog = true };
            var file = Path.GetTempFileName();

            setting.SaveSetting(file);
            var read = Setting.ReadSetting(file);

            var d = read.DetectionSetting;
            Assert.Equal(new[] { 25f, 4, 9, 2, 2.5f, 0.6f }, new[] { d.DetectionMaxLength, d.DetectionMinLength, d.DetectionMaxThickness, d.DetectionMinThickness, d.DetectionAspectRatio, d.DetectionMinFillRatio });
            Assert.Equal(new[] { 10, 250 }, new[] { d.GreyDistance, d.ColorTolerance });
            Assert.True(read.EraseMarker && read.WriteLog);
            // Each colour is compared as index, file name and RGB, so Color.Red must come back as
            // 255 0 0.
            Assert.Equal(new[] { "0 red.tif 255 0 0", "1 blue.tif 0 0 255" }, read.MarkerColors.Select(m => $"{m.ColorIndex} {m.FileName} {m.R} {m.G} {m.B}"));
            // Reading a file that is not there throws instead of giving a default setting.
            Assert.Throws<FileNotFoundException>(() => Setting.ReadSetting(file + ".missing"));
        }

        [Fact]
        public void ConverterTakesTheLimitsAndKeepsColourPositions()
        {
            var setting = new Setting(new DetectionSetting(), new MarkerColor[] { null, new MarkerColor(1, Path.Combine(Path.GetTempPath(), "missing.tif")) }, true);

            var engine = setting.ToPaperCMDSetting();

            // A default DetectionSetting converts to 30, 3, 11, 3, 1.5 and 0.7, the same limits
            // Pages.Setting passes to the engine.
            Assert.Equal(new[] { 30f, 3, 11, 3, 1.5f, 0.7f }, new[] { engine.DetectionMaxLength, engine.DetectionMinLength, engine.DetectionMaxThickness, engine.DetectionMinThickness, engine.DetectionAspectRatio, engine.DetectionMinFillRatio });
            Assert.True(engine.EraseMarker);
            // A null colour keeps its slot; a file that cannot be loaded leaves the accelerator empty.
            Assert.Null(engine.ValidColors[0]);
            Assert.Equal(0, engine.ValidColors[1].AccelImageID);

            // A file name that is not rooted is taken from the program's folder.
            var name = System.Guid.NewGuid() + ".tif";
            // Writes a 1024 by 512 black 32-bit TIFF under a fresh GUID name in the program's
            // folder; the finally block removes it again.
            using (var processor = new InternalImageProcessor())
                processor.SaveAsTIFF(processor.CreateNewPictureImage(1024, 512, 32, Color.Black), Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, name));
            try
            {
                var relative = new Setting(new DetectionSetting(), new[] { new MarkerColor(0, name) }).ToPaperCMDSetting();
                Assert.NotEqual(0, relative.ValidColors[0].AccelImageID);
            }
            finally { File.Delete(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, name)); }
        }
    }
}
