/*
 * Adds a regular expression pattern to a validation setting.
 */
namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public interface IDRRegexValidationSetting : IValidationSetting
    {
        string RegexPattern { get; set; }
    }
}
