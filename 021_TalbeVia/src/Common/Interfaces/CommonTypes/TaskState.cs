/*
 * Lifecycle states of a task, from Project through Finished, plus Deleted.
 */
namespace TalbeVia.Common.Interfaces.CommonTypes
{
    /// <summary>
    /// Состояние задачи
    /// </summary>
    public enum TaskState
    {
        Project,
        ASSIGNED,
        Appointed,
        InProgress,
        Executed,
        Finished,
        Deleted,
    }
}
