/*
 * Keeps one object pool of IDorvaDor connections per server URL and hands the same pool to every
 * caller asking for that URL. Each pool is built with a WcfConnectionFactory for its URL and a
 * size from the ConnectionPoolSize app setting, which defaults to 3. GetServerPool registers new
 * pools with GetOrAdd so that racing callers end up sharing one pool. CloseAll removes and
 * disposes pools until none are left.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using log4net;
using System.Reflection;
using System.Collections.Concurrent;
using System.Linq;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Connection
{
    public static class ServerPool
    {

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// URLs are compared with OrdinalIgnoreCase, so keys that differ only in letter case share
        /// one pool.
        /// </summary>
        private static ConcurrentDictionary<string, IObjectPool<IDorvaDor>> pools = new ConcurrentDictionary<string, IObjectPool<IDorvaDor>>(StringComparer.OrdinalIgnoreCase);


        /// <summary>
        /// This is read once, when the class is first used, and applies to every pool created after
        /// that.
        /// </summary>
        private static int poolSize = AppSettingsHelper.GetAppSettingsInt("ConnectionPoolSize", 3);


        public static IObjectPool<IDorvaDor> GetServerPool(string url)
        {
            log.DebugFormat("Запрошен пул для сервера [{0}]", url);
            IObjectPool<IDorvaDor> serverPool;
            // On this fast path no pool or factory is built when the URL is already registered.
            if (pools.TryGetValue(url, out serverPool))
            {
                return serverPool;
            }
            log.InfoFormat("Создается пул для сервера [{0}], размер {1}", url, poolSize);

            var newPool = new ObjectPool<IDorvaDor>(poolSize, new WcfConnectionFactory(url));
            // GetOrAdd returns whichever pool is in the dictionary, which may be another thread's
            // pool if that thread added it first.
            serverPool = pools.GetOrAdd(url, newPool);
            //проверяем, что тот пул что мы создали именно тот что и в словаре
            if (!ReferenceEquals(serverPool, newPool))
            {
                //если наш не в словаре, то ничего не делаем, ибо кто-то успел зарегистрировать раньше нас
                log.Debug("Обнаружен конфликт, пул сразу уничтожается");
                newPool.Dispose();
            }
            return serverPool;
        }


        public static void CloseAll()
        {
            log.Info("Закрытие всех соединений");
            // The loop repeats until the dictionary is empty, so pools added by GetServerPool
            // during closing are removed on a later pass.
            while (true)
            {
                var key = pools.Keys.ToList();
                if (key.Count == 0)
                {
                    return;
                }
                IObjectPool<IDorvaDor> value;
                foreach (var s in key)
                {
                    // TryRemove fails if another caller has already taken this key, so only the
                    // caller that removed a pool disposes it.
                    if (pools.TryRemove(s, out value))
                    {
                        try
                        {
                            // If disposing one pool fails, the error is logged and the remaining
                            // pools are still closed.
                            value.Dispose();
                        }
                        catch (Exception e)
                        {
                            log.Warn("Ошибка при освобождении пула", e);
                        }
                    }
                }
            }
        }
    }
}
