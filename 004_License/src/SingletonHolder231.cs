/*
 * Creates a new, empty list of system identifier algorithms on each call.
 */
using System.Collections.Generic;
using com.softwarekey.Client.Licensing;

internal static class SingletonHolder231
{
    internal static List<SystemIdentifierAlgorithm> avv()
    {
        return new List<SystemIdentifierAlgorithm>();
    }
}
