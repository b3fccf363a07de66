using System.IO;

internal sealed class BufferedStreamFactory
{
    internal static Stream xt(Stream stream)
    {
        return new BufferedStream(stream);
    }
}
