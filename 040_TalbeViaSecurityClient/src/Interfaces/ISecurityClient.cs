/*
 * Public operations of the security client: signing files or buffers in a chosen format, checking
 * signatures, encrypting and decrypting files for a set of users, and reading signature details.
 * Verification returns a SignCheckResult instead of throwing for an invalid signature.
 */
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.Security.Client.Interfaces
{
	public interface ISecurityClient
	{
		byte[] SignFile(string fileName, SignFormat format);
		byte[] SignBuffer(byte[] buffer, SignFormat format);
		SignCheckResult VerifyFileSign(string fileName, byte[] signature);
		SignCheckResult VerifyBufferSign(byte[] buffer, byte[] signature);
		/// <summary>
		/// Same inputs as VerifyFileSign; the result is the same SignCheckResult type.
		/// </summary>
		SignCheckResult GetFileSignStatus(string fileName, byte[] signature);
		SignCheckResult GetBufferSignStatus(byte[] buffer, byte[] signature);
		void EncodeFile(string sourceFileName, string targetFileName, CryptUserInfo[] cryptUsers);
		void DecodeFile(string sourceFileName, string targetFileName, byte[] key);
		CryptUserInfo[] CryptCheckRecipients(string[] userSiDs);
		SignInfo GetSignInfo(byte[] signature, bool loadCertificate);

		ExtSignInfo GetExtSignInfo(byte[] signature);
		FullSignatureInfoEx GetFullSignatureInfoEx(byte[] signature);
		void BeginOperation();
		void BeginDocOperation();
		byte[] CertifySignature(byte[] clientSignature);
		void CalculateMarkands(byte[] markand, CryptUserInfo[] cryptUsers);	
	}
}
