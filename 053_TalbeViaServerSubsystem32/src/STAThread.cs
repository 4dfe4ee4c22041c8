using System;
using System.Threading;

namespace TalbeVia.Server.Subsystem32
{
    /// <summary>
    /// One long-lived STA thread that runs the delegates handed to Invoke, one at a time, so a COM
    /// object created there is always called from the thread that created it.
    /// </summary>
    internal class STAThread
    {
        private readonly object sync = new object();
        private Action work;
        private Exception error;
        private readonly AutoResetEvent workReady = new AutoResetEvent(false);
        private readonly AutoResetEvent workDone = new AutoResetEvent(false);

        public STAThread()
        {
            var thread = new Thread(Run);
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Runs action on the STA thread and waits for it; an exception thrown by action is passed
        /// to fail on the calling thread.
        /// </summary>
        public void Invoke(Action action, Action<Exception> fail)
        {
            Exception e;
            lock (sync)
            {
                work = action;
                workReady.Set();
                workDone.WaitOne();
                e = error;
                error = null;
            }
            if (e != null)
                fail(e);
        }

        private void Run()
        {
            while (true)
            {
                workReady.WaitOne();
                try
                {
                    work();
                }
                catch (Exception e)
                {
                    error = e;
                }
                workDone.Set();
            }
        }
    }
}
