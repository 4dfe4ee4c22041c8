using System;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
    /// <summary>
    /// Задача, выполняемая по таймеру (TimerUtils); Stop и Dispose отменяют следующие запуски
    /// </summary>
    public interface ITimerTask : IDisposable
    {
        void Stop();
    }

    /// <summary>
    /// Периодическая задача: Start возобновляет запуски, PrepareStop запрещает новые запуски
    /// </summary>
    public interface IPeriodicTimerTask : ITimerTask
    {
        bool IsStarted { get; }

        void Start();

        bool PrepareStop();
    }

    /// <summary>
    /// Периодическая задача над Task; StopAsync завершается, когда завершён текущий запуск
    /// </summary>
    public interface IPeriodicTimerAsyncTask : IPeriodicTimerTask
    {
        System.Threading.Tasks.Task StopAsync();
    }
}
