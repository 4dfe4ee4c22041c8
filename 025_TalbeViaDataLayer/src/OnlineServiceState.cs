/*
 * Implements IServiceState with fixed availability flags: the online server and authorization
 * report available, while the offline server and local storage report unavailable.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.DataLayer
{
    class OnlineServiceState : IServiceState
    {
        /// <summary>
        /// Nothing in this class assigns these fields after initialization, so each getter returns
        /// the same value for the object's whole lifetime.
        /// </summary>
        bool _isOnlineServerAvailable = true;
        bool _isOfflineServerAvailable = false;
        bool _isLocalStorageAvailable = false;
        bool _isAuthorizationAvailable = true;

        #region Члены IServiceState

        public bool IsOnlineServerAvailable
        {
            get { return _isOnlineServerAvailable; }
        }

        public bool IsOfflineServerAvailable
        {
            get { return _isOfflineServerAvailable; }
        }

        public bool IsLocalStorageAvailable
        {
            get { return _isLocalStorageAvailable; }
        }

        public bool IsAuthorizationAvailable
        {
            get { return _isAuthorizationAvailable; }
        }

        #endregion
    }
}
