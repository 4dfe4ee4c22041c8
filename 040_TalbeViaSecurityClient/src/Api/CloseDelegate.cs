using System;
using System.Runtime.InteropServices;

namespace TalbeVia.Security.Client.Api
{
    // закрывает библиотеку безопасности
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    delegate SecurityResult CloseDelegate(IntPtr handle);
}
