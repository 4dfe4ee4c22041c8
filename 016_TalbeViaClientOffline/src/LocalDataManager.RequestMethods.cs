using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Talbevia.Client.CommonTypes;
using log4net;
using TalbeVia.BusinessObjects.Base.Cards;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Tools.Requests;
using IDataManager = TalbeVia.BusinessObjects.Interfaces.Data.IDataManager;
using TalbeVia.Repository;
using TalbeVia.DataLayer;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Offline.Common.SyncStore;
using TalbeVia.Client.Offline.DB;
using ObdeRa.Requests;
using TalbeVia.Client.Offline.Data;
using TalbeVia.Client.Offline.Exceptions;
using TalbeVia.Client.Offline.Sync;

namespace TalbeVia.Client.Offline
{
    /// <summary>
    /// Класс, позволяющий выполнять операции с локальным хранилищем
    /// </summary>
    public partial class LocalDataManager : ILocalDataManager, IDataManager, IDisposable
	{
		#region Методы для выполнения запросов

		/// <summary>
		/// Не вынесение примечания к поручению
		/// </summary>
		/// <param name="instructionID"></param>
		/// <param name="members"></param>
		public void UpdateInstruction(Guid instructionID, System.Collections.Specialized.NameValueCollection members)
		{
			DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(instructionID, _localStorage);

			BusinessObjectKey[] removeKeys = null;
			long id = CommonUtils.ConvertToLong(instructionID);
			// Negative ids are local ones created offline. For them the key goes into removeKeys
			// so the queue can drop it once the server returns a permanent id.
			if (id < 0)
			{
				removeKeys = new BusinessObjectKey[] { new BusinessObjectKey(ObjectNameConsts.INSTRUCTION, id) };
			}

			//Корректируем зависимости на основе установленных атрибутов, то есть учитываем только измененные атрибуты, связанные с другими объектами.
			IEntity entity = _repository.GetEntity(ObjectNameConsts.INSTRUCTION);
			// Only the changed attributes that point to other objects become dependencies, so this
			// request waits only for the objects it actually references.
			BusinessObjectKey[] dependObjects = CollectDepends(entity, members);


			IDictionary<string, object> attributes = new Dictionary<string, object>(members.Count);
			// NameValueCollection enumerates keys; members[key] joins several values under one key
			// into one comma-separated string, and a duplicate key would make Add throw, but the
			// collection's own keys are unique.
			foreach (string key in members)
			{
				attributes.Add(key, members[key]);
			}

			ObjectDataRequest objectsToReturn = new ObjectDataRequest();
			objectsToReturn.ID = instructionID;
			// Members is null and Group is None, so only the object itself is asked back, with no
			// attribute group.
			objectsToReturn.Members = null;
			objectsToReturn.ObjectType = ObjectNameConsts.INSTRUCTION;
			objectsToReturn.Group = GroupAttributes.None;


			IRequest request = new UpdateInstructionRequest(CommonUtils.ConvertTo<int>(instructionID), attributes, lastUpdateTime, new ObjectDataRequest[] { objectsToReturn });
			// In this call removeKeys and dependObjects sit in a different order from
			// DeleteDocument, which passes null first and then removeKeys.
			SynchronizedRegistrationRequest(request, removeKeys, dependObjects, null, false, RequestSubType.Serialized, new TalbeVia.BusinessObjects.Interfaces.BusinessObjectKey(ObjectNameConsts.INSTRUCTION, CommonUtils.ConvertTo<CompoundKey>(instructionID)));			
		}		

		/// <summary>
		/// Вернуть тип объекта для идентификатора.
		/// </summary>
		/// <param name="objectID">Идентификатор объекта, тип которого вызывающая сторона хочет получить.</param>
		/// <returns>Имя типа объекта.</returns>
		public string GetObjectTypeName(int objectID)
		{
			ObjectHeader header = _localStorage.GetObjectHeader(objectID);
			if (header == null)
			{
				throw new LocalDataException(string.Format("Объект с идентификаторорм <{0}> не найден в локальном хранилище", objectID), log);				
			}

			IEntity entity = _repository.GetEntity(header.EntityName);
			if (entity == null)
			{
				throw new LocalDataException(string.Format("Сущность <{0}> отсутствует в репозитории", header.EntityName), log);
			}

			//Установка имени объекта
			return entity.Type;
		}

