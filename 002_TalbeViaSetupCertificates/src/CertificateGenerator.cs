/*
 * Builds a self-signed RSA certificate for the configured subject and supplies it in two forms for
 * installation in Windows certificate stores. The constructor stores the subject and validity,
 * then generates a 2048-bit key pair at once and signs the certificate with its own private key
 * using Bouncy Castle, so both fields are set before any property is read.
 * CertificateWithPrivateKey passes key and certificate through a password-protected PKCS#12 temp
 * file to get an X509Certificate2 with a persisted machine key. Certificate converts only the
 * public certificate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.Utilities;
using log4net;
using Org.BouncyCastle.X509.Extension;

namespace TalbeVia.Setup.Certificates
{
	class CertificateGenerator
	{	
		private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#region Fields

		/// <summary>
		/// Key pair generated once per instance; its private half both signs the certificate and is
		/// exported with it.
		/// </summary>
		private AsymmetricCipherKeyPair _keyPair;
		private Org.BouncyCastle.X509.X509Certificate _certificate;

		private string _subjectName;
		private DateTime _validFrom;
		private DateTime _validTo;

		#endregion

		#region Constructors

		public CertificateGenerator(string subjectName, DateTime validFrom, DateTime validTo)
		{
			_subjectName = subjectName;
			_validFrom = validFrom;
			_validTo = validTo;

			GenerateCert();
		}

		#endregion

		#region Private methods

		private void GenerateCert()
		{
			var rsaKeyGenerator = new RsaKeyPairGenerator();
			rsaKeyGenerator.Init(new KeyGenerationParameters(new SecureRandom(new CryptoApiRandomGenerator()), 2048));
			_keyPair = rsaKeyGenerator.GenerateKeyPair();

			var privateKey = _keyPair.Private;
			var publicKey = _keyPair.Public;

			// One attribute table serves both names: the issuer takes CN and OU in that order, the
			// subject only CN, so issuer and subject DNs differ even though the certificate signs
			// itself.
			IDictionary attrs = new Hashtable();
			attrs[X509Name.CN] = _subjectName;
			attrs[X509Name.OU] = "TalbeVia Application Server";

			IList issuerOrder = new ArrayList();
			issuerOrder.Add(X509Name.CN);
			issuerOrder.Add(X509Name.OU);

			var certGen = new X509V3CertificateGenerator();
			var certRnd = new SecureRandom(new CryptoApiRandomGenerator());
			// The serial is a random 120-bit probable prime, so it is positive and unlikely to
			// repeat between runs.
			var serial = BigInteger.ProbablePrime(120, certRnd);
			var issuerName = new X509Name(issuerOrder, attrs);

			IList subjectOrder = new ArrayList();
			subjectOrder.Add(X509Name.CN);
			var subjectName = new X509Name(subjectOrder, attrs);

			certGen.SetSerialNumber(serial);
			certGen.SetIssuerDN(issuerName);
			certGen.SetNotBefore(_validFrom);
			certGen.SetNotAfter(_validTo);
			certGen.SetSubjectDN(subjectName);
			certGen.SetPublicKey(publicKey);
			certGen.SetSignatureAlgorithm("SHA256WITHRSA");

			var extendedKeyUsage = new ExtendedKeyUsage(new[]
			{
				KeyPurposeID.IdKPServerAuth,
				KeyPurposeID.IdKPClientAuth
			});

			// The extension is marked critical and limits the certificate to TLS server and client
			// authentication.
			certGen.AddExtension(X509Extensions.ExtendedKeyUsage, true, extendedKeyUsage);

			// The authority key identifier is built from this certificate's own public key, issuer
			// name and serial, which fits a certificate that signs itself.
			var authorityKeyIdentifier = new AuthorityKeyIdentifier(
				SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(publicKey),
				new GeneralNames(new GeneralName(issuerName)),
				serial);
			certGen.AddExtension(X509Extensions.AuthorityKeyIdentifier, true, authorityKeyIdentifier);

			_certificate = certGen.Generate(privateKey);
		}

		/// <summary>
		/// Each call writes a fresh temp PKCS#12 file and imports it again, and the finally deletes
		/// the file whether or not the import succeeds. MachineKeySet with PersistKeySet keeps the
		/// imported private key in the machine key store after the object is released, and the
		/// installer relies on this when it grants read rights.
		/// </summary>
		private X509Certificate2 GetCertificateWithPrivateKey()
		{
			const string password = "PFX_PASSWORD_PLACEHOLDER";

			var tmpFile = new FileInfo(Path.GetTempFileName());

			try
			{
				var store = new Pkcs12Store();

				var certificateEntry = new X509CertificateEntry(_certificate);
				// The certificate and key entries share the subject name as their alias, so the
				// key is linked to a chain of this one certificate.
				store.SetCertificateEntry(_subjectName, certificateEntry);

				store.SetKeyEntry(
				   _subjectName,
				   new AsymmetricKeyEntry(_keyPair.Private),
				   new[] { certificateEntry });

				using (var tmpFileStream = tmpFile.Create())
				{
					store.Save(
						tmpFileStream,
						password.ToCharArray(),
						new SecureRandom(new CryptoApiRandomGenerator()));
				}

				return new X509Certificate2(
						tmpFile.FullName,
						password,
						X509KeyStorageFlags.MachineKeySet |
						X509KeyStorageFlags.Exportable |
						X509KeyStorageFlags.PersistKeySet);
			}
			finally
			{
				tmpFile.Delete();
			}
		}

		#endregion

		#region Public methods

		public X509Certificate2 CertificateWithPrivateKey
		{
			get { return GetCertificateWithPrivateKey(); }
		}

		/// <summary>
		/// Public certificate only, with no private key attached.
		/// </summary>
		public X509Certificate2 Certificate
		{
			get
			{
				return new X509Certificate2(DotNetUtilities.ToX509Certificate(_certificate));
			}
		}

		#endregion
	}
}
