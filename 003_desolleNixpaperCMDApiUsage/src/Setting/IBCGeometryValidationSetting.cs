/*
 * Adds an expected width and height, each with its own tolerance, to a validation setting.
 */
namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IBCGeometryValidationSetting : IValidationSetting
    {
        int Width { get; set; }
        int WidthTolerance { get; set; }
        int Height { get; set; }
        int HeightTolerance { get; set; }
    }
}
