/*
 * Keeps one object pool of WCF communication objects for each pair of server address and
 * configuration name, held in a concurrent dictionary shared by all callers. GetServerPool creates
 * a pool the first time a pair is requested, using the size in force at that moment. SetPoolSize
 * changes the size used for pools created after the call. CloseAll empties the dictionary and
 * disposes each pool it removes.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.Client.Core
{
    public sealed class ConnectionPool
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private int _poolSize;
        /// <summary>
        /// Keys compare without regard to case, so configuration names "Main" and "MAIN" with the
        /// same address share one pool.
        /// </summary>
        private ConcurrentDictionary<Tuple<string, string>, IObjectPool<ICommunicationObject>> pools = new ConcurrentDictionary<Tuple<string, string>, IObjectPool<ICommunicationObject>>(new TupleCISComparer());

        public ConnectionPool(int poolSize)
        {
            _poolSize = poolSize;
        }

        public IObjectPool<ICommunicationObject> GetServerPool(Uri url, string configurationName, ClientFactory clientFactory)
        {
            log.DebugFormat("Запрошен пул для сервера [{0}], config = [{1}]", url, configurationName);
            var key = new Tuple<string, string>(url.ToString(), configurationName);
            IObjectPool<ICommunicationObject> pool;
            if (pools.TryGetValue(key, out pool))
            {
                return pool;
            }
            log.InfoFormat("Создается пул для сервера [{0}], размер {1}", url, _poolSize);
            // The size is read once here, so later SetPoolSize calls do not resize pools that
            // already exist.
            IObjectPool<ICommunicationObject> newPool = new ObjectPool<ICommunicationObject>(_poolSize, new ConnectionPoolFactory(url, configurationName, clientFactory), new ICommunicationObject[0]);
            // Two threads can both miss the lookup above, and GetOrAdd keeps only the first pool
            // stored. The losing thread's unused pool is disposed below, and that thread returns
            // the stored pool.
            pool = pools.GetOrAdd(key, newPool);
            if (!ReferenceEquals(pool, newPool))
            {
                log.Debug("Обнаружен конфликт, пул сразу уничтожается");
                ((IDisposable)newPool).Dispose();
            }
            return pool;
        }

        public int SetPoolSize(int size)
        {
            // Zero is treated as a query: the size stays unchanged and is returned.
            if (size == 0)
            {
                return _poolSize;
            }
            // Returns the previous size and raises values below 1 to 1, so SetPoolSize(-5) after a
            // size of 10 stores 1 and returns 10.
            return Interlocked.Exchange(ref _poolSize, Math.Max(1, size));
        }

        public void CloseAll()
        {
            log.Info("Закрытие всех соединений");
            // Repeats until the dictionary is empty, because GetServerPool may add pools while a
            // snapshot of keys is being processed.
            while (true)
            {
                var keys = pools.Keys.ToList();
                if (keys.Count == 0)
                {
                    break;
                }
                foreach (var tuple in keys)
                {
                    IObjectPool<ICommunicationObject> pool;
                    // Only one caller's TryRemove can succeed for a key, so each removed pool is
                    // disposed by exactly one caller.
                    if (pools.TryRemove(tuple, out pool))
                    {
                        try
                        {
                            ((IDisposable)pool).Dispose();
                        }
                        catch (Exception ex)
                        {
                            // A pool that fails to dispose is logged and skipped, so the remaining
                            // pools are still closed.
                            log.Warn("Ошибка при освобождении пула", ex);
                        }
                    }
                }
            }
        }

        internal class TupleCISComparer : IEqualityComparer<Tuple<string, string>>
        {
            public bool Equals(Tuple<string, string> x, Tuple<string, string> y)
            {
                return StringComparer.OrdinalIgnoreCase.Equals(x.Item1, y.Item1) && StringComparer.OrdinalIgnoreCase.Equals(x.Item2, y.Item2);
            }

            public int GetHashCode(Tuple<string, string> obj)
            {
                // XOR of the case-insensitive hashes gives keys that are equal under Equals the
                // same hash code.
                return StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item1) ^ StringComparer.OrdinalIgnoreCase.GetHashCode(obj.Item2);
            }
        }

    }
}
