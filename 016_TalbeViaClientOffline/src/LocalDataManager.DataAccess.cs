using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Tools.Requests;
using TalbeVia.Repository;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Определяет класс менеджера локальных данных Системы. 
    /// </summary>
    public partial class LocalDataManager : ILocalDataManager
    {
        #region read
        

        
        /// <summary>
        /// Восстанавливает документ из архива.
        /// </summary>
        /// <param name="documentID">Идентификатор документа.</param>
        public void RestoreDocumentFromArchive(long documentID)
        {
            // Stays null for server-known documents; SynchronizedRegistrationRequest then receives
            // no read-lock keys.
            BusinessObjectKey[] objectsToReadLock = null;
            // The header supplies the entity name used for the lock key, the list query and the
            // final request key. A missing header aborts before any local change or request.
            ObjectHeader header = _localStorage.GetObjectHeader(documentID.ConvertToLong());
            if (header == null)
            {
                throw new LocalDataException(string.Format("Документ с идентификатором <{0}> не найден в локальном хранилище.",
                    documentID), log);
            }

            // Negative IDs are read-locked with the request, so that records created offline and
            // not yet on the server stay pinned while it is queued. Positive IDs get no read lock.
            if (documentID < 0)
            {
                objectsToReadLock = new[] {
                    new BusinessObjectKey (header.EntityName, documentID)
                };
            }

            var constraint = LocalDataManagerHelper.CreateConstraintByKey(header.EntityName, ConstraintOperations.Equal, documentID, _repository);
            var members = LocalDataManagerHelper.GetGroupMembers(header.EntityName, GroupAttributes.ListItem, _repository, true);
            
            // Reads at most one row (-1, 1) of the list-item group for this single document.
            var header_DS = _localStorage.GetObjectList(header.EntityName, members, constraint, -1, 1);
            // If no row is found, entityName stays empty, the local update and journal move are
            // skipped, and the request is still queued with an empty ObjectType.
            string entityName = string.Empty;
            if (header_DS.Tables.Count != 0)
            {
                var table = header_DS.Tables[0];
                if (table.Rows.Count != 0)
                {
                    var row = table.Rows[0];
                    var cardID = row["CardID"].ToString();
                    // The restored entity name is derived from the card: CardID 12 gives
                    // "REGISTEREDARCHIVEDOCUMENT_12".
                    entityName = "REGISTEREDARCHIVEDOCUMENT_" + cardID;
                    var properties = new Dictionary<string, string>
                    {
                        { "State", "1" },
                        { "EntityName", entityName }
                    };
                    // Sets State to "1" and switches the object's entity name in one update, so
                    // later reads find it under the card-specific entity.
                    _localStorage.UpdateObject(documentID, 
                        entityName, properties);
                    // The journal move is skipped when JournalID is null or an empty string, so
                    // documents without a journal are only re-stated.
                    if (!row["JournalID"].ObjectsEqual(null) && !row["JournalID"].ObjectsEqual(string.Empty))
                    {
                        var journalID = row["JournalID"].ConvertTo<CompoundKey>();
                        // The document is removed from the archive journal's ARCHIVEDOCUMENTS list
                        // before it is added to the JOURNAL's DOCUMENTS list under the same
                        // journalID, so it does not end up in both lists.
                        _localStorage.DeleteFromList(journalID,
                            "ARCHIVEJOURNAL", "ARCHIVEDOCUMENTS", new CompoundKey[] { documentID });
                        _localStorage.AddToList(journalID,
                            "JOURNAL", "DOCUMENTS", new CompoundKey[] { documentID });
                    }
                }
            }
            // Last update time comes from the header read before the local update, so the request
            // carries the timestamp the client last saw.
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);
            // The ID is narrowed to Int32 for the request. Values outside the Int32 range cannot
            // be carried unchanged.
            var request = new RestoreDocumentFromArchiveRequest(documentID.ConvertTo<Int32>(), lastUpdateTime);
            // Asks the server to return the full item under the new entity name, so the local copy
            // can be refreshed after synchronization.
            var objectsToReturn = new TalbeVia.Offline.Common.ObjectDataRequest[] 
            {
                new TalbeVia.Offline.Common.ObjectDataRequest()
                {
                    ID = documentID.ConvertTo<Int32>(),
                    ObjectType = entityName,
                    Group = GroupAttributes.FullItem
                }
            };
            request.ObjectsToReturn = objectsToReturn;
            // Queued as a serialized request keyed by the header's entity name, which is the name
            // before the local rename.
            SynchronizedRegistrationRequest(request, null, objectsToReadLock, null, false, RequestSubType.Serialized,
                new BusinessObjectKey(header.EntityName, documentID.ConvertTo<CompoundKey>()));
        }
        
        #endregion 

        #region move

        /// <summary>
        /// Перемещает поручение в архив
        /// </summary>
        /// <param name="instructionID">Идентификатор поручения</param>
        public long MoveInstructionToArchive(long instructionID)
        {
            // Reads at most one INSTRUCTION row, only to check that the instruction exists
            // locally.
            var constraint = LocalDataManagerHelper.CreateConstraintByKey("INSTRUCTION",
                ConstraintOperations.Equal, instructionID, _repository);
            var members = LocalDataManagerHelper.GetGroupMembers("INSTRUCTION", GroupAttributes.Item,
                _repository, true);
            DataSet result = _localStorage.GetObjectList("INSTRUCTION", members, constraint, -1, 1);
            if (result.Tables.Count != 0)
            {
                var table = result.Tables[0];
                if (table.Rows.Count != 0)
                {
                    // State "7" is written only when the row exists. The archive request below is
                    // queued either way.
                    var properties = new Dictionary<string, string>
                    {
                        {"State", "7"}
                    };
                    _localStorage.UpdateObject(instructionID, "INSTRUCTION", properties);

                }
            }

            {
                // The timestamp is read after the local state change, from storage by ID.
                DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(instructionID, _localStorage);
                IRequest request = new MoveNoticeToArchiveRequest(instructionID.ConvertTo<Int32>(), lastUpdateTime);
                SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized,
                    new BusinessObjectKey("INSTRUCTION", instructionID.ConvertTo<CompoundKey>()));


            }
            // Always returns 0. Callers get no new identifier from this method.
            return 0;
        }

        #endregion move

        #region objects

        /// <summary>
        /// Возвращает количество объектов определённого типа, удовлетворяющих заданному ограничению.
        /// </summary>
        /// <param name="objectType">Тип требуемых объектов.</param>
        /// <param name="constraint">Строка, описывающая ограничение.</param>
        /// <param name="callback">Функция обратного вызова.</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        /// <exception cref="LocalDataException">LocalDataException</exception>
        public void GetObjectsCount(string objectType, string constraint, Callback<int> callback, bool sync)
        {
            // The asynchronous overload wraps the synchronous one; RunBusinessMethod decides, from
            // sync, whether the count runs inline or through the callback.
            LocalStorageMethodCall<int> method = delegate
                                                     {
                                                         return this.GetObjectsCount(objectType, constraint);
                                                     };
            RunBusinessMethod(sync, method, callback);
        }

        /// <summary>
        /// Возвращает количество объектов определённого типа, удовлетворяющих заданному ограничению.
        /// </summary>
        /// <param name="objectType">Тип требуемых объектов.</param>
        /// <param name="constraint">Строка, описывающая ограничение.</param>
        /// <returns>Количество объектов.</returns>
        /// <exception cref="LocalDataException">LocalDataException</exception>
        public int GetObjectsCount(string objectType, string constraint)
        {
            // A null constraint means no filtering; SetEntity is only called on a parsed
            // constraint.
            IConstraint constraintObject = ConstraintLoader.LoadXmlConstraints(constraint);
            if (constraintObject != null)
                constraintObject.SetEntity(_repository.GetEntity(objectType));
            var members = LocalDataManagerHelper.GetGroupMembers(objectType, GroupAttributes.ListItem, _repository, false);

            // The count is computed by loading all matching rows (-1, -1) and counting them, so
            // its cost grows with the result size.
            var result = _localStorage.GetObjectList(objectType, members, constraintObject, -1, -1);
            int recordCount = 0;
            // A result with no tables counts as 0.
            if (result.Tables.Count != 0)
                recordCount = result.Tables[0].Rows.Count;
            return recordCount;
        }

        /// <summary>
        /// Возвращает список объектов указанного типа  заданному ограничению, полям, типам и режиму загрузки вложенных объектов
        /// </summary>
        /// <param name="objectType">Тип объекта (название сущности в репозитории)</param>
        /// <param name="startPosition">Начальная позиция для выборки из базы данных</param>
        /// <param name="itemCount">Число объектов для выборки (весь интервал: (startposition, startposition+count)</param>
        /// <param name="groupAttributes">Выбираемые члены-атрибуты для каждого объекта</param>
        /// <param name="members">Список выбираемых членов (при выборке задаётся строкой: Name1;Name2)</param>
        /// <param name="constraint">Строка ограничения</param>
        /// <param name="callback"> </param>
        /// <param name="sync">Если вызов true, то вызов будет синхронным, если false - будет вызван соответствующий метод UI_Call класса TalbeVia.Client.BusinessManager и
        /// результат будет возвращен в случае успешного завершения запроса в качестве параметра callback.</param>
        /// <param name="childModes">Режим загрузки вложенных объектов</param>
        /// <returns>Возвращается набор данных со структурой:LoadedObject</returns>
        public void GetObjectsList(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes,
            string[] members, string constraint, 
            Dictionary<string, ChildLoadMode> childModes,
            DataSetCallback callback, bool sync)
        {
            // The constraint is parsed here and the result discarded. Any parse exception
            // therefore surfaces on the caller's thread, before the method is scheduled.
            ConstraintLoader.LoadXmlConstraints(constraint);
            LocalStorageMethodCall<DataSet> method = delegate
                                                         {
                                                             return this.GetObjectsList(objectType, startPosition,
                                                                 itemCount,
                                                                 groupAttributes,
                                                                 members, constraint, childModes);
                                                         };
            RunBusinessMethod(sync, method, delegate(DataSet modelObjects, Exception e, ParseDataOptions o)
                                                { callback(modelObjects, e, o);});
        }
        
        
        /// <summary>
        /// Возвращает список объектов указанного типа  заданному ограничению, полям и типам, и режиму загрузки вложенных объектов
        /// </summary>
        /// <param name="objectType">Тип объекта (название сущности в репозитории)</param>
        /// <param name="startPosition">Начальная позиция для выборки из базы данных</param>
        /// <param name="itemCount">Число объектов для выборки (весь интервал: (startposition, startposition+count)</param>
        /// <param name="groupAttributes">Выбираемые члены-атрибуты для каждого объекта</param>
        /// <param name="members">Список выбираемых членов (при выборке задаётся строкой: Name1;Name2)</param>
        /// <param name="constraint">Строка ограничения</param>
        /// <param name="childModes">Режим загрузки вложенных объектов</param>
        /// <returns>Возвращается набор данных со структурой:LoadedObject</returns>
        public DataSet GetObjectsList(string objectType, int startPosition, int itemCount, GroupAttributes groupAttributes,
           string[] members, string constraint, 
            Dictionary<string, ChildLoadMode> childModes)
        {
            DataSet result = null;
            // Entities without model keys are read as named lists of their child members. The
            // keyed path uses the constraint and paging instead.
            IEntity entity = _repository.GetEntity(objectType);

            // Если у сущности отсутствуют свои ключи, то значит объекты это одни значения - свойства
            if (entity.ModelKeys.Count == 0)
            {
                foreach (string member in members)
                {
                    IChild child = entity.GetChild(member);
                    // Members that are not children of the entity are skipped silently.
                    if (child != null)
                    {
                        string[] subMembers = LocalDataManagerHelper.GetGroupMembers (child.Entity, "ListItem", true);
                        // Container ID 0 with no constraint. In this branch startPosition,
                        // itemCount and constraint are ignored.
                        DataSet childList = _localStorage.GetNamedList(0, objectType, member, null, subMembers);
                        // Stays null if no member matched a child, so the caller can get null
                        // rather than an empty DataSet.
                        if (result == null) result = new DataSet();
                        result.Merge(childList);
                    }
                }
            }
            else
            {
                // The requested members are combined with the members of the given group for the
                // entity.
                string[] subMembers = LocalDataManagerHelper.JoinMembers(objectType, groupAttributes, members, _repository);
                IConstraint constraintObject = ConstraintLoader.LoadXmlConstraints(constraint);
                if (constraintObject != null)
                    constraintObject.SetEntity(entity);
                // Paging parameters are passed straight to storage only in the keyed branch.
                result = _localStorage.GetObjectList(objectType, subMembers, constraintObject, startPosition, itemCount);
            }

            return result;
        }

        #endregion objects

        #region instructions

        /// <summary>
        /// Возвращает список поручений
        /// </summary>
        /// <param name="instructionType">Тип поручений</param>
        /// <param name="callback">Функция обратного вызова.</param>
        /// <param name="startPosition">Начальная позиция для выборки из базы данных</param>
        /// <param name="itemCount">Число объектов для выборки (весь интервал: (startposition, startposition+count)</param>
        /// <param name="members">Список выбираемых членов (при выборке задаётся строкой: Name1;Name2)</param>
        /// <param name="constraint">Строка ограничения</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        /// <param name="groupAttributes">Выбираемые члены-атрибуты для каждого объекта</param>
        public void GetInstructionsList(InstructionType instructionType, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members,
            string constraint, DataSetCallback callback, bool sync)
        {
            IEntity instructonsEntity = _repository.GetEntity("INSTRUCTION");
            // The instruction type selects which list of the current user is read.
            string listName = LocalDataManagerHelper.DefineInstructionListName(instructionType);

            // This overload always uses ColumnMode and ignores its groupAttributes argument;
            // startPosition and itemCount are also unused.
            string[] allMembers = LocalDataManagerHelper.JoinMembers("INSTRUCTION", GroupAttributes.ColumnMode, members, _repository);
            IConstraint constraintObject = ConstraintLoader.LoadXmlConstraints(constraint);
            if (constraintObject != null)
                constraintObject.SetEntity(instructonsEntity);
            // The user ID is resolved when the call is made, not when the deferred method runs.
            CompoundKey userID = LocalDataManagerHelper.GetCurrentUserID(_localStorage);
            LocalStorageMethodCall<DataSet> method =
                () => _localStorage.GetNamedList( userID, "CURRENTUSER", listName, constraintObject, allMembers);
            RunBusinessMethod(sync, method, delegate(DataSet modelObjects, Exception e, ParseDataOptions o)
            { callback(modelObjects, e, o); });
        }

        /// <summary>
        /// Возвращает список поручений в папке
        /// </summary>
        /// <param name="folderID">Идентификатор папки поручений</param>
        public void GetInstructionsList(int folderID, int startPosition, int itemCount, GroupAttributes groupAttributes, string[] members,
            string constraint, DataSetCallback callback, bool sync)
        {
            
            // Reads the INSTRUCTIONS list of the given folder. Paging arguments are not applied.
            string[] allMembers = LocalDataManagerHelper.JoinMembers("INSTRUCTION", groupAttributes, members, _repository);
            IConstraint constraintObject = ConstraintLoader.LoadXmlConstraints(constraint);
            if (constraintObject != null)
                constraintObject.SetEntity(_repository.GetEntity("INSTRUCTION"));
            LocalStorageMethodCall<DataSet> method =
               () => _localStorage.GetNamedList(folderID,
                     "INSTRUCTIONFOLDER",
                                                            "INSTRUCTIONS",
                                                            constraintObject,
                                                            allMembers);
            RunBusinessMethod(sync, method, delegate(DataSet modelObjects, Exception e, ParseDataOptions o)
            { callback(modelObjects, e, o); });
        }

        /// <summary>
        /// Возвращает список поручений в папке
        /// </summary>
        /// <param name="instructionType">Тип поручений</param>
        /// <param name="folderID">Идентификатор папки поручений</param>
        /// <param name="groupAttributes">Выбираемые члены-атрибуты для каждого объекта</param>
        /// <param name="callback">Функция обратного вызова.</param>
        /// <param name="constraint">Строка ограничения</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        /// <param name="startPosition">Начальная позиция для выборки из базы данных</param>
        /// <param name="itemCount">Число объектов для выборки (весь интервал: (startposition, startposition+count)</param>
        /// <param name="members">Список выбираемых членов (при выборке задаётся строкой: Name1;Name2)</param>
        public void GetInstructionsList(InstructionType instructionType, int folderID, int startPosition, int itemCount,
          GroupAttributes groupAttributes, string[] members, string constraint, DataSetCallback callback, bool sync)
        {
            // instructionType and paging arguments are not used; this reads the same folder list
            // as the overload without a type.
            string[] allMembers = LocalDataManagerHelper.JoinMembers("INSTRUCTION", groupAttributes, members, _repository);
            IConstraint constraintObject = ConstraintLoader.LoadXmlConstraints(constraint);
            if (constraintObject != null)
                constraintObject.SetEntity(_repository.GetEntity("INSTRUCTION"));
            LocalStorageMethodCall<DataSet> method =
               () => _localStorage.GetNamedList(folderID,
                     "INSTRUCTIONFOLDER",
                                                            "INSTRUCTIONS",
                                                            constraintObject,
                                                            allMembers);
            RunBusinessMethod(sync, method, delegate(DataSet modelObjects, Exception e, ParseDataOptions o)
            { callback(modelObjects, e, o); });
        }
        /// <summary>
        /// Возвращает количество поручений в папке
        /// </summary>
        /// <param name="folderID">Гуид папки поручений</param>
        /// <param name="constraint">Строка ограничения</param>
        /// <param name="callback">Функция обратного вызова.</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        public void GetFolderInstructionsCount(Guid folderID, string constraint, Callback<int> callback, bool sync)
        {
            LocalStorageMethodCall<int> method =
                () => this.GetFolderInstructionsCount(folderID, constraint);
            RunBusinessMethod(sync, method, callback);
        }

        /// <summary>
        /// Возвращает количество поручений в папке заданного типа на завершение заданного документа, удовлетворяющих заданному ограничению.
        /// </summary>
        /// <param name="instructionType">Тип поручений.</param>
        /// <param name="documentID">Идентификатор документ</param>
        /// <param name="constraint">Строка ограничения</param>
        /// <param name="callback">Функция обратного вызова.</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        public void GetInstructionsCount(InstructionType instructionType, long documentID, string constraint, Callback<int> callback, bool sync)
        {
            LocalStorageMethodCall<int> method =
                () => this.GetInstructionsCount(instructionType, documentID, constraint);
            RunBusinessMethod(sync, method, callback);
        }

        #endregion instructions

        #region document
        /// <summary>
        /// Получает документ по его ID.
        /// </summary>
        /// <param name="documentTypeID">ID типа документа</param>
        /// <param name="documentID">ID обґекта документа</param>
        /// <param name="groupAttributes">Ожидаемый список типов выбираемых значений</param>
        /// <param name="members">Ожидаемый список выбираемых значений</param>
        /// <param name="documentType">Тип документа</param>
        /// <param name="callback">Функция обратного вызова, можно null</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        public void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes,
            string[] members,  DocumentType documentType, DataSetCallback callback, bool sync)
        {
            // Forwards with disableLogging set to true.
            GetDocument(documentTypeID, documentID, groupAttributes, members, documentType, callback, sync, true);
        }


        /// <summary>
        /// Получает документ по его ID.
        /// </summary>
        /// <param name="documentTypeID">ID типа документа</param>
        /// <param name="documentID">ID обґекта документа</param>
        /// <param name="groupAttributes">Ожидаемый список типов выбираемых значений</param>
        /// <param name="members">Ожидаемый список выбираемых значений</param>
        /// <param name="documentType">Тип документа</param>
        /// <param name="callback">Функция обратного вызова, можно null</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        /// <param name="disableLogging">Отсекать синхронные вызовы от слежения.</param>
        public void GetDocument(int documentTypeID, long documentID, GroupAttributes groupAttributes,
            string[] members, DocumentType documentType, DataSetCallback callback, bool sync,
            bool disableLogging)
        {
            // disableLogging is accepted but not passed on; only the five core arguments reach the
            // synchronous GetDocument.
            LocalStorageMethodCall<DataSet> method =
                () => this.GetDocument(documentTypeID, documentID, groupAttributes,
                    members, documentType);
            RunBusinessMethod(sync, method, delegate(DataSet document, Exception e, ParseDataOptions o)
            { callback(document, e, o); });
        }

        #endregion document

        #region lists

        /// <summary>
        /// Загружает линейный список с учётом заданного числа скиписанных объектов,загружаемых объектов, ограничения , в соответствии со степенью свёртки и набором дополнительных полей.
        /// </summary>
        /// <param name="containerID">Идентификатор объекта, содержащего список</param>
        /// <param name="containerType">Тип контейнера</param>
        /// <param name="listName">Имя списка</param>
        /// <param name="skip">Число объектов, которые будут скиписаны</param>
        /// <param name="count">Число объектов, загруженных из базы данных для страницы</param>
        /// <param name="listMode">Режим свёртки</param>
        /// <param name="additionalMembers">Ожидаемый список выбираемых значений</param>
        /// <param name="listConstraint">Строка ограничения</param>
        /// <param name="options">Опции получения списка</param>
        /// <param name="callback">Функция обратного вызова.</param>
        /// <param name="sync">Признак синхронного рассчёта.</param>
        public void GetNamedList(CompoundKey containerID, string containerType, string listName, int skip, int count, GroupAttributes listMode, string[] additionalMembers, 
            string listConstraint, GetListOptions options, DataSetCallback callback, bool sync)
        {
            log.InfoFormat("GetNamedList: containerID {0}, containerType {1}, listName {2}, listMode {3}", containerID, containerType, listName, listMode);
            IEntity container = _repository.GetEntity(containerType);
            // The list name must be a child of the container entity; its entity defines the member
            // groups and the constraint scope.
            IEntity entity = container.GetChild(listName).Entity;
            string[] allMembers = LocalDataManagerHelper.JoinMembers(entity.Name, listMode, additionalMembers, _repository);
            IConstraint constraintObject = ConstraintLoader.LoadXmlConstraints(listConstraint);
            if (constraintObject != null)
                constraintObject.SetEntity(entity);
            LocalStorageMethodCall<DataSet> method =
                () => _localStorage.GetNamedList(containerID, containerType, listName, constraintObject, allMembers);
            RunBusinessMethod(sync, method, delegate(DataSet modelObjects, Exception e, ParseDataOptions o)
            { callback(modelObjects, e, o); });
        }
        #endregion

        #region mail rule

        /// <summary>
        /// Возвращает правило маршрутной доставки документов
        /// </summary>
        /// <param name="mailRuleID">Идентификатор правила</param>
        /// <returns>Объект MailRuleData  с данными из правила или ошибка</returns>
        public MailRuleData GetMailRule(long mailRuleID)
        {
            // Only queues the request; the local result is always null.
            IRequest request = new GetMailRuleRequest(mailRuleID.ConvertTo<Int32>());
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized);
            return null;
        }

        /// <summary>
        /// Создать правило
        /// </summary>
        /// <param name="mailRule">Объект MailRuleData с данными для создания правила</param>
        /// <returns>Идентификатор правила или ошибка</returns>
        public long CreateMailRule(MailRuleData mailRule)
        {
            // Always returns 0 locally; the real identifier only exists after the server processes
            // the request.
            IRequest request = new CreateMailRuleRequest(mailRule);
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized);
            return 0;
        }

        /// <summary>
        /// Обновляет правило
        /// </summary>
        /// <param name="mailRuleID">Идентификатор правила</param>
        /// <param name="mailRule">Объект MailRuleData с обновляемыми данными из правила</param>
        public void UpdateMailRule(long mailRuleID, MailRuleData mailRule)
        {
            // The stored update time is sent with the change, for comparison on the server.
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(mailRuleID, _localStorage);
            IRequest request = new UpdateMailRuleRequest(mailRuleID.ConvertTo<Int32>(), mailRule, lastUpdateTime);

            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized,
            new BusinessObjectKey("MAILRULE", mailRuleID.ConvertTo<CompoundKey>()));
        }

        /// <summary>
        /// Удаляет правило
        /// </summary>
        /// <param name="mailRuleObjID">Идентификатор правила</param>
        public void DeleteMailRule(long mailRuleObjID)
        {
            ObjectHeader header = _localStorage.GetObjectHeader(mailRuleObjID.ConvertToLong ());
            // The rule is marked deleted locally only if it is present; the delete request is
            // queued regardless.
            if (header != null)
            {
                
                _localStorage.SetLocalStatus(mailRuleObjID, "MAILRULE",
                                             LocalObjectState.Deleted);
            }
            // Header may be null here when the rule is not stored locally. The helper is then
            // given null.
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);
            IRequest request = new DeleteMailRuleRequest(mailRuleObjID.ConvertTo<Int32>(), lastUpdateTime);
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized,
                new BusinessObjectKey("MAILRULE", mailRuleObjID.ConvertTo<CompoundKey>()));
        }

        /// <summary>
        /// Проверка правила
        /// </summary>
        /// <param name="mailRuleID">Идентификатор правила</param>
        /// <returns>Удовлетворяет ли правило хотя бы одному документу в базе</returns>
        public bool ExecuteMailRule(long mailRuleID)
        {
            // Always returns false locally; the result is only known from the server.
            IRequest request = new ExecuteMailRuleRequest(mailRuleID.ConvertTo<Int32>());
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized);
            return false;
        }
        #endregion mail rule

        #region Filters

        /// <summary>
        /// Возвращает фильтр
        /// </summary>
        /// <param name="filterID">Идентификатор фильтра</param>
        /// <returns>Объект FilterData с данными из фильтра</returns>
        public FilterData GetFilter(long filterID)
        {
            log.DebugFormat("GetFilter: {0}", filterID);
            IConstraint constraint = LocalDataManagerHelper.CreateConstraintByKey("FILTER",
                ConstraintOperations.Equal, filterID, _repository);
            var members = LocalDataManagerHelper.GetGroupMembers("FILTER", GroupAttributes.Item,
                _repository, true);
            
            // Reads a single FILTER row by key and maps its columns to FilterData.
            var result = _localStorage.GetObjectList("FILTER", members, constraint, -1, 1);
            if (result.Tables.Count != 0 && result.Tables[0].Rows.Count != 0)
            {
                var Data = result.Tables[0].Rows[0];
                return new FilterData
                {
                    InternalFilterID = Data.AsLong("ID"),
                    FilterName = Data["Name"] as string,
                    ID = Data.AsLong("ObjectID"),
                    IsSQL = Data.AsInt("IsSQL") == 0 ? false : true,
                    OwnerID = Data.AsLong("OwnerID"),
                    TableID = Data.AsLong("TableID"),
                    Description = Data["Comments"] as string,
                };
            }

            // Null means the filter is absent from local storage.
            return null;
        }

        /// <summary>
        /// Создать фильтр
        /// </summary>
        /// <param name="filter">Объект FilterData с данными для создания фильтра</param>
        /// <returns>Идентификатор фильтра</returns>
        public long CreateFilter(FilterData filter)
        {
            IRequest request = new CreateFilterRequest(filter);
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized);
            // Always returns 0 locally; see CreateMailRule.
            return 0;
        }

        /// <summary>
        /// Обновляет фильтр
        /// </summary>
        /// <param name="filterID">Идентификатор фильтра</param>
        /// <param name="filter">Объект FilterData с обновляемыми данными из фильтра</param>
        public void UpdateFilter(long filterID, FilterData filter)
        {
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(filterID, _localStorage);
            UpdateFilterRequest request = new UpdateFilterRequest(filterID.ConvertTo<Int32>(), filter, lastUpdateTime);
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized, new BusinessObjectKey("FILTER",
                filterID.ConvertTo<CompoundKey>()));
        }

        /// <summary>
        /// Удаляет фильтр
        /// </summary>
        /// <param name="filterObjID">Идентификатор фильтра</param>
        public void DeleteFilter(long filterObjID)
        {
            ObjectHeader header = _localStorage.GetObjectHeader(filterObjID.ConvertToLong().ConvertToLong ());
            // As in DeleteMailRule, the local status changes only when stored, but the server
            // request is always queued.
            if (header != null)
            {
                
                _localStorage.SetLocalStatus(filterObjID, "FILTER",
                                             LocalObjectState.Deleted);
            }
            DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);
            IRequest request = new DeleteFilterRequest(filterObjID.ConvertTo<Int32>(), lastUpdateTime);
            SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized, new BusinessObjectKey("FILTER",
                filterObjID.ConvertTo<CompoundKey>()));
        }
        #endregion Filters

        #region Flags
        /// <summary>
        /// Отмечает документ, поручение, задание, либо другую сущность как прочитанную.
        /// </summary>
        /// <param name="objectID">Уникальный идентификатор</param>
        public void AddViewer(Guid objectID)
        {
            BusinessObjectKey[] objectsToReadLock = null;
            
            // Local failure is rethrown with context, and the AddViewer request is not queued.
            try
            {
                objectsToReadLock = UpdateViewer(objectID, true);
            }
            catch (LocalDataException e)
            {
                throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не может быть помечен как прочитаный.", 
                    objectID), e, log);
            }
            // The Guid is converted to Int32 for the request.
            IRequest request = new AddViewerRequest (objectID.ConvertTo<Int32>());
            SynchronizedRegistrationRequest(request, 
                null,
                objectsToReadLock,
                null, 
                false,
                RequestSubType.Serialized);
        }

        /// <summary>
        /// Снимает отметку о прочтении с документа, поручения, задания, либо другой сущности.
        /// </summary>
        /// <param name="objectID">Уникальный идентификатор</param>
        public void RemoveViewer(Guid objectID)
        {
            BusinessObjectKey[] objectsToReadLock = null;
            // Unlike AddViewer, a local failure is only logged; the request is still queued, with
            // no read locks.
            try
            {
                objectsToReadLock = UpdateViewer(objectID, false);
            }
            catch (LocalDataException e)
            {
                log.Warn(string.Format("Объект с идентификатором <{0}> не может быть помечен как непрочитаный.",
                    objectID), e);
            }
            IRequest request = new RemoveViewerRequest (objectID.ConvertTo<Int32>());
            SynchronizedRegistrationRequest(request, 
                null, 
                objectsToReadLock,
                null,
                false,
                RequestSubType.Serialized);
        }
        #endregion Flags

        #region Security

        /// <summary>
        /// Always grants the right; rightID is not consulted.
        /// </summary>
        public bool CheckUserMemberRight(long rightID)
        {
            return true;
        }

        /// <summary>
        /// Always grants the right; rightID is not consulted.
        /// </summary>
        public bool CheckMainRight(long rightID)
        {
            return true;
        }

        #endregion Security

        #region Many

        /// <summary>
        /// Удаляет объект из объекта
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Коллекция с значениями аттрибутов</param>
        /// <returns>Успешное завершение команды или ошибка</returns>
        public bool DeleteMany2Many(string objectType, System.Collections.Specialized.NameValueCollection members)
        {

            var entity = _repository.GetEntity(objectType);

            // Objects this link depends on are locked so the request is ordered after them.
            BusinessObjectKey[] objectsToLock = CollectDepends(entity, members);

            var properties = new Dictionary<string, object>(members.Count);
            // Keys come from AllKeys; a key repeated in the collection would make Add throw.
            foreach (string key in members.AllKeys)
            {
                properties.Add(key, members[key]);
            }

            {
                DeleteMany2ManyRequest request = new DeleteMany2ManyRequest(objectType,
                    (IDictionary<string, object>)properties);
                SynchronizedRegistrationRequest(request, 
                    null, 
                    objectsToLock,
                    null,
                    false,
                    RequestSubType.Serialized);
                // Always true once queued; no local link is removed.
                return true;
            }
        }


        /// <summary>
        /// Добавляет объект в объект
        /// </summary>
        /// <param name="objectType">Тип объекта</param>
        /// <param name="members">Коллекция с значениями аттрибутов</param>
        /// <returns>Успешное завершение команды или ошибка</returns>
        public bool CreateMany2Many(string objectType, System.Collections.Specialized.NameValueCollection members)
        {

            var entity = _repository.GetEntity(objectType);

            BusinessObjectKey[] objectsToLock = CollectDepends(entity, members);

            IDictionary<string, object> properties = new Dictionary<string, object>(members.Count);
            // Enumerating a NameValueCollection yields its keys, the same as AllKeys in
            // DeleteMany2Many.
            foreach (string key in members)
            {
                properties.Add(key, members[key]);
            }

            {
                IRequest request = new TalbeVia.Offline.Tools.Requests.CreateMany2ManyRequest(objectType, properties);
                SynchronizedRegistrationRequest(request,
                    null,
                    objectsToLock,
                    null,
                    false,
                    RequestSubType.Serialized);
                // Always true once queued; no local link is created.
                return true;
            }
        }

        #endregion Many

        public void CreateDocumentShortcut(long folderID, long documentID)
        {
            IList<BusinessObjectKey> objectsToLock = new List<BusinessObjectKey>();            
            long objId = folderID.ConvertToLong ();
            ObjectHeader folder;

            // Only negative (locally created) folder and document IDs are checked and locked;
            // positive IDs are passed through unchecked.
            if (objId < 0)
            {
                folder = _localStorage.GetObjectHeader(objId);
                if (folder == null)
                {
                    throw new LocalDataException(string.Format("Папка c идентификатором <{0}> не надена в локальном хранилище.",
                        objId), log);
                }
                objectsToLock.Add(new BusinessObjectKey (folder.EntityName, folderID));
            }
            objId = documentID.ConvertToLong();
            ObjectHeader docHeader;
            if (objId < 0)
            {
                docHeader = _localStorage.GetObjectHeader(objId);
                if (docHeader == null)
                {
                    throw new LocalDataException(string.Format("Документ c идентификатором <{0}> не наден в локальном хранилище.",
                        objId), log);
                }
                objectsToLock.Add(new BusinessObjectKey(docHeader.EntityName, documentID));
            }

            // The original long IDs are passed on without narrowing.
            CreateDocumentShortcutRequest request = new CreateDocumentShortcutRequest(folderID, documentID);
            SynchronizedRegistrationRequest(request, 
                null, 
                objectsToLock.Count == 0 ? null : objectsToLock.ToArray (),
                null,
                false,
                RequestSubType.Serialized);
        }


        
    }
}
