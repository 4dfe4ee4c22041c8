/*
 * Runs a one-shot delayed callback. Start arms a System.Threading.Timer; when it expires, it posts
 * the callback with its timestamp to a SynchronizationContext, by default the business layer's,
 * and then disposes itself. Stop disposes the timer of the latest Start.
 */
using TalbeVia.SmartControls.Interfaces.AutoSearch;

namespace TalbeVia.SmartControls.AutoSearch
{
    using System;
    using System.Threading;

    using TalbeVia.BusinessObjects;
	using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
    using TalbeVia.SmartControls.Interfaces.AutoSearch;

    /// <summary>
    /// Таймер для запуска одноразовых таймеров
    /// </summary>
    public sealed class WinFormsTimer : IAutoSearchTimer
    {
        private readonly SynchronizationContext _syncContext;

        /// <summary>
        /// Only the state of the latest Start is kept, so Stop acts on that timer alone.
        /// </summary>
        private State _state;
        
        public WinFormsTimer() : this(BusinessLayerContextProvider.BusinessContext.SynchronizationContext)
        { }

        public WinFormsTimer(SynchronizationContext context)
        {
            this._syncContext = context;
        }
        
        public void Start(TimeSpan delay, int timestamp, Action<int> callback)
        {
            this._state = new State { Timestamp = timestamp, Callback = callback };
            // The timer is created disarmed, so it cannot fire before State.Timer is set;
            // TimerCallback needs that field to dispose it. Change then arms it once, and the
            // period of -1 ms disables repeats.
            var timer = new Timer(this.TimerCallback, this._state, Timeout.Infinite, Timeout.Infinite);
            this._state.Timer = timer;
            timer.Change(delay, TimeSpan.FromMilliseconds(-1));
        }

        public void Stop()
        {
            if (this._state == null)
                return;
            try
            {
                // An ObjectDisposedException from Dispose is ignored.
                this._state.Timer.Dispose();
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private class State
        {
            public int Timestamp { get; set; }
            public Action<int> Callback { get; set; }
            public Timer Timer { get; set; }
        }

        private void TimerCallback(object state)
        {
            var job = state as State;
            try
            {
                // Runs on a thread-pool thread. Post queues the callback on the context without
                // waiting, and the finally block disposes the timer even if Post throws.
                this._syncContext.Post(x => job.Callback(job.Timestamp), null);
            }
            finally
            {
                job.Timer.Dispose();
            }
        }

        public override string ToString()
        {
            return "Таймер для разовых задач";
        }
    }
}
