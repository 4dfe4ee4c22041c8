/*
 * Extends ILockable with parameterless LockObject, UnlockObject and UpdateLockStatus, which return
 * nothing, unlike ILockable's result-returning calls.
 */
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.BusinessObjects.Database;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;


namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface ILockableObject : ILockable
    {
        void LockObject();
        void UpdateLockStatus();
        void UnlockObject();
    }
}
