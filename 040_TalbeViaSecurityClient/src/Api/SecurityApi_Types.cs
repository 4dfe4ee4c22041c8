/*
 * Declares the native-interop shapes for the security library: function-pointer delegates with C
 * calling convention, enums whose numeric values cross the native boundary, and sequential structs
 * whose field order and packing must match the native layout. Callers pass the delegates byte
 * arrays with a matching length argument, and get native buffers back as IntPtr/size pairs.
 * Reordering any struct field or changing an enum value changes what the native side reads.
 */
using System;
using System.Runtime.InteropServices;

namespace TalbeVia.Security.Client.Api
{
	/// <summary>
	/// Cdecl means the caller clears the stack, so the native function behind this pointer must use
	/// the C calling convention.
	/// </summary>
	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult OpenEncoderDelegate(IntPtr handle, [MarshalAsAttribute(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)] byte[] markant, int markantSize, out IntPtr phEncoder);

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult ResetPasswordCacheDelegate(IntPtr handle);

	/// <summary>
	/// Each member from UserSign upward is a distinct power of two, so any set combines with
	/// bitwise OR; for example UserSign | SS_GETSIGNINFO_ISSUER = 1 | 256 = 257.
	/// </summary>
	[Flags]
	enum SecurityCertificate
	{
		UserSign = 1,
		TimestampSign = 2,
		SS_GETSIGNINFO_NO_SERIAL = 4,
		SS_GETSIGNINFO_NO_KEYID = 8,
		SS_GETSIGNINFO_NO_USERID = 16,
		SS_GETSIGNINFO_NO_USERSIGN = 32,
		SS_GETSIGNINFO_NO_USERDATA = 64,
		SS_GETSIGNINFO_NO_ALGORITHM = 128,
		SS_GETSIGNINFO_ISSUER = 256,
		SS_GETSIGNINFO_SUBJECT = 512,
		SS_GETSIGNINFO_CERTIFICATE = 1024,
		SS_GETSIGNINFO_NO_CERTIFICATE_READ = 2048, 
		/// <summary>
		/// Bit 15 (32768), the same value used by the other ALLOC flags in this file.
		/// </summary>
		SS_GETSIGNINFO_ALLOC_FLAG = 32768
	}

	enum SecurityOptionType
	{
		UnsignedLong = 1,
		String = 2
	}

	/// <summary>
	/// The values run 0 to 4, so Version3 has the same bits as Version1 | Version2; match a version
	/// by equality rather than by bit test.
	/// </summary>
	[Flags]
	enum SignInfoVersion
	{
		Unknown = 0,
		Version1 = 1,
		Version2 = 2,
		Version3 = 3,
		Version4 = 4
	}

	enum SignatureFormat
	{
		SS_SIGNATURE_FORMAT_DEFAULT = 0,
		SS_SIGNATURE_FORMAT_OLD_NATIVE = 1,
		SS_SIGNATURE_FORMAT_NATIVE = 2,
		SS_SIGNATURE_FORMAT_PKCS7 = 3
	}

	enum SignatureObject
	{
		SS_SIGNOBJECT_BUFFER = 1,
		SS_SIGNOBJECT_FILE = 2
	}

	[Flags]
	enum SignatureObjectFlag
	{
		SS_SIGNOBJECT_TIMESTAMP_FLAG = 1,
		SS_SIGNOBJECT_ALLOC_FLAG = 32768
	}

	/// <summary>
	/// Each pb/cb field pair is a native pointer plus its length.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	public struct TRecipientExW
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszUserID;
		public IntPtr pbKeyID;
		public int cbKeyIDSize;
		public IntPtr pbEncodedSessionKey;
		public int cbEncodedSessionKeySize;
		public SecurityResult nResult;
		/// <summary>
		/// ByValTStr stores the text inline as 1024 UTF-16 characters (2048 bytes); longer text is
		/// cut so that a terminating null fits.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 1024)]
		public string pchErrorMessage;
	}

	/// <summary>
	/// Strings without MarshalAs take CharSet.Unicode and travel as UTF-16 pointers; Pack = 8
	/// aligns each pointer field on 64-bit.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
	public struct TSignatureInfoEx2W
	{
		internal string pwszUserId;
		internal uint cchUserId;
		internal IntPtr pbKeyId;
		internal uint cbKeyId;
		/// <summary>
		/// FILETIME counts 100-nanosecond intervals since 1601 UTC in two 32-bit halves.
		/// </summary>
		internal System.Runtime.InteropServices.ComTypes.FILETIME ftSignTime;
		internal IntPtr pbAddInfo;
		internal uint cbAddInfo;
		internal uint cbUserSignLength;
		internal string pwszAlgorithmId;
		internal uint cchAlgorithmId;
		internal uint dwCertErrorCode;
		internal IntPtr pbSerial;
		internal uint cbSerial;
		internal uint dwSignatureFormat;
		internal IntPtr pbEncodedIssuer;
		internal uint cbEncodedIssuer;
		internal IntPtr pbEncodedSubject;
		internal uint cbEncodedSubject;
		internal IntPtr pbCertificate;
		internal uint cbCertificate; 
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
	public struct TSignatureInfoExW
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszUserID;
		public uint cbUserIDSize;
		public IntPtr pbKeyID;
		public uint cbKeyIDSize;
		/// <summary>
		/// This low/high pair is a FILETIME split in two; rebuild it as ((long)high &lt;&lt; 32) |
		/// (uint)low.
		/// </summary>
		public int dtTime_lowDateTime;
		public int dtTime_highDateTime;
		public IntPtr pbAddInfo;
		public uint cbAddInfoSize;
		public int cbUserSignLength;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszAlgorithmID;
		public uint cbAlgorithmIDSize;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8, CharSet = CharSet.Unicode)]
	public struct TUserInfoEx3
	{
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszUserID;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszCommonName;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszCountry;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszOrganization;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszDepartment;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszJob;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszCity;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszState;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszStreet;
		[MarshalAs(UnmanagedType.LPWStr)]
		public string pszEMail;
	}

	[StructLayout(LayoutKind.Sequential, Pack = 8)]
	public struct TUserInfoStruct
	{
		/// <summary>
		/// On 64-bit, Pack = 8 puts data3 at offset 8, leaving 4 padding bytes after this int.
		/// </summary>
		public int dwSize;
		public TUserInfoEx3 data3;
	}

	[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
	delegate SecurityResult Timestamp2Delegate(IntPtr handle, [MarshalAsAttribute(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex= 2)] byte[] pbSignature, int cbSignatureSize, TimestampFlag flag, ref IntPtr pbTimestampedSignature, ref int pcbTimestampedSignatureSize);

	[Flags]
	enum TimestampFlag
	{
		SS_TIMESTAMP_ALLOC_FLAG = 32768
	}
	[Flags]
	enum VerifyObjectSignFlag
	{
		SS_DEFAULT = 0
	}

}
