namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Текущая операция карточки документа.
	/// </summary>
	public enum DocumentMode
	{
		/// <summary>
		/// Создание документа.
		/// </summary>
		Create = 0,
		/// <summary>
		/// Удаление документа.
		/// </summary>
		DocActionsDelete
	}
}
