using System;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace de.solleNix.paperCMD.Api
{
  /// <summary>
  /// Plain Win32 imports used for raw pixel copies between unmanaged buffers.
  /// </summary>
  internal static class NativeMethods
  {
    /// <summary>
    /// Copies length bytes from src to dest with no bounds check; both pointers must cover at least
    /// that many bytes. CopyMemory is only a header macro; kernel32 exports RtlMoveMemory.
    /// </summary>
    [DllImport("Kernel32.dll", EntryPoint = "RtlMoveMemory")]
    public static extern void CopyMemory(IntPtr dest, IntPtr src, uint length);
  }
}
