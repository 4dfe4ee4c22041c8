/*
 * Storable entry tying an executor business object to a task, ordered by a settable Ordinal.
 */
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface ITaskExecutor : IStorableBusinessObject
    {
        IBusinessObject Executor { get; }
        int Ordinal { get; set; }
        ITask Task { get; }
    }
}
