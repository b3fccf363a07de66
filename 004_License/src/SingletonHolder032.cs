using System.Collections.Generic;
using com.softwarekey.Client.Licensing;

internal static class SingletonHolder032
{
    internal static List<SystemIdentifierAlgorithm> agm()
    {
        return SystemIdentity.GetIdentifierAlgorithms();
    }
}
