/*
 * Turns a Setting into a PaperCMDSetting. Each marker colour's file becomes a ColorDefinition with
 * its accelerator loaded, and the detection limits and the erase and log flags are then passed
 * across unchanged.
 */
using System.Collections.Generic;
using NLog;
using de.solleNix.paperCMD.Api.Common;
using de.solleNix.paperCMD.Api.Setting;
using de.solleNix.paperCMD.Core;

namespace de.solleNix.paperCMD.Api.Setting
{
	internal static class SettingConverter
	{
		static Logger logger = LogManager.GetCurrentClassLogger();

		internal static PaperCMDSetting ToPaperCMDSetting(this Setting setting)
		{
			// One processor instance serves the accelerator loading of every marker colour.
			IImageProcessor processor = new InternalImageProcessor();

			List<ColorDefinition> acceleratedColors = GetByMarkerColors(setting.MarkerColors, processor);

			DetectionSetting ds = setting.DetectionSetting;
			// The arguments are positional, so their order must match the PaperCMDSetting
			// constructor; a null DetectionSetting throws when ds is read.
			return new PaperCMDSetting(acceleratedColors,
				ds.DetectionMaxLength, ds.DetectionMinLength, 
				ds.DetectionMaxThickness, ds.DetectionMinThickness, ds.DetectionAspectRatio,
				setting.EraseMarker, setting.WriteLog, ds.DetectionMinFillRatio);
		}

		private static List<ColorDefinition> GetByMarkerColors(IList<MarkerColor> markerColors, IImageProcessor processor)
		{
			List<ColorDefinition> retVal = new List<ColorDefinition>();

			foreach (MarkerColor mc in markerColors)
			{
				// A null entry stays null, so the result has one entry per marker colour, in the
				// same order.
				if (mc == null)
				{
					retVal.Add(null);
					continue;
				}

				retVal.Add(GetByPath(mc.FileName, processor));
			}

			return retVal;
		}

		/// <summary>
		/// The accelerator image name is set before LoadAccelerator because loading reads it from
		/// the definition; a name that is not rooted is taken from the program's folder.
		/// </summary>
		private static ColorDefinition GetByPath(string fileName, IImageProcessor processor)
		{
			ColorDefinition retVal = new ColorDefinition()
			{
				AccelImageName = fileName
			};

			retVal.LoadAccelerator(processor, System.AppDomain.CurrentDomain.BaseDirectory);
			return retVal;
		}
	}
}
