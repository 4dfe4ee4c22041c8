using System;

using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Папка сообщиний
	/// </summary>
	public interface IMessageFolder : IRegularBusinessObject, IStorableBusinessObject, IObjectListContainer
	{
		///<summary>
		/// Перемещает в другую папку
		///</summary>
		///<param name="folder">Новая папка</param>
		/// <exception cref="ArgumentNullException">Входной параметр равен null.</exception>
		void Move(IMessageFolder folder);

        /// <summary>
        /// Загруить сообщения в папку синхронно
        /// </summary>
        void LoadMessages();

		/// <summary>
		/// Display name of the message folder.
		/// </summary>
		string FolderName {get; set;}

		/// <summary>
		/// Parent folder; use Move to relocate, since it rejects a null target.
		/// </summary>
		IMessageFolder Parent { get; set; }

		/// <summary>
		/// Nested folders; new ones are made through CreateNewObject.
		/// </summary>
		IModifiableList<IMessageFolder> SubFolders { get; }

		/// <summary>
		/// Not modifiable here: messages enter a folder through IMessage.Move, and LoadMessages
		/// fills the list synchronously.
		/// </summary>
		IObjectList<IMessage> Messages { get; }
	}
}
