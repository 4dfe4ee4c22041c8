using System;
using System.Threading;

namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Контекст, в котором выполняются обработчики данных: Post - асинхронно, Send - синхронно;
    /// WaitOne ждёт сигнала, не блокируя поток контекста (например, GUI).
    /// </summary>
    public interface ISynchronizationContext
    {
        void Post(SendOrPostCallback method, object state);

        void Send(SendOrPostCallback method, object state);

        bool WaitOne(WaitHandle handle, TimeSpan timeout);
    }
}
