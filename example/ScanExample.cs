using System;
using de.solleNix.paperCMD.Api;
using de.solleNix.paperCMD.Api.Setting;

namespace paperCMD.Example
{
    /// <summary>
    /// scan SETTINGFILE: the host's wiring of the marker analyser from a detection setting file. With no
    /// image processor handed in, the analyser works on its own image store. The licence is checked
    /// first; without a valid licence the analyser refuses to start.
    /// </summary>
    internal static class ScanExample
    {
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("usage: Example.exe scan SETTINGFILE");
                return 1;
            }

            var setting = Setting.ReadSetting(args[1]);
            var detection = setting.DetectionSetting;
            Console.WriteLine($"Setting {args[1]}: markers {detection.DetectionMinLength}-{detection.DetectionMaxLength} mm long, " +
                $"{detection.DetectionMinThickness}-{detection.DetectionMaxThickness} mm thick, {setting.MarkerColors.Count} marker colour(s)");
            try
            {
                using (var api = new PaperCMDApi(setting, new SeparationTemplateSetting()))
                {
                    Console.WriteLine($"Analyser ready: {api.LicenseCount()} analyses left");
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
