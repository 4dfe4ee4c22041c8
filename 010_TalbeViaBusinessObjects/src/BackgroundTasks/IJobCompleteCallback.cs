using System.Threading.Tasks;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Некоторые задания в пакете могут связываться с своим контекстом И на связи 
    /// некоторых классов пакета мы не можем писать. 
    /// Это позволяет задать колбарк на строне заданий.
    /// </summary>
    public interface IJobCompleteCallback
    {
        /// <summary>
        /// метод будет вызван внутри пакетного процессора
        /// </summary>
        Task OnJobComplete(JobResult result);
    }
}
