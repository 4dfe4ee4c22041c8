namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Документ в модели документ-представление: загружаемый объект, об изменениях которого
	/// узнают отображающие его представления.
	/// </summary>
	public interface IDocumentViewDocument : ILoadable, IViewable, IIdentifiableObject
	{
	}
}
