/*
 * Fronts an ILockService: it drops unusable lock items, refuses a second service lock on a thread
 * that already holds one, and returns a handle whose Dispose releases the lock. The per-thread
 * flag is set when a holder is created and set back to its saved value when that holder is
 * disposed.
 */
using System;
using System.Threading;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using log4net;
using System.Reflection;
using System.Linq;

namespace TalbeVia.Server.DataLayer.Locks
{
    /// <summary>
    /// Декорация клиента над сервисом. Проверяем повторные блокировки
    /// </summary>
    internal sealed class LockClient : ILockServiceClient
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ILockService _service;

        /// <summary>
        /// ThreadStatic gives each thread its own flag, so the recursion check only sees locks
        /// taken on the calling thread.
        /// </summary>
        [ThreadStatic]
        private static volatile bool _isAlreadyInLock;

        public LockClient(ILockService service)
        {
            _service = service;
        }

        /// <summary>
        /// Получение блокировки.
        /// ВАЖНО! Освобождение происходит атомарно, поэтому в using не нужен вызов Release
        /// </summary>
        /// <returns>IDisposable с методом Dispose для освобождения блокировки</returns>
        public IDisposable Lock(LockItem[] objects)
        {
            // Items that are null, of type None or with an empty key are removed. If nothing
            // remains, the service is not called, the recursion check is skipped and id stays 0.
            objects = objects
                .Where(x => x != null && x.Type != LockType.None && x.ObjectKey.Length > 0)
                .ToArray();

            int id = 0;
            bool callRelease = false;
            if (objects.Length > 0)
            {
                if (_isAlreadyInLock)
                {
                    throw new ServerException("Попытка рекурсивно вызвать сервис блокировки", log);
                }
                id = _service.Lock(objects);
                callRelease = true;
            }

            // Both flags are false for an empty request, so that holder neither marks the thread
            // nor calls Release.
            return new LockHolder(this, id, callRelease, callRelease);
        }


        public bool IsLocked { get { return _isAlreadyInLock; } }

        private sealed class LockHolder : IDisposable
        {
            private readonly LockClient client;
            private readonly int id;
            private int threadID;
            private bool callRelease;
            private bool _prevLockState;

            public LockHolder(LockClient client, int id, bool callRelease, bool setLock)
            {
                this.client = client;
                this.callRelease = callRelease;
                this.id = id;
                this.threadID = System.Threading.Thread.CurrentThread.ManagedThreadId;

                this._prevLockState = LockClient._isAlreadyInLock;
                if (setLock)
                {
                    LockClient._isAlreadyInLock = true;
                }
            }

            public void Dispose()
            {
                // The state seen at creation is restored rather than cleared, so disposing a
                // holder for an empty request inside a real lock leaves the thread marked.
                _isAlreadyInLock = _prevLockState;
                if (callRelease)
                {
                    client._service.Release(id);
                    // Cleared so that a second Dispose does not release the same request id again.
                    callRelease = false;
                }
            }
        }
    }
}
