using System.Threading;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// контракт процессоров фоновой задачи
    /// </summary>
    public interface IProcessor
    {
        /// <summary>
        /// Runs until stopEvent is signalled or the token is cancelled. gateEvent holds other
        /// background replies back while this run is active.
        /// </summary>
        void Execute(WaitHandle stopEvent, WaitHandle gateEvent, CancellationToken cancelToken);
    }
}
