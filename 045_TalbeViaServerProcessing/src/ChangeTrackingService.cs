/*
 * Fans out notices of changed object ids to every registered subscriber. Subscribe and Unsubscribe
 * edit a locked dictionary that gives each subscriber its own task queue, then publish a fresh
 * array snapshot that the notify path reads without locking. The dated InformAboutChange drops
 * id/timestamp pairs seen recently and hands the rest to a background task. Both overloads end in
 * SendInfo, which enqueues one delivery per subscriber on that subscriber's queue. Dispose cancels
 * the shared token first, so queued deliveries stop calling subscribers, then empties the registry
 * and waits for the queues to drain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

using log4net;

using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.ChangeTracking;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.Processing
{
    public class ChangeTrackingService : IChangeTrackingService, IDisposable
    {
        private static readonly ILog log =
                   LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Upper bound on waiting for a subscriber's queue in both Unsubscribe and Dispose; 30
        /// seconds is the fallback passed in when the setting is absent.
        /// </summary>
        private static TimeSpan disposeTimeout = AppSettingsHelper.GetAppSettingsTimeSpan("TrackingServiceDisposeTimeout",
            TimeSpan.FromSeconds(30));

        /// <summary>
        /// Authoritative subscriber registry; every change is made under a lock on this dictionary
        /// and is followed by republishing workCopy.
        /// </summary>
        private readonly Dictionary<IObjectChangeSubscriber, SerialTaskQueue> masterCopy
            = new Dictionary<IObjectChangeSubscriber, SerialTaskQueue>();

        /// <summary>
        /// Remembers the most recent id/timestamp pairs, 10000 by default, so a repeated notice for
        /// the same change is sent only once.
        /// </summary>
        private readonly RestrictedFilter<Long2> filter = new RestrictedFilter<Long2>(
            AppSettingsHelper.GetAppSettingsInt("ObjectChangeFilterLength", 10000));

        /// <summary>
        /// Cancelled only by Dispose; SendInfo checks it before queuing and before every delivery
        /// attempt, and it is passed on to subscribers.
        /// </summary>
        private readonly CancellationTokenSource disposeToken = new CancellationTokenSource();

        /// <summary>
        /// Не требует синхронизации доступа (если нет конкурирующих вызовов методов). Иммутабелен.
        /// </summary>
        private volatile KeyValuePair<IObjectChangeSubscriber, SerialTaskQueue>[] workCopy;

        public void Subscribe(IObjectChangeSubscriber subscriber)
        {
            lock (masterCopy)
            {
                // A subscriber already registered is ignored, so it keeps its existing queue and
                // gets no second delivery per change.
                if (masterCopy.ContainsKey(subscriber))
                {
                    return;
                }

                masterCopy.Add(subscriber, new SerialTaskQueue());

                // A new array replaces the old one instead of editing it, so a reader holding the
                // previous snapshot never sees it change.
                var copy = masterCopy.ToArray();
                Interlocked.Exchange(ref workCopy, copy);
            }
        }

        public void Unsubscribe(IObjectChangeSubscriber subscriber)
        {
            SerialTaskQueue queue;
            lock (masterCopy)
            {
                if (!masterCopy.TryGetValue(subscriber, out queue))
                {
                    return;
                }

                masterCopy.Remove(subscriber);

                var copy = masterCopy.ToArray();
                // An empty registry is published as null, which lets InformAboutChange and
                // SendInfo return early.
                if (copy.Length == 0)
                {
                    copy = null;
                }
                Interlocked.Exchange(ref workCopy, copy);
            }

            // Still need to send change recents for queue
            WaitQueueCompletion(subscriber, queue);
        }

        /// <summary>
        /// Blocks until everything already queued for the subscriber has run or disposeTimeout
        /// passes; on timeout it only logs a warning and returns.
        /// </summary>
        private static void WaitQueueCompletion(IObjectChangeSubscriber subscriber, SerialTaskQueue queue)
        {
            if (queue != null)
            {
                var t = queue.Completed();
                if (!t.Wait(disposeTimeout))
                {
                    log.WarnFormat("Unsubscribe. Queue complete timeout {1} expired for [{0}]",
                                   subscriber, disposeTimeout);
                }
            }
        }

        public void InformAboutChange(IDictionary<long, DateTime> objectIds)
        {
            if (workCopy == null || objectIds == null || objectIds.Count == 0)
            {
                log.Debug("InformAboutChange. No subscribers or empty");
                return;
            }

            // A pair passes only if the filter has not seen the same id with the same timestamp
            // ticks, so the same id with a new timestamp passes again.
            var filtered = new Dictionary<long, DateTime?>();
            // RestrictedFilter has no locking of its own, so concurrent callers share it under
            // this lock.
            lock (filter)
            {
                foreach (var objInfo in objectIds)
                {
                    if (!filter.Add(new Long2(objInfo.Key, objInfo.Value.Ticks)))
                    {
                        log.DebugFormat("InformAboutChange. Duplicate skipped: {0}/{1:o}", objInfo.Key, objInfo.Value);
                        continue;
                    }
                    filtered.Add(objInfo.Key, objInfo.Value);
                }
            }

            if (filtered.Count == 0)
            {
                log.Debug("InformAboutChange. No items after filter");
                return;
            }

            // Delivery runs on a background task, so the caller returns without waiting on
            // subscribers.
            Task.Factory.StartNew(x =>
                {
                    SendInfo(filtered);
                },
            disposeToken);
        }

        /// <summary>
        /// Undated notices skip the duplicate filter, carry null timestamps, and are queued on the
        /// calling thread rather than on a background task.
        /// </summary>
        public void InformAboutChange(ICollection<long> objectIds)
        {
            if (workCopy == null || objectIds == null || objectIds.Count == 0)
            {
                log.Debug("InformAboutChange (no date). No subscribers or empty");
                return;
            }

            var d = new Dictionary<long, DateTime?>();
            foreach (var id in objectIds)
            {
                // The indexer collapses repeated ids into one entry instead of throwing.
                d[id] = null;
            }

            if (d.Count == 0)
            {
                log.Debug("InformAboutChange (no date). No items after filter");
                return;
            }

            SendInfo(d);
        }

        public void Dispose()
        {
            log.Info("Dispose requested");
            // Cancelling before clearing makes queued deliveries that have not yet started skip
            // their subscriber call, which shortens the drain wait that follows.
            disposeToken.Cancel();
            ClearSubscribers();
        }

        private void SendInfo(Dictionary<long, DateTime?> objects)
        {
            // Reads the volatile field once so a concurrent Subscribe or Unsubscribe cannot change
            // the set of receivers partway through this loop.
            var localStore = workCopy;
            if (localStore == null)
            {
                log.Debug("SendInfo. No subscribers");
                return;
            }

            if (disposeToken.IsCancellationRequested)
            {
                log.Debug("SendInfo. Canceled");
                return;
            }

            if (log.IsDebugEnabled)
            {
                foreach (var objInfo in objects)
                {
                    log.DebugFormat("SendInfo. {0}/{1:o}", objInfo.Key, objInfo.Value);
                }
            }

            // Every subscriber receives the same read-only view of one dictionary.
            var ro = new ReadOnlyDictionary<long, DateTime?>(objects);

            foreach (var subscriberData in localStore)
            {
                var receiver = subscriberData.Key;
                // The task is created unstarted and handed to this subscriber's own queue to run.
                subscriberData.Value.Enqueue(new Task(() =>
                {
                    SendInfo(receiver, ro);
                }));
            }
        }

        private void SendInfo(IObjectChangeSubscriber receiver, IDictionary<long, DateTime?> ro)
        {
            // Up to three attempts; success or cancellation ends the loop, an exception logs a
            // warning and tries again, and after the third failure the notice is dropped for this
            // subscriber.
            for (int retry = 0; retry < 3; retry++)
            {
                try
                {
                    if (disposeToken.IsCancellationRequested)
                    {
                        log.InfoFormat("SendInfo. Canceled. Try #{0}", retry);
                        break;
                    }
                    receiver.OnObjectChange(ro, disposeToken.Token);
                }
                catch (Exception ex)
                {
                    log.WarnFormat("SendInfo. Retry #{0}, subscriber [{1}]  error: {2}", retry, receiver, ex);
                    continue;
                }

                break;
            }
        }

        private void ClearSubscribers()
        {
            // The local shadows the field so the snapshot taken under the lock can still be waited
            // on after the field is nulled.
            KeyValuePair<IObjectChangeSubscriber, SerialTaskQueue>[] workCopy;
            lock (masterCopy)
            {
                masterCopy.Clear();
                workCopy = this.workCopy;
                this.workCopy = null;
            }

            // Wait queue
            if (workCopy != null)
            {
                // Waits on all subscribers' queues together, so the total wait is one
                // disposeTimeout rather than one per subscriber.
                var tasks = workCopy.Select(p => p.Value.Completed()).ToArray();
                if (!Task.WaitAll(tasks, disposeTimeout))
                {
                    log.WarnFormat("ClearSubscribers. Wait for all tasks timeout expired: {0}", disposeTimeout);
                }
            }
        }

        /// <summary>
        /// Set with a fixed capacity that forgets its oldest entries: with size 2, adding A, B, C
        /// evicts A, so A is accepted again afterwards.
        /// </summary>
        internal class RestrictedFilter<T>
        {
            private readonly int _size;
            private readonly HashSet<T> _list = new HashSet<T>();
            private readonly Queue<T> _queue = new Queue<T>();

            public RestrictedFilter(int size)
            {
                // A non-positive size is raised to 1, so the filter still rejects an immediate
                // repeat.
                if (size <= 0)
                {
                    size = 1;
                }
                _size = size;

                log.InfoFormat("RestrictedFilter. Size = {0}", _size);
            }

            public bool Add(T item)
            {
                // A duplicate returns false and leaves the eviction order unchanged, so seeing an
                // item again does not keep it remembered longer.
                if (!_list.Add(item))
                {
                    return false;
                }
                _queue.Enqueue(item);

                while (_list.Count > _size)
                {
                    var first = _queue.Dequeue();
                    _list.Remove(first);
                }

                return true;
            }

            public int Count { get { return _list.Count; } }
        }
    }
}
