/*
 * Field-backed service state that starts with only local storage available.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline
{
	public class OfflineServiceState:IServiceState
	{
		/// <summary>
		/// No other code in this class assigns these fields. The online server, offline server and
		/// authorization flags therefore keep their default false, and local storage stays true.
		/// </summary>
		bool _isOnlineServerAvailable;
		bool _isOfflineServerAvailable;
		bool _isLocalStorageAvailable = true;
		bool _isAuthorizationAvailable;

		#region IServiceState Members

		public bool IsOnlineServerAvailable
		{
			get
			{
				return _isOnlineServerAvailable;
			}
		}

		public bool IsOfflineServerAvailable
		{
			get
			{
				return _isOfflineServerAvailable;
			}
		}

		public bool IsLocalStorageAvailable
		{
			get
			{
				return _isLocalStorageAvailable;
			}
		}

		public bool IsAuthorizationAvailable
		{
			get { return _isAuthorizationAvailable; }
		}

		#endregion
	}
}
