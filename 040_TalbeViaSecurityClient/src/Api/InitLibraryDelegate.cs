/*
 * Cdecl delegate type for a parameterless native library initialization call that returns a
 * SecurityResult.
 */
using System.Runtime.InteropServices;


namespace TalbeVia.Security.Client.Api
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult InitLibraryDelegate();
}
