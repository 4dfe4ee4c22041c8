/*
 * Counts open scopes so a shared state is built by onEnter when the first scope opens and handed
 * to onExit when the last closes. Entry and exit both change the counter under one lock, and each
 * returned Exiter leaves once, on its first Dispose.
 */
using System;

namespace TalbeVia.CommonTypes.Utils
{
    public class ConcurrentScope<T>
    {
        readonly object lockObj = new object();

        Func<T> _onEnter;
        Action<T> _onExit;

        public ConcurrentScope(Func<T> onEnter, Action<T> onExit)
        {
            _onEnter = onEnter;
            _onExit = onExit;
        }

        public IDisposable CreateScope()
        {
            lock (lockObj)
            {
                // Only the 0-to-1 step runs onEnter; later callers share the existing state.
                if (++counter > 1)
                    return new Exiter(this);
                else
                {
                    try
                    {
                        this.state = _onEnter();
                        return new Exiter(this);
                    }
                    catch (Exception)
                    {
                        // Undo the count so a failed onEnter leaves it at zero and the next caller
                        // retries.
                        counter -= 1;
                        throw;
                    }
                }
            }
        }

        int counter = 0;
        T state;

        public T CurrentState
        {
            get { return state; }
        }

        void LeaveScope()
        {
            lock (lockObj)
            {
                if (--counter == 0)
                    try
                    {
                        _onExit(state);
                    }
                    finally
                    {
                        // Cleared even if onExit throws.
                        state = default(T);
                    }
            }
        }

        #region Nested type: Exiter

        private sealed class Exiter : IDisposable
        {
            bool _disposed;
            ConcurrentScope<T> _scope;

            public Exiter(ConcurrentScope<T> scope)
            {
                _scope = scope;
            }

            public void Dispose()
            {
                // Repeat Dispose calls are ignored so the count never drops twice.
                if (_disposed)
                    return;
                _disposed = true;
                _scope.LeaveScope();
            }
        }

        #endregion

    }
}
