/*
 * Fixed service state for offline operation. Only local storage reports as available. The online
 * server, the offline server and authorization always report as unavailable, and since the values
 * are constants nothing can change them at run time.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline
{
    public class OfflinePolicy : IServiceState
    {
        #region IServiceState Members

        public bool IsOnlineServerAvailable
        {
            get
            {
                return false;
            }
        }

        public bool IsOfflineServerAvailable
        {
            get
            {
                return false;
            }
        }

        public bool IsLocalStorageAvailable
        {
            get
            {
                return true;
            }
        }

        public bool IsAuthorizationAvailable
        {
            get
            {
                return false;
            }
        }

        #endregion
    }
}
