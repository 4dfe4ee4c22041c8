using System;

using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Интерфейс для бизнес-объекта с блокировкой, датами редактирования и создания и папкой хранением
    /// </summary>
    public interface IRegularBusinessObject : IStorableBusinessObject
    {
        /// <summary>
        /// Дата создания, код атрибута = "DateCreated"
        /// </summary>
        Nullable<DateTime> CreationDate { get; }

        /// <summary>
        /// Дата последней редакции, код атрибута = "DateChanged"
        /// </summary>
        Nullable<DateTime> LastEditDate { get; }

        /// <summary>
        /// Проверяет изменился ли этот объект на сервере с тех пор как он был записан
        /// в локальной памяти. В случае отсутствия даты или ошибки в чтении возвращается <code>true</code>.
        /// </summary>
        /// <returns>True, если данные на сервере были изменены</returns>
        bool IsChangedOnServer();

        /// <summary>
        /// Блокирует объект на себя
        /// </summary>
        void LockObject();

        /// <summary>
        /// Убирает блокировку с объекта
        /// </summary>
        void UnlockObject();

        /// <summary>
        /// Обновляет информацию о блокировке объекта
        /// </summary>
        void UpdateLockStatus();

        /// <summary>
        /// Заблокировано ли объект текущим пользователем
        /// </summary>
        bool IsMyLock { get; }
    }
}
