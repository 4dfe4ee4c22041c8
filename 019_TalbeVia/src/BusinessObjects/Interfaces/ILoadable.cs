using System;

using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Все объекты, реализующие метод бросающий события о загрузке или выгрузке объектов
    /// а таке же статус загрузки объекта
    /// </summary>
    public interface ILoadable : IMultiKeyObject
    {
        /// <summary>
        /// Текущее состояние объекта
        /// </summary>
        ObjectState State { get; }
        
        /// <summary>
        /// Checks whether a load mode name is supported before BeginLoad or Load is called with it.
        /// </summary>
        bool IsModeAvailable(string mode);

        /// <summary>
        /// Что за режимы загрузки?
        ///     1. NotChanged - загрузить только описательную информацию об объекте
        ///     2. Modified - загрузить все атрибуты и списки объекта
        ///     3. All - загрузить все атрибуты и все списки объекта
        /// </summary>
        IAsyncResultEx BeginLoad(string loadMode);

        /// <summary>
        /// Takes the handle returned by BeginLoad and gives the outcome of that load.
        /// </summary>
        LoadResults EndLoad(IAsyncResultEx handle);

        /// <summary>
        /// Проверяет установлены ли все требуемые поля/подколлекции в текущем
        /// объекте для заданного режима загрузке
        /// </summary>
        /// <param name="loadMode">Режим загрузки</param>
        /// <param name="extraMembers">Требуемые дополнительные параметры (при сравнении будут проигнорированы)</param>
        /// <returns>True - если для этого все данные загружены, False - если какие-то отсутствуют в коллекции</returns>
        bool IsInMode(string loadMode, params string[] extraMembers);

        /// <summary>
        /// Что за режимы загрузки?
        ///     1. NotChanged - загрузить только описательную информацию об объекте
        ///     2. Modified - загрузить все атрибуты и списки объекта
        ///     3. All - загрузить все атрибуты и все списки объекта
        /// </summary>
        LoadResults Load(string loadMode);

        /// <summary>
        /// Загружает объект, используя схемы поставщиков объекта и заданное условие
        /// </summary>
        /// <param name="loadSchema">Схемы загрузки объекта</param>
        /// <param name="constraint">Заданное условие</param>
        /// <param name="sync">Синхронным способом загружать объект или асинхронным</param>
        /// <param name="asyncCallback">По окончанию загрузки, в клиентском процессе вызывается этот метод</param> 
        /// <param name="asyncState">состояние для асинхронного метода</param>
        void Load(ILoadSchema loadSchema, IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState);

        /// <summary>
        /// Распространёная загрузка объекта
        /// </summary>
        /// <param name="loadMode">Группа атрибутов и всех сопутствующих объектов. Гарантируется, что в них не будет ни одной дополнительной записи.</param>
        /// <param name="additionalMembers">Дополнительный атрибут объекта например IDataMember.MSE</param>
        void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers);

        ///<summary>
        /// Проверяет активна ли текущая группа
        ///</summary>
        ///<param name="loadMode">Искомая группа</param>
        void EnsureMode(GroupAttributes loadMode);

        /// <summary>
        /// Событие об изменении состояния объекта
        /// </summary>
        event StateChangedEventHandler StateChanged;
    }
}
