using System;
using System.Collections.Generic;
using System.Reflection;

using log4net;

using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Список действий, выполненных на клиенте в произвольное время либо в фоне.
	/// <para>Список действий можно выполнять, начиная с запуска приложения. Причем действия выполняются в порядке из очереди</para>
	/// <para>Список имеет особенность: пока идет выполнение задачи, очередь не обрабатывается; как только задача выполнена, выполняем ее</para>
	/// <para>Таким образом, список будет отражать то, что сделали на экране пользователи. Например, что клик на тулбаре будет выполнен после команды отчета</para>
	/// </summary>
	internal class ActionCollection : IDisposable
	{
		private ControlBlocker _owner;

		private readonly System.Threading.SynchronizationContext _syncContext;

		private IPeriodicTimerTask _timer;
		private bool isDisposed;

		private bool _insideProcessing;

		private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private long _counter;

		private readonly TimeSpan _timerPeriod;

		private readonly bool _honorIdle;

		private TimeSpan _idleWorkTime;

		public ActionCollection(ControlBlocker owner, bool honorIdle)
			: this(owner, WinFormsUtils.GetSyncronizationContext(), TimeSpan.FromMilliseconds(100), honorIdle, TimeSpan.FromMilliseconds(500)) { }

		/// <summary>
		/// Q: Int64: action id; Action: action; bool: выполнять в фоне?
		/// </summary>
		private Queue<Tuple<long, Action, bool>> _actionQueue = new Queue<Tuple<long, Action, bool>>();
		/// <summary>
		/// ordered by time
		/// DateTime: ts; long: action id; bool: выполнять в фоне?
		/// </summary>
		private LinkedList<Tuple<DateTime, long, bool>> _delayedQueue = new LinkedList<Tuple<DateTime, long, bool>>();
		/// <summary>
		/// string: key; long: actionId
		/// </summary>
		private Dictionary<string, long> _keyedActions = new Dictionary<string, long>();
		/// <summary>
		/// long: actionId; Action
		/// </summary>
		private Dictionary<long, Action> _actionMap = new Dictionary<long, Action>();


		internal ActionCollection(ControlBlocker owner, System.Threading.SynchronizationContext syncContext, TimeSpan timerPeriod, bool honorIdle, TimeSpan idleWorkTime)
		{
			_idleWorkTime = idleWorkTime;
			_owner = owner;
			_syncContext = syncContext;
			_timerPeriod = timerPeriod;
			_honorIdle = honorIdle;
		}

		public void Dispose()
		{
			// The flag is set first so that required actions pushed while ClearInternal runs
			// execute at once instead of going into queues about to be cleared.
			isDisposed = true;
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}

			ClearInternal(true);
		}

		public void Clear()
		{
			ClearInternal(false);
		}

		public void Push(Action action, bool background)
		{
			if (action == null) return;

			log.DebugFormat("Добавляем действие {0} в очередь действий, background = {1}", action, background);

			if (isDisposed)
			{
				// After dispose, required actions run synchronously and background ones are
				// dropped.
				if (!background)
				{
					log.WarnFormat("Push. Obligatory action {0}.{1} after dispose", action.Method.DeclaringType, action.Method);
					SafeExec(action);
				}
				else
				{
					log.DebugFormat("Push. Background action {0}.{1} after dispose", action.Method.DeclaringType, action.Method);
				}
				return;
			}
			// Id 0 marks an entry that carries its delegate directly, so keys cannot cancel it.
			_actionQueue.Enqueue(new Tuple<long, Action, bool>(0, action, background));

			TryProcessQueue();
		}

		public void PushDelayed(TimeSpan delay, Action action, bool background)
		{
			if (delay <= TimeSpan.Zero)
			{
				Push(action, background);
				return;
			}

			if (action == null) return;

			if (isDisposed)
			{
				if (!background)
				{
					log.WarnFormat("PushDelayed. Obligatory action {0}.{1} after dispose", action.Method.DeclaringType, action.Method);
					SafeExec(action);
				}
				else
				{
					log.DebugFormat("PushDelayed. Background action {0}.{1} after dispose", action.Method.DeclaringType, action.Method);
				}
				return;
			}
			long id = ++_counter;
			_actionMap.Add(id, action);

			DateTime dueTime = DateTime.Now.Add(delay);
			AddToDelayedQueue(id, dueTime, background);

			EnsureTimer();
		}

		private void EnsureTimer()
		{
			if (_timer == null)
			{
				// create and starts new timer
				_timer = TimerUtils.StartPeriodicTask(_timerPeriod, _OnTimer);
			}

			// OnTimer or ClearInternal may have stopped the timer.
			if (!_timer.IsStarted) _timer.Start();
		}

		private void AddToDelayedQueue(long id, DateTime dueTime, bool background)
		{
			// insert by order
			var newItem = new Tuple<DateTime, long, bool>(dueTime, id, background);
			for (var item = _delayedQueue.Last; item != null; item = item.Previous)
			{
				if (item.Value.Item1 <= dueTime)
				{
					// <= обаспечивает, например, что всплывающая заглушка, открытая командой всегда будет скрыта после окончания выполнения.
					// С < это не всегда срабатывает. Натыкались в department.xml
					_delayedQueue.AddAfter(item, newItem);
					return;
				}
			}

			_delayedQueue.AddFirst(newItem);
			log.DebugFormat("Добавили в очередь отложенных действий id = {0} dueTime = {1} background = {2}", id, dueTime, background);
		}

		public void PushKeyed(string key, TimeSpan delay, Action action)
		{
			// The key is removed before the null and dispose checks, so pushing a null action
			// under a key just cancels the pending one.
			RemoveKey(key);

			if (action == null) return;

			if (isDisposed)
			{
				log.DebugFormat("PushKeyed. Background action {0}.{1} after dispose", action.Method.DeclaringType, action.Method);
				return;
			}
			long id = ++_counter;
			_actionMap.Add(id, action);
			// RemoveKey above guarantees the key is absent, so Add cannot throw on a duplicate.
			_keyedActions.Add(key, id);

			if (delay <= TimeSpan.Zero)
			{
				// A null delegate makes ExecItem look the id up in _actionMap. If RemoveKey
				// dropped it meanwhile, the entry is skipped, which is how a newer keyed push
				// cancels an older one.
				_actionQueue.Enqueue(new Tuple<long, Action, bool>(id, null, true));
				TryProcessQueue();
			}
			else
			{
				DateTime dueTime = DateTime.Now.Add(delay);
				AddToDelayedQueue(id, dueTime, true);

				EnsureTimer();
			}
		}

		public void OnIdle()
		{
			log.DebugFormat("OnIdle. {0} items in queue", _actionQueue.Count);
			TryProcessQueue();
		}

		/// <summary> Вызывается при elevate, при уменьшении количества asyncBlock </summary>
		internal void OnFree()
		{
			TryProcessQueue();
		}

		internal void OnTimer(object state)
		{
			DateTime now = DateTime.Now;
			// move items to main queue
			for (var node = _delayedQueue.First; node != null; )
			{
				if (node.Value.Item1 > now) break; // LinkedList is ordered

				_actionQueue.Enqueue(new Tuple<long, Action, bool>(node.Value.Item2, null, node.Value.Item3));
				// save next and remove
				var next = node.Next;
				_delayedQueue.Remove(node);
				node = next;
			}

			// yes, that thing is absolute needed
			// we stop timer when no more jobs are queued
			if (_delayedQueue.Count == 0 && _timer != null)
			{
				_timer.Stop();
			}

			TryProcessQueue();
		}

		private void _OnTimer()
		{
			// The timer callback is posted to the captured synchronization context, so OnTimer and
			// the queues it touches run on that thread, not the timer's.
			this._syncContext.Post(OnTimer, null);
		}


		private void TryProcessQueue()
		{
			// While the owner is locked, items stay queued until OnFree, OnIdle or the timer
			// retries.
			if (_actionQueue.Count == 0 || _owner.Locked) return;

			// An action that pushes more work does not run it nested; the running loop picks it
			// up.
			if (_insideProcessing) return; // re-entrance is not allowed

			try
			{
				_insideProcessing = true;

				DateTime endOfIdle = new DateTime();
				if (_honorIdle)
				{
					endOfIdle = DateTime.UtcNow.Add(_idleWorkTime);
				}


				while (_actionQueue.Count > 0)
				{
					var item = _actionQueue.Dequeue();
					ExecItem(item);
					
					// With honorIdle at least one item always runs, and the loop stops after the
					// first item that ends past the budget. With the 500 ms default and three 300
					// ms actions, the first ends at 300 and the loop continues, the second ends at
					// 600 and it stops, and the third waits for the next OnIdle, OnFree or timer
					// tick.
					if (!_honorIdle || DateTime.UtcNow <= endOfIdle) continue;

					break;
					
				}
			}
			finally
			{
				_insideProcessing = false;
			}
		}

		private void ExecItem(Tuple<long, Action, bool> item)
		{
			if (item.Item2 != null)
			{
				SafeExec(item.Item2);
				return;
			}

			Action action;
			if (_actionMap.TryGetValue(item.Item1, out action))
			{
				_actionMap.Remove(item.Item1);
				SafeExec(action);
			}
		}

		private void SafeExec(Action value)
		{
			try
			{
				log.DebugFormat("Выполняем действие {0}", value);
				value.Invoke();
			}
			catch (Exception ex)
			{
				// The exception is logged and swallowed so one failing action does not stop the
				// rest of the queue.
				log.Warn("SafeExec", ex);
			}
		}

		private void RemoveKey(string key)
		{
			long existing;
			if (_keyedActions.TryGetValue(key, out existing))
			{
				log.DebugFormat("Удаляем действие с ключом {0}", key);
				_actionMap.Remove(existing);
				_keyedActions.Remove(key);
			}
		}

		private void ClearInternal(bool executeRequired)
		{
			if (_timer != null && _timer.IsStarted) _timer.Stop();

			if (executeRequired)
			{
				// execute all obligatory actions
				while (_actionQueue.Count > 0)
				{
					var item = _actionQueue.Dequeue();
					// Only the immediate queue is drained. Delayed entries not yet moved are
					// discarded whatever their flag.
					if (!item.Item3)
					{
						// not background, execute required
						ExecItem(item);
					}
				}
			}

			_actionQueue.Clear();
			_actionMap.Clear();
			_delayedQueue.Clear();
			_keyedActions.Clear();
		}

	}
}
