namespace TalbeVia.BusinessObjects.Interfaces
{
	///<summary>
	/// Контейнер типового списка номенклатуры
	///</summary>
	public interface IObjectListContainer : IIdentifiable
	{
		/// <summary>Определяет, входит ли указанный список в коллекцию.</summary>
		/// <param name="list">Список.</param>
		/// <returns><value>true</value>, если список входит в коллекцию.</returns>
		bool Contains(IObjectList list);

		/// <summary>Определяет, входит ли указанный список в коллекцию.</summary>
		/// <param name="listName">Имя списка.</param>
		/// <returns><value>true</value>, если список входит в коллекцию.</returns>
		bool Contains(string listName);

		///<summary>
		/// Индексатор по имени списка
		///</summary>
		///<param name="listName"></param>
		/// <value>Список обектов если он существует иначе создать новый</value>
		///<returns>Список</returns>
		IObjectList this[string listName] { get; }
	}
}
