/*
 * Wraps an Enterprise Library cache manager and adds an index from object id to the cache keys
 * stored for that object, so Invalidate(id) can remove them all at once. Add and Remove calls that
 * carry an id above zero keep the index in step with the cache, and the other members pass
 * straight through. The index keeps each key's expiration objects, and a timer task run every hour
 * by ClearExpiredKeys drops index entries whose items have expired. The index is guarded by
 * locking the dictionary itself, while calls to the cache are made outside that lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes.Utils;
using log4net;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.DataLayer.Caching
{
    internal class CacheManagerWrapper: ICacheManager2
    {
        /// <summary>
        /// Cache manager from the default CacheFactory configuration.
        /// </summary>
        private readonly ICacheManager cache = CacheFactory.GetCacheManager();
        /// <summary>
        /// Object id to (cache key to the expirations given when the key was stored).
        /// </summary>
        private readonly Dictionary<long, Dictionary<string, ICacheItemExpiration[]>> keys = new Dictionary<long, Dictionary<string, ICacheItemExpiration[]>>();
        private IPeriodicTimerTask task;

        public CacheManagerWrapper()
        {
            // The hourly task is stopped in Dispose.
            task = TimerUtils.StartPeriodicTask(TimeSpan.FromHours(1), ClearExpiredKeys);
        }

        /// <summary>
        /// Ids are collected during the loop and removed afterwards, because a Dictionary cannot be
        /// changed while it is enumerated.
        /// </summary>
        internal void ClearExpiredKeys()
        {
            lock (keys)
            {
                List<long> idToRemove = null;
                foreach (var id in keys)
                {
                    CheckSingleID(id, ref idToRemove);
                }

                if (idToRemove != null)
                {
                    foreach (var id in idToRemove)
                    {
                        keys.Remove(id);
                    }
                }
            }
        }

        /// <summary>
        /// Removes expired keys from one id's map once its loop ends; when that leaves the map
        /// empty, the id is queued for removal by the caller.
        /// </summary>
        private static void CheckSingleID(KeyValuePair<long, Dictionary<string, ICacheItemExpiration[]>> id, ref List<long> idToRemove)
        {
            List<string> keyToRemove = null;
            foreach (KeyValuePair<string, ICacheItemExpiration[]> kv in id.Value)
            {
                CheckSingleKey(id, kv, ref keyToRemove);
            }
            if (keyToRemove != null)
            {
                foreach (string removeKey in keyToRemove)
                {
                    id.Value.Remove(removeKey);
                }
                if (id.Value.Count == 0)
                {
                    if (idToRemove == null)
                    {
                        idToRemove = new List<long>();
                    }
                    idToRemove.Add(id.Key);
                }
            }
        }

        /// <summary>
        /// A key stored with null expirations is never treated as expired here; it leaves the index
        /// only through Remove or Invalidate.
        /// </summary>
        private static void CheckSingleKey(KeyValuePair<long, Dictionary<string, ICacheItemExpiration[]>> id, KeyValuePair<string, ICacheItemExpiration[]> kv, ref List<string> keyToRemove)
        {
            if (kv.Value != null)
            {
                if (AnyExpired (kv.Value))
                {
                    if (keyToRemove == null)
                    {
                        keyToRemove = new List<string>(id.Value.Count);
                    }
                    keyToRemove.Add(kv.Key);
                }
            }
        }

        /// <summary>
        /// One expired entry is enough, matching how the cache drops an item whose expirations are
        /// all checked.
        /// </summary>
        private static bool AnyExpired(ICacheItemExpiration[] expiration)
        {
            for (int i = 0; i < expiration.Length; i++)
            {
                if (expiration[i].HasExpired())
                {
                    return true;
                }
            }
            return false;
        }

        public void Add(string key, object value)
        {
            cache.Add(key, value);
        }

        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            cache.Add(key, value, scavengingPriority, refreshAction, expirations);
        }

        public bool Contains(string key)
        {
            return cache.Contains(key);
        }

        public void Flush()
        {
            cache.Flush();
        }

        public object GetData(string key)
        {
            return cache.GetData(key);
        }

        public void Remove(string key)
        {
            cache.Remove(key);
        }

        public int Count
        {
            get { return cache.Count; }
        }

        public object this[string key]
        {
            get { return cache[key]; }
        }

        /// <summary>
        /// With an id above zero the key also leaves that id's map, and the id is dropped once its
        /// map is empty; the cache entry is removed in either case.
        /// </summary>
        public void Remove(long id, string key)
        {
            if (id > 0)
            {
                lock (keys)
                {
                    Dictionary<string, ICacheItemExpiration[]> cacheKeys;
                    if (keys.TryGetValue(id, out cacheKeys))
                    {
                        cacheKeys.Remove(key);
                        if (cacheKeys.Count == 0)
                        {
                            keys.Remove(id);
                        }
                    }
                }
            }
            cache.Remove(key);
        }

        /// <summary>
        /// Storing the same key again for an id overwrites its expirations in the index; ids of
        /// zero or below are not indexed.
        /// </summary>
        public void Add(long id, string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, ICacheItemExpiration[] expiration)
        {
            if (id > 0)
            {
                lock (keys)
                {
                    Dictionary<string, ICacheItemExpiration[]> cacheKeys;
                    if (!keys.TryGetValue(id, out cacheKeys))
                    {
                        cacheKeys = new Dictionary<string, ICacheItemExpiration[]>();
                        keys.Add(id, cacheKeys);
                    }
                    cacheKeys[key] = expiration;
                }
            }
            cache.Add(key, value, scavengingPriority, refreshAction, expiration);
        }

        /// <summary>
        /// Keys are copied and the id removed under the lock, then removed from the cache after the
        /// lock is released.
        /// </summary>
        public void Invalidate(long id)
        {
            if (id <= 0)
            {
                return;
            }
            List<string> cleanKeys = null;
            lock (keys)
            {
                Dictionary<string, ICacheItemExpiration[]> cacheKeys;
                if (keys.TryGetValue(id, out cacheKeys))
                {
                    cleanKeys = new List<string>();
                    foreach (var pair in cacheKeys)
                    {
                        cleanKeys.Add(pair.Key);
                    }
                    keys.Remove(id);
                }
            }
            if (cleanKeys != null)
            {
                foreach (string key in cleanKeys)
                {
                    cache.Remove(key);
                }
            }
        }

        /// <summary>
        /// Stops the timer first so ClearExpiredKeys does not run while the index is cleared and
        /// the cache flushed.
        /// </summary>
        public void Dispose()
        {
            task.Dispose();
            lock (keys) keys.Clear();
            cache.Flush();
        }
    }

    [Serializable]
    public class DisposeRefreshAction : ICacheItemRefreshAction
    {
        public void Refresh(string key, object expiredValue, CacheItemRemovedReason removalReason)
        {
            // ReSharper disable SuspiciousTypeConversion.Global
            IDisposable disposable = expiredValue as IDisposable;
            // ReSharper restore SuspiciousTypeConversion.Global
            if (disposable != null)
            {
                disposable.Dispose();
            }
        }
    }
}
