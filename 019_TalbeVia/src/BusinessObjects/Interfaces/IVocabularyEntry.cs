namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Элемент справочника.
	/// </summary>
	public interface IVocabularyEntry
	{
	}
}
