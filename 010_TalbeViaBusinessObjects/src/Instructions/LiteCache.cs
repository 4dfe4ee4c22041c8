namespace TalbeVia.BusinessObjects.Instructions
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Small thread-safe cache: an entry lives for the expiration given to the constructor,
    /// counted from its last Add; when maxItems entries are held, Add drops the expired ones and
    /// then the entry that expires first.
    /// </summary>
    internal sealed class LiteCache<TKey, TValue>
    {
        private struct Entry
        {
            public TValue Value;
            public DateTime Expires;
        }

        private readonly Dictionary<TKey, Entry> _items = new Dictionary<TKey, Entry>();
        private readonly int _maxItems;
        private readonly TimeSpan _expiration;

        public LiteCache(int maxItems, TimeSpan expiration)
        {
            _maxItems = maxItems;
            _expiration = expiration;
        }

        /// <summary>
        /// Adds the value or replaces the existing one and restarts its expiration.
        /// </summary>
        public void Add(TKey key, TValue value)
        {
            lock (_items)
            {
                DateTime now = DateTime.UtcNow;
                if (!_items.ContainsKey(key) && _items.Count >= _maxItems)
                    MakeRoom(now);
                _items[key] = new Entry { Value = value, Expires = now + _expiration };
            }
        }

        /// <summary>
        /// False if the key is absent or its entry has expired (the entry is then dropped).
        /// </summary>
        public bool TryGet(TKey key, out TValue value)
        {
            lock (_items)
            {
                Entry entry;
                if (_items.TryGetValue(key, out entry))
                {
                    if (entry.Expires > DateTime.UtcNow)
                    {
                        value = entry.Value;
                        return true;
                    }
                    _items.Remove(key);
                }
                value = default(TValue);
                return false;
            }
        }

        /// <summary>
        /// The cached value, or the default of TValue if absent or expired.
        /// </summary>
        public TValue Get(TKey key)
        {
            TValue value;
            TryGet(key, out value);
            return value;
        }

        public void Remove(TKey key)
        {
            lock (_items)
                _items.Remove(key);
        }

        public void RemoveRange(IEnumerable<TKey> keys)
        {
            lock (_items)
            {
                foreach (TKey key in keys)
                    _items.Remove(key);
            }
        }

        public void Clear()
        {
            lock (_items)
                _items.Clear();
        }

        private void MakeRoom(DateTime now)
        {
            var expired = new List<TKey>();
            bool found = false;
            TKey first = default(TKey);
            DateTime firstExpires = DateTime.MaxValue;
            foreach (KeyValuePair<TKey, Entry> pair in _items)
            {
                if (pair.Value.Expires <= now)
                    expired.Add(pair.Key);
                else if (pair.Value.Expires < firstExpires)
                {
                    found = true;
                    first = pair.Key;
                    firstExpires = pair.Value.Expires;
                }
            }
            foreach (TKey key in expired)
                _items.Remove(key);
            if (_items.Count >= _maxItems && found)
                _items.Remove(first);
        }
    }
}
