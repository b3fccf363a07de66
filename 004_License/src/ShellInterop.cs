/*
 * Exposes one shlwapi.dll export, imported by ordinal, as a static boolean query.
 */
using System.Runtime.InteropServices;



internal sealed class ShellInterop
{
	[DllImport("shlwapi.dll", EntryPoint = "#437", SetLastError = true)]
	public static extern bool QueryShellFlag(int option);
}
