// Stand-in for the licence client library's system identifiers and identifier algorithms.
namespace com.softwarekey.Client.Licensing
{
    public class SystemIdentifier
    {
        public string Type { get; }
    }

    public class SystemIdentifierAlgorithm
    {
    }
}
