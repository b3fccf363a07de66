using System.Diagnostics;

internal static class Logger
{
    internal static void aav(string message)
    {
        Trace.WriteLine(message);
    }
}
