using System;
using System.Threading.Tasks;

namespace TalbeVia.CommonTypes.Utils
{
    /// <summary>
    /// Untyped wrapper over a task completion source, so callers can complete a task without
    /// knowing its result type. The Set members throw once the task has reached a final state and
    /// the Try members return false instead, so use the Try form when several paths may race to
    /// complete the same task. SetFromTask and TrySetFromTask copy the final state of a finished
    /// source task and throw ArgumentException if that task is still running, so wait on it first.
    /// Result reads the result of a task through reflection.
    /// </summary>
    public interface ITaskCompletionSourceProxy
    {
        /// <summary>
        /// Gets the <see cref="T:System.Threading.Tasks.Task"/> created
        /// by this task completion source.
        /// 
        /// </summary>
        /// 
        /// <returns>
        /// Returns the <see cref="T:System.Threading.Tasks.Task"/> created
        /// by this task completion source.
        /// </returns>
        Task Task { get; }
        /// <summary>
        /// Transitions the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/>  into the
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/> state.
        /// </summary>
        /// 
        /// <exception cref="T:System.InvalidOperationException">
        /// The underlying <see cref="T:System.Threading.Tasks.Task"/> is already in one
        /// of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </exception>
        void SetResult(Object result);
        /// <summary>
        /// Transitions the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/> into the
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/> state.
        /// </summary>
        /// <param name="exception">The exception to bind to this
        /// <see cref="T:System.Threading.Tasks.Task"/>.</param>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="exception"/> is null.</exception>
        /// <exception cref="T:System.InvalidOperationException">
        /// The underlying <see cref="T:System.Threading.Tasks.Task"/> is already in one
        /// of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </exception>
        void SetException(Exception exception);
        /// <summary>
        /// Transitions the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/>  into the
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/> state.
        /// </summary>
        /// <exception cref="T:System.InvalidOperationException">
        /// The underlying <see cref="T:System.Threading.Tasks.Task"/> is already in one
        /// of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </exception>
        void SetCanceled();
        /// <summary>
        /// Attempts to transition the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/>  into the
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/> state.
        /// </summary>
        /// <returns>
        /// True if the operation was successful; false if it was already in one of the final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </returns>
        bool TrySetResult(Object result);
        /// <summary>
        /// Attempts to transition the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/>  into the
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/> state.
        /// </summary>
        /// <remarks>
        /// This operation will return false if the
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/> is already in one
        /// of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </remarks>
        /// <param name="exception">The exception to bind to this <see cref="T:System.Threading.Tasks.Task"/>.</param>
        /// <returns>True if the operation was successful; false if it was already in one of the final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.</returns>
        /// <exception cref="T:System.ArgumentNullException">
        /// <paramref name="exception"/> is null.</exception>
        bool TrySetException(Exception exception);
        /// <summary>
        /// Attempts to transition the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/>  into the
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/> state.
        /// </summary>
        /// <returns>
        /// True if the operation was successful; false if it was already in one of the final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </returns>
        bool TrySetCanceled();
        /// <summary>
        /// Transitions a <see cref="T:System.Threading.Tasks.Task"/> to one of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>, using the source task's results.
        /// </summary>
        /// <param name="task">The source <see cref="T:System.Threading.Tasks.Task"/>.</param>
        /// <exception cref="T:System.ArgumentNullException">The <paramref name="task"/> was null.</exception>
        /// <exception cref="T:System.ArgumentException">The <paramref name="task"/> is not in one of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.</exception>
        /// <exception cref="T:System.InvalidOperationException">The underlying <see cref="T:System.Threading.Tasks.Task"/> is already in one
        /// of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </exception>
        void SetFromTask(Task task);
        /// <summary>
        /// Attempts to transition the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/>  into one of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>, using the same final state as the source
        /// <see cref="T:System.Threading.Tasks.Task"/>. If the source <see cref="T:System.Threading.Tasks.Task"/> is not yet done,
        /// throws an exception.
        /// </summary>
        /// <remarks>
        /// This operation will return false if the
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/> is already in one
        /// of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>.
        /// </remarks>
        /// <exception cref="T:System.ArgumentNullException">The<paramref name="task"/> was null.</exception>
        /// <exception cref="T:System.ArgumentException">The <paramref name="task"/> is not in one of the three final states:
        /// <see cref="F:System.Threading.Tasks.TaskStatus.RanToCompletion"/>,
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Faulted"/>, or
        /// <see cref="F:System.Threading.Tasks.TaskStatus.Canceled"/>,
        /// </exception>
        /// <param name="task">The task whose final state should be cloned by the underlying
        /// <see cref="P:System.Threading.Tasks.TaskCompletionSource`1.Task"/>.</param>
        void TrySetFromTask(Task task);
        /// <summary>
        /// Gets task's result, uses reflection to get around having to specify a type and matching the task's result type.
        /// </summary>
        object Result(Task task);
    }
}
