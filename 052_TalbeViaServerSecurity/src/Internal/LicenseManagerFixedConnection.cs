/*
 * Fixed licence connection that needs no external provider: it reports no licence date, never
 * reports the user limit as exceeded, and always reports the server licence as valid.
 */
#region

using System;

#endregion

namespace TalbeVia.Server.Security.Internal
{
    internal class LicenseManagerFixedConnection : ILicenseManagerConnection
    {
        #region Public Properties

        public DateTime? LicenseDate
        {
            get
            {
                // A null date makes LicencesManager.ValidateUserLicense skip its expiry check.
                return (DateTime?)null;
            }
        }

        public bool IsLicencedUsersLimitExceeded
        {
            get
            {
                return false;
            }
        }

        public bool IsServerLicenceValid
        {
            get
            {
                return true;
            }
        }

        #endregion
    }
}
