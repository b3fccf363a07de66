/*
 * Encodes text as UTF-8 bytes, without byte order mark; null throws.
 */
using System.Text;

internal static class SingletonHolder222
{
    internal static byte[] avd(string value)
    {
        return Encoding.UTF8.GetBytes(value);
    }
}
