// Stand-in for the hidden table EmbeddedData: the code's own numbers are kept in a resource that
// these sources do not hold and that may not be reconstructed. Every lookup returns the type's
// default; nothing is decoded and no value is put in place of a lookup (see README).
internal static class EmbeddedData
{
    internal static int GetInt(int index) => default(int);

    internal static float GetFloat(int index) => default(float);

    internal static double GetDouble(int index) => default(double);
}
