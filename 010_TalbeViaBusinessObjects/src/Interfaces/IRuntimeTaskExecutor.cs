/*
 * Extends ITaskExecutor with an executor ID, a name and a settable Task.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    using TalbeVia.CommonTypes;

    public interface IRuntimeTaskExecutor : ITaskExecutor
    {
        long ExecutorID { get; }

        string ExecutorName { get; }

        ITask Task { get; set; }
    }
}
