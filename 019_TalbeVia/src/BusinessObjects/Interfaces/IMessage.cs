using System;
using System.Collections.Generic;

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
	///<summary>
	/// Сообщение
	///</summary>
    public interface IMessage : IRegularBusinessObject, IStorableBusinessObject, IViewableObject, IDocumentViewDocument
	{
		///<summary>
		/// Отправить сообщение
		///</summary>
		///<returns>Возвращает разультат о возможности произвести отправку. Принимает только проверенное состояние документа <see cref="MailState.Prepared" /> </returns>
		IOperationResult Send();

		///<summary>
		/// Перемещает в другую папку
		///</summary>
		///<param name="folder">Новая папка сообщения</param>
		/// <exception cref="ArgumentNullException">Входной параметр равен null.</exception>
		void Move(IMessageFolder folder);

		///<summary>
		/// Устанавливает новый список файлов
		///</summary>
		///<param name="files">Список файлов</param>
		/// <exception cref="ArgumentNullException">Входной параметр равен null.</exception>
		void SetFiles(IEnumerable<IFile> files);

		/// <summary>
		/// Текст сообщения
		/// </summary>
        string Text { get; set; }

        /// <summary>
        /// Заметки для себя
        /// </summary>
        string Comment { get; set; }

		/// <summary>
		/// Заголовок
		/// </summary>
        string Subject { get; set; }

        /// <summary>
        /// Запрос на подтверждение о получении
        /// </summary>
        bool RequestReadNotification { get; set; }

        /// <summary>
        /// Создатель (отправитель)
        /// </summary>
        IIdentifiableBusinessObject Creator { get; } 

		/// <summary>
		/// Присоединенный документ
		/// </summary>
		IDocument Attachment { get; set; }

		/// <summary>
		/// Список присоединенных файлов
		/// </summary>
		IObjectList<IFile> Files { get; }

		/// <summary>
		/// Получить список доступных получателей (по Person_Group таблице) сообщений
		/// </summary>
		IReceiversList GetAllowedReceivers();

        /// <summary>
        /// Информация о получателях сообщения
        /// </summary>
        IROList<IReceiverInfo> ReceiversInfo { get; }

        /// <summary>
        /// Является ли конфиденциальным
        /// </summary>
        bool IsConfedentional { get; set; }

        ///<summary>
        /// Состояние письма
        ///</summary>
        MailState MessageState { get; }

        /// <summary>
        /// Идентификатор копии документа, на основе которой создано сообщение
        /// </summary>
        int DocumentCopyId { get; set; }

        /// <summary>
        /// Дата доставки сообщения
        /// </summary>
        DateTime DeliveryDate { get; }

        /// <summary>
        /// Уникальный системный идентификатор объекта
        /// </summary>
        Nullable<long> ServerObjectID { get; }
	}
}
