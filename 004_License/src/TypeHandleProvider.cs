/*
 * Resolves a runtime type handle to its Type object via Type.GetTypeFromHandle.
 */
using System;

internal static class TypeHandleProvider
{
    internal static Type abr(RuntimeTypeHandle handle)
    {
        return Type.GetTypeFromHandle(handle);
    }
}
