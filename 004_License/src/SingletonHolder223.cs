/*
 * Encodes bytes as Base64 text; a null array throws ArgumentNullException.
 */
using System;

internal static class SingletonHolder223
{
    internal static string avf(byte[] value)
    {
        return Convert.ToBase64String(value);
    }
}
