/*
 * Holds the shared services of one application context: named periodic tasks created at most once,
 * background loading states keyed by id, and notice group indexes. One lock guards the tasks and
 * the loading states. Dispose empties both, disposes the tasks and then raises Disposed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;

namespace TalbeVia.SmartForms.Providers
{
    /// <summary>
    /// Services of one business layer context: named periodic tasks, notice group indexes and the
    /// background loading states. Disposing stops the registered tasks.
    /// </summary>
    public sealed class AppServicesProvider : IAppServicesProvider
    {
        /// <summary>
        /// Shared by all instances and increased atomically, so instance ids in a process are
        /// distinct and start at 1.
        /// </summary>
        private static int _lastInstanceID;

        /// <summary>
        /// Guards _tasks and _loadingStatuses. NoticeGroupIndexes is handed out without this lock.
        /// </summary>
        private readonly object _sync = new object();
        private readonly Dictionary<string, IPeriodicTimerTask> _tasks = new Dictionary<string, IPeriodicTimerTask>();
        /// <summary>
        /// Maps a state id to an icon resource id and a description.
        /// </summary>
        private readonly Dictionary<long, KeyValuePair<string, string>> _loadingStatuses = new Dictionary<long, KeyValuePair<string, string>>();
        private readonly IDictionary<string, int[]> _noticeGroupIndexes = new Dictionary<string, int[]>();

        public AppServicesProvider()
        {
            InstanceID = Interlocked.Increment(ref _lastInstanceID);
        }

        public int InstanceID { get; private set; }

        public IDictionary<string, int[]> NoticeGroupIndexes
        {
            get { return _noticeGroupIndexes; }
        }

        public event EventHandler Disposed;

        public IPeriodicTimerTask EnsurePeriodicTask(string taskName, Func<IPeriodicTimerTask> taskFactory)
        {
            lock (_sync)
            {
                IPeriodicTimerTask task;
                if (!_tasks.TryGetValue(taskName, out task))
                {
                    // The factory runs inside the lock, so two threads asking for the same name
                    // get one task and the factory runs once.
                    task = taskFactory();
                    _tasks.Add(taskName, task);
                }
                return task;
            }
        }

        /// <summary>
        /// Null when no task is registered under the name.
        /// </summary>
        public IPeriodicTimerTask GetPeriodicTask(string taskName)
        {
            lock (_sync)
            {
                IPeriodicTimerTask task;
                return _tasks.TryGetValue(taskName, out task) ? task : null;
            }
        }

        public void RegisterPeriodicTask(string taskName, IPeriodicTimerTask task)
        {
            lock (_sync)
                _tasks[taskName] = task;
        }

        public void SetBackgoundLoadingStatus(long stateId, string iconResourceId, string description)
        {
            lock (_sync)
                _loadingStatuses[stateId] = new KeyValuePair<string, string>(iconResourceId, description);
        }

        public void RemoveBackgoundLoadingStatus(long stateId)
        {
            lock (_sync)
                _loadingStatuses.Remove(stateId);
        }

        public void Dispose()
        {
            List<IPeriodicTimerTask> tasks;
            lock (_sync)
            {
                // The tasks are copied and cleared under the lock, then disposed outside it, so
                // task code never runs while the lock is held.
                tasks = new List<IPeriodicTimerTask>(_tasks.Values);
                _tasks.Clear();
                _loadingStatuses.Clear();
            }
            foreach (IPeriodicTimerTask task in tasks)
                task.Dispose();

            // Raised on every call. A second Dispose finds nothing left to dispose but still
            // raises the event.
            EventHandler handler = Disposed;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
