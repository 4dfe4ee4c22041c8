/*
 * Declares locking for storable objects, offering each operation both as a synchronous call and as
 * a Begin/End pair over IAsyncResultEx. LockResult reports success, an unknown failure, or Busy
 * when another user holds the lock.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public enum LockResult
    {
        Succeed,
        UnknownFailure,
        /// <summary>
        /// Объект заблокирован другим пользователем.
        /// </summary>
        Busy,
    }

    public interface ILockable : IStorable
    {

        bool IsMyLock { get; }

        /// <summary>
        /// The IAsyncResultEx returned here is the handle later passed to CancelLock or EndLock.
        /// EndLock yields a LockResult, just as the synchronous Lock does.
        /// </summary>
        Data.IAsyncResultEx BeginLock();
        void CancelLock(Data.IAsyncResultEx request);
        LockResult EndLock(Data.IAsyncResultEx request);
        LockResult Lock();

        Data.IAsyncResultEx BeginUnlock();
        void CancelUnlock(Data.IAsyncResultEx request);
        LockResult EndUnlock(Data.IAsyncResultEx request);
        LockResult Unlock();

        /// <summary>
        /// Unlike locking, BeginStore and BeginLoad have no Cancel or End counterpart in this
        /// interface. Both carry a setLock flag alongside their own arguments.
        /// </summary>
        Data.IAsyncResultEx BeginStore(bool setLock);
        StoreResult Store(bool setLock);

        Data.IAsyncResultEx BeginLoad(string loadMode, bool setLock);
        LoadResults Load(string loadMode, bool setLock);
    }
}
