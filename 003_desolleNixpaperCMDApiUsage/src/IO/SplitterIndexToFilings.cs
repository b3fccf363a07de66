using System.Collections.Generic;
using System.Xml.Serialization;
using de.solleNix.paperCMD.Common;

namespace de.solleNix.paperCMD.IO
{
    /// <summary>
    /// The filings a document goes to when a page is split by one splitter index. The filings are
    /// stored by name and bound again by ProcessingSetting.ApplyFilings.
    /// </summary>
    public class SplitterIndexToFilings
    {
        public AssignedFor SplitterIndex { get; set; }

        public List<string> FilingNames { get; set; } = new List<string>();

        [XmlIgnore]
        public List<IFiling> Filings { get; set; } = new List<IFiling>();
    }
}
