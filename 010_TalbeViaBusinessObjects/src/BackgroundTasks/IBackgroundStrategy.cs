using System;
using System.Collections.Generic;
using System.Threading;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Интерфейс для различных подходов фоновой обработки на клиенте.
    /// <para>
    /// В зависимости от типа подключения, обеспечивает "умную" обработку на клиенте.
    /// </para>
    /// </summary>
    public interface IBackgroundStrategy : IDisposable
    {
        /// <summary>
        /// Синхронный фоновый ответ.
        /// </summary>
        /// <param name="stopEvent">Сигнал на остановку фонового ответа.</param>
        /// <param name="gateEvent">Блокировка фонового ответа до окончания/отмены этого выполнения.</param>
        void InitialLoad(WaitHandle stopEvent, WaitHandle gateEvent);

        /// <summary>
        /// Синхронный фоновый ответ с другим сценарием.
        /// </summary>
        /// <param name="stopEvent">Сигнал на остановку фонового ответа.</param>
        /// <param name="gateEvent">Блокировка фонового ответа до окончания/отмены этого выполнения.</param>
        void Refresh(WaitHandle stopEvent, WaitHandle gateEvent);

        /// <summary>
        /// Отменить фоновый ответ.
        /// </summary>
        void Cancel();

        /// <summary>
        /// Processes one batch and returns its jobs. Either the wait handle or the token can stop
        /// the work early.
        /// </summary>
        IList<Job> ProcessBatch(Batch batch, WaitHandle stopEvent, CancellationToken cancelToken);
    }
}
