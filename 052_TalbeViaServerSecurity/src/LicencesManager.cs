/*
 * Exposes licence state to the server and enforces it in ValidateUserLicense. The constructor
 * always binds a LicenseManagerComConnection over the given data manager. Every property reads
 * through that connection on each access, so nothing is cached. ValidateUserLicense checks the
 * user limit first and the licence date second, and throws LicenceException at the first failure.
 * Exceptions raised by the connection itself pass through unchanged.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Security.Internal;
using log4net;

#endregion

namespace TalbeVia.Server.Security
{
    public class LicencesManager
    {
        #region Static Fields

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Fields

        private readonly ILicenseManagerConnection connection;

        #endregion

        #region Constructors and Destructors

        public LicencesManager(IDataManagerEx dataManager)
        {
            this.connection = new LicenseManagerComConnection(dataManager);
        }

        #endregion

        #region Public Properties

        public DateTime? LicenceDate
        {
            get
            {
                return this.connection.LicenseDate;
            }
        }

        #region Properties

        /// <summary>
        /// Private, and read only by ValidateUserLicense.
        /// </summary>
        private bool IsLicencedUsersLimitExceeded
        {
            get
            {
                return this.connection.IsLicencedUsersLimitExceeded;
            }
        }

        public bool IsServerLicenceValid
        {
            get
            {
                return this.connection.IsServerLicenceValid;
            }
        }

        #endregion

        #endregion

        #region Public Methods and Operators

        public void ValidateUserLicense()
        {
            // The user limit is tested before the date, so when both fail the caller sees the
            // user-limit error.
            if (this.IsLicencedUsersLimitExceeded)
            {
                throw new LicenceException("Количество лицензированных пользователей превышает количество выданных лицензий.", log);
            }

            // A null date means no expiry and passes. The date is compared with today at midnight,
            // so a licence dated today at 10:00 still passes, while one dated yesterday throws.
            DateTime? licenceDate = this.LicenceDate;
            if (licenceDate != null && licenceDate.Value < DateTime.Today)
            {
                throw new LicenceException("Лицензия сервера приложений истекла.", log);
            }
        }

        #endregion
    }
}
