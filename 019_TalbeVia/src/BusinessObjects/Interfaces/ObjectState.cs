namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Lifecycle state of a client-side business object relative to the server copy.
	/// </summary>
	public enum ObjectState
	{
		Unchanged,
		Changed,
		New,
		/// <summary>
		/// Base object changed on the server; after reloading, untouched attributes become
		/// Unchanged.
		/// </summary>
		NeedReload, //Базовый объект изменился, требуется перезагрузка, не изменные атрибуты перейдут в состояние Unchanged
		Obsolete, //Объект устарел, необходимо его обновление
		/// <summary>
		/// Object belongs to a temporary query and may be removed automatically.
		/// </summary>
		RequestExecuting, //использутеся временный запрос, объект является кандидатом на автоматическое удаление
		/// <summary>
		/// Выполняется загрузка объекта.
		/// </summary>
		Loading = RequestExecuting + 1,
		/// <summary>
		/// Список еще не загружался.
		/// </summary>
		Default,
		/// <summary>
		/// Объект создается.
		/// </summary>
		Creating,
		/// <summary>
		/// Данные объекта совпадают с полученными от сервера.
		/// </summary>
		Original,
		/// <summary>
		/// Данные объекта получены не полностью.
		/// </summary>
		Uncomplete,
		/// <summary>
		/// Данные объекта устарели.
		/// </summary>
		Old,
		/// <summary>
		/// Объект только для чтения.
		/// </summary>
		ReadOnly,
		Deleted,
		Created,
		Exists,
		SourceListReference,
		Updating,
		Synchronization,
		Replicated,
		ReplicatedAndModified,
		WaitingRemove = ReplicatedAndModified + 1, //Объект помечен к удалению, удаление еще не выполнено
		/// <summary>
		/// Объект отсутствует на сервере.
		/// </summary>
		NotExist,
		/// <summary>
		/// Объект ожидает добавления или копирования.
		/// </summary>
		WaitingAddOrCopy,
		/// <summary>
		/// Объект сохранен в текущем сеансе.
		/// </summary>
		Saved,
		/// <summary>
		/// Загрузка данных объекта завершена.
		/// </summary>
		Complete,
		/// <summary>
		/// Объект временно изменяется внутренней операцией.
		/// </summary>
		InternalReference,
		/// <summary>
		/// Объект существует на сервере и изменен сохранением.
		/// </summary>
		ExistsModified,
		/// <summary>
		/// Объект удален окончательно.
		/// </summary>
		Purged,
		/// <summary>
		/// Объект зарегистрирован (загружен из списка зарегистрированных); повторно не загружается.
		/// </summary>
		Registered,
		/// <summary>
		/// Объект недоступен клиенту: его данные не показываются.
		/// </summary>
		ClientRestricted,
		/// <summary>
		/// Объект содержит только метаданные (value not given by any source; next free value).
		/// </summary>
		Metadata,
		/// <summary>
		/// Объект загружен в кратком виде (value not given by any source; next free value).
		/// </summary>
		Brief,
		/// <summary>
		/// Участник закрыт (код StateID элемента справочника; value not given by any source; next free value after Metadata = 31, Brief = 32).
		/// </summary>
		Closed = 33,
		/// <summary>
		/// Участник удалён (код StateID элемента справочника; value not given by any source; next free value).
		/// </summary>
		Removed = 34
	}

    /// <summary>
    /// Outcome of a load; ModeNotSupported means the requested load mode is not handled.
    /// </summary>
    public enum LoadResults
    {
        Succeed,
        ModeNotSupported,
        UnknownFailure,
        /// <summary>
        /// Загружать нечего.
        /// </summary>
        NothingToLoad
    }

    public enum StoreResult
    {
        Succeed,
        UnknownFailure,
        /// <summary>
        /// Сохранение (удаление) не выполнено.
        /// </summary>
        Failed
    }
}
