using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Batches;
using TalbeVia.Common.Interfaces.CommonTypes.ServerTypes;

namespace TalbeVia.Common.Interfaces
{
   /// <summary>
    /// Основной интерфейс обращения к серверу ЛанДокс
    /// </summary>
    [ServiceContract(Namespace = "http://services.vendor.example/talbevia", Name = "IDorvaDor")]
    public interface ICoreService : IRepositoryServer, IAuthorization
    {
		#region Настройки сервера
		
        /// <summary>
        /// Текущая версия продукта
        /// </summary>
        Version ProductVersion { [OperationContract] get;}

        
        /// <summary>
        /// Дата окончания работы системы. Значение null - бессрочно.
        /// </summary>
        DateTime? LicencedDate { [OperationContract] [FaultContract(typeof(LicenseManagerFault))] get; }        
        #endregion

		#region Работа с сессиями
		
        /// <summary>
        /// Пинг (для поддержания жизни)
        /// </summary>
        /// <returns>Возвращает всегда True</returns>
        [OperationContract]
        bool Ping();
        
        /// <summary>
        /// Пинг Сессии (для поддержания жизни новой сессии)
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        bool PingSession(Guid sessionGuid);

        /// <summary>
        /// Закрыть Сессию
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <returns>Возвращает True, если сессия была успешно закрыта</returns>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        bool CloseSession(Guid sessionGuid);
        
        #endregion

		#region Работа со списками объектов
		
        /// <summary>
        /// Возвращает список объектов в виде стрима
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        Stream GetObjectsListStreamed(Guid sessionGuid, string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members, string constraint, Dictionary<string,ChildLoadMode> childModes, GetListOptions options, StreamFormat format);


 
        /// <summary>
        /// Возвращает список списков родительского объекта
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="containerID">Идентификатор родительского объекта</param>
        /// <param name="containerType">Имя типа родительского объекта</param>
        /// <param name="listName">Имя списка</param>
        /// <param name="skip">Кол-во объектов для пропуска</param>
        /// <param name="count">Кол-во требуемых объектов</param>
        /// <param name="listMode">Извлекаемая группа аттрибутов</param>
        /// <param name="additionalMembers">Дополнительные члены</param>
        /// <param name="listConstraint">Дополнительное условие фильтрации списка</param>
        /// <param name="options">Опции</param>
        /// <param name="format">Формат возвращаемых данных</param>
        /// <returns>Извлеченный список в виде стрима</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        Stream GetNamedListStreamed(Guid sessionID, CompoundKey containerID,
                                            string containerType, string listName, int skip, int count, GroupAttributes listMode,
                                                string[] additionalMembers, string listConstraint, GetListOptions options, StreamFormat format);

        #endregion

		#region Работа с объектами

        /// <summary>
        /// Создание объекта
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operationTypeName">Тип операция создания объекта. Значение null - то же, что и objectType.</param>
        /// <param name="objectType">Тип создаваемого объекта</param>
        /// <param name="parentID">Идентификатор родителя</param>
        /// <param name="members">Члены</param>
        /// <returns>Возвращает идентификатор созданного объекта</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        long CreateObject(Guid sessionGuid, string operationTypeName, string objectType, long parentID, IDictionary<string, object> members);

        /// <summary>
        /// Обновляет Объект
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operationTypeName">Тип операции. Значение null - то же, что и objectType</param>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="version">Версия объекта</param>
        /// <param name="members">Обновляемые члены</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void UpdateObject(Guid sessionGuid, string operationTypeName, long objectID, VersionOption version, IDictionary<string, object> members);

        /// <summary>
        /// Обновление объекта с возможностью явного указания типа объекта
        /// Метод предназначен для работы с объектом по интерфейсу.
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operationTypeName">Тип операции. Значение null - то же, что и objectType</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="version">Версия объекта</param>
        /// <param name="members">Обновляемые члены</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void UpdateObjectWithType(Guid sessionGuid, string operationTypeName, string objectType, VersionOption version, IDictionary<string, object> members);


