/*
 * Adapts a pair of callbacks that take state to the parameterless base scope.
 */
using System;

namespace TalbeVia.CommonTypes.Utils
{
    public class ExecutionScope<T> : ExecutionScope
    {
        /// <summary>
        /// Each callback is checked for null before it is invoked. The same captured state goes to
        /// both callbacks.
        /// </summary>
        public ExecutionScope(Action<T> onenter, Action<T> onleave, T state)
            : base(() => { if (onenter != null) onenter(state); }, () => { if (onleave != null) onleave(state); })
        {
        }
    }
}
