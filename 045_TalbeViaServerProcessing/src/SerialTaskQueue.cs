using System.Threading.Tasks;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Очередь задач, выполняемых по одной в порядке постановки: каждая задача
    /// запускается после завершения предыдущей.
    /// </summary>
    internal class SerialTaskQueue
    {
        private readonly object sync = new object();
        private Task last = Task.FromResult(0);

        /// <summary>
        /// Ставит незапущенную задачу в очередь; она будет запущена после ранее поставленных.
        /// </summary>
        public void Enqueue(Task task)
        {
            lock (sync)
            {
                last = last.ContinueWith(t => { task.Start(); return task; }, TaskContinuationOptions.ExecuteSynchronously).Unwrap();
                // A faulted task must not stop the ones after it.
                last = last.ContinueWith(t => { }, TaskContinuationOptions.ExecuteSynchronously);
            }
        }

        /// <summary>
        /// Задача, которая завершится, когда будут выполнены все задачи, поставленные до вызова.
        /// </summary>
        public Task Completed()
        {
            lock (sync)
            {
                return last;
            }
        }
    }
}
