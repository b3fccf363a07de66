// Stand-in for ExtendedXmlSerializer's serializer interface (the package is not served by the
// registry): only Serialize is called.
using System.Xml;

namespace ExtendedXmlSerializer
{
    public interface IExtendedXmlSerializer
    {
        /// <summary>The instance as an XML document text.</summary>
        string Serialize(XmlWriterSettings settings, object instance);
    }
}
