/*
 * Cdecl delegate type for a native call that closes an encoder handle and returns a
 * SecurityResult.
 */
using System;
using System.Runtime.InteropServices;

namespace TalbeVia.Security.Client.Api
{
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult CloseEncoderDelegate(IntPtr hEncoder);
}
