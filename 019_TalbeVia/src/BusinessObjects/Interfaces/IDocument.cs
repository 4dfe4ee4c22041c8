using System;
using System.Collections.Generic;

using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Объект, предстваляющий документ.
	/// </summary>
	public interface IDocument : IRegularBusinessObject, IStorableBusinessObject, IViewableObject, IDocumentViewDocument, IObjectListContainer
	{
		/// <summary>
		/// Получает заголовок.
		/// </summary>
		string Title { get; }

		/// <summary>
		/// Получает или задает значение, определяющее, находится объект в архиве.
		/// </summary>
		bool IsArchived { get; }

		/// <summary>
		/// Удален ли документ логическим удалением
		/// </summary>
		bool IsLogicalDeleted { get; }

		/// <summary>
		/// Является ли документ проектом
		/// </summary>
		bool IsProject { get; }

        /// <summary>
        /// Содержит активные инструкции в проекте
        /// </summary>
        bool HasActiveInstructions { get; }

		/// <summary>
		/// Дата регистрации документа.
		/// </summary>
		DateTime RegistrationDate { get; set; }

		///<summary>
		/// Регистрационный номер документа
		/// </summary>
		string RegistrationNumber { get; set; }

		///<summary>
		/// Типовой номер документа
		///</summary>
		int Number { get; set; }

		/// <summary>Проверяет находится ли документ в корзине.</summary>
		/// <returns><value>true</value>, если документ находится в корзине.</returns>
		bool IsDeleted();

		/// <summary>Проверяет, есть ли у текущего пользователя права на перемещение документа в архив.</summary>
		/// <returns><value>true</value>, если у пользователя есть право.</returns>
		bool CheckMoveToArchiveRight();

		/// <summary>Проверяет, есть ли у текущего пользователя права на восстановление документа
		/// из архива в корзину.</summary>
		/// <returns><value>true</value>, если у пользователя есть право.</returns>
		bool CheckRestoreFromArchiveRight();

		/// <summary>Проверяет, можно ли переключить закрытость документа на указанное значение.</summary>
		/// <param name="value">Фактическое значение, на которое требуется переключить документ.</param>
		/// <returns><value>true</value>, если документ можно переключить.</returns>
		bool CanChangeToPrivateLevel(object value);

        ///<summary>
        /// Удаляет документ
        ///</summary>
        bool DeleteDocument();
        
        /// <summary>
        /// Удаление логическое
        /// </summary>
        /// <returns>Отменяемое удаление дела</returns>
        bool DeleteLogical();

        /// <summary>
        /// Отменить удаление документа
        /// </summary>
        /// <returns>Был ли отменен</returns>
        bool Undelete();

		///<summary>
		/// Добавиь файл в документ
		///</summary>
		///<param name="fullName">Полный путь к файлу</param>
		///<returns>Информация об <see href="Success" />  выполнения операции</returns>
		IOperationResult AddFile(string fullName);

		///<summary>
		/// Добавиь файлы в документ
		///</summary>
		///<param name="fileNames">Перечень полных наименований файлов</param>
		///<returns>Информация об <see href="Success" />  выполнения операции</returns>
		IOperationResult AddFiles(IEnumerable<string> fileNames);

        /// <summary>
        /// Журнал документа
        /// </summary>
        IJournal Journal { get; }

        /// <summary>
        /// Экспорт в xml формат
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="withDicts"></param>
        void ExportToXml(string filePath, bool withDicts);

        /// <summary>
        /// Создает копию документа в заданном журнале и удаляет старый документ
        /// </summary>
        /// <param name="journal">Журнал</param>
		/// <param name="reregisterMode">Формат регистрации входящих документов</param>
        /// <returns>Новый документ</returns>
        IDocument Reregister(IJournal journal, SaveFileMode reregisterMode);

		/// <summary>
		/// Создает копию документа в заданном журнале и удаляет старый документ
		/// </summary>
		/// <param name="journal">Журнал</param>
		/// <param name="reregisterMode">Формат регистрации входящих документов</param>
		/// <param name="options">Параметры перерегистрации документа</param>
		/// <returns>Новый документ</returns>
		IDocument Reregister(IJournal journal, SaveFileMode reregisterMode, ReregisterDocOptions options);

		/// <summary>Добавляет объект в коллекцию целевого объекта, переносит объект из одной коллекции в другую.</summary>
		/// <remarks> Для документа реализуется перемещение между журналами. При обычном перемещении файлы переносятся,
		/// преобразуясь в связанные. Старый документ помещается в конец сквозной нумерации нового журнала. </remarks>
		/// <param name="journal">новый журнал документа.</param>
        /// <param name="renumber">True - изменять порядковые номера во всех документах в старом и новом журналах</param>
        void Move(IJournal journal, Boolean renumber);

        /// <summary>
        /// Перемещение в архив
        /// </summary>
        void MoveToArchive();

        /// <summary>
        /// Востановление из архива
        /// </summary>
        void RestoreFromArchive();

        /// <summary>
        /// Перечитывает документ
        /// </summary>
        /// <returns>Обновленный документ</returns>
        IDocument Refresh();

        /// <summary>
        /// Обновляет связи документа
        /// </summary>
        void RefreshSheafs();

        /// <summary>
        /// Импортирует связи документа
        /// </summary>
        /// <param name="newSheafs">Новые связи</param>
        void ImportSheafs(IObjectList newSheafs);

        /// <summary>
        /// Файлы документа
        /// </summary>
        IModifiableList<IFile> Files { get; }

        /// <summary>
        /// Связи документа
        /// </summary>
        IModifiableList<IDocumentSheaf> Sheafs { get; }

        /// <summary>
        /// Лист согласования документа
        /// </summary>
        IModifiableList<IDocumentOperation> AgreementList { get; set; }

        /// <summary>
        /// Списки, принадлежащие документу (по имени списка, например USERS - список доступа).
        /// </summary>
        IObjectListContainer Belongs { get; }

        /// <summary>
        /// Документ-основание
        /// </summary>
        IDocument BaseDocument { get; set; }

        /// <summary>
        /// Перемещать ли документ-основание в архив
        /// </summary>
        bool ArchiveBaseDocument { get; set; }

        /// <summary>
        /// Есть ли у документа файлы
        /// </summary>
        bool HasFiles { get; }
    }
}
