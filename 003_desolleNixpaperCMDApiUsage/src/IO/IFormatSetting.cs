namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// Formats of the date, time and counter parts of a file name.
    /// </summary>
    public interface IFormatSetting
    {
        string DateFormat { get; set; }
        string TimeFormat { get; set; }
        string CounterFormat { get; set; }
    }
}
