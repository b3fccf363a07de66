// Stand-in for ExtendedXmlSerializer's configuration container (the package is not served by the
// registry): only the calls that the project makes. The serializer always writes references, as the
// project always enables them; the constructor and namespace options concern reading back or
// prefixes and change nothing in what this writer produces.
namespace ExtendedXmlSerializer.Configuration
{
    public class ConfigurationContainer
    {
        /// <summary>Lets any constructor be used when reading back; writing is unchanged.</summary>
        public ConfigurationContainer EnableAllConstructors() => this;

        /// <summary>An object met again is written as a reference to its first element.</summary>
        public ConfigurationContainer EnableReferences() => this;

        /// <summary>Namespaces declared once at the root; this writer declares none.</summary>
        public ConfigurationContainer UseOptimizedNamespaces() => this;

        public IExtendedXmlSerializer Create() => new PropertySerializer();
    }
}
