/*
 * Locks items until the returned handle is disposed, and reports whether a lock is held.
 */
using System;

namespace TalbeVia.Server.DataLayer.Interfaces.Locks {
    public interface ILockServiceClient {
        IDisposable Lock(params LockItem[] objects);
        bool IsLocked { get; }
    }
}
