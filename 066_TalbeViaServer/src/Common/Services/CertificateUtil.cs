using System.Linq;
using System.Security.Cryptography.X509Certificates;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Common.Services
{
	/// <summary>
	/// Finds the server certificate that the certificate setup installs: subject "CN=&lt;SubjectName&gt;"
	/// in the My store of StoreLocation (both appSettings, as the setup reads them).
	/// </summary>
	public static class CertificateUtil
	{
		public static X509Certificate2 GetSTSCertificate()
		{
			var subjectName = AppSettingsHelper.GetAppSettingsString("SubjectName", System.Environment.MachineName);
			var location = AppSettingsHelper.GetAppSettingsEnum("StoreLocation", StoreLocation.LocalMachine);
			var store = new X509Store(StoreName.My, location);
			store.Open(OpenFlags.ReadOnly);
			try
			{
				var found = store.Certificates.Cast<X509Certificate2>()
					.FirstOrDefault(c => c.Subject == "CN=" + subjectName);
				if (found == null)
					throw new System.InvalidOperationException(string.Format("Сертификат CN={0} не найден в хранилище My ({1})", subjectName, location));
				return found;
			}
			finally
			{
				store.Close();
			}
		}
	}
}
