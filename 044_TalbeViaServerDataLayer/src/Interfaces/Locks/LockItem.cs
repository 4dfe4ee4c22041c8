using System;
using TalbeVia.Repository;

namespace TalbeVia.Server.DataLayer.Interfaces.Locks
{
    /// <summary>
    /// LockItem
    /// </summary>
    public sealed class LockItem
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="lockType">тип блокировки</param>
        /// <param name="keys">Ключ объекта</param>
        public LockItem(LockType lockType, params long[] keys)
        {
            // A null key becomes an empty array, so ObjectKey is never null.
            _objectKey = keys ?? (new long[0]);
            this.lockType = lockType;
        }

        /// <summary>
        /// Объект блокировки
        /// </summary>
        public long[] ObjectKey
        {
            // Returns the stored array itself, so callers can change its elements even though the
            // field is readonly.
            get { return _objectKey; }
        }

        /// <summary>
        /// Тип блокировки
        /// </summary>
        public LockType Type
        {
            get { return lockType; }
        }

        private readonly long[] _objectKey;
        private readonly LockType lockType;
    }
}
