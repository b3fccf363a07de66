/*
 * Compares recognition result validation settings by content: Name, ValidationLinkType and the
 * ValidatorSettings lists position by position. Two nulls are equal, and a null against a non-null
 * is not. At each position the RecognitionValidator must match. When both entries are of the same
 * regex or geometry setting type, their pattern or size values must match too. Other validator
 * types are compared only by RecognitionValidator.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class RecognitionResultValidationSettingComparer : IEqualityComparer<IRecognitionResultValidationSetting>
    {
        public bool Equals(IRecognitionResultValidationSetting x, IRecognitionResultValidationSetting y)
        {
            if (x == null)
            {
                return y == null;
            }
            if (y == null)
            {
                return false;
            }
            if (x.Name != y.Name)
            {
                return false;
            }
            if (x.ValidationLinkType != y.ValidationLinkType)
            {
                return false;
            }
            // Length is checked first so the loop can index y with the same i. A reordered list
            // counts as different as soon as the pairs at some index no longer match.
            if (x.ValidatorSettings.Count != y.ValidatorSettings.Count)
            {
                return false;
            }
            for (int i = 0; i < x.ValidatorSettings.Count; i++)
            {
                if (x.ValidatorSettings[i].RecognitionValidator != y.ValidatorSettings[i].RecognitionValidator)
                {
                    return false;
                }
                BCRegexValidationSetting bCRegexValidationSetting;
                BCRegexValidationSetting bCRegexValidationSetting2;
                // The pattern is compared only when both entries are BCRegexValidationSetting. If
                // just one of them is, nothing more is checked here for this pair.
                if ((bCRegexValidationSetting = (x.ValidatorSettings[i] as BCRegexValidationSetting)) != null && (bCRegexValidationSetting2 = (y.ValidatorSettings[i] as BCRegexValidationSetting)) != null && bCRegexValidationSetting.RegexPattern != bCRegexValidationSetting2.RegexPattern)
                {
                    return false;
                }
                DRRegexValidationSetting dRRegexValidationSetting;
                DRRegexValidationSetting dRRegexValidationSetting2;
                if ((dRRegexValidationSetting = (x.ValidatorSettings[i] as DRRegexValidationSetting)) != null && (dRRegexValidationSetting2 = (y.ValidatorSettings[i] as DRRegexValidationSetting)) != null && dRRegexValidationSetting.RegexPattern != dRRegexValidationSetting2.RegexPattern)
                {
                    return false;
                }
                BCGeometryValidationSetting bCGeometryValidationSetting;
                BCGeometryValidationSetting bCGeometryValidationSetting2;
                // Height, width and both tolerances must all be equal. Heights 40 and 40 with
                // width tolerances 2 and 3 still make the settings unequal.
                if ((bCGeometryValidationSetting = (x.ValidatorSettings[i] as BCGeometryValidationSetting)) != null && (bCGeometryValidationSetting2 = (y.ValidatorSettings[i] as BCGeometryValidationSetting)) != null)
                {
                    if (bCGeometryValidationSetting.Height != bCGeometryValidationSetting2.Height)
                    {
                        return false;
                    }
                    if (bCGeometryValidationSetting.HeightTolerance != bCGeometryValidationSetting2.HeightTolerance)
                    {
                        return false;
                    }
                    if (bCGeometryValidationSetting.Width != bCGeometryValidationSetting2.Width)
                    {
                        return false;
                    }
                    if (bCGeometryValidationSetting.WidthTolerance != bCGeometryValidationSetting2.WidthTolerance)
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Starts at 17 and multiplies by 23 before adding each part, 391 being the first product.
        /// With no validators the result is (391 + name hash)*23 + link type hash. obj and its Name
        /// must not be null.
        /// </summary>
        public int GetHashCode(IRecognitionResultValidationSetting obj)
        {
            int num = 17;
            num = num * 23 + obj.Name.GetHashCode();
            num = num * 23 + obj.ValidationLinkType.GetHashCode();
            foreach (IValidationSetting validationSetting in obj.ValidatorSettings)
            {
                num = num * 23 + validationSetting.GetHashCode();
            }
            return num;
        }
    }
}
