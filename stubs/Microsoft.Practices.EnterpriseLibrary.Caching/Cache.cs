// Stand-in for Microsoft.Practices.EnterpriseLibrary.Caching: an in-memory cache with expirations and refresh actions.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
	/// <summary>
	/// Tells whether a cached item has expired; Notify is called on each read of the item.
	/// </summary>
	public interface ICacheItemExpiration
	{
		bool HasExpired();

		void Notify();
	}

	/// <summary>
	/// Called when an item leaves the cache.
	/// </summary>
	public interface ICacheItemRefreshAction
	{
		void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason);
	}

	public enum CacheItemRemovedReason
	{
		Expired,
		Removed,
		Scavenged,
		Unknown = 9999
	}

	public enum CacheItemPriority
	{
		None = 0,
		Low = 1,
		Normal = 2,
		High = 3,
		NotRemovable = 4
	}

	/// <summary>
	/// The cache the code stores into and reads from.
	/// </summary>
	public interface ICacheManager
	{
		void Add(string key, object value);

		void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations);

		bool Contains(string key);

		void Flush();

		object GetData(string key);

		void Remove(string key);

		int Count { get; }

		object this[string key] { get; }
	}

	/// <summary>
	/// Gives the application's default cache.
	/// </summary>
	public static class CacheFactory
	{
		private static readonly CacheManager DefaultCache = new CacheManager();

		public static ICacheManager GetCacheManager()
		{
			return DefaultCache;
		}
	}

	/// <summary>
	/// Items live in memory until removed or expired; expired items are dropped when read and by a
	/// sweep once a minute, and their refresh action is then called.
	/// </summary>
	internal sealed class CacheManager : ICacheManager
	{
		private readonly Dictionary<string, Entry> _items = new Dictionary<string, Entry>();
		private readonly Timer _sweep;

		public CacheManager()
		{
			_sweep = new Timer(state => Sweep(), null, TimeSpan.FromMinutes(1), TimeSpan.FromMinutes(1));
		}

		public void Add(string key, object value)
		{
			Add(key, value, CacheItemPriority.Normal, null);
		}

		public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
		{
			if (key == null)
				throw new ArgumentNullException("key");
			Entry old;
			lock (_items)
			{
				_items.TryGetValue(key, out old);
				// Priority is ignored and nothing is scavenged, unlike Enterprise Library, which
				// drops low-priority items once the cache is full.
				_items[key] = new Entry(value, refreshAction, expirations ?? new ICacheItemExpiration[0]);
			}
			if (old != null && !ReferenceEquals(old.Value, value))
				Refresh(key, old, CacheItemRemovedReason.Removed);
		}

		public bool Contains(string key)
		{
			return GetItem(key) != null;
		}

		public void Flush()
		{
			List<KeyValuePair<string, Entry>> removed;
			lock (_items)
			{
				removed = _items.ToList();
				_items.Clear();
			}
			foreach (var pair in removed)
				Refresh(pair.Key, pair.Value, CacheItemRemovedReason.Removed);
		}

		public object GetData(string key)
		{
			Entry item = GetItem(key);
			if (item == null)
				return null;
			foreach (ICacheItemExpiration expiration in item.Expirations)
				expiration.Notify();
			return item.Value;
		}

		public void Remove(string key)
		{
			Entry old;
			lock (_items)
			{
				if (_items.TryGetValue(key, out old))
					_items.Remove(key);
			}
			Refresh(key, old, CacheItemRemovedReason.Removed);
		}

		public int Count
		{
			get
			{
				lock (_items)
				{
					return _items.Count;
				}
			}
		}

		public object this[string key]
		{
			get { return GetData(key); }
		}

		private Entry GetItem(string key)
		{
			Entry item;
			lock (_items)
			{
				if (!_items.TryGetValue(key, out item))
					return null;
				if (!item.HasExpired())
					return item;
				_items.Remove(key);
			}
			Refresh(key, item, CacheItemRemovedReason.Expired);
			return null;
		}

		private void Sweep()
		{
			List<KeyValuePair<string, Entry>> expired;
			lock (_items)
			{
				expired = _items.Where(pair => pair.Value.HasExpired()).ToList();
				foreach (var pair in expired)
					_items.Remove(pair.Key);
			}
			foreach (var pair in expired)
				Refresh(pair.Key, pair.Value, CacheItemRemovedReason.Expired);
		}

		/// <summary>
		/// Runs the action on the calling thread; Enterprise Library queues it to the thread pool.
		/// </summary>
		private static void Refresh(string key, Entry item, CacheItemRemovedReason reason)
		{
			if (item != null && item.RefreshAction != null)
				item.RefreshAction.Refresh(key, item.Value, reason);
		}

		private sealed class Entry
		{
			public Entry(object value, ICacheItemRefreshAction refreshAction, ICacheItemExpiration[] expirations)
			{
				Value = value;
				RefreshAction = refreshAction;
				Expirations = expirations;
			}

			public object Value { get; private set; }

			public ICacheItemRefreshAction RefreshAction { get; private set; }

			public ICacheItemExpiration[] Expirations { get; private set; }

			public bool HasExpired()
			{
				return Expirations.Any(e => e.HasExpired());
			}
		}
	}
}
