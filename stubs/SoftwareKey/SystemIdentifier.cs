// Stand-in for the licence client library's system identifiers and identifier algorithms.
namespace com.softwarekey.Client.Licensing
{
    public class SystemIdentifier
    {
        public SystemIdentifier(string type, string value)
        {
            Type = type;
            Value = value;
        }

        public string Type { get; }

        public string Value { get; }
    }

    public class SystemIdentifierAlgorithm
    {
    }
}