        /// <summary>
        /// Создание связи многие-ко-многим
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Члены объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        bool CreateMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members);

        /// <summary>
        /// Удаление связи многие-ко-многим
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Члены объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        bool DeleteMany2Many(Guid sessionGuid, string objectType, IDictionary<string, object> members);

        /// <summary>
        /// Удаление объекта
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operationTypeName">Тип операции</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        void DeleteObject(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID);

        /// <summary>
        /// Удаление объекта с возможностью логического удаления
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operationTypeName">Тип операции</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        void DeleteObjectLogical(Guid sessionGuid, string operationTypeName, string objectType, CompoundKey objectID);

        /// <summary>
        /// Добавляет файл к документу
        /// </summary>
        /// <param name="prms">Параметры</param>
        /// <returns>Возвращает идентификатор добавленного документа</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        AddFileResponse AddFileToDocumentStreamed(AddFileToDocumentParams prms);


        /// <summary>
        /// Добавляет Версию к файлу
        /// </summary>
        /// <param name="prms">Параметры</param>
        /// <returns>Возвращает идентификатор новой версии</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        AddFileResponse AddVersionToFileStreamed(AddVersionToFileParams prms);
        
        /// <summary>
        /// Получает бинарный поток данных из файла версии.
        /// Результат вернется в Stream.
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">Идентификатор файла</param>
        /// <returns>Файловый поток</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        Stream GetFileStream(Guid sessionGuid, long fileID);
        
        /// <summary>
        /// Удаление файла
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">Идентификатор файла</param>
        /// <param name="documentID">Идентификатор документа.</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        void DeleteFile(Guid sessionGuid, long fileID, long documentID);
        
        /// <summary>
        /// Удаление версии файла
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="versionID">Идентификатор версии</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <returns>Возвращает идентификатор новой текущей версии</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        long DeleteVersion(Guid sessionGuid, long versionID, long documentID);
        
        /// <summary>
        /// Получает тип объекта по идентификатору
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        string GetObjectTypeName(Guid sessionGuid, long objectID);

        #endregion

		#region Работа с журналами

        /// <summary>
        /// Возвращает потоком список журналов указанного типа
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="journalType">Тип журналов</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="constraint">Условие фильтрации</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        Stream GetJournalsListStreamed(Guid sessionGuid, JournalType journalType, GroupAttributes groupAttributes,
                    string[] members, string constraint, StreamFormat format);
        #endregion

		#region Работа с поручениями

        /// <summary>
        /// Получает стрим список поручений
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionType">Тип получаемых поручений</param>
        /// <param name="folderID">Идентификатор папки</param>
        /// <param name="startPosition">Начальная позиция выборки</param>
        /// <param name="itemCount">Необходимое кол-во объектов</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="constraint">Условие фильтрации</param>
        /// <param name="options">Опции</param>
        /// <param name="disableLogging">Отключить логгирование операции</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        Stream GetInstructionsListStreamed(Guid sessionGuid, InstructionType instructionType, long folderID,
                    int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members,
                        string constraint, GetListOptions options, bool disableLogging, StreamFormat format);
        #endregion

		#region Get Server Attributes

        /// <summary>
        /// Получает текущую дату и время на сервере
        /// </summary>
        [OperationContract]
        DateTimeOffset GetServerTime();

        #endregion

		#region Бизнес логика
		

        /// <summary>
        /// Вызвать бизнес метод над объектом.
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="entityName">Имя типа объекта</param>
        /// <param name="methodName">Имя метода</param>
        /// <param name="arguments">Аргументы</param>
        /// <returns>Возвращает структуру, содержащую ответ.</returns>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        CallMethodResult CallMethod(Guid sessionID, string entityName, string methodName, IDictionary<string, object> arguments);
        
        #endregion

		#region Работа с документами

        /// <summary>
        /// Получает список документов из журнала
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="journalID">Идентификатор журнала</param>
        /// <param name="startPosition">Начальная позиция в выборке</param>
        /// <param name="itemCount">Необходимое кол-во объектов</param>
        /// <param name="isSearchFolder">Это папка с результатами иска</param>
        /// <param name="skipFullTextSeacrh">Не выполнять полнотекстовый поиск</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="constraint">Условие фильтрации</param>
        /// <param name="docType">Тип документов, требуемых в результате</param>
        /// <param name="options">Опции</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        Stream GetDocumentsListStreamed(Guid sessionGuid, long journalID, int startPosition,
                    int itemCount, bool isSearchFolder, bool skipFullTextSeacrh, GroupAttributes groupAttributes, string[] members,
                            string constraint, DocumentType docType, GetListOptions options, StreamFormat format);
        #endregion
        #region Работа с поручениями
        /// <summary>
        /// Получает поручение в виде стрима
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionID">Идентификатор поручения</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="format">Формат возвращаемых данных</param>
        /// <param name="disableLogging">Отключить логгирование операции</param>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        Stream GetInstructionStreamed(Guid sessionGuid,
                        long instructionID, GroupAttributes groupAttributes, string[] members,
                            StreamFormat format, bool disableLogging);
        #endregion
		#region Просмотры и блокировки

        /// <summary>
        /// Добавляет просмотр. Идет извещение пользователей, которые работаю по данной карточке.
        /// Если карточка была заблокирована, то добавляется просмотр, так как пользователе работает по
        /// его блокировке
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void AddViewer(Guid sessionGuid, long objectID);

        /// <summary>
        /// Удаляет просмотр. Извещает тех пользователей, которые до этого работали над объектом и не изменили его, о том,
        /// что объект уже не редактируется. Также происходит процесс разблокировки объекта в случае,
        /// если это единственный пользователь, который над ним работал - т.е. удаление последнего оставшегося просмотра
        /// снимает блокировку объекта.
        /// </summary>
        /// <remarks>
        /// В случае нормального завершения работы с карточкой необходимо удалить просмотр, либо
        /// разблокировать объект в явном виде.
        /// </remarks>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void RemoveViewer(Guid sessionGuid, long objectID);

        /// <summary>
        /// Блокирует объект от редактирования другими пользователями
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        bool LockObject(Guid sessionGuid, long objectID);

        /// <summary>
        /// Разблокировать объект
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        bool UnlockObject(Guid sessionGuid, long objectID);
        
        /// <summary>
        /// Работа с поручением
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instruction">Данные о поручении</param>
        /// <param name="mode">Режим работы</param>
        /// <returns>Возвращает созданное поручение</returns>
        [OperationContract(Name = "SendInstructionByDataSetWithMode")]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(LockFault))]
        SendMailResult SendInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode);

        /// <summary>
        /// Отправляет проект поручения в почтовый клиент
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instruction">Данные о поручении</param>
        [OperationContract(Name = "SendInstructionProjectToMailClientByDataSet")]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        bool SendInstructionProjectToMailClient(Guid sessionGuid, InstructionDataSet instruction);

        /// <summary>
        /// Сохраняет поручения
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instruction">Данные о поручении</param>
        /// <param name="mode">Режим работы</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        SaveMailResult SaveInstruction(Guid sessionGuid,
                                       InstructionDataSet instruction, InstructionEditType mode);

        /// <summary>
        /// Работа с поручением
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instruction">Данные о поручении</param>
        /// <param name="mode">Режим работы</param>
        /// <param name="options">Параметры выполнения последней операции</param>
        /// <returns>Возвращает созданное поручение</returns>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(LockFault))]
        OperMailResult OperInstruction(Guid sessionGuid, InstructionDataSet instruction, InstructionEditType mode, InstructionEditTypeOptions options);
        #endregion
		
		#region Интерфейс Batches

        /// <summary>
        /// Метод для выполнения пакетных операций извлечения данных
        /// </summary>
        /// <param name="request">Запрос</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        BatchResult ExecuteBatch(BatchRequest request);
        #endregion

        #region Примечания

        /// <summary>
        /// Копирует примечания
        /// </summary>
        /// <param name="sessionID">Сессия</param>
        /// <param name="sourceID">Источник</param>
        /// <param name="destinationID">Назначение</param>
        /// <param name="includeOnlyOnwers">Владельцы для копирования</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void CopyNotes(Guid sessionID, long sourceID, long destinationID, IList<long> includeOnlyOnwers);
        #endregion

		#region Работа с поручениями
        /// <summary>
        /// Получает кол-во поручений внутри указанного пользователем фильтра.
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="folderID">Идентификатор папки</param>
        /// <param name="constraint">Условие фильтрации</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        int GetFolderInstructionsCount(Guid sessionGuid, long folderID, string constraint);
        

        #endregion

		#region Работа с документами

        /// <summary>
        /// Получает документ в виде стрима
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentTypeID">Идентификатор типа документа</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="documentType">Тип документа</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="disableLogging">Отключить логгирование операции</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        Stream GetDocumentStreamed(Guid sessionGuid, long documentTypeID, long documentID, DocumentType documentType,
                        GroupAttributes groupAttributes, string[] members, bool disableLogging, StreamFormat format);

        /// <summary>
        /// Получает список фильтров журнала пользователя в виде стрима
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="journalID">Идентификатор журнала</param>
        /// <param name="userID">Идентификатор сотрудника</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        Stream GetFiltersListStreamed(Guid sessionGuid, long journalID, long userID,
                        GroupAttributes groupAttributes, string[] members, StreamFormat format);
        #endregion

		#region Работа с файлами


        /// <summary>
        /// Возвращает список подписей файла в виде стрима
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">Идентификатор файла</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="constraint">Условие фильтрации</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
		[FaultContract(typeof(ValidationFault))]
        Stream GetFileSignsListStreamed(Guid sessionGuid, long fileID,
                        GroupAttributes groupAttributes, string[] members, string constraint,
                            StreamFormat format);

        /// <summary>
        /// Получает список версий файла в виде стрима
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">Идентификатор файла</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        Stream GetFileVersionsListStreamed(Guid sessionGuid, int fileID,
                        GroupAttributes groupAttributes, string[] members, StreamFormat format);
        #endregion

		#region Работа с документами

        /// <summary>
        /// Получение списка документов конрктерной папки пользователя в виде стрима
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="folderID">Идентификатор папки</param>
        /// <param name="startPosition">Начальная позиция</param>
        /// <param name="itemCount">Кол-во необходимых обектов</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="constraint">Условие фильтрации</param>
        /// <param name="format">Формат возвращаемых данных</param>
        /// <remarks>Метод похож на список журнала, разница в том, что у пользователя могут быть папки,
        /// которые содержат не все документы, чтобы отобразить только нужный набор.
        /// </remarks>
        [OperationContract]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(ValidationFault))]
        Stream GetFolderDocumentsListStreamed(Guid sessionGuid, long folderID, int startPosition, int itemCount,
                        GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format);
        #endregion
		#region Параметры сессии

        /// <summary>
        /// Устанавливает параметры сессии. Они будут действовать для всех операций данной сессии, до момента завершения
        /// Сессии
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="paramType">Тип параметра</param>
        /// <param name="value">Значение</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void SetSessionParams(Guid sessionID, SessionParameters paramType, string value);
        #endregion
        #region Электронная подпись
        /// <summary>
        /// Заверяет ЭП сертификатом сервера
        /// </summary>
        /// <param name="sessionID">Идентификатор сессии</param>
        /// <param name="clientSignature">ЭП пользователя</param>
        /// <returns>Возвращает ЭП, заверенную сертификатом сервера</returns>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        byte[] CertifySignature(Guid sessionID, byte[] clientSignature);

        /// <summary>
        /// Подписать документ
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operTypeName">Тип операции</param>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="operESign">ЭП операции</param>
        /// <param name="files">ЭП файлов</param>
        /// <param name="markOper">Установить ли факт подписы в операциии</param>
        /// <param name="operationData">Параметры операции</param>
        /// <param name="docOperationData">Параметры документ-операции</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void SaveDocumentSign(Guid sessionGuid,
                                string operTypeName,
                                    long objectID,
                                        byte[] operESign, Dictionary<long,byte[]> files, bool markOper, 
                                            IDictionary<OperationAttribute, Object> operationData, IDictionary<DocOperationAttribute, Object> docOperationData
                                );

        /// <summary>
        /// Подписать файл версии
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operTypeName">Тип операции</param>
        /// <param name="operESign">ЭП операции</param>
        /// <param name="fileID">Идентификатор файла версии</param>
        /// <param name="fileSign">ЭП файла версии</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void SaveFileVersionSign(Guid sessionGuid, 
                                    string operTypeName, 
                                        byte[] operESign, long fileID, byte[] fileSign
                                    );
        #endregion

		#region Работа с Операциями

        /// <summary>
        /// Сохраняет операцию документа
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="docID">Идентификатор документа</param>
        /// <param name="operID">Идентификатор операции</param>
        /// <param name="subOperID">Идентификатор контрольной операции</param>
        /// <param name="operTypeName">Тип операции</param>
        /// <param name="mailID">Идентификатор почтового сообщения</param>
        /// <param name="stateID">Идентификатор состояния документа</param>
        /// <param name="notes">Комментарии</param>
        /// <param name="comments">Резолюция</param>
        /// <param name="ordNum">Порядковый номер операции</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        long SaveDocumentOperation(Guid sessionGuid,
                                        long objectID,
                                             long docID,
                                                 long operID, long subOperID,
                                                     string operTypeName, long mailID, int stateID,
                                                        string notes,
                                                            string comments, int ordNum);

        /// <summary>
        /// Регистрация операции
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="docID">Идентификатор документа</param>
        /// <param name="subOperID">Идентификатор контрольной операции</param>
        /// <param name="operTypeName">Тип операции</param>
        /// <param name="mailID">Идентификатор почтового сообщения</param>
        /// <param name="stateID">Идентификатор состояния документа</param>
        /// <param name="notes">Комментарии</param>
        /// <param name="comments">Резолюция</param>
        /// <param name="ordNum">Порядковый номер</param>
        /// <param name="error">Код ошибка</param>
        /// <param name="text">Текст сообщения</param>
        /// <param name="memberID">Идентификатор сотрудника</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        long NewDocumentOperation(Guid sessionGuid, long objectID, long docID, long subOperID,
                                      string operTypeName, long mailID, int stateID, 
                                          string notes, string comments, int ordNum, 
                                              int error, string text, long memberID);

        /// <summary>
        /// Сохраняет Операцию в Лог
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="operID">Идентификатор операции</param>
        /// <param name="stateID">Идентификатор состояния</param>
        /// <param name="operTypeName">Тип операции</param>
        /// <param name="objectID">Идентификатор объекта</param>
        /// <param name="error">Код ошибки</param>
        /// <param name="text">Текст</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        long SaveOperToLog(Guid sessionGuid, long? operID, int stateID, string operTypeName, long? objectID, int? error, string text);

        #endregion

		#region Работа с документами

        /// <summary>
        /// Выполняет полнотекстовый поиск документов и возвращает результат в виде стрима
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="text">Текст для поиска</param>
        /// <param name="startPosition">Начальная позиция в выборке</param>
        /// <param name="itemCount">Необходимое кол-во объектов</param>
        /// <param name="groupAttributes">Группа аттрибутов</param>
        /// <param name="members">Аттрибуты, которые необходимо вернуть</param>
        /// <param name="constraint">Условие фильтрации</param>
        /// <param name="format">Формат возвращаемых данных</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        Stream GetDocumentsFullTextSearchStreamed(Guid sessionGuid, string text, int startPosition, int itemCount,
                        GroupAttributes groupAttributes, string[] members, string constraint, StreamFormat format);
        #endregion

		#region Работа с объектами

        /// <summary>
        /// Получает кол-во объектов, удовлетворяющие заданному условию
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="constraint">Условие фильтрации</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        long GetObjectsCount(Guid sessionGuid, string objectType, string constraint);
        #endregion

		#region Работа с поручениями

        /// <summary>
        /// Получает кол-во поручений внутри указанного пользователем фильтра.
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionType">Тип получаемых поручений</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="constraint">Условие фильтрации</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        int GetInstructionsCount(Guid sessionGuid, InstructionType instructionType, long documentID, string constraint);

        /// <summary>
        /// Переводит извещение в архив
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="objectID">Идентификатор папки</param>
        /// <returns>Возвращает идентификатор папки, где был создан архив интструкций</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        long MoveNoticeToArchive(Guid sessionGuid, long objectID);

		/// <summary>
		/// Перемещает поручить
		/// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionID">Идентификатор поручения</param>
        /// <param name="sourceFolderID">Исходный идентификатор папки</param>
        /// <param name="destinationFolderID">Идентификатор папки назначения</param>
        [OperationContract]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        void MoveInstructionToFolder(Guid sessionGuid, long instructionID, long sourceFolderID, long destinationFolderID);

        /// <summary>
        /// Обновляет поручения
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instructionID">Идентификатор поручения</param>
        /// <param name="members">Члены</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(ValidationFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        [FaultContract(typeof(LockFault))]
        void UpdateInstruction(Guid sessionGuid, long instructionID, IDictionary<string, object> members);

        /// <summary>
        /// Обновляет порядок поручений
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="instrWithOrders">Идентификаторы поручений и их порядок</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void UpdateInstructionsOrder(Guid sessionGuid, IDictionary<long,int> instrWithOrders);
        #endregion

		#region Работа с документами

        /// <summary>
        /// Получает кол-во документов, удовлетворяющие заданному условию
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="journalID">Идентификатор журнала</param>
        /// <param name="constraint">Условие фильтрации</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        long GetDocumentsCount(Guid sessionGuid, long journalID, string constraint);
            
        /// <summary>
        /// Перемещает документ в указанный журнал
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="journalID">Идентификатор журнала назначения</param>
        /// <param name="regNumber">Номер документа</param>
        /// <param name="seqNumber">Порядковый номер</param>
        /// <param name="renumber">Нумиравать перед добавлением или нет</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void MoveDocument(Guid sessionGuid, long documentID, long journalID, string regNumber, int seqNumber,
                            bool renumber);
            
        /// <summary>
        /// Перемещает документ в архивный журнал.
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="checkActiveInstruction">Проверять активные поручения</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void MoveDocumentToArchive(Guid sessionGuid, long documentID, bool checkActiveInstruction);
            
        /// <summary>
        /// Регистрация документа
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentTypeID">Идентификатор типа документа</param>
        /// <param name="journalID">Идентификатор журнала назначения</param>
        /// <param name="members">Члены документа</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        long RegisterDocument(Guid sessionGuid, long documentTypeID, long journalID, IDictionary<string, object> members);

        /// <summary>
        /// Разархивировать документ
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentID">Идентификатор документа</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void RestoreDocumentFromArchive(Guid sessionGuid, long documentID);


        
        /// <summary>
        /// Обновляет документ
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentID">Идентификатор документа</param>
        /// <param name="documentType">Тип документа</param>
        /// <param name="members">Члены</param>
        [OperationContract]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void UpdateDocument(Guid sessionGuid, long documentID, DocumentType documentType, IDictionary<string, object> members);

        /// <summary>
        /// Восстанавливает документ из корзины
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="documentID">Идентификатор документа</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        bool UndeleteDocument(Guid sessionGuid, long documentID);

        /// <summary>
        /// Создает ярлык документа
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="folderID">Идентификатор папки, в которую необходимо создать ярлык</param>
        /// <param name="documentID">Идентификатор документа</param>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        [FaultContract(typeof(OperationDeniedFault))]
        void CreateDocumentShortcut(Guid sessionGuid, long folderID, long documentID);
        #endregion

		#region Работа с файлами


        /// <summary>
        /// Добавляет Версию к файлу
        /// </summary>
        /// <param name="prms">Параметры</param>
        /// <returns>Возвращает идентификатор новой версии</returns>
        [OperationContract]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InternalFault))]
        AddFileResponse ReloadFileVersionStreamed(ReloadFileParams prms);
        

        /// <summary>
        /// Заблокировать Файлы от внесения изменений
        /// </summary>
        /// <param name="sessionID">Сессионный Идентификатор</param>
        /// <param name="versionIDs">Список версий</param>
        /// <param name="ignoreLockErrors">Игнорировать ошибки блокировок</param>
        [OperationContract]
        [FaultContract(typeof(LockFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        long[] LockFilesForVersions(Guid sessionID, long[] versionIDs, bool ignoreLockErrors);

        #endregion
		
		#region Операции с эл. подписью

        /// <summary>
        /// Проверяет подпиь слоя
        /// </summary>
        /// <param name="sessionGuid">Идентификатор сессии</param>
        /// <param name="fileID">Идентификатор файла</param>
        /// <param name="operID">Идентификатор операции</param>
        /// <param name="userID">Идентификатор сотрудника</param>
        /// <returns>Возвращает id сертификата сотрудника</returns>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        int CheckFileSign(Guid sessionGuid, long fileID, long operID, long userID);
        #endregion
        #region Проверка прав
        /// <summary>
        /// Проверить права
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(DocumentServerFault))]
        [FaultContract(typeof(AccessDeniedFault))]
        [FaultContract(typeof(InvalidSessionFault))]
        [FaultContract(typeof(InternalFault))]
        bool CheckActionRights(Guid sessionGuid, string mainAction, string subAction, CompoundKey parentGuid, string parentEntityName, CompoundKey objectGuid, string childEntityName, string childName);
        #endregion
}
}
