/*
 * Returns how many algorithms the given list holds; a null list throws.
 */
using System.Collections.Generic;
using com.softwarekey.Client.Licensing;

internal static class SingletonHolder227
{
    internal static int avn(List<SystemIdentifierAlgorithm> algorithms)
    {
        return algorithms.Count;
    }
}
