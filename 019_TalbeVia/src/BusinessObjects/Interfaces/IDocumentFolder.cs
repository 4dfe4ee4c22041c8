using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
	///<summary>
	/// Базовый интерфейс для объекта Журнал/Папка в контейнере Документы
	///</summary>
	public interface IDocumentFolder : IObjectListContainer, IRegularBusinessObject, IStorableBusinessObject
	{
		/// <summary>Добавляет объект в коллекцию целевого объекта, переносит объект из одной коллекции в другую.</summary>
		/// <remarks>При перемещении путь к файлам в папке 
		/// записывается в корневую папку. File может иметь только корневую папку. В отдельную папку 
		/// можно попасть сразу с корня или с другой папки.</remarks>
		/// <param name="folder">новая папка.</param>
		void Move(IDocumentFolder folder);

		/// <summary>Добавляет документ.</summary>
		/// <param name="document">Документ.</param>
		IOperationResult AddDocument(IDocument document);

		/// <summary>Удаляет документ из коллекции Documents.</summary>
		/// <param name="document">Документ.</param>
		void RemoveDocument(IDocument document);

		/// <summary>
		/// Display name of the journal or folder.
		/// </summary>
		string FolderName { get; set; }

		/// <summary>
		/// Parent folder; Move is the documented way to relocate a folder instead of setting this
		/// directly.
		/// </summary>
		IDocumentFolder Parent { get; set; }

		/// <summary>
		/// Nested folders; new ones are made through CreateNewObject on this list.
		/// </summary>
		IModifiableList<IDocumentFolder> SubFolders { get; }

		/// <summary>
		/// Documents held here; use AddDocument and RemoveDocument, which return or apply the
		/// operation result.
		/// </summary>
		IModifiableList<IDocument> Documents { get; }
	}
}
