using TalbeVia.BusinessObjects.Base;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
	/// <summary>
	/// Сведения об атрибутах сущностей из репозитория текущего контекста.
	/// </summary>
	public static class AttributeTools
	{
		/// <summary>
		/// Максимальная длина значения атрибута по метаданным сущности.
		/// </summary>
		public static int GetAttributeMaxLength(string entityName, string attributeName)
		{
			IEntity entity = SessionContext.CurrentContext.RepositoryManager.GetEntity(entityName);
			return entity.GetAttribute(attributeName).Length;
		}
	}
}
