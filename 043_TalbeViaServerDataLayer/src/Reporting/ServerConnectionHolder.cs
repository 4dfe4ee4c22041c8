/*
 * Hands out pooled report channels that have just answered a ping, and disposes the shared pool on
 * teardown. Get draws holders from the pool and checks each one before returning it, while Dispose
 * detaches the pool and releases it.
 */
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using System;
using System.Reflection;
using System.Threading;

namespace TalbeVia.Server.DataLayer.Reporting
{
    internal sealed class ServerConnectionHolder : IServerConnectionHolder
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public int Id { get; private set; }

        private ChannelPool<IElbeRenChannel> _currentPool = new ChannelPool<IElbeRenChannel>();

        public IPoolableObjectHolder<IElbeRenChannel> Get()
        {
            log.Debug("Get. Вход.");
            // Up to five holders are tried; a holder whose ping throws is disposed rather than
            // returned, and the next one is drawn.
            for (var i = 0; i < 5; i++)
            {
                var result = _currentPool.Get();
                try
                {
                    result.Object.Ping();
                    log.Debug("Get. Выход.");
                    return result;
                }
                catch (Exception e)
                {
                    log.InfoFormat("Get. Ping failed. retry #{0}: {1}", i, e);
                    result.Dispose();
                }
            }
            // Reached only after all five pings failed.
            throw new ReportingException("Fail to get report proxy", log);
        }

        public void Dispose()
        {
            log.Debug("Dispose. Начало очистки.");
            // Exchange swaps in null atomically, so if Dispose runs repeatedly or concurrently
            // only one caller receives the pool and disposes it.
            var currentPool = Interlocked.Exchange(ref _currentPool, null);
            if (currentPool == null) return;
            currentPool.Dispose();
            log.Debug("Dispose. Очистка окончена.");
        }

        public void StopProcess()
        {
        }
    }
}
