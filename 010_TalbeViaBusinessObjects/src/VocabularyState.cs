namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Состояния элемента справочника (атрибут State). Обычный элемент имеет состояние 1.
	/// </summary>
	public enum VocabularyState
	{
		/// <summary>
		/// Элемент скрыт.
		/// </summary>
		Hidden = 2,
		/// <summary>
		/// Элемент недействителен (заблокирован; это состояние выставляет блокировка элемента справочника).
		/// </summary>
		Invalid = 3
	}
}
