/*
 * Holds the date, time and counter format strings for IFormatSetting, each a plain property with a
 * default: "yyyy-MM-dd", "HHmmssfff" and "NNN".
 */
namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class FormatSetting : de.solleNix.paperCMD.IO.IFormatSetting
    {
        private string dateFormat = "yyyy-MM-dd";

        public string DateFormat
        {
            get
            {
                return this.dateFormat;
            }
            set
            {
                this.dateFormat = value;
            }
        }

        /// <summary>
        /// With standard .NET time formatting, 14:05:09.123 gives "140509123": 24-hour time with no
        /// separators and three fraction digits.
        /// </summary>
        private string timeFormat = "HHmmssfff";

        public string TimeFormat
        {
            get
            {
                return this.timeFormat;
            }
            set
            {
                this.timeFormat = value;
            }
        }

        private string counterFormat = "NNN";

        public string CounterFormat
        {
            get
            {
                return this.counterFormat;
            }
            set
            {
                this.counterFormat = value;
            }
        }
    }
}
