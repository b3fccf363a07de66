using System;

internal static class KeyDisposer
{
    internal static void acl(IDisposable disposable)
    {
        disposable.Dispose();
    }
}
