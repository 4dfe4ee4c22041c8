/*
 * Composite service state that answers each availability question from a different source. The
 * connection reports the offline server, and the local data manager reports local storage. The
 * online data manager reports both the online server and authorization. Nothing is cached, so
 * every property read queries its source anew.
 */
using TalbeVia.BusinessObjects.Interfaces;
using Talbevia.Client.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces.Data;

namespace TalbeVia.Client.Offline
{
	public class ServiceState:IServiceState
	{
		IAASConnection _connection;
		ILocalDataManager _localDataManager;
        IOnlineDataManager _onlineDataManager;

        public ServiceState(IAASConnection connection, IOnlineDataManager onlineDataManager, ILocalDataManager localDataManager)
		{
			_connection = connection;
			_onlineDataManager = onlineDataManager;
			_localDataManager = localDataManager;
		}

		#region IServiceState Members

		public bool IsOnlineServerAvailable
		{
			get 
			{ 
				return _onlineDataManager.ServiceState.IsOnlineServerAvailable; 
			}
		}

		public bool IsOfflineServerAvailable
		{
			get 
			{ 
				return _connection.IsServerAvailable; 
			}
		}

		public bool IsLocalStorageAvailable
		{
			get 
			{ 
				return _localDataManager.ServiceState.IsLocalStorageAvailable; 
			}
		}

		public bool IsAuthorizationAvailable
		{
			get
			{
				return _onlineDataManager.ServiceState.IsAuthorizationAvailable;
			}
		}

		#endregion
	}
}
