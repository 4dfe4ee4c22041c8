/*
 * Keeps recently used objects strongly referenced in time buckets so they stay alive for a while
 * after their last access. Touch puts an object into the newest short-lived or long-lived bucket.
 * On each timer tick, the context runs ProcessCache, which adds a fresh bucket and drops the
 * oldest one once a list is full. An object therefore survives about as many tick intervals as its
 * list holds buckets. All bucket changes share the lock on _shortCache.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Utils
{
	/// <summary>
	/// Кеш объектов, обращения к которым происходят с интервалом, не превышающим заданный. Служит для ускорения работы интерфейса - типичные случаи
	/// обращения к кешу - получение объектов структуры. Тоанкость кеширования в том, что таймер срабатывает в потоке GUI, а запросы к кешу
	/// поступают в других потоках - нужна синхронизация.
	/// </summary>
	internal class AccessCache : IDisposable
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Newest bucket first; dropping the last bucket releases every object touched only during
		/// that tick.
		/// </summary>
		private readonly LinkedList<HashSet<object>> _shortCache = new LinkedList<HashSet<object>>();
        private readonly LinkedList<HashSet<object>> _longCache = new LinkedList<HashSet<object>>();
		private readonly ISynchronizationContext _context;
		private Common.Interfaces.CommonTypes.IPeriodicTimerTask _timer;
		private int _shortTicks;
		private int _longTicks;
		private bool _disposed;

		public AccessCache(TimeSpan shortTime, TimeSpan longTime, ISynchronizationContext context)
		{
			_context = context;
			TimeSpan t;
			int sticks;
			int lticks;
			DefineTicks(shortTime, longTime, out t, out sticks, out lticks);
			_shortTicks = sticks;
			_longTicks = lticks;
			log.DebugFormat("ctor. timer={0}, short ticks={1}, long ticks={2}", t, sticks, lticks);
			// Creates the first buckets before the timer starts, so Touch always finds First
			// non-null.
			ProcessCache();
			_timer = Common.Interfaces.CommonTypes.Utils.TimerUtils.StartPeriodicTask(t, TimerTick);
		}

		public void ProcessCache()
		{
			log.Debug("ProcessCache");
			lock (_shortCache)
			{
				// The short list holds at most _shortTicks buckets, while the long test uses > and
				// so allows _longTicks + 1.
				if (_shortCache.Count >= _shortTicks)
				{
					_shortCache.RemoveLast();
					log.Debug("ProcessCache. Trim short");
				}
				_shortCache.AddFirst(new HashSet<object>());
				if (_longCache.Count > _longTicks)
				{
					_longCache.RemoveLast();
					log.Debug("ProcessCache. Trim long");
				}
				_longCache.AddFirst(new HashSet<object>());
			}
		}

		public void Touch(object obj, bool longLiving)
		{
			if (_disposed)
			{
				throw new ObjectDisposedException("AccessCache");
			}
			if (obj == null)
			{
				return;
			}
			lock (_shortCache)
			{
				if (longLiving)
				{
					_longCache.First.Value.Add(obj);
				}
				else
				{
					_shortCache.First.Value.Add(obj);
				}
			}
		}

		internal int Count(bool longLiving)
		{
			if (longLiving)
			{
                return _longCache.Sum(h => h.Count);
			}
			return _shortCache.Sum(h => h.Count);
		}

		public void Clear()
		{
			lock (_shortCache)
			{
				_shortCache.Clear();
				_longCache.Clear();
				// Refills both lists with one empty bucket, so Touch after Clear still has a First
				// bucket.
				ProcessCache();
			}
		}

		public void Dispose()
		{
			_disposed = true;
			Clear();
			_timer.Dispose();
		}

		internal static void DefineTicks(TimeSpan shortTime, TimeSpan longTime, out TimeSpan interval, out int shortTicks, out int longTicks)
		{
			if (shortTime <= TimeSpan.Zero)
			{
				shortTime = TimeSpan.FromSeconds(1);
			}
			if (longTime < shortTime)
			{
				longTime = shortTime;
			}
			// определим время одного тика - 10 тиков занимают shortTicks
			var tix = (long)shortTime.TotalMilliseconds / 10;
			// Example: shortTime 2 s and longTime 60 s give tix = 200 ms, shortTicks = 10 and
			// longTicks = 300. Below 10 ms, tix rounds to 0 and becomes 1 ms with a single short
			// bucket.
			if (tix < 1)
			{
				tix = 1;
				shortTicks = 1;
			}
			else
			{
				shortTicks = 10;
			}
			longTicks = (int)(longTime.TotalMilliseconds / tix);
			if (longTicks < 1)
			{
				longTicks = 1;
			}
			interval = TimeSpan.FromMilliseconds(tix);
		}

		private void TimerTick()
		{
			log.Debug("TimerTick");
			// Rotation runs through the context instead of on the timer thread. The lock is still
			// needed because Touch comes from other threads.
			_context.Post(x => ProcessCache(), null);
		}
	}
}
