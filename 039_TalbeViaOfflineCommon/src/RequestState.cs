/*
 * Request lifecycle states, numbered from 0 in declaration order.
 */
namespace TalbeVia.Offline.Common
{
    public enum RequestState
    {
        Executing,
        Completed,
        CompletedWithErrors,
        WaitingForFiles,
        NotFound,
        Waiting,
    }
}
