using System;
using System.ServiceModel;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using Talbevia.Client.CommonTypes;
using TalbeVia.Client.Core;

namespace TalbeVia.Client.Core
{
    /// <summary>Пул соединений.</summary>
    internal static class ServerPool
    {
        /// <summary> Пул соединений. </summary>
        private static ConnectionPool pool = new ConnectionPool(AppSettingsHelper.GetAppSettingsInt("ConnectionPoolSize", 3));

        /// <summary>
        /// Pools are handed out by the shared static ConnectionPool, so every caller in the process
        /// uses the same instance.
        /// </summary>
        public static IObjectPool<ICommunicationObject> GetServerPool(Uri url, string configurationName, ClientFactory clientFactory)
        {
            return pool.GetServerPool(url, configurationName, clientFactory);
        }

        /// <summary> Устанавливает размер пула соединений. </summary>
        public static int SetPoolSize(int size)
        {
            // Forwards the value and returns whatever the pool reports back.
            return pool.SetPoolSize(size);
        }

        /// <summary> Closes all channels and removes them from cache. </summary>
        public static void CloseAll()
        {
            // Applies to every pool held by the shared instance.
            pool.CloseAll();
        }
    }
}
