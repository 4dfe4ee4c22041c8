/*
 * Pending operation handle with a completion flag and a Complete event typed by its EventArgs.
 */
using System;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface IAsyncOperationResult<T> where T : EventArgs
    {
        bool IsCompleted { get; }
        event EventHandler<T> Complete;
    }
}
