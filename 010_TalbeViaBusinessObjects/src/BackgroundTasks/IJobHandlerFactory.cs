using System.Threading;
using System.Threading.Tasks;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// На этом классе построен делегирующий принцип обработки пакетов
    /// </summary>
    public interface IJobHandlerFactory
    {
        /// <summary>
        /// этот метод вполняется асинхронно
        /// </summary>
        Task<JobResult> Convert(Job job, CancellationToken cancelToken);
    }
}
