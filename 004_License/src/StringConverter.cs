/*
 * Formats any value as invariant-culture text; a null value gives an empty string.
 */
using System;
using System.Globalization;

internal static class StringConverter
{
    internal static string aat(object value)
    {
        return Convert.ToString(value, CultureInfo.InvariantCulture);
    }
}
