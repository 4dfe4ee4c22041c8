/*
 * Wraps another IServiceState and answers each availability query at once from cached volatile
 * flags. Each read also queues a poll of the wrapped state on the thread pool. The _refreshing
 * flag lets only one poll run at a time, so reading all four properties in a row starts at most
 * one poll, and callers see the values from the last finished poll.
 */
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline
{
	/// <summary>
	/// Доступность компонент без ожидания сети: отдает последние известные значения состояния,
	/// а опрос исходного состояния (он может ждать ответа сервера) идет в пуле потоков.
	/// </summary>
	public class AsyncPolicy : IServiceState
	{
		private readonly IServiceState _state;
		private int _refreshing;
		private volatile bool _isOnlineServerAvailable;
		private volatile bool _isOfflineServerAvailable;
		private volatile bool _isLocalStorageAvailable;
		private volatile bool _isAuthorizationAvailable;

		public AsyncPolicy(IServiceState state)
		{
			_state = state;
			// Until the first poll ends, local storage reads as available and the other three
			// flags read as false.
			_isLocalStorageAvailable = true;
			BeginRefresh();
		}

		#region IServiceState Members

		public bool IsOnlineServerAvailable
		{
			get { BeginRefresh(); return _isOnlineServerAvailable; }
		}

		public bool IsOfflineServerAvailable
		{
			get { BeginRefresh(); return _isOfflineServerAvailable; }
		}

		public bool IsLocalStorageAvailable
		{
			get { BeginRefresh(); return _isLocalStorageAvailable; }
		}

		public bool IsAuthorizationAvailable
		{
			get { BeginRefresh(); return _isAuthorizationAvailable; }
		}

		#endregion

		private void BeginRefresh()
		{
			// Один опрос за раз: пока он идет, читаются прежние значения.
			if (Interlocked.CompareExchange(ref _refreshing, 1, 0) != 0)
				return;
			ThreadPool.QueueUserWorkItem(delegate
			{
				try
				{
					_isOnlineServerAvailable = _state.IsOnlineServerAvailable;
					_isOfflineServerAvailable = _state.IsOfflineServerAvailable;
					_isLocalStorageAvailable = _state.IsLocalStorageAvailable;
					_isAuthorizationAvailable = _state.IsAuthorizationAvailable;
				}
				catch (System.Exception)
				{
					// A failed poll marks the three remote flags unavailable but keeps the last
					// local storage value.
					_isOnlineServerAvailable = _isOfflineServerAvailable = _isAuthorizationAvailable = false;
				}
				finally
				{
					// The flag is released in finally so that the next read can start a new poll
					// even after a failure.
					Interlocked.Exchange(ref _refreshing, 0);
				}
			});
		}
	}
}
