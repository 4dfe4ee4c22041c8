using System;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;

namespace TalbeVia.Client.Core
{
	/// <summary> 
	/// Служит для блокировки изменения состояния системы, пока выполняются операции.
	/// НЕ предназначен для длительных или асинхронных операций! Простой, легковесный.
	/// </summary>
	sealed class BusyStateHolder
	{
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Одноразовая обёртка для <see cref="BusyStateHolder"/>. Расходуется.
		/// </summary>
		public sealed class Once
		{
			private readonly BusyStateHolder _busy;
			private bool started;
			private bool ended;

			public Once(BusyStateHolder busy)
			{
				_busy = busy;
			}

			public void BeginOper(object owner)
			{
				lock (this)
				{
					if (started)
						return;
					started = true;

					_busy.BeginOper(owner);
				}
			}

			public void EndOper()
			{
				lock (this)
				{
					if (ended)
						return;
					ended = true;

					if (!started) // BeginOper не был вызван -- последующий BeginOper уже не начнёт операцию
					{
						started = true;
						return;
					}

					_busy.EndOper();
				}
			}
		}

		private int _counter;
		private object _owner;
		private Action<object> _onFree;

		public void BeginOper(object owner)
		{
			if (owner == null)
				throw new LoggedArgumentNullException("owner must be passed", log);
			// не обязательно при каждом BeginOper передавать ТОТ ЖЕ owner
			lock (this)
			{
				++_counter;
				// The most recent owner overwrites earlier ones, and it is what the callback
				// receives.
				_owner = owner;
			}
		}

		public void EndOper()
		{
			lock (this)
			{
				if (--_counter > 0)
					return;

				// состояние освободилось
				if (_onFree != null)
				{
					var action = _onFree;
					// Cleared before the call so the callback runs once per freeing, even if it
					// throws.
					_onFree = null;

					// Runs inside the lock, so other threads' BeginOper and IsBusy wait until it
					// returns.
					action(_owner);
				}
			}
		}

		/// <summary>
		/// Only one callback is kept. Each busy call replaces the previous one, and a call that
		/// finds the system free stores nothing.
		/// </summary>
		public bool IsBusy(Action<object> onFree)
		{
			lock (this)
			{
				if (_counter == 0)
				{
					return false; // свободно, можно трансформировать состояние системы
				}

				// занято, не трансформируется состояние
				_onFree = onFree; // выполнится при освобождении состояния
				return true;
			}
		}
	}
}
