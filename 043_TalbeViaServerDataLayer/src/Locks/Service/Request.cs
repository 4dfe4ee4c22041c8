/*
 * Tracks one lock request: its sorted items, the index of the next item to acquire, and an event
 * that is created when the request first has to wait and is set once the index passes the last
 * item.
 */
using System;
using System.Threading;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.DataLayer.Locks.Service
{
	internal sealed class Request
	{
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private int requestNumber;
		private LockItem[] items;
		private ManualResetEvent _waitHandle;
		private int position;

		public Request(int requestNumber, LockItem[] items)
		{
			this.requestNumber = requestNumber;
			this.items = items;
		}

		public int RequestNumber
		{
			get { return requestNumber; }
		}

		public LockItem[] Items
		{
			get { return items; }
		}

		/// <summary>
		/// True - если все объекты в обработке добавлены в "активные"
		/// </summary>
		public bool IsCompleted
		{
			get { return position >= items.Length; }
		}

		public LockItem CurrentObject
		{
			// Valid only while IsCompleted is false. Past the end, the array index throws.
			get { return this.Items[position]; }
		}

		public void AdvancePosition()
		{
			position++;
			// A request that never waited has no event, so completing it signals nothing.
			if (IsCompleted && _waitHandle != null)
			{
				// Все заблокировали
				_waitHandle.Set();
			}
		}

		public void EnsureEvent()
		{
			if (_waitHandle == null)
			{
				_waitHandle = new ManualResetEvent(false);
			}
		}

		/// <summary>
		/// A ManualResetEvent stays set, so a completion that happens before the wait starts is
		/// still seen. After one hour the caller gets a LockServiceException.
		/// </summary>
		public void WaitForComplection()
		{
			// вообще блокировка не должна долго выполняться
			if (!_waitHandle.WaitOne(TimeSpan.FromHours(1)))
			{
				throw new LockServiceException("Часовое ожидание блокировки истекло", log);
			}
		}
	}
}
