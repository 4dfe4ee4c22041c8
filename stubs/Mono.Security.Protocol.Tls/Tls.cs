// Stand-in for Mono.Security's TLS types (Mono.Security.Protocol.Tls), which Mono 6.8 no longer has; xsp4 4.2 names them.
namespace Mono.Security.Protocol.Tls
{
	using System;
	using System.IO;
	using System.Security.Cryptography;
	using System.Security.Cryptography.X509Certificates;

	/// <summary>Protocols xsp4 accepts for --protocols; it serves only plain HTTP here.</summary>
	[Flags]
	public enum SecurityProtocolType
	{
		Default = -1073741824,
		Ssl2 = 12,
		Ssl3 = 48,
		Tls = 192
	}

	public delegate AsymmetricAlgorithm PrivateKeySelectionCallback(X509Certificate certificate, string targetHost);

	public delegate bool CertificateValidationCallback(X509Certificate certificate, int[] certificateErrors);

	public abstract class SslStreamBase : Stream
	{
		/// <summary>
		/// Fixed at 0 in this stub; Mono.Security reports the negotiated strength.
		/// </summary>
		public int CipherStrength { get { return 0; } }

		public int KeyExchangeStrength { get { return 0; } }
	}

	/// <summary>TLS is not available under this Mono: xsp4 --https stops here.</summary>
	public class SslServerStream : SslStreamBase
	{
		public SslServerStream(Stream stream, X509Certificate certificate, bool clientCertificateRequired, bool ownsStream)
		{
			// Always throws here, whereas Mono.Security's SslServerStream wraps the stream for a
			// TLS server handshake.
			throw new NotSupportedException("TLS (--https) is not available under this Mono");
		}

		public PrivateKeySelectionCallback PrivateKeyCertSelectionDelegate { get; set; }

		public CertificateValidationCallback ClientCertValidationDelegate { get; set; }

		public override bool CanRead { get { return false; } }
		public override bool CanSeek { get { return false; } }
		public override bool CanWrite { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override void Flush() { }
		public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
		public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
	}
}
