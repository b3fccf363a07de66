/*
 * Splits a page image into numbered search areas: strips along each edge plus one inner rectangle.
 * Millimetre settings are converted to pixels using the image resolution. Numbering runs
 * clockwise: top strips left to right, right strips top to bottom, bottom strips right to left,
 * left strips bottom to top, then the inner area. The last AreaRectangle argument tags the side, 0
 * to 4.
 */
using de.solleNix.paperCMD.Api.Setting;
using NLog;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace de.solleNix.paperCMD.Api
{
    internal sealed class SeparationTemplate
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private readonly List<AreaRectangle> rectangles;

        private readonly AreaRectangle innerRectangle;

        private readonly int permittedBorder;

        public ReadOnlyCollection<AreaRectangle> AreaRectangles => new ReadOnlyCollection<AreaRectangle>(this.rectangles);

        public AreaRectangle InnerRectangle => this.innerRectangle;

        public int PermittedBorder => permittedBorder;

        public SeparationTemplate(SeparationTemplateSetting templateSetting, int imageWidth, int imageHeight, float resolution)
        {
            // Dots per inch divided by 25.4 gives pixels per millimetre, e.g. 300 dpi gives about
            // 11.81.
            var resolutionConvert = resolution / 25.4f;
            this.rectangles = new List<AreaRectangle>();

            // E.g. a 2 mm border at 300 dpi: 23.62 + 0.5 gives 24 pixels.
            this.permittedBorder = System.Convert.ToInt32(templateSetting.PermittedBorder * resolutionConvert + 0.5f);
            // With a 2 mm border and 30 mm marking length at 300 dpi: 32 × 11.81 + 0.5 gives 378
            // pixels.
            var maxSearchLength = System.Convert.ToInt32((templateSetting.PermittedBorder + templateSetting.MaxMarkingLength) * resolutionConvert + 0.5f);

            var areaNumber = 0;

            // Integer division leaves remainder pixels uncovered, e.g. 2480 / 3 = 826, so the
            // strips end at 2478; a count of zero throws DivideByZeroException.
            var width = imageWidth / templateSetting.NumberOfRegionsTop;
            for (var i = 0; i < templateSetting.NumberOfRegionsTop; i++)
            {
                // Strip depth is maxSearchLength plus the border, 402 pixels in the example.
                var area = new Rectangle(i * width, 0, width, maxSearchLength + this.PermittedBorder);
                this.rectangles.Add(new AreaRectangle(areaNumber, area, 0));
                areaNumber++;
            }

            var height = imageHeight / templateSetting.NumberOfRegionsRight;
            for (var i = 0; i < templateSetting.NumberOfRegionsRight; i++)
            {
                var area = new Rectangle(imageWidth - maxSearchLength - this.PermittedBorder, i * height, maxSearchLength + this.PermittedBorder, height);

                this.rectangles.Add(new AreaRectangle(areaNumber, area, 1));
                areaNumber++;
            }

            width = imageWidth / templateSetting.NumberOfRegionsBottom;
            for (var i = 0; i < templateSetting.NumberOfRegionsBottom; i++)
            {
                // The reversed index makes bottom numbering run right to left.
                var area = new Rectangle((templateSetting.NumberOfRegionsBottom - 1 - i) * width, imageHeight - maxSearchLength - this.PermittedBorder, width, maxSearchLength + this.PermittedBorder);

                this.rectangles.Add(new AreaRectangle(areaNumber, area, 2));
                areaNumber++;
            }

            height = imageHeight / templateSetting.NumberOfRegionsLeft;
            for (var i = 0; i < templateSetting.NumberOfRegionsLeft; i++)
            {
                // The reversed index makes left numbering run bottom to top.
                var area = new Rectangle(0, (templateSetting.NumberOfRegionsLeft - 1 - i) * height, maxSearchLength + this.PermittedBorder, height);

                this.rectangles.Add(new AreaRectangle(areaNumber, area, 3));
                areaNumber++;
            }

            // The inner area starts at maxSearchLength, so it overlaps each edge strip by
            // PermittedBorder pixels.
            var inner = new Rectangle(maxSearchLength, maxSearchLength, imageWidth - maxSearchLength - maxSearchLength, imageHeight - maxSearchLength - maxSearchLength);
            this.rectangles.Add(new AreaRectangle(areaNumber, inner, 4));
            // This separate copy carries number -1 and stays outside the numbered list.
            this.innerRectangle = new AreaRectangle(-1, new Rectangle(maxSearchLength, maxSearchLength, imageWidth - maxSearchLength - maxSearchLength, imageHeight - maxSearchLength - maxSearchLength), 4);
        }
    }
}
