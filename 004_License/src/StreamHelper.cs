/*
 * Throws InvalidOperationException for a null stream and otherwise returns whatever
 * BufferedStreamFactory.xt returns for it.
 */
using System;
using System.IO;

internal sealed class StreamHelper
{
    internal static Stream WrapStream(Stream stream)
    {
        if (stream == null)
        {
            throw new InvalidOperationException("UnableToCreateReflectedConstructor");
        }
        return BufferedStreamFactory.xt(stream);
    }
}
