/*
 * Holds the lock state of one key: the numbers of the owning requests, the mode they hold it in,
 * and a FIFO queue of requests waiting for it. Several requests can own the key at once only in
 * Shared mode, and any other request waits. The methods that grant ownership also advance the
 * request to its next key. LockService calls them only while holding its own monitor.
 */
using System.Collections.Generic;
using System.Diagnostics;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.DataLayer.Locks.Service
{
    internal sealed class ObjectItem
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// FIFO order means a waiting exclusive request is not overtaken by shared requests that
        /// arrive after it.
        /// </summary>
        private Queue<Request> _pendingRequests = new Queue<Request>();
        private Queue<Request> PendingRequests { get { return _pendingRequests; } }

        /// <summary>
        /// Owners are stored by request number, so RemoveOwner matches any Request that carries the
        /// same number.
        /// </summary>
        private HashSet<int> owners = new HashSet<int>();
        private HashSet<int> Owners { get { return owners; } }

        private readonly object _syncRoot = new object();

        /// <summary>
        /// Режим блокировки
        /// </summary>
        private LockType mode;
        private LockType Mode { get { return mode; } set { mode = value; } }

        /// <summary>
        /// Есть ожидающие запросы
        /// </summary>
        public bool HasPendingRequests { get { return PendingRequests.Count > 0; } }

        public bool IsLocked { get { return Owners.Count > 0; } }

        /// <summary>
        /// Попытка присоединиться к блокировке.
        /// Если удачно, то присоединяем.
        /// Переводим request в режим ожидания, если не получается
        /// </summary>
        /// <returns>True - если удалось присоединиться. False - если request встал в очередь</returns>
        public bool TryAttach(Request request)
        {
            LockItem item = request.CurrentObject;

            // Example: with a shared owner and an exclusive request already queued, a new shared
            // request queues behind it instead of joining.
            if (PendingRequests.Count != 0)
            {
                // есть более приоритетные запросы
                PendRequest(request);
                return false;
            }

            if (Owners.Count == 0)
            {
                // Единственный владелец
                SetOwner(request);
                return true;
            }

            // A request joins only when both the held mode and the requested mode are Shared.
            // Shared with Exclusive, or Exclusive with anything, queues the request.
            if (Mode != item.Type || Mode == LockType.Exclusive || item.Type == LockType.Exclusive)
            {
                // Нельзя присоединиться к владельцам - кладем в очередь
                PendRequest(request);
                return false;
            }

            // блокировка "shared"
            JoinToOwners(request);
            return true;
        }

        /// <summary>
        /// Если можно, забираем объект из очереди ожидания и присоединяем
        /// </summary>
        public Request TryAttachPending()
        {
            if (PendingRequests.Count <= 0)
            {
                return null;
            }

            // An exclusive holder admits nobody. In Shared mode only a shared request at the head
            // is admitted, one per call, so LockService calls this in a loop.
            if (Mode != LockType.Shared)
            {
                return null;
            }

            // Работаем только в Shared режиме.
            Request shared = PendingRequests.Peek();
            LockItem item = shared.CurrentObject;
            Debug.Assert(item.Type != LockType.None);
            if (item.Type != LockType.Shared)
            {
                // Exclusive - пока не разблокируются слоты выше
                log.DebugFormat("Release. Следующий в очереди Request={0} не подошел по режиму блокировки", shared.RequestNumber);
                return null;
            }

            // Shared присоединяем
            log.DebugFormat("Release. Следующий в очереди Request={0} подошел. Двигаем дальше", shared.RequestNumber);
            PendingRequests.Dequeue();
            JoinToOwners(shared);
            return shared;
        }

        public void SetOwner(Request owner)
        {
            // Every caller shown calls this when the object has no owners, so the new owner's mode
            // becomes the object's mode.
            LockItem item = owner.CurrentObject;
            
            Mode = item.Type;
            Owners.Add(owner.RequestNumber);
            owner.AdvancePosition();
        }

        public bool RemoveOwner(Request request)
        {
            // Returns false when the request was not an owner, and the caller only logs that case.
            return Owners.Remove(request.RequestNumber);
        }

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds where DEBUG is not
        /// defined.
        /// </summary>
        [Conditional("DEBUG")]
        public void AssertNextIsExclusive()
        {
            if (!HasPendingRequests)
            {
                return;
            }
            Request nextItem = PendingRequests.Peek();
            Debug.Assert(nextItem.CurrentObject.Type == LockType.Exclusive, "Есть Shared в ожидании в объекте свободном от блокировок");
        }

        public Request TakeOwnerFromQueue()
        {
            // Dequeue throws on an empty queue. ProcessFreeObject calls this only after checking
            // HasPendingRequests.
            Request result = PendingRequests.Dequeue();
            SetOwner(result);
            return result;
        }

        private void PendRequest(Request request)
        {
            PendingRequests.Enqueue(request);
            // The event is created when the request is queued, so it exists before the thread that
            // called Lock starts waiting on it.
            request.EnsureEvent();
        }

        private void JoinToOwners(Request next)
        {
            // Mode is left as it is. Both paths that join only do so while it is Shared.
            Owners.Add(next.RequestNumber);
            next.AdvancePosition();
        }
    }
}
