using System;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    /// <summary>
    /// Варианты действий с локальным хранилищем
    /// </summary>
    public enum LocalAction
    {
        /// <summary>
        /// Создать
        /// </summary>
        Create,
        /// <summary>
        /// Обновить
        /// </summary>
        Update,
        /// <summary>
        /// Удалить
        /// </summary>
        Delete,
        /// <summary>
        /// Просмотр
        /// </summary>
        View,
        /// <summary>
        /// Редактирование
        /// </summary>
        Edit,
        /// <summary>
        /// Проверка правописания
        /// </summary>
        Spelling
    }

    /// <summary>
    /// Соединение с локальным хранилищем
    /// </summary>
    public interface ILocalStorageConnection: IDisposable
    {
        /// <summary>
        /// Сохраняет объект в локальном хранилище.        
        /// </summary>
        void SaveObject(IAttributeCollection attributes);

        /// <summary>
        /// Сохраняет многообразие объекта в локальном хранилище
        /// </summary>
        void SaveNamedList(IObjectList list);

        /// <summary>
        /// Помечает объект как удаленный
        /// </summary>
        void DeleteObject();
    }
}
