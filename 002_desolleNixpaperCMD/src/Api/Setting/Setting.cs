/*
 * Holds the detection parameters, the marker colour list and the erase and log flags, and reads or
 * writes them as XML with XmlSerializer, which works on the public read/write properties rather
 * than the private backing fields. Every constructor starts with WriteLog false and a non-null
 * MarkerColors list. ReadSetting builds an instance from a file, and SaveSetting writes this one.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using de.solleNix.paperCMD.Api.Setting;
using NLog;
using System.Linq;

namespace de.solleNix.paperCMD.Api.Setting
{
    public sealed class Setting
    {
        private DetectionSetting detectionSetting;
        private List<MarkerColor> markerColors;
        private bool eraseMarker;
        private bool writeLog;

        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Leaves both flags false and starts with an empty marker list, so MarkerColors is not
        /// null on this path.
        /// </summary>
        internal Setting()
        {
            DetectionSetting = new DetectionSetting();
            WriteLog = false;
            EraseMarker = false;

            MarkerColors = new List<MarkerColor>();
        }

        public Setting(DetectionSetting detectionSetting, bool eraseMarker = false)
        {
            DetectionSetting = detectionSetting;
            WriteLog = false;
            EraseMarker = eraseMarker;

            MarkerColors = new List<MarkerColor>();
        }

        /// <summary>
        /// ToList copies the caller's list, so later changes to that list do not reach this
        /// setting, and a null list throws ArgumentNullException.
        /// </summary>
        public Setting(DetectionSetting detectionSetting, IList<MarkerColor> markerColors, bool eraseMarker = false)
        {
            DetectionSetting = detectionSetting;
            WriteLog = false;
            EraseMarker = eraseMarker;

            MarkerColors = markerColors.ToList();
        }

        public DetectionSetting DetectionSetting
        {
            get { return this.detectionSetting; }
            set { this.detectionSetting = value; }
        }

        public List<MarkerColor> MarkerColors
        {
            get { return this.markerColors; }
            set { this.markerColors = value; }
        }

        public bool EraseMarker
        {
            get { return this.eraseMarker; }
            set { this.eraseMarker = value; }
        }

        public bool WriteLog
        {
            get { return this.writeLog; }
            set { this.writeLog = value; }
        }

        public static Setting ReadSetting(string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Setting));
            // FileMode.Open throws when the file does not exist rather than creating it.
            using (FileStream reader = new FileStream(fileName, FileMode.Open))
            {
                return serializer.Deserialize(reader) as Setting;
            }
        }

        public void SaveSetting(string fileName)
        {
            XmlSerializer serializer = new XmlSerializer(typeof(Setting));
            // FileMode.Create truncates an existing file, so its old content is lost even if
            // serialization then fails.
            using (FileStream writer = new FileStream(fileName, FileMode.Create))
            {
                serializer.Serialize(writer, this);
            }
        }
    }
}
