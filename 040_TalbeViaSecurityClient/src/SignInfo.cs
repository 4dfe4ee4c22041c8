/*
 * Carries details read from an electronic signature. ExtSignInfo is a read-only record of key,
 * timestamp, issuer and organisational fields. SignInfo holds the signer SID, key, UTC signing
 * time, signature length and an optional certificate, which Dispose releases.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace TalbeVia.Security.Client
{
    public class ExtSignInfo
    {
        public readonly string KeyID;
        public readonly DateTime Timestamp;
        public readonly string Issuer;
        public readonly string Organisation;
		public readonly string Department;
		public readonly string Position;
        
        public ExtSignInfo(DateTime timestamp, string keyID, string issuer, string organisation, string department, string position)
        {
			Timestamp = timestamp;
            KeyID = keyID;
            Issuer = issuer;
			Organisation = organisation;
			Department = department;
			Position = position;
        }
    }

	/// <summary>
	/// Информация о ЭЦП
	/// </summary>
    public class SignInfo : IDisposable
    {
        /// <summary>
        /// Dispose sets this field to null, after which Certificate returns null.
        /// </summary>
        public X509Certificate2 _certificate;

        /// <summary>
        /// Время подписивания
        /// </summary>
        public readonly DateTime SignDateUtc;

        public readonly string UserSID;

        public readonly string KeyID;

        /// <summary>
        /// Converted on every read using the machine's current time zone; ToLocalTime treats an
        /// Unspecified kind as UTC and returns a Local value unchanged.
        /// </summary>
        public DateTime Timestamp { get { return SignDateUtc.ToLocalTime(); } }
        public X509Certificate2 Certificate { get { return _certificate; } }

        public readonly int UserSignLength;
        public SignInfo(string UserSID, DateTime signDate, string KeyID, int userSignLength, X509Certificate2 certificate)
        {
            this.UserSID = UserSID;
            this.SignDateUtc = signDate;
            this.KeyID = KeyID;
            UserSignLength = userSignLength;
            _certificate = certificate;
        }

        #region IDisposable Members

        public void Dispose()
        {
            // Exchange takes and clears the field in one atomic step, so repeated or concurrent
            // Dispose calls reset the certificate only once.
            var certificate = Interlocked.Exchange(ref _certificate, null);
            if(certificate != null)
            {
                certificate.Reset();
            }
        }

        #endregion
    }
}
