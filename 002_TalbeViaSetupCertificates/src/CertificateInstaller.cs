/*
 * Installs the generated certificate into the configured store location unless one with the same
 * subject already exists. CreateAndInstallCerts looks in the Personal (My) store for an exact
 * subject DN match. If none is found, it imports the certificate with its private key there,
 * grants the configured accounts read access to the key container, then adds the public-only
 * certificate to TrustedPeople. GetCertifcatesNumber counts matches in My so the caller can stop
 * when duplicates exist.
 */
using System;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using log4net;

namespace TalbeVia.Setup.Certificates
{
	public class CertificateInstaller
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public static int GetCertifcatesNumber()
		{
			return ExistDouble(SettingsHelper.SubjectName, StoreName.My, SettingsHelper.StoreLocation);
		}

		public static void CreateAndInstallCerts()
		{
			// Keys are generated here even when the check below finds an existing certificate and
			// nothing is installed.
			var generator = new CertificateGenerator(SettingsHelper.SubjectName, SettingsHelper.ValidFrom, SettingsHelper.ValidTo);

			X509Certificate2 certificate;
			var storeName = StoreName.My;
			if (!CheckExist(SettingsHelper.SubjectName, storeName, SettingsHelper.StoreLocation))
			{
				certificate = generator.CertificateWithPrivateKey;

				foreach (var user in SettingsHelper.GrantAccessUsers)
				{
					log.InfoFormat("Set Read right for [{0}]", user);
					AddReadRights(certificate, user);
				}

				log.InfoFormat("CreateAndInstallCerts. Save PK to {0}", storeName);
				AddCertificate(certificate, storeName);

				certificate = generator.Certificate;

				foreach (var user in SettingsHelper.GrantAccessUsers)
				{
					AddReadRights(certificate, user);
				}

				storeName = StoreName.TrustedPeople;
				AddCertificate(certificate, storeName);
				log.InfoFormat("CreateAndInstallCerts. Save certificate to {0}", storeName);
			}
		}

		/// <summary>
		/// Compares the whole subject DN string with "CN=&lt;name&gt;", so a certificate whose
		/// subject carries extra attributes does not match.
		/// </summary>
		private static bool CheckExist(string cnName, StoreName storeName, StoreLocation storeLocation)
		{
			X509Store store = new X509Store(storeName, storeLocation);
			store.Open(OpenFlags.ReadOnly);

			var cn = string.Format("CN={0}", cnName);

			foreach (X509Certificate2 c in store.Certificates)
			{
				if (c.SubjectName.Name == cn)
				{
					store.Close();
					log.InfoFormat("CheckExist. Found [{0}] storeName = {1}, storeLocation={2}", cn, storeName, storeLocation);
					return true;
				}
			}

			store.Close();
			log.InfoFormat("CheckExist. Not Found [{0}] storeName = {1}, storeLocation={2}", cn, storeName, storeLocation);
			return false;
		}

		/// <summary>
		/// Uses the same exact subject match as CheckExist but counts every match instead of
		/// stopping at the first; the finally closes the store even when enumeration throws.
		/// </summary>
		private static int ExistDouble(string cnName, StoreName storeName, StoreLocation storeLocation)
		{
			X509Store store = new X509Store(storeName, storeLocation);
			store.Open(OpenFlags.ReadOnly);

			try
			{
				var cn = string.Format("CN={0}", cnName);
				int count = store.Certificates.Cast<X509Certificate2>().Count(x => x.SubjectName.Name == cn);

				log.InfoFormat("ExistDouble. Found {3} [{0}] storeName = {1}, storeLocation={2}", cn, storeName, storeLocation, count);
				return count;
			}
			finally
			{
				store.Close();
			}
		}

		private static void AddCertificate(X509Certificate2 certificate, StoreName storeName)
		{
			X509Store store = new X509Store(storeName, SettingsHelper.StoreLocation);

			store.Open(OpenFlags.ReadWrite);
			store.Add(certificate);
		
			store.Close();
		}

		/// <summary>
		/// Only keys exposed as RSACryptoServiceProvider are handled; a certificate without a
		/// private key, such as the public-only one, gives null here and is skipped.
		/// </summary>
		private static void AddReadRights(X509Certificate2 certificate, string userName)
		{
			var provider = certificate.PrivateKey as RSACryptoServiceProvider;

			if (provider != null)
			{
				var csp = new CspParameters(
							provider.CspKeyContainerInfo.ProviderType,
							provider.CspKeyContainerInfo.ProviderName,
							provider.CspKeyContainerInfo.KeyContainerName);

				// UseExistingKey makes the provider open the container created by the machine-key
				// import rather than a new one.
				csp.Flags = CspProviderFlags.UseMachineKeyStore | CspProviderFlags.UseExistingKey;

				csp.CryptoKeySecurity = provider.CspKeyContainerInfo.CryptoKeySecurity;

				var account = new NTAccount(userName);
				// Translate throws when the account name cannot be resolved, and that exception
				// aborts the whole install.
				var sid = (SecurityIdentifier)account.Translate(typeof(SecurityIdentifier));
				csp.CryptoKeySecurity.AddAccessRule(
					new CryptoKeyAccessRule(sid, CryptoKeyRights.GenericRead, AccessControlType.Allow));

				// Constructing the provider with these parameters writes the updated access rules
				// to the key container, so the block needs no body.
				using (var cryptoProvider = new RSACryptoServiceProvider(csp))
				{
				}
			}
		}
	}
}
