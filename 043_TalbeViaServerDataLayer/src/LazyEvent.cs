using System.Threading;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// One-shot completion signal. The wait handle is made only when someone waits before
    /// Complete; once completed, waiting returns at once.
    /// </summary>
    public sealed class LazyEvent
    {
        private readonly object _sync = new object();
        private ManualResetEvent _event;
        private volatile bool _isCompleted;

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        public void Complete()
        {
            lock (_sync)
            {
                _isCompleted = true;
                if (_event != null)
                {
                    _event.Set();
                }
            }
        }

        public void WaitForComplete()
        {
            ManualResetEvent handle;
            lock (_sync)
            {
                if (_isCompleted)
                {
                    return;
                }
                if (_event == null)
                {
                    _event = new ManualResetEvent(false);
                }
                handle = _event;
            }
            handle.WaitOne();
        }
    }
}
