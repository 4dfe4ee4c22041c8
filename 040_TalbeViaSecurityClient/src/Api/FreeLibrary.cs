using System.Runtime.InteropServices;

namespace TalbeVia.Security.Client.Api
{
	// выполняет деинициализацию библиотеки
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult FreeLibraryDelegate();
}
