using System;
using System.Data;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IRuntimeObjectList : IObjectList, IDocumentViewDocument
    {
        /// <summary>
        /// Hides the inherited indexer so lookup by data row returns the business object.
        /// </summary>
        new IBusinessObject this[DataRow objectData] { get; }
        bool Contains(DataRow objectData);
        event EventHandler<RefreshListArgs> BeforeRefresh;
        /// <summary>
        /// ids are matched on the attribute named by idAttribute; state is handed back with the
        /// result.
        /// </summary>
        IAsyncOperationResult<AsyncLoadEventArgs> RefreshObjectsAsync(object state, CompoundKey[] ids, string idAttribute);
        /// <summary>
        /// Returns whether the list data was discarded.
        /// </summary>
        bool DiscardData();

    }

    /// <summary>
    /// Определяет стадию жизненного цикла объекта
    /// </summary>
    public enum LocalObjectState
    {
        /// <summary>
        /// Stored numerically by ordinal; add new states at the end.
        /// </summary>
        New,
        Modified,
        Obsolete,
        Unchanged,
        Requested,
        NeedReload,
        /// <summary>
        /// Удален локально; удаление еще не отправлено на сервер.
        /// </summary>
        Deleted,
        /// <summary>
        /// Новый объект, запрос на его создание отправлен на сервер.
        /// </summary>
        NewAfterSending,
        /// <summary>
        /// Измененный объект, запрос на его изменение отправлен на сервер.
        /// </summary>
        UpdatedAfterSending,
    }
}
