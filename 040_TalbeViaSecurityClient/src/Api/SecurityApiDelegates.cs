/*
 * Declares the Cdecl delegate types through which the native security library's wide-string
 * exports are called, and the sequential structures that library reads and writes through
 * pointers. Every delegate returns a SecurityResult status. Results come back through out or ref
 * parameters, through caller-supplied buffers with a size passed by reference, or as native
 * pointers with their lengths. Where CharSet.Unicode is set, string and StringBuilder arguments
 * travel as UTF-16 wide strings.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TalbeVia.Security.Client.Api
{
	// Exports of the native security library that SecurityApi binds by name; the parameters follow
	// the calls in SecurityLibrary.

	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult ConfigExWDelegate(ref TUserInfoStruct userInfo, StringBuilder prefix, int prefixSize, StringBuilder container, int containerSize);

	/// <summary>
	/// The handle comes back only through the out parameter; no value goes in.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult InitializeWDelegate(ref InitInfoW initInfo, out IntPtr handle);

	/// <summary>
	/// The size is passed by reference so the native side can update it. [Out] makes the marshaller
	/// copy the array contents back into the managed buffer after the call.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult GetOptionWDelegate(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string name, [Out] byte[] buffer, ref int size, out SecurityOptionType type);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult SetOptionWDelegate(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string name, byte[] buffer, int size, SecurityOptionType type);

	/// <summary>
	/// containerInfo is a raw pointer, so the caller must supply the memory for the block and
	/// marshal it itself.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult GetContainerInfoWDelegate(IntPtr handle, IntPtr containerInfo, ref int size);

	/// <summary>
	/// The signature goes in as a managed array with its length. The native side can hand back a
	/// pointer and its byte count through info and infoSize.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult GetSignInfoWDelegate(IntPtr handle, SignInfoVersion version, SecurityCertificate flags, byte[] signature, int signatureSize, ref IntPtr info, ref int infoSize);

	/// <summary>
	/// Bool marshals timeStamp as a 4-byte Win32 BOOL rather than a 1-byte value.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult ParseSignatureWDelegate(byte[] signature, int signatureSize, IntPtr info, ref int infoSize, [MarshalAs(UnmanagedType.Bool)] bool timeStamp);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult EncodeFileWDelegate(IntPtr hEncoder, [MarshalAs(UnmanagedType.LPWStr)] string sourceFileName, [MarshalAs(UnmanagedType.LPWStr)] string targetFileName);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult DecodeFileWDelegate(IntPtr handle, [MarshalAs(UnmanagedType.LPWStr)] string sourceFileName, [MarshalAs(UnmanagedType.LPWStr)] string targetFileName, byte[] key, int keySize);

	/// <summary>
	/// [In, Out] copies the recipient array to native code and back, so the managed array shows any
	/// entries the call changes; count is the number of elements.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult CheckRecipientsWDelegate(IntPtr hEncoder, [In, Out] TRecipientExW[] recipients, int count);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult RetrieveSessionKeysWDelegate(IntPtr hEncoder, [In, Out] TRecipientExW[] recipients, int count);

	/// <summary>
	/// The description is written into the StringBuilder as UTF-16, and bufferSize is passed by
	/// reference around that buffer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
	delegate SecurityResult GetLastErrorDescriptionWDelegate(IntPtr handle, StringBuilder buffer, ref int bufferSize);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult FreeMemoryDelegate(IntPtr memory);

	/// <summary>
	/// The signature is returned as a native pointer plus length, so managed code must copy the
	/// bytes out from that pointer.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult SignObjectDelegate(IntPtr handle, SignatureFormat format, SignatureObject type, IntPtr signObject, SignatureObjectFlag flags, ref IntPtr signature, ref int signatureSize);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult VerifyObjectSignDelegate(IntPtr handle, SignatureObject type, IntPtr signObject, byte[] signature, int signatureSize, VerifyObjectSignFlag flags);
}

namespace TalbeVia.Security.Client.Api
{
	// Structures handed to the native library by pointer (SafeIntPtr marshals them); the layout
	// follows TSignatureObjectFile/TSignatureObjectBuffer/TContainerInfoExW as SecurityLibrary fills
	// and reads them.

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	struct TSignatureObjectFile
	{
		/// <summary>
		/// When the struct is marshalled, this field becomes a pointer to a null-terminated UTF-16
		/// copy of the string.
		/// </summary>
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pwszFileName;
	}

	[StructLayout(LayoutKind.Sequential)]
	struct TSignatureObjectBuffer
	{
		public IntPtr pbData;
		public int cbData;
	}

	/// <summary>
	/// Pack = 8 aligns fields as the native declaration expects on 8-byte boundaries.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
	struct TContainerInfoExW
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszUserID;
	}
}
