/*
 * Adapts an external data provider to the licence connection contract. The provider is created by
 * ExternalDataProvider.Create when each instance is built. The data-manager constructor then
 * initializes it before any property is read. Each property reads straight through to the provider
 * on every access and rethrows failures as LicenseManagerException, passing the class logger.
 */
#region

using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.x86;
using log4net;

#endregion

namespace TalbeVia.Server.Security.Internal
{
    internal class LicenseManagerComConnection : ILicenseManagerConnection
    {
        #region Static Fields

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Fields

        private readonly IExternalDataService provider = ExternalDataProvider.Create();

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Hands the data manager to the provider through its initialization interface. The cast
        /// assumes the object from Create implements IInitializableDataService; if it does not, the
        /// cast throws InvalidCastException.
        /// </summary>
        public LicenseManagerComConnection(IDataManagerEx dataManager)
        {
            ((IInitializableDataService)this.provider).Init(dataManager);
        }

        public LicenseManagerComConnection(string server)
        {
        }

        #endregion

        #region Public Properties

        public DateTime? LicenseDate
        {
            get
            {
                try
                {
                    return this.provider.LicenseDate;
                }
                catch (LicenseManagerException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    throw new LicenseManagerException("Непредвиденная ошибка.", ex, log);
                }
            }
        }

        public bool IsLicencedUsersLimitExceeded
        {
            get
            {
                try
                {
                    return this.provider.IsLicencedUsersLimitExceeded;
                }
                catch (Exception ex)
                {
                    throw new LicenseManagerException("Непредвиденная ошибка.", ex, log);
                }
            }
        }

        public bool IsServerLicenceValid
        {
            get
            {
                try
                {
                    return this.provider.IsServerLicenceValid;
                }
                catch (Exception ex)
                {
                    throw new LicenseManagerException("Непредвиденная ошибка.", ex, log);
                }
            }
        }

        #endregion
    }
}