        /// <summary>
		/// Выполнение операции удаления документа.
		/// </summary>
		/// <param name="objectID">Идентификатор документа</param>
		/// <returns>true - указывает на то, что удаление успешно выполнено, 
		/// false - указывает, что операция не была выполнена из-за уровня доступа у пользователя проверяемого на клиенте.</returns>
        public bool DeleteDocument(Guid objectID)
		{	
			log.InfoFormat("ЛДМ DeleteDocument вход {0}", CommonUtils.ConvertToLong(objectID));
			BusinessObjectKey[] removeKeys = null;
			long id = CommonUtils.ConvertToLong(objectID);
			ObjectHeader header = _localStorage.GetObjectHeader(id);

			if (header != null)
			{
				if (id < 0)
				{
					removeKeys = new BusinessObjectKey[] { new BusinessObjectKey(header.EntityName, id) };
				}
			}
			else
			{
				throw new LocalDataException(string.Format("Документ с идентификатором <{0}> не найден в локальном хранилище.", id), log);				
			}
			//Пометка объекта как локально удаляемого
			_localStorage.SetLocalStatus(objectID, header.EntityName, LocalObjectState.Deleted);
			log.DebugFormat("<LocalDataManager>: документ [{0}] LastServerUpdateTime [{1}]", id, header.ServerLastUpdateTime);
			// The server update time goes with the request so the server can tell whether the
			// document changed after it was last loaded.
			DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);

			TalbeVia.Offline.Tools.Requests.DeleteDocumentRequest request = new TalbeVia.Offline.Tools.Requests.DeleteDocumentRequest(CommonUtils.ConvertTo<int>(objectID), lastUpdateTime);
			ObjectDataRequest objectsToReturn = new ObjectDataRequest();
			objectsToReturn.ID = CommonUtils.ConvertTo<int>(objectID);
			objectsToReturn.ObjectType = header.EntityName;
			objectsToReturn.Group = GroupAttributes.None;
			request.ObjectsToReturn = new ObjectDataRequest[] { objectsToReturn };
			SynchronizedRegistrationRequest(request, null, removeKeys, null, false, RequestSubType.Serialized, new BusinessObjectKey(header.EntityName, CommonUtils.ConvertTo<CompoundKey>(objectID)));
			log.InfoFormat("ЛДМ DeleteDocument выход");
			return true;
		}
		
		/// <summary>
		/// Выполнение операции восстановления документа.
		/// </summary>
		/// <param name="documentID">Идентификатор документа</param>
		/// <returns>true - указывает на то, что операция зарегистрирована.</returns>
		public bool UndeleteDocument(long documentID)
		{
			log.InfoFormat("ЛДМ UndeleteDocument вход {0}", documentID);
			
			BusinessObjectKey[] removeKeys = null;
			ObjectHeader header = _localStorage.GetObjectHeader(documentID);

			if (header != null)
			{
				if (documentID < 0)
				{
					removeKeys = new BusinessObjectKey[] { new BusinessObjectKey(header.EntityName, documentID) };
				}
			}
			else
			{
				throw new LocalDataException(string.Format("Документ с идентификатором <{0}> не найден в локальном хранилище.", documentID), log);				
			}
			//Пометка объекта как локально изменённого: восстановление ещё не отправлено на сервер
			_localStorage.SetLocalStatus(documentID, header.EntityName, LocalObjectState.Modified);
			log.DebugFormat("<LocalDataManager>: документ [{0}] LastServerUpdateTime [{1}]", documentID, header.ServerLastUpdateTime);
			DateTime lastUpdateTime = LocalDataManagerHelper.GetLastUpdateTime(header);

			ObdeRa.Requests.UndeleteDocumentRequest request = new ObdeRa.Requests.UndeleteDocumentRequest(documentID, lastUpdateTime);
			ObjectDataRequest objectsToReturn = new ObjectDataRequest();
			objectsToReturn.ID = documentID;
			objectsToReturn.ObjectType = header.EntityName;
			objectsToReturn.Group = GroupAttributes.None;
			request.ObjectsToReturn = new ObjectDataRequest[] { objectsToReturn };
			SynchronizedRegistrationRequest(request, null, removeKeys, null, false, RequestSubType.Serialized, new BusinessObjectKey(header.EntityName, CommonUtils.ConvertTo<CompoundKey>(documentID)));
			// The exit log text is the same as in DeleteDocument.
			log.InfoFormat("ЛДМ DeleteDocument выход");
			return true;
		}

