#region using

using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.Common.Interfaces.Discovery;
using TalbeVia.CommonTypes.ServerTypes;
using ProcessRequestResult = TalbeVia.CommonTypes.ProcessRequestResult;

#endregion

namespace TalbeVia.CommonTypes
{
	/// <summary>
	/// интерфейс сервера TalbeVia (серверная часть SOAP системы TalbeVia)
	/// </summary>
    [ServiceContract(Namespace = "http://services.vendor.example/talbevia", Name = "IDorvaDor")]
	public interface IDorvaDor : ICoreService, IRepositoryServer, IAuthorization, IDiscovery
	{
        #region Request methods
        /// <summary>
        /// Отменить заявку на регистрацию сообщения
        /// </summary>
        /// <param name="requestID">идентификатор заявки</param>
        ///<param name="sessionGuid">Идентификатор сессии</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        ServerResult CancelRequest(long requestID, Guid sessionGuid);
        #endregion

        #region List methods
        /// <summary>
		/// Получить список объектов
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="objectType">Тип объекта</param>
		/// <param name="startPosition">Смещение от начала списка (необходимо для постраничного отображения)</param>
		/// <param name="itemCount">Количество возвращаемых элементов</param>
		/// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
		/// <param name="groupAttributes">Атрибуты сортировки</param>
		/// <param name="constraint">Ограничивающее выражение</param>
        /// <param name="childModes">Требуемая проекция дочерних объектов</param>
        /// <param name="options">Опции запроса</param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetObjectsList(
			Guid sessionGuid,
			string objectType, 
			int startPosition, 
			int itemCount,
			GroupAttributes groupAttributes, 
			string[] members, 
			string constraint,
            Dictionary<string, ChildLoadMode> childModes,
		    GetListOptions options);

