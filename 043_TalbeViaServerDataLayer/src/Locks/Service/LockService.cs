/*
 * Provides shared and exclusive locks on objects identified by long arrays, kept in memory. Lock
 * sorts and validates the keys and then, under one monitor, walks them in order: each key is
 * either granted to the request or the request is queued on that key's ObjectItem, and the calling
 * thread waits on the request's event. Release, under the same monitor, gives up every key and
 * hands each freed key to its queued requests, which continue their own walk. Completed requests
 * also get a five-minute deadline that a periodic timer checks to force-release them, and Dispose
 * releases everything that is still active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.DataLayer.Locks.Service
{
	[Serializable]
	public class LockServiceException : Common.Interfaces.Exceptions.ServerException
	{
		public LockServiceException(string message, ILog log) : base(message, log) { }

		/// <summary>
		/// Builds the message with string.Format before passing it on together with the log.
		/// </summary>
		public LockServiceException(ILog log, string format, params object[] args) : this(string.Format(format, args), log) { }

		public LockServiceException(string message, Exception innerException, ILog log) : base(message, innerException, log) { }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2229:ImplementSerializationConstructors")]
		protected LockServiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
	}

    /// <summary>
    /// Так как oracle не поддерживает табличные блокировки ("LOCK TABLE x IN SHARE MODE" не монопольно), то делаем собственную блокировку
    /// </summary>
    internal class LockService : ILockService, IDisposable
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private int requestCounter;
        private readonly object _syncRoot = new object();

        /// <summary>
        /// Keys are compared with LongComparer, the same comparer used to sort keys and detect
        /// duplicates.
        /// </summary>
        private readonly Dictionary<long[], ObjectItem> lockedObjects = new Dictionary<long[], ObjectItem>(LongComparer.Instance);

        /// <summary>
        /// A request is added only once it holds every key, so a request that is still waiting is
        /// not in this map.
        /// </summary>
        private readonly Dictionary<int, Request> activeRequests = new Dictionary<int, Request>();
        /// <summary>
        /// Deadlines all add the same five minutes to the time a request became active, so the
        /// queue is in deadline order and ReleaseLongLocks can stop at the first entry that is not
        /// yet due.
        /// </summary>
        private readonly Queue<AutoReleaseItem> autoReleaseQueue = new Queue<AutoReleaseItem>();

        private volatile bool isDisposed;
        private readonly TimeSpan _requestLockTimeout = TimeSpan.FromMinutes(5);
        private readonly IPeriodicTimerTask timer;

        public LockService()
        {
            // The timer is created stopped and starts only when the first active request
            // registers.
            timer = TimerUtils.StartPeriodicTask(TimeSpan.FromMinutes(1), ReleaseLongLocks);
            timer.Stop();
        }

        public int Lock(LockItem[] objects)
        {
            if (isDisposed)
            {
                throw new LockServiceException("Сервис уже освобожден", log);
            }

            objects = PrepareObjectKeys(objects);

            if (objects.Length == 0)
            {
                log.Warn("Lock. Допустимых значений не найдено");
                // Even with no usable keys a new number is returned. Release with that number
                // finds no active request and only logs.
                return GetNextRequestNumber();
            }

            DumpRequest(objects);

            int requestNumber = GetNextRequestNumber();
            Request request = new Request(requestNumber, objects);

            log.DebugFormat("Lock. Создан request id = {0}", requestNumber);

            // Under the monitor the request either gets all its keys at once or is left queued on
            // the first key it could not get. In that case this thread waits outside the monitor,
            // and a Release on another thread finishes the walk and sets the event.
            if (TryProcessNewRequest(request))
            {
                log.DebugFormat("Lock. request id = {0} прошел без ожиданий", requestNumber);
                return requestNumber;
            }

            log.DebugFormat("Lock. request id = {0} перешел в режим ожидания", requestNumber);
            request.WaitForComplection();
            log.DebugFormat("Lock. request id = {0} дождался завершения", requestNumber);
            CheckForDisposal(requestNumber); // сервис освобождено, пока мы ждали
            return requestNumber;
        }

        public void Release(int requestID)
        {
            log.DebugFormat("Release. id = {0}", requestID);

            lock (_syncRoot)
            {
                Request request;
                // Unknown ids return quietly. These are requests without usable keys, requests
                // still waiting, and requests already released by Release, the timer or Dispose.
                if (!activeRequests.TryGetValue(requestID, out request))
                {
                    log.DebugFormat("Lock. request id={0} не найден в списке активных", requestID);
                    return;
                }

                for (int i = 0; i < request.Items.Length; i++)
                {
                    LockItem item = request.Items[i];

                    ObjectItem objectItem;
                    if (!lockedObjects.TryGetValue(item.ObjectKey, out objectItem))
                    {
                        log.WarnFormat("Заблокированный объект {0} не найден в коллекции!", item.ObjectKey.GetArrayText());
                        continue;
                    }

                    if (!objectItem.RemoveOwner(request))
                    {
                        log.WarnFormat(
                            "Release. request id={0} не найден в списке владельцев объекта {1}", 
                            request.RequestNumber,
                            item.ObjectKey.GetArrayText());
                    }

                    // The object is passed on only when its last owner leaves. With three shared
                    // owners, the first two releases only shrink the owner set.
                    if (!objectItem.IsLocked)
                    {
                        ProcessFreeObject(item.ObjectKey, objectItem);
                    }
                }

                // The id is removed after the loop, so a second Release of the same id is only
                // logged.
                activeRequests.Remove(requestID);
            }
        }

        public void Dispose()
        {
            // The flag is set before taking the monitor, so new Lock calls fail from this point
            // on.
            isDisposed = true;

            timer.Stop();

            lock (_syncRoot)
            {
                // Releasing can complete waiting requests, which then register as active, so the
                // map is scanned again until a pass finds nothing. Release takes the same monitor
                // again, which Monitor allows on the owning thread.
                while (true)
                {
                    List<int> keys = new List<int>();
                    foreach (KeyValuePair<int, Request> request in activeRequests)
                    {
                        log.WarnFormat("Dispose. принудительное освобождение блокировки request={0}", request.Key);
                        keys.Add(request.Key);
                    }

                    if (keys.Count == 0)
                    {
                        break;
                    }
                    foreach (int key in keys)
                    {
                        Release(key);
                    }
                }
            }
        }

        public void ReleaseLongLocks()
        {
            log.Debug("ReleaseLongLock. начало обработки");
            List<int> requestsToRelease = new List<int>();

            // Example: a request that became active at minute 0 has deadline minute 5. A run at
            // minute 4 stops at it, and the first run at or after minute 5 releases it.
            DateTime releaseUpTo = DateTime.Now;
            lock (_syncRoot)
            {
                while (autoReleaseQueue.Count > 0)
                {
                    AutoReleaseItem item = autoReleaseQueue.Peek();
                    if (item.EndTime > releaseUpTo)
                    {
                        break;
                    }
                    // здесь точно истек time-out

                    autoReleaseQueue.Dequeue();
                    // Entries for requests that were already released are just dropped.
                    if (activeRequests.ContainsKey(item.RequestNumber))
                    {
                        log.InfoFormat("ReleaseLongLock. Просроченный запрос поставлен в очередь на принудительно освобождение. request={0}", item.RequestNumber);
                        requestsToRelease.Add(item.RequestNumber);
                    }
                }
            }

            // Releases run after the monitor is left, and each Release takes it again itself.
            foreach (int requestNumber in requestsToRelease)
            {
                Release(requestNumber);
            }
        }


        private LockItem[] PrepareObjectKeys(LockItem[] objects)
        {
            if (objects == null)
            {
                return new LockItem[0];
            }
            // Sorting makes every request walk its keys in the same order, so two requests that
            // share keys meet them in that order. Equal keys end up adjacent after sorting, which
            // is how the loop below rejects a key given twice.
            LockItem[] result = objects
                .Where(o => o != null && o.Type != LockType.None && o.ObjectKey.Length > 0)
                .OrderBy(x => x.ObjectKey, LongComparer.Instance)
                .ToArray();

            for (int i = 0; i < result.Length - 1; i++)
            {
                LockItem current = result[i];
                LockItem next = result[i + 1];

                if (LongComparer.Instance.Equals(current.ObjectKey, next.ObjectKey))
                {
                    throw new LockServiceException(log, "Недопустимо передавать 2 одинаковых ключа в запросе на блокировку. {0}", current.ObjectKey.GetArrayText()); 
                }
            }
            
            return result;
        }


        private int GetNextRequestNumber()
        {
            // Interlocked lets numbers be drawn outside the monitor. The first number is 1.
            return Interlocked.Increment(ref requestCounter);
        }

        private void RegisterActiveRequest(Request request)
        {
            activeRequests.Add(request.RequestNumber, request);
            DateTime endTime = DateTime.Now.Add(_requestLockTimeout);
            autoReleaseQueue.Enqueue(new AutoReleaseItem(request.RequestNumber, endTime));
            // A count of one means the queue was empty before this entry, which is the case at
            // start-up or after ProcessFreeObject cleared it and stopped the timer.
            if (autoReleaseQueue.Count == 1)
            {
                // таймер был остановлен, надо запускать
                log.Debug("Появились активные запросы, стартуем таймер");
                timer.Start();
            }

        }

        private void CheckForDisposal(int requestNumber)
        {
            if (isDisposed)
            {
                Release(requestNumber);
                throw new LockServiceException("Сервис уже освобожден", log);
            }
        }

        private bool TryProcessNewRequest(Request request)
        {
            lock(_syncRoot)
            {
                return ProcessRequest(request);
            }
        }

        private bool ProcessRequest(Request request)
        {
            // Each granted key advances the request's position inside ObjectItem (SetOwner,
            // JoinToOwners), which moves the loop on. When TryAttach queues the request instead,
            // the walk resumes from this key after a later release.
            while (!request.IsCompleted)
            {
                LockItem item = request.CurrentObject;
                ObjectItem objectItem;
                if (lockedObjects.TryGetValue(item.ObjectKey, out objectItem))
                {
                    // Объект заблокирован
                    if(!objectItem.TryAttach(request))
                    {
                        return false;
                    }
                }
                else
                {
                    objectItem = new ObjectItem();
                    lockedObjects.Add(item.ObjectKey, objectItem);

                    objectItem.SetOwner(request);
                }
            }

            // This line is also reached for requests resumed from Release, so a waiting request
            // becomes active, and gets its deadline, only once it holds every key.
            RegisterActiveRequest(request);
            return true;
        }

        private void ProcessFreeObject(long[] objectKey, ObjectItem objectItem)
        {
            if (!objectItem.HasPendingRequests)
            {
                lockedObjects.Remove(objectKey); // убираем пустой объект                                    
                log.DebugFormat("Release. удалили пустой object={0}", objectKey.GetArrayText());
                // Active requests always own at least one locked object, so an empty map means
                // none are left. Pending deadlines are dropped and the timer stops.
                if (lockedObjects.Count == 0)
                {
                    log.Debug("Release. удалили последний объект. Остановка таймера");
                    autoReleaseQueue.Clear();
                    timer.Stop();
                }
                return;
            }

            log.DebugFormat("Release. Обрабатываем свободный object={0}", objectKey.GetArrayText());
            // The head of the queue becomes owner whatever its mode and then continues its walk,
            // which may queue it again on a later key.
            Request request = objectItem.TakeOwnerFromQueue();
            ProcessRequest(request);

            // After the head is taken, further shared requests directly behind it join as well.
            // The loop ends at the first exclusive request, or at once if the head took the object
            // exclusively.
            while (true)
            {
                request = objectItem.TryAttachPending();
                if (request == null)
                {
                    break;
                }

                ProcessRequest(request);
            }
        }

        private void DumpRequest(LockItem[] objects)
        {
            if (log.IsDebugEnabled)
            {
                string text = String.Join("##", objects.Select(x => x.ObjectKey.GetArrayText()).ToArray());
                log.DebugFormat("Lock request. Objects={0}", text);
            }
            else
            {
                log.DebugFormat("Lock request. Objects={0}...", objects[0].ObjectKey[0]);
            }
        }
    }
}