		/// <summary>
		/// Регистрация операции на сервере.
		/// </summary>
		/// <param name="operID"> ИД операции</param>
		/// <param name="operTypeName"></param>
		/// <param name="stateID"></param>
		/// <param name="objectID">Объект, который обрабатывается</param>
		/// <param name="errorCode">Код ошибки при выполнении метода</param>
		/// <param name="text">Текст ошибки при выполнении метода</param>
		/// <returns></returns>
		[Obsolete]
		public Guid CreateOperation(int? operID, string operTypeName, Guid stateID, CompoundKey objectID, int? errorCode, string text)
		{
			BusinessObjectKey[] removeKeys = null;
			long id = CommonUtils.ConvertToLong(objectID);
			ObjectHeader header = _localStorage.GetObjectHeader(id);
			if (header == null)
			{
				throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не найден в локальном хранилище.", id), log);
				
			}
			// A negative object id is local, so its key is handed to the queue the same way as in
			// the delete methods.
			if (id < 0)
			{
				removeKeys = new BusinessObjectKey[] { new BusinessObjectKey(header.EntityName, id) };
			}

			IRequest request = new SaveOperationToLogRequest((int?)null, CommonUtils.ConvertTo<int>(stateID), operTypeName, CommonUtils.ConvertTo<int>(objectID), errorCode, text);
			SynchronizedRegistrationRequest(request, null, removeKeys, null, false, RequestSubType.Serialized, null);
			// The operation id is never known at this point; Guid.Empty is always returned.
			return Guid.Empty;
		}


		/// <summary>
		/// Выполняет блокировку файлов для заданных версией.
		/// </summary>
		/// <param name="versionIDs">Идентификаторы версий, для которых нужно блокировать файлы</param>
		/// <param name="ignoreErrors">!Не исп.в клиентской части! false-выполнение метода сбрасывается при возникновении ошибок при блокировке версий. 
		/// true-ошибки при блокировке версий пишутся в список ошибок, но вызов метода не прекращается.</param>
		/// <returns>Идентификаторы файлов, при сбросе одного, или более, из них действие метода прерывается.</returns>
		public long[] LockFilesForVersions(long[] versionIDs, bool ignoreErrors)
		{
			List<long> fileIDs = new List<long>();

            string[] members;
            IConstraint constraint;
            DataSet objectList;
            DataRow attributes;
            long fileID;

            // Versions are checked in order and the first one that is missing, or has no FILE
            // value, throws; no partial list is returned and ignoreErrors is not read. An empty
            // input gives an empty array.
            foreach (long versionID in versionIDs)
			{	
                members = LocalDataManagerHelper.GetGroupMembers(ObjectNameConsts.VERSION, GroupAttributes.FileInfo, _repository, true);
                constraint = LocalDataManagerHelper.CreateConstraintByKey(ObjectNameConsts.VERSION, ConstraintOperations.Equal, versionID, _repository);
				// The constraint matches one key, so one row is read at most.
				objectList = _localStorage.GetObjectList(ObjectNameConsts.VERSION, members, constraint, -1, 1);
				attributes = LocalDataManagerHelper.GetObjectAttributes(objectList);
				if (attributes == null)
				{
					throw new LocalDataException(string.Format("Версия файла с идентификатором <{0}> не найдена в локальном хранилище.", versionID), log);
				}
				// FILE can come back as null or as DBNull.Value depending on how the row was
				// filled, so both are checked before conversion.
				if (attributes["FILE"] == null || attributes["FILE"] == DBNull.Value)
				{
					throw new LocalDataException(string.Format("В записи для версии файла с идентификатором <{0}> отсутствует значение идентификатора файла.", versionID), log);
				}

				fileID = CommonUtils.ConvertToLong(attributes["FILE"]);
				fileIDs.Add(fileID);
			}

			return fileIDs.ToArray();
		}

		/// <summary>
		/// Стартует локальный репозиторий
		/// </summary>
		public void Start()
		{
			_localStorage.Start();

			if (_synchronizer != null)
			{
				// The handler is attached before Start so a request finished during the first load
				// is not missed.
				_synchronizer.OnRequestCompleted += new EventHandler<SyncMethodResult>(HandleRequestCompleted);
				_synchronizer.Start();
				// Start blocks until the synchronizer's first load is done, so callers see a
				// filled store once it returns.
				_synchronizer.WaitForInitialLoad();
			}
		}

		/// <summary>
		/// Выполнить вызов метода.
		/// </summary>
		/// <param name="entityName">Имя объекта, у которого надо вызвать метод.</param>
		/// <param name="methodName">Имя метода, который надо вызвать.</param>
		/// <param name="arguments">Аргументы, с которыми вызывается метод.</param>
		public void CallMethod(string entityName, string methodName, IDictionary<string,object> arguments, bool sync, Callback<TalbeVia.CommonTypes.ServerTypes.CallResult> callback)
		{
			throw new NotImplementedException("Вызван CallMethod у менеджера локальных данных");
		}

		/// <summary>
		/// Загрузить содержимое файла версии.
		/// </summary>
		/// <param name="versionId">Идентификатор версии, для которой надо получить содержимое файла.</param>
		/// <param name="tempFileName">Имя временного файла, в который будет записано содержимое, полученноъ с сервера.</param>
		public void GetFileContent(long versionId, string tempFileName, bool sync, VoidCallback callback)
		{
			throw new NotImplementedException();
		}