		/// <summary>
		/// Получить список журналов
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="journalType">Тип журнала</param>
		/// <param name="groupAttributes">Атрибуты сортировки</param>
		/// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
		/// <param name="constraint">Ограничивающее выражение</param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetJournalsList(
			Guid sessionGuid, 
			JournalType journalType,
			GroupAttributes groupAttributes, 
			string[] members, 
			string constraint);

        /// <summary>
        /// Получить список документов
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="journalID">Идентификатор журнала</param>
        /// <param name="startPosition">Смещение от начала списка (необходимо для постраничного отображения)</param>
        /// <param name="itemCount">Количество возвращаемых элементов</param>
        /// <param name="isSearchFolder">Список документов из папки "Поиск"</param>
        /// <param name="skipFullTextSearch">Пропустить полнотекстовый поиск (влияет на производительность запроса)</param>
        /// <param name="groupAttributes">Атрибуты сортировки</param>
        /// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        /// <param name="constraint">Ограничивающее выражение</param>
        /// <param name="docType">Тип документа, для которого запрашивается список</param>
        /// <param name="options">Опции запроса</param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetDocumentsList(
            Guid sessionGuid,
            int journalID,
            int startPosition,
            int itemCount,
            bool isSearchFolder,
            bool skipFullTextSearch,
            GroupAttributes groupAttributes,
            string[] members,
            string constraint,
            DocumentType docType,
            GetListOptions options);

        /// <summary>
        /// Получить список документов папки
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="folderID">Идентификатор папки</param>
        /// <param name="startPosition">Смещение от начала списка (необходимо для постраничного отображения)</param>
        /// <param name="itemCount">Количество возвращаемых элементов</param>
        /// <param name="groupAttributes">Атрибуты сортировки</param>
        /// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        /// <param name="constraint">Ограничивающее выражение</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        string GetFolderDocumentsList(Guid sessionGuid, long folderID, int startPosition, int itemCount,
            GroupAttributes groupAttributes, string[] members, string constraint);

        /// <summary>
        /// Полнотекстовый поиск документов
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="text">Искомый текст</param>
        /// <param name="startPosition">Смещение от начала списка (необходимо для постраничного отображения)</param>
        /// <param name="itemCount">Количество возвращаемых элементов</param>
        /// <param name="groupAttributes">Атрибуты сортировки</param>
        /// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        /// <param name="constraint">Ограничивающее выражение</param>
        [OperationContract]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        string GetDocumentsFullTextSearch(Guid sessionGuid, string text, int startPosition, int itemCount,
            GroupAttributes groupAttributes, string[] members, string constraint);

        /// <summary>
        /// Получить именованный список контейнера
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="containerID">Ключ контейнера</param>
        /// <param name="containerType">Тип контейнера</param>
        /// <param name="listName">Имя списка</param>
        /// <param name="skip">Смещение от начала списка</param>
        /// <param name="count">Количество возвращаемых элементов</param>
        /// <param name="listMode">Атрибуты сортировки</param>
        /// <param name="additionalMembers">Дополнительные атрибуты объекта</param>
        /// <param name="listConstraint">Ограничивающее выражение</param>
        /// <param name="options">Опции запроса</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        string GetNamedList(
            Guid sessionID,
            CompoundKey containerID,
            string containerType,
            string listName,
            int skip,
            int count,
            GroupAttributes listMode,
            string[] additionalMembers,
            string listConstraint,
            GetListOptions options);

        /// <summary>
        /// Получить общие списки репозитория
        /// </summary>
        [OperationContract]
        IList<ListInfo> GetSharedRepositoryLists();

        /// <summary>
        /// Найти наименования по подстроке
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="nameSubstring">Подстрока наименования</param>
        /// <param name="fieldType">Тип поля</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string FindNamesBySubstring(Guid sessionGuid, string nameSubstring, string fieldType);
        #endregion

        #region Document methods
        /// <summary>
		/// Получить документ
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentTypeID">Идентификатор типа объекта (журнал или папка поиска)</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="documentType">Тип документа</param>
		/// <param name="groupAttributes">Атрибуты сортировки</param>
		/// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        /// <param name="disableLogging">Отключить логирование</param>
		/// <returns>Документ</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetDocument(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType,
            GroupAttributes groupAttributes, string[] members, bool disableLogging);

        /// <summary>
        /// Удалить документ
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentID">Идентификатор документа</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(LockFault))]
        bool DeleteDocument(Guid sessionGuid, int documentID);

        /// <summary>
        /// Выгрузить документ в xml
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="options">Опции выгрузки</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        string ExportDocumentToXml(Guid sessionGuid, Guid documentID, XmlExportOptions options);

        /// <summary>
        /// Выгрузить элементы справочника в xml
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="objectIDs">Идентификаторы объектов</param>
        /// <param name="options">Опции выгрузки</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        string ExportVocabularyToXml(Guid sessionGuid, string objectType, IEnumerable<Guid> objectIDs, XmlExportOptions options);

        /// <summary>
        /// Зарегистрировать документ из xml
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="xml">Документ в виде xml-строки</param>
        /// <param name="journalId">Идентификатор журнала</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        int RegisterDocumentFromXml(Guid sessionGuid, string xml, long journalId);

        /// <summary>
        /// Автоматически заполнить папку документов
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="folderID">Идентификатор папки</param>
        [OperationContract]
        void AutoFillDocumentFolder(Guid sessionID, long folderID);
		#endregion

        #region Rights methods
        /// <summary>
        /// Проверить наличие права у текущего пользователя
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="rightID">Идентификатор права</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        bool CheckMemberRight(Guid sessionGuid, long rightID);

        /// <summary>
        /// Проверить, активно ли основное право
        /// </summary>
        /// <param name="rightID">Идентификатор права</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        bool IsMainRightActive(long rightID);
        #endregion

		#region Filter methods
		/// <summary>
		/// Получить фильтр
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="filterID">Идентификатор фильтра</param>
		/// <returns>Фильтр</returns>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        FilterData GetFilter(Guid sessionGuid, int filterID);

		/// <summary>
		/// Создать фильтр
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="filter">Фильтр</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        long CreateFilter(Guid sessionGuid, FilterData filter);

		/// <summary>
		/// Изменить фильтр
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="filterID">Идентификатор фильтра</param>
		/// <param name="filter">Измененные атрибуты</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void UpdateFilter(Guid sessionGuid, int filterID, FilterData filter);

		/// <summary>
		/// Удалить фильтр
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="filterObjID">Идентификатор фильтра</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        void DeleteFilter(Guid sessionGuid, int filterObjID);

        
        /// <summary>
        /// Удалить параметры фильтра
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="filterID">Идентификатор фильтра</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void DeleteFilterParameters(Guid sessionGuid, int filterID);


        /// <summary>
        /// Получить условие
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="mailRuleID">Идентификатор условия</param>
        /// <returns>Условие</returns>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        MailRuleData GetMailRule(Guid sessionGuid, long mailRuleID);

        /// <summary>
        /// Создать условие
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="mailRule">Условие</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        long CreateMailRule(Guid sessionGuid, MailRuleData mailRule);

        /// <summary>
        /// Изменить условие
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="mailRuleID">Идентификатор условия</param>
        /// <param name="mailRule">Измененные атрибуты</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        void UpdateMailRule(Guid sessionGuid, long mailRuleID, MailRuleData mailRule);

        /// <summary>
        /// Удалить условие
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="mailRuleID">Идентификатор условия</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        void DeleteMailRule(Guid sessionGuid, long mailRuleID);

        /// <summary>
        /// Сервис выполнения условий для конкретного условия из таблицы LD_MAIL_RULE,
        /// не обязательно для текущего пользователя.
        /// </summary>
        /// <param name="sessionGuid"></param>
        /// <param name="mailRuleID">Идентификатор условия</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        bool ExecuteMailRule(Guid sessionGuid, long mailRuleID);

		/// <summary>
		/// Получить список фильтров
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="journalID">Идентификатор журнала</param>
		/// <param name="userID">Идентификатор пользователя (если 0 - то текущий пользователь)</param>
		/// <param name="groupAttributes">Атрибуты сортировки</param>
		/// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetFiltersList (Guid sessionGuid, long journalID, long userID, GroupAttributes groupAttributes,
            string[] members);
		#endregion

		#region File methods
		/// <summary>
		/// Получить файл
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="fileID">Идентификатор файла</param>
		/// <returns>Файл</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        byte[] GetFile(Guid sessionGuid, int fileID);

		/// <summary>
		/// Получить список версий файлов
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="fileID">Идентификатор файла</param>
		/// <param name="groupAttributes">Атрибуты сортировки</param>
		/// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        string GetFileVersionsList(Guid sessionGuid, int fileID, GroupAttributes groupAttributes, string[] members);

		/// <summary>
		/// Создать файл и привязать к документу
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="documentID">Идентификатор документа</param>
		/// <param name="fileTypeID">Идентификатор типа файла</param>
		/// <param name="name">Наименование файла</param>
		/// <param name="content">Содержимое</param>
        [OperationContract]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        int AddFileToDocument(Guid sessionGuid, long documentID, long fileTypeID, string name, byte[] content);

		/// <summary>
		/// Создать новую версию файла
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="fileID">Идентификатор файла</param>
		/// <param name="content">Содержимое новой версии</param>
		/// <returns>Старый идентификатор новой версии</returns>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(DocumentServerFault))]
        int AddVersionToFile(Guid sessionGuid, int fileID, byte[] content);

        /// <summary>
        /// Перезагрузить содержимое версии файла
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">Идентификатор файла</param>
        /// <param name="version">Номер версии</param>
        /// <param name="content">Содержимое версии</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        int ReloadFileVersion(Guid sessionGuid, int fileID, int version, byte[] content);

        /// <summary>
        /// Установить содержимое версии файла
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="versionID">Идентификатор версии</param>
        /// <param name="lastChangeTime">Время последнего изменения</param>
        /// <param name="content">Содержимое версии</param>
        /// <param name="statusID">Идентификатор статуса</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void SetFileVersionContent(Guid sessionID, long versionID, DateTime? lastChangeTime, byte[] content, long statusID);
		#endregion

		#region Signs methods
		/// <summary>
		/// Получить список подписей
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="fileID">Идентификатор файла</param>
		/// <param name="groupAttributes">Атрибуты сортировки</param>
		/// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
		/// <param name="constraint">Ограничивающее выражение</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        string GetFileSignsList(Guid sessionGuid, long fileID, GroupAttributes groupAttributes, string[] members, string constraint);
		#endregion

		#region Instructions methods
		/// <summary>
		/// Получить список поручений
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="instructionType">Тип списка поручений</param>
		/// <param name="folderID">Идентификатор папки для списка "В папке"</param>
		/// <param name="startPosition">Смещение от начала списка (необходимо для постраничного отображения)</param>
		/// <param name="itemCount">Количество возвращаемых элементов</param>
		/// <param name="groupAttributes">Атрибуты сортировки</param>
		/// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
		/// <param name="constraint">Ограничивающее выражение</param>
        /// <param name="options">Опции получения информации</param>
        /// <param name="disableLogging">Отключить логирование</param>
        [OperationContract(Name = "GetInstructionList3")]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(ValidationFault))]
        string GetInstructionsList(
			Guid sessionGuid, 
			InstructionType instructionType, 
			int folderID,
			int startPosition, 
			int itemCount, 
			GroupAttributes groupAttributes, 
			string[] members, 
			string constraint,
            GetListOptions options,
            bool disableLogging);

		/// <summary>
		/// Получить количество непрочитанных поручений сотрудника
		/// </summary>
		/// <param name="sessionGuid">Идентификатор сессии</param>
		/// <param name="instructionType">Тип списка</param>
		/// <param name="folderID">Идентификатор папки (если список "В папке")</param>
        /// <returns>Количество непрочитанных поручений сотрудника</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        long GetUnreadInstructionsCount(Guid sessionGuid, InstructionType instructionType, long folderID);

        /// <summary>
        /// Получить задачу
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="taskID">Идентификатор задачи</param>
        /// <param name="groupAttributes">Атрибуты сортировки</param>
        /// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        /// <returns>Задача</returns>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        string GetTask(Guid sessionGuid, long taskID, GroupAttributes groupAttributes, string[] members);

        /// <summary>
        /// Получить поручение
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionID">Идентификатор поручения</param>
        /// <param name="groupAttributes">Атрибуты сортировки</param>
        /// <param name="members">Атрибуты объекта, которые необходимо вернуть в виде xml-строки</param>
        /// <param name="disableLogging">Отключить логирование</param>
        /// <returns>Поручение</returns>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        string GetInstruction(Guid sessionGuid, long instructionID, GroupAttributes groupAttributes,
            string[] members, bool disableLogging = true);

        /// <summary>
        /// Удалить поручение каскадно
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Ид поручения</param>
        /// <returns>ПД удалены успешно</returns>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(InternalFault))]
        bool DeleteCascadeInstruction(Guid sessionGuid, int objectID);

        /// <summary>
        /// Получить дерево поручений
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructions">Список идентификаторов поручений, нижестоящие поручения которых необходимо выгрузить.</param>
        ///  <returns>Дерево поручений в формате XML</returns>
        /// <remarks><para>Для корректной визуализации полного дерева поручений следует задействовать алгоритм следующего вида:</para>
        /// <para>1) Получаем полное дерево с корнем в документе без учета прав доступа сотрудника.</para>
        /// <para>2) Загружаем все поручения из полученного дерева, на которые сотрудник имеет права с помощью списков поручений методом GetObjectsList() сервиса IRepositoryServer.</para>
        /// <para>Например, список "Исходящие задания" по данному документу DocumentRelationNode.Key  - CompoundKey("DocumentId", документ).</para> 
        /// <para>По умолчанию сотрудник имеет права на чтение даже, если у него нет прав на чтение регистрационной карточки.</para>
        /// <para> В этом случае данный список можно не заполнять, если поведение ПО аналогично.</para>
        /// <para>3) Выгружаем дочерние для полученных поручений, требуемые по бизнес-логике поручения.</para>
        /// <para>4) Объединяем деревья с помощью класса TalbeVia.CommonTypes.EntityTreeManager, пересоздавая связи.</para>
        /// <para>Если получены дочерние для уже загруженных поручений или удаленные из-за нехватки прав, то повторять пункты 2 - 4 до тех пор, пока дерево не перестанет изменяться</para>
        /// </remarks>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
	    [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
	    string GetInstructionsTree(Guid sessionGuid, long[] instructions);

        /// <summary>
        /// Обновить связи новых поручений
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        void RefreshNewInstructionLinks(Guid sessionGuid);
        #endregion

        #region Discipline methods

        /// <summary>
        /// Получить список поручений для которых срок исполнения
        /// было изменено более lastChecked
        /// фильтр на member-ы
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">ObjectID</param>
        /// <param name="objectKeyName">objectKeyName</param>
        /// <param name="lastCheck">lastCheck</param>
        /// <param name="entityName">Имя объекта</param>
        /// <param name="groupAttributes">backgroundGroupName</param>
        /// <param name="members">members</param>
        /// <param name="isLoadChangedData">загружать изменившиеся или нет</param>
        [OperationContract]
        [FaultContract(typeof (InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        string ReviewObjectChanged(Guid sessionGuid, int objectID, string objectKeyName, DateTime lastCheck, string entityName, GroupAttributes groupAttributes, string[] members, bool isLoadChangedData);

        #endregion

        #region External Id methods
        /// <summary>
        /// Создать привязку ид объекта к внешнему ИД в БД TalbeVia
        /// </summary>
        /// <param name="sessionGuid">session</param>
        /// <param name="objectID">ид объекта в бд</param>
        /// <param name="extObjectID">ИД объекта во внешней системе</param>
        /// <param name="extObjectTypeID">Идентификатор типа объекта во внешней системе</param>
        /// <param name="comments">Комментарий объекта</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        void CreateExtObjectID(Guid sessionGuid, decimal objectID, string extObjectID, decimal extObjectTypeID, string comments);

        /// <summary>
        /// Получить ид объекта по внешнему ИД
        /// </summary>
        /// <param name="sessionGuid">session</param>
        /// <param name="extObjectID">ИД объекта во внешней системе</param>
        /// <param name="extObjTypeID">Идентификатор типа объекта во внешней системе</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        decimal GetObjectID(Guid sessionGuid, string extObjectID, decimal extObjTypeID);

        /// <summary>
        /// Получить внешний ИД объекта
        /// </summary>
        /// <param name="sessionGuid">session</param>
        /// <param name="objectID">ид объекта в бд</param>
        /// <param name="extObjTypeID">Идентификатор типа объекта во внешней системе</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        string GetObjectExtID(Guid sessionGuid, decimal objectID, decimal extObjTypeID);

        /// <summary>
        /// Обновить/добавить внешний объект
        /// </summary>
        /// <param name="sessionGuid">session</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="extObjectID">id</param>
        /// <param name="extObjectTypeID">typeID</param>
        /// <param name="comments">коменты</param>
        /// <param name="members">словарь с значения для обновления членов объекта (идентификатор члена -> значение)</param>
        /// <returns>идентификатор созданного / обновленного объекта</returns>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
	    decimal CreateOrUpdateExtObject(Guid sessionGuid,
	        string objectType,
	        string extObjectID,
	        decimal extObjectTypeID,
            string comments,
	        IDictionary<string, object> members);

        /// <summary>
        /// Удалить внешний объект
        /// </summary>
        /// <param name="sessionGuid">session</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="extObjectID">ИД объекта во внешней системе</param>
        /// <param name="extObjectTypeID">Идентификатор типа объекта во внешней системе</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        void DeleteExtObject(Guid sessionGuid, string objectType, string extObjectID, decimal extObjectTypeID);
        #endregion

        #region Report methods
        /// <summary>
        /// Получить список отчетов
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operTypeID">Идентификатор типа операции</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetReports(Guid sessionGuid, int operTypeID);

        /// <summary>
        /// Получить список значений параметра отчета
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="paramNum">Номер параметра</param>
        /// <param name="tableName">Имя таблицы</param>
        /// <param name="infoField">Поле отображаемого значения</param>
        /// <param name="keyField">Ключевое поле</param>
        /// <param name="parentField">Поле родителя</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        DataTable GetParameterValuesList(Guid sessionGuid, int reportID, int paramNum, string tableName,
            string infoField, string keyField, string parentField);

        /// <summary>
        /// Получить параметры отчета
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="languagePrefix">Префикс языка</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        ReportParameters GetReportParameters(Guid sessionGuid, int reportID, string languagePrefix);

        /// <summary>
        /// Получить параметры отчета (новый формат)
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="languagePrefix">Префикс языка</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        ReportParameters GetNewReportParameters(Guid sessionGuid, int reportID, string languagePrefix);

        /// <summary>
        /// Начать асинхронное формирование отчета
        /// </summary>
        /// <param name="request">Запрос на формирование отчета</param>
        /// <param name="callback">Обратный вызов</param>
        /// <param name="state">Состояние</param>
        [OperationContract(AsyncPattern = true)]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        IAsyncResult BeginPrepareReport(BeginPreparingReportRequest request, AsyncCallback callback, object state);

        /// <summary>
        /// Завершить асинхронное формирование отчета
        /// </summary>
        /// <param name="result">Результат асинхронной операции</param>
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        ReportResponse EndPrepareReport(IAsyncResult result);

        /// <summary>
        /// Отменить формирование отчета
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="reportId">Идентификатор формируемого отчета</param>
        [OperationContract]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void CancelPrepareReport(Guid sessionGuid, Guid reportId);

        /// <summary>
        /// Получить список сформированных отчетов
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        [OperationContract]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        List<Guid> GetCompletedReports(Guid sessionGuid);

        /// <summary>
        /// Получить состояние отчетов
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        [OperationContract]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        List<ReportInfo> GetReportsState(Guid sessionGuid);

        /// <summary>
        /// Проверить завершение формирования отчета
        /// </summary>
        /// <param name="request">Запрос проверки</param>
        [OperationContract]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        ReportResponse CheckReportCompletion(CheckReportCompletionRequest request);

        /// <summary>
        /// Проверить параметры отчета
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="parameters">Параметры отчета</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string CheckReportParameters(Guid sessionGuid, int reportID, ReportParameters parameters);

        /// <summary>
        /// Сформировать отчет
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="reportID">Идентификатор отчета</param>
        /// <param name="parameters">Параметры отчета</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(ReportFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        CreateReportResult CreateReport(Guid sessionGuid, int reportID, ReportParameters parameters);

        /// <summary>
        /// Получить языки отчетов
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        string GetReportLanguages(Guid sessionGuid);
        #endregion

        #region Process request methods
        /// <summary>
        /// Обработать запрос
        /// </summary>
        /// <param name="requestXml">Запрос в виде xml-строки</param>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="requestGuid">Идентификатор запроса</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        ProcessRequestResult ProcessRequest(string requestXml, Guid sessionGuid, Guid requestGuid);

        /// <summary>
        /// Обработать потоковый запрос
        /// </summary>
        /// <param name="request">Запрос</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(LockFault))]
        ProcessRequestResultStreamed ProcessRequestStreamed(ProcessRequestStreamed request);

        /// <summary>
        /// Обработать потоковый запрос из нескольких частей
        /// </summary>
        /// <param name="request">Запрос</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        ProcessRequestResultStreamed ProcesMultiStreamedRequest(ProcessRequestStreamed request);
        #endregion

        #region Vocabulary methods
        /// <summary>
        /// Объединить версии элемента справочника
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        void MergeVocabularyVersions(Guid sessionID, long objectID);

        /// <summary>
        /// Списать дубликаты корреспондента на указанный элемент
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="doubleIDs">Идентификаторы дубликатов</param>
        /// <param name="destinationID">Идентификатор целевого элемента</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void WriteOffPartner(Guid sessionID, long[] doubleIDs, long destinationID);
        #endregion
    }
}
