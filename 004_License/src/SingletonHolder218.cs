/// <summary>
/// Returns the string upper-cased by invariant culture rules; null throws.
/// </summary>
internal static class SingletonHolder218
{
    internal static string auv(string value)
    {
        return value.ToUpperInvariant();
    }
}
