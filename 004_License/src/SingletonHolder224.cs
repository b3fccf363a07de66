/// <summary>
/// Returns the fingerprint text from SystemIdentity.GetFingerprintText, passed through unchanged.
/// </summary>
internal static class SingletonHolder224
{
    internal static string avh()
    {
        return SystemIdentity.GetFingerprintText();
    }
}
