/*
 * Holds a resolution, a threshold and a color format, each starting at its type's default value.
 */
using de.solleNix.paperCMD.Common;
using de.solleNix.paperCMD.IO;
using GdPicture14;

namespace de.solleNix.paperCMD.Api.Usage
{
    public class TopDownSettingX
    {
        public int Resolution { get; set; }

        public int Threshhold { get; set; }

        public ColorFormat ColorFormat { get; set; }
    }
}