		public void MergeVocabularyVersions(long objectID)
		{
			log.InfoFormat("Вход в метод MergeVocabularyVersions");
			TalbeVia.Offline.Tools.Requests.MergeVocabularyVersionsRequest request = new MergeVocabularyVersionsRequest(objectID);
			SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized, null);
		}

		public void WriteOffPartner(long[] doubleIDs, long destinationID)
		{
			log.InfoFormat("Вход в метод WriteOffPartner");
			TalbeVia.Offline.Tools.Requests.WriteOffVocabularyRequest request = new WriteOffVocabularyRequest(doubleIDs, destinationID);
			SynchronizedRegistrationRequest(request, null, null, null, false, RequestSubType.Serialized, null);
		}

		/// <summary>
		/// Получить список общих списков репозитория.
		/// </summary>
		/// <returns>Список общих списков.</returns>
		public IList<ListInfo> GetSharedRepositoryLists()
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// Определяет, можно ли работать с объектом оффлайн. При этом, не делает обращения к серверу,
		/// а только проверяет статус объекта в локальном репозитории
		/// </summary>
		/// <param name="objectID">Идентификатор объекта</param>
		/// <param name="objectType">Тип объекта</param>
		/// <param name="containerID">Идентификатор контейнера, в котором находится объект</param>
		/// <param name="containerType">Тип контейнера</param>
		/// <param name="listName"> </param>
		/// <returns></returns>
		public bool IsLocalObject(CompoundKey objectID, string objectType, CompoundKey containerID, string containerType, string listName)
		{
			log.DebugFormat("вход в IsLocalObject");
			ObjectHeader header = null;
			bool isLocal = false;
			// The checks run from the most specific to the least: first the object's own header,
			// then the container's header, then entity and list sync modes and policy. The first
			// header found decides the result.
			if (objectID != null)
			{
				// Only a one-part key can be turned into a single long id and looked up directly;
				// compound keys go through the typed header lookup.
				if (objectID.Length == 1)
				{
					header = _localStorage.GetObjectHeader(CommonUtils.ConvertToLong(objectID));
					if (header != null)
					{
						// A non-zero SyncMode on the header alone makes the object local, and the
						// policy is only asked when it is zero.
						isLocal = header.SyncMode != 0 ||
							CheckPolicy(objectID, string.IsNullOrEmpty(objectType) ? header.EntityName : objectType, listName);
						log.DebugFormat("IsLocalObject isLocal={0} возвращаем после анализа ObjectId", isLocal);
						return isLocal;
					}
				}
				if (!string.IsNullOrEmpty(objectType))
				{
					header = _localStorage.GetHeader(new BusinessObjectKey(objectType, objectID));
					if (header != null)
					{
						isLocal = header.SyncMode != 0 || CheckPolicy(objectID, objectType, null);
						log.DebugFormat("IsLocalObject isLocal={0} возвращаем после анализа ObjectType", isLocal);
						return isLocal;
					}
					// With no header for the object, the list's sync mode for this type can still
					// make it local.
					if (!string.IsNullOrEmpty(listName))
					{
						int mode = _localStorage.GetEntitySyncMode(objectType, listName);
						if (mode > 0)
						{
							log.DebugFormat("IsLocalObject isLocal=true возвращаем после анализа GetEntitySyncMode для ObjectType");
							return true;
						}
					}
				}
			}
			if (containerID != null)
			{
				if (containerID.Length == 1)
				{
					header = _localStorage.GetObjectHeader(CommonUtils.ConvertToLong(containerID));
					if (header != null)
					{
						isLocal = header.SyncMode != 0 || 
							CheckPolicy(containerID, string.IsNullOrEmpty(containerType) ? header.EntityName : containerType, null);
						log.DebugFormat("IsLocalObject isLocal={0} возвращаем после анализа containerID", isLocal);
						return isLocal;
					}
				}
				if (!string.IsNullOrEmpty(containerType))
				{
					header = _localStorage.GetHeader(new BusinessObjectKey(containerType, containerID));
					if (header != null)
					{
						isLocal = header.SyncMode != 0 || CheckPolicy(containerID, containerType, null);
						log.DebugFormat("IsLocalObject isLocal={0} возвращаем после анализа containerType", isLocal);
						return isLocal;
					}
				}
			}

			//Последняя попытка определиться, синхронизируется ли запрошенный объект
			if (!string.IsNullOrEmpty(objectType))
			{
				// Last resort with no header found: a sync mode above zero or the type policy
				// alone decides, and no id is passed on.
				int mode = _localStorage.GetEntitySyncMode(objectType, listName);
				isLocal = mode > 0 || CheckPolicy(null, objectType, null);
				if (isLocal)
				{
					return true;
				}
			}
			if (!string.IsNullOrEmpty(listName))
			{
				isLocal = CheckPolicy(null, null, listName);
				if (isLocal)
				{
					return true;
				}
			}
			if (!string.IsNullOrEmpty(containerType))
			{
				int mode = _localStorage.GetEntitySyncMode(containerType, null);
				isLocal = mode > 0 || CheckPolicy(null, containerType, null);
				if (isLocal)
				{
					return true;
				}
			}
			// False when nothing shows the object is kept offline, including when every argument
			// is null or empty.
			return false;
		}

		private bool CheckPolicy(CompoundKey id, string objectType, string listName)
		{
			// With neither type nor list there is nothing to check the policy against.
			if (string.IsNullOrEmpty(objectType) && string.IsNullOrEmpty(listName))
			{
				return false;
			}
			log.InfoFormat("CheckPolicy objectType={0}", objectType);

			ISyncPolicy policy = _synchronizer.SyncPolicy;

			// A direct type or list rule wins; the inheritance rules below only add more cases.
			bool needSync = CheckPolicyOnlyByTypeOrListName(objectType, listName);
			if (needSync)
			{
				return true;
			}

			if (!string.IsNullOrEmpty(objectType))
			{
				IEntity entity = _repository.GetEntity(objectType);
				if (entity == null)
				{
					log.WarnFormat("CheckPolicy Entity для типа {0} равна null. Возвращается false", objectType);
					return false;
				}
				// Anything derived from a document or a documents sheaf follows the journal
				// setting.
				if (entity.IsSuccessorOf(ObjectNameConsts.DOCUMENT) || entity.IsSuccessorOf(ObjectNameConsts.DOCUMENTSHEAF))
				{
					needSync = policy.SyncJournals;
					log.InfoFormat("CheckPolicy выход needSync = {0}", needSync);
					return needSync;
				}
				if (entity.IsSuccessorOf(ObjectNameConsts.INSTRUCTION))
				{
					needSync = CheckInstructionPolicy(id);
					log.InfoFormat("CheckPolicy выход needSync = {0}", needSync);
					return needSync;
				}
			}
			log.InfoFormat("CheckPolicy выход needSync = {0}", false);
			return false;
		}

		private bool CheckInstructionPolicy(CompoundKey mailId)
		{
			bool needSync = false;

			ISyncPolicy policy = _synchronizer.SyncPolicy;

			if (mailId != null)
			{
				// A negative instruction id is a local draft, so only the drafts folder setting
				// applies and folders are not read.
				if (CommonUtils.ConvertTo<int>(mailId) < 0)
				{
					needSync = policy.SyncDraftMailFolder;
					log.DebugFormat("CheckInstructionPolicy выход needSync = {0}", needSync);
					return needSync;
				}

				DataSet ds = _localStorage.GetNamedList(mailId, ObjectNameConsts.INSTRUCTION, ListNameConsts.FOLDERS,
															   null, AttributeNames.FolderID);
				if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
				{
					// The instruction counts as local if any of its folders is synced; the first
					// match returns.
					foreach (DataRow rw in ds.Tables[0].Rows)
					{
						int folderid = CommonUtils.ConvertTo<int>(rw[AttributeNames.FolderID]);
						string listname = LocalDataManagerHelper.DefineInstructionListName(folderid);
						if (!string.IsNullOrEmpty(listname))
						{
							log.DebugFormat("CheckInstructionPolicy проверка синхронизации системной папки {0}", listname);
							needSync = CheckPolicyOnlyByTypeOrListName(listname, null);
							log.DebugFormat("CheckInstructionPolicy завершена проверка синхронизации системной папки {0} needSync={1}", listname, needSync);
							if (needSync)
							{
								return true;
							}
						}
						else if (string.Compare(listname, ObjectNameConsts.INSTRUCTIONFOLDER, true) == 0)
						{
							log.DebugFormat("CheckInstructionPolicy проверка синхронизации папки поручений {0} id={1}", listname, folderid);
							needSync = policy.SyncPrivateFolders;
							log.DebugFormat("CheckInstructionPolicyзавершенеа проверка синхронизации папки поручений {0} id={1} needSync={2}", listname, folderid, needSync);
							if (needSync)
							{
								return true;
							}
						}
						else
						{
							log.WarnFormat("CheckInstructionPolicy неизвестный тип папки поручений: {0} folderid={1}. Будем проверять через LocalObject", listname, folderid);
							// IsLocalObject may call CheckPolicy and CheckInstructionPolicy again,
							// so this check can nest.
							needSync = IsLocalObject(folderid, listname, null, null, null);
							log.WarnFormat("CheckInstructionPolicy неизвестный тип папки поручений: {0}. Заверешена проверка через LocalObject needSync={1}", listname, needSync);
							if (needSync)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}

		private bool CheckPolicyOnlyByTypeOrListName(string objectType, string listName)
		{
			ISyncPolicy policy = _synchronizer.SyncPolicy;

			//по типу объекта
			bool needSync = false;
			if (!string.IsNullOrEmpty(objectType))
			{
				// The switch labels are compared after ToUpper, so the constants are expected in
				// upper case; any other value matches nothing.
				string tp = objectType.ToUpper();
				switch (tp)
				{
					case ObjectNameConsts.VOCABULARY:
						needSync = policy.SyncVocabulary;
						break;
					case ObjectNameConsts.JOURNAL:
						needSync = policy.SyncJournals;
						break;
					case ObjectNameConsts.DOCUMENTPROJECTFOLDER:
					case ObjectNameConsts.INSTRUCTIONFOLDER:
						needSync = policy.SyncPrivateFolders;
						break;
					default:
						break;
				}
				log.DebugFormat("CheckPolicyOnlyByType objectType={0} needSync={1}", tp, needSync);
				// A type that does not match, or whose setting is off, still falls through to the
				// list-name check.
				if (needSync) return true;
			}

			//по имени списка
			if (!string.IsNullOrEmpty(listName))
			{
				string list = listName.ToUpper();
				switch (list)
				{
					case ListNameConsts.SENTITEMS:
						needSync = policy.SyncSentItemsMailFolder;
						break;
					case ListNameConsts.DRAFTS:
						needSync = policy.SyncDraftMailFolder;
						break;
					case ListNameConsts.INBOX:
						needSync = policy.SyncInboxMailFolder;
						break;
					case ListNameConsts.INBOXARCHIVE:
					case ListNameConsts.SENTITEMSARCHIVE:
					case ListNameConsts.EXECUTIONCONTROLARCHIVE:
						needSync = policy.SyncArchiveMailFolder;
						break;
					case ListNameConsts.UNDERCONTROL:
					case ListNameConsts.EXECUTIONCONTROL:
						needSync = policy.SyncOtherMailFolder;
						break;
					default:
						break;
				}
				log.DebugFormat("CheckPolicyOnlyByType listName={0} needSync={1}", list, needSync);
				if (needSync) return true;
			}
			return false;
		}

        /// <summary>
        /// Разобрать XML с запросом.
        /// </summary>
        /// <param name="request">Строка, содержащая данные в формате XML.</param>
        /// <returns>Коллекция объектов-запросов (VOCABULARY, INSTRUCTION и тд)</returns>
        public IRequestObjects ParseRequest(string request)
		{
			IRequestObjects requests = new RequestObjects();

			using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(request)))
			{
				while (reader.Read())
				{
					// Only the first READ, UPDATE, DELETE or CREATE element is parsed and
					// returned. Input without one gives an empty collection.
					switch(reader.Name)
					{
						case "READ":
						case "UPDATE":
						case "DELETE":
						case "CREATE":
							ExtractRequestData(reader, requests);
                            return requests;
					}
				}
			}
			return requests;
		}

		#endregion

		#region Методы

		/// <summary>
		/// Создать новое локальное подключение.
		/// </summary>
        public void NewLocalConnection(ConnectionData connectionData)
		{
            // When a user works on behalf of another, the store is opened under the delegating
            // user's id instead of the login, so each gets a separate database.
            if (!connectionData.User.DelegatingUserID.HasValue)
                _localStorage.OpenDatabase(connectionData.Server.DiscoveryServiceUri, connectionData.User.Login);
            else
                _localStorage.OpenDatabase(connectionData.Server.DiscoveryServiceUri, connectionData.User.DelegatingUserID.Value.ToString());
		}

		/// <summary>
		/// Создать локальное подключение при условии, что объект в локальном репозитории найден по ИД
		/// </summary>
		/// <param name="id">ИД объекта</param>
		/// <param name="containerID">Идентификатор контейнера</param>
		/// <param name="containerType">Тип контейнера</param>
		/// <param name="action">Желаемое действие</param>
		/// <returns>Подключение к локальному хранилищу.</returns>
		public ILocalStorageConnection OpenLocalConnection(LocalAction action, CompoundKey id, string entityName, 
			CompoundKey containerID, string containerType, string containerList)
		{
			// Each action needs a different object synced: View needs the container, Edit needs
			// the object or its container, and Spelling needs the object itself. Null means the
			// action cannot be done locally.
			switch (action)
			{
				case LocalAction.View:
					{
						ObjectHeader header = _localStorage.GetHeader(new BusinessObjectKey(containerType, containerID));
						// For View only the container is checked; a synced object inside a
						// container that is not synced is still refused, unless the container list
						// is synced.
						if (header != null && header.SyncMode > 0)
						{
							return new LocalStorageConnection(this, id, entityName);
						}
						else if (!string.IsNullOrEmpty(containerList))
						{
							int syncMode = _localStorage.GetEntitySyncMode(containerType, containerList);
							if (syncMode > 0)
							{
								return new LocalStorageConnection(this, id, entityName);
							}
						}
					}
					break;
				case LocalAction.Edit:
					{
						ObjectHeader header = _localStorage.GetHeader(new BusinessObjectKey(entityName, id));
						if (header != null && header.SyncMode > 0)
						{
							return new LocalStorageConnection(this, id, entityName);
						}
						else
						{
							header = _localStorage.GetHeader(new BusinessObjectKey(containerType, containerID));
							if (header != null && header.SyncMode > 0)
							{
								return new LocalStorageConnection(this, id, entityName);
							}
						}
						// Edit falls back to the list's sync mode only when neither the object nor
						// its container header allows it.
						if (!string.IsNullOrEmpty(containerList))
						{
							int syncMode = _localStorage.GetEntitySyncMode(containerType, containerList);
							if (syncMode > 0)
								return new LocalStorageConnection(this, id, entityName);
						}

					}
					break;
				case LocalAction.Spelling:
					{
						ObjectHeader header = _localStorage.GetHeader(new BusinessObjectKey(entityName, id));
						if (header != null && header.SyncMode > 0)
						{
							return new LocalStorageConnection(this, id, entityName);
						}
					}
					break;
				default:
					break;
			}
			log.Info("OpenLocalConnection, return null");
			return null;
		}

		/// <summary>
		/// Сгенерировать новый локальный идентификатор.
		/// </summary>
		/// <returns>Идентификатор объекта.</returns>
		public long NewLocalID()
		{
			return _localStorage.NewID();
		}

		/// <summary>
		/// Сохранить объект в локальное хранилище.
		/// </summary>
		/// <param name="id">Идентификатор объекта.</param>
		/// <param name="type">Тип объекта.</param>
		/// <param name="data">Данные объекта.</param>
		public void SaveObject(CompoundKey id, string type, IAttributeCollection data)
		{
			
			// The full object is stored first, and then the header attributes are copied into the
			// header table for lookups.
			_localStorage.SaveObject(id, type, data);

			IDictionary<string, string> dict = new Dictionary<string, string>();

			foreach (KeyValuePair<string, object> pair in data)
			{
				//Бежим по атрибутам заголовка, чтобы обновить 
				if (IsHeaderAttribute(pair.Key))
				{
					// Null and empty values are skipped, so they never clear an existing header
					// value.
					if (pair.Value != null && !string.IsNullOrEmpty(pair.Value.ToString()))
					{
						IAttribute attr = _repository.GetAttribute(type, pair.Key);
						//Ключ для генерируемого атрибута "EntityName" (первый для Instruction)
						//не добавлять в таблицу, так как у него отсутствует значение
						if (attr != null && attr is ILinkedAttribute && attr.Name == AttributeNames.EntityName)
						{
							continue;
						}

						//Обновление атрибута в таблице HEADER
						dict.Add(pair.Key, (pair.Value is DateTime) ? (CommonUtils.DateToString((DateTime)pair.Value)) : (pair.Value.ToString()));
					}
				}
			}
			// When no header attributes changed, UpdateHeader is not called.
			if (dict.Count > 0)
			{
				_localStorage.UpdateHeader(new BusinessObjectKey(type, id), dict);
			}
		}


		/// <summary>
		/// Сохранить список в локальное хранилище.
		/// </summary>
		/// <param name="objectID">Идентификатор объекта, для которого сохбраняется список.</param>
		/// <param name="objectType">Тип объекта, для которого сохраняется список.</param>
		/// <param name="list">Список объектов, который необходимо сохранить.</param>
		public void SaveNamedList(CompoundKey objectID, string objectType, IObjectList list)
		{
			_localStorage.SaveNamedList(objectID, objectType, IObjectListExtender._GetContent(list), false);
		}

		/// <summary>
        /// Пометить объект в локальном хранилище как локально удалённый.
		/// </summary>
		/// <param name="objectID">Идентификатор удаляемого объекта.</param>
		/// <param name="objectType">Тип удаляемого объекта.</param>
		public void DeleteObjectLocally(CompoundKey objectID, string objectType)
		{
			// Only the status in the header changes here; no delete request is queued.
			_localStorage.UpdateHeader(new BusinessObjectKey(objectType, objectID), new Dictionary<string, string>() { { "LocalStatus", ((int)LocalObjectState.Deleted).ToString() } });
		}

        /// <summary>
        /// Сохранить в локальное хранилище данные о сервере.
        /// </summary>
        /// <param name="serverUrl">Адрес AppServer на сервере.</param>
        /// <param name="aasServerUrl">Адрес сервера AAS.</param>
        /// <param name="login">Имя пользователя.</param>
        /// <param name="password">Пароль.</param>
        /// <param name="token">Токен, возвращаемый Discovery.</param>
        public void SaveServerData(string serverUrl, string aasServerUrl, string login, string password, bool windowsAuthentication, byte[] token)
        {
            ServerDataOffline serverData = new ServerDataOffline()
            {
                AppServerAdress = serverUrl,
                Address = aasServerUrl,
                Token = token,
                PasswordHash = CalculatePasswordHash(login, password, windowsAuthentication, Environment.UserDomainName, Environment.UserName)
            };
            _localStorage.SaveServerData(serverData);
        }	

		/// <summary>
		/// Получить сохраенные ранее данные о сервере.
		/// </summary>
		/// <returns>Данные о сервере.</returns>
		public IServerData GetServerData()
		{
			return _localStorage.GetServerData();
		}
		#endregion

		#region Свойства

		/// <summary>
		/// Получить путь до каталога, из которого осуществляется обновление репозитория.
		/// </summary>
		/// <returns>Путь до каталога.</returns>
		public string RepositoryUpdatePath
		{
			get
			{
				return _localStorage.RepositoryUpdatePath;
			}
		}

		#endregion

        #region Изменение значений в запросе

		/// <summary>
		/// Обновить твердые идентификаторы на постоянные после выполнения запроса.
        /// Сохраняется карта ID для каждого запроса (запрос - объект ID)
        /// При создании запроса (SynchronizedRegistrationRequest)
        /// Исправляются DEPENDS при создании объектов на сервере, либо
        /// исправляется идентификатор (ID) атрибутов!!!
		/// </summary>
		/// <param name="requestData">Данные запроса.</param>
		/// <param name="map">Карта соответствия временных идентификаторов постоянным.</param>
		public void UpdateObjectIds(RequestData requestData, Dictionary<CompoundKey, CompoundKey> map)
		{
			// Every temporary id in the stored request body is swapped through the map before the
			// dependency list is rebuilt, so the content and the depends never disagree about
			// which ids are still temporary.
			byte[] newContent = ReplaceIdsInRequest(requestData.Content, map);

			IList<BusinessObjectKey> depends = new List<BusinessObjectKey>();
			int i;
			// A dependency found in the map is dropped: after the swap it names an object that now
			// exists on the server, so the request no longer has to wait for it. Only ids not in
			// the map are kept and re-resolved to typed keys.
			for (i = 0; i < requestData.Depends.Count(); i++)
			{
				if (!map.ContainsKey(requestData.Depends[i]))
				{
					ObjectHeader dependHeader = _localStorage.GetObjectHeader(requestData.Depends[i]);
					// Every dependency left after mapping must still have a local header; a
					// missing one aborts the whole replace, so the stored request stays unchanged.
					if (dependHeader == null)
					{
						throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не анйден в локальном хранилище.", requestData.Depends[i]), log);						
					}
					depends.Add(new BusinessObjectKey(dependHeader.EntityName, requestData.Depends[i]));
				}
			}
            IList<BusinessObjectKey> contains = new List<BusinessObjectKey>();
            if (requestData.Contains != null)
            {
                for (int j = 0; j < requestData.Contains.Count(); j++)
                {
                    ObjectHeader containsHeader = _localStorage.GetObjectHeader(requestData.Contains[j]);
                    if (containsHeader == null)
                    {
                        throw new LocalDataException(string.Format("Объект с идентификатором <{0}> не анйден в локальном хранилище.", requestData.Contains[j]), log);
                    }
                    contains.Add(new BusinessObjectKey(containsHeader.EntityName, requestData.Contains[j]));
                }
            }
			log.DebugFormat("<LocalDataMаnager> : UpdateObjectIds : [{0}] Depends [{1}] ", DateTime.Now, depends.ToArray().GetText());
            // Empty lists are passed as null rather than as empty arrays, so the storage gets no
            // dependencies or contents at all instead of an empty set.
            _localStorage.ReplaceRequest(requestData.ID, newContent, contains.Count == 0? null : contains.ToArray(), depends.Count == 0? null : depends.ToArray(), requestData.MainObjectId);
		}
        #endregion
	}
}
