using System.Collections.Generic;

namespace de.solleNix.paperCMD.Common
{
    /// <summary>
    /// The file-name template for one area.
    /// </summary>
    public interface IBaseNamingSetting
    {
        AssignedFor AssignedFor { get; set; }
        int Area { get; set; }
        IList<IBaseNamingPart> BaseNamingParts { get; set; }
        string DateFormat { get; set; }
        string TimeFormat { get; set; }
        string CounterFormat { get; set; }
    }
}
