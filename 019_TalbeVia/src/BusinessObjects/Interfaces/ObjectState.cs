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
		RequestExecuting //использутеся временный запрос, объект является кандидатом на автоматическое удаление
	}

    /// <summary>
    /// Outcome of a load; ModeNotSupported means the requested load mode is not handled.
    /// </summary>
    public enum LoadResults
    {
        Succeed,
        ModeNotSupported,
        UnknownFailure
    }

    public enum StoreResult
    {
        Succeed,
        UnknownFailure
    }
}
