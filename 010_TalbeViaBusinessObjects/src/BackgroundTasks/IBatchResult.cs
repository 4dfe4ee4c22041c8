using System;
using System.Collections.Generic;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// интерфейс результата выполнения пакета
    /// </summary>
    public interface IBatchResult
    {
        /// <summary>
        /// The batch this result was produced for.
        /// </summary>
        Batch Source { get; }

        /// <summary>
        /// пакет выполнен и результаты доступны
        /// </summary>
        bool IsCompleted { get; }

        /// <summary>
        /// пакет создан и ожидает размещения в очереди,
        /// IsCompleted == false, когда IsPending == true
        /// </summary>
        bool IsPending { get; }

        /// <summary>
        /// Выполняет отмену.
        /// Выполнение пакета прекращается как только позволят условия,
        /// можно подписаться на SubscribeOnComplete и дождаться результата выполнения.
        /// </summary>
        void Cancel();

        /// <summary>
        /// ожидают завершения. Если пакет выполнен, то subscriber вызывается сразу.
        /// </summary>
        /// <returns>false - если отменен на других основаниях (выключение программы и т.п.)</returns>
        bool SubscribeOnComplete(EventHandler subscriber);

        /// <summary>
        /// джобтильс, результаты выполнения которых не получено
        /// </summary>
        IList<Job> FailedJobs { get; }
    }
}
