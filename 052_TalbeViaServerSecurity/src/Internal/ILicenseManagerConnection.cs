/*
 * Read-only contract for licence state: an optional licence date, a user-limit overrun flag and
 * server licence validity.
 */
#region

using System;

#endregion

namespace TalbeVia.Server.Security.Internal
{
    internal interface ILicenseManagerConnection
    {
        #region Public Properties

        DateTime? LicenseDate { get; }

        bool IsLicencedUsersLimitExceeded { get; }

        bool IsServerLicenceValid { get; }

        #endregion
    }
}
