namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Состояния документа (значения атрибута State).
	/// </summary>
	public enum DocumentState
	{
		/// <summary>
		/// Документ логически удален.
		/// </summary>
		LogicalDeleted = 6
	}
}
