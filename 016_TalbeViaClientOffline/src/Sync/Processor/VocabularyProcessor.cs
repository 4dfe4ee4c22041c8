/*
 * Loads vocabulary lists for the offline client in two scheduler stages. GetRequest asks the
 * server for a whole named list, and ProcessData then dispatches on item.Status. In stage one the
 * received list is compared with the locally stored copy, local entries the server no longer lists
 * are deleted, and GetObjects requests are built for new or changed entries. In stage two the
 * returned objects are saved with their headers, added to the global VOCABULARIESLIST, their
 * nested lists stored and follow-up scheduler tasks created. Every path decodes the scheduler key
 * through LocalStorage.TranslateSchedulerKey, and completed runs take their next time from Policy
 * timings passed to SchedulerStorage.Randomize.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.Common.Interfaces;
using TalbeVia.Offline.Common;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Offline.Common.Constants;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;

namespace TalbeVia.Client.Offline.Sync.Processor
{
	/// <summary>
	/// Обработчик для «ленивой» догрузки справочников
	/// </summary>
	/// <remarks>Используется в Scheduler для загрузки списков справочников.</remarks>
	public class VocabularyProcessor : AbstractProcessor, IActionProcessor
	{
		#region logs & constants
		/// <summary>
		/// Logger is keyed by the declaring type, found through reflection during static
		/// initialisation.
		/// </summary>
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		#endregion
		public VocabularyProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy,
			TalbeVia.BusinessObjects.Interfaces.IDataLayerEventSink eventSink, TalbeVia.Repository.IRepositoryManager repository)
			: base(policy, localDataStorage, eventSink, repository) { }

		#region IActionProcessor Members
		/// <summary>
		/// Формирует запросы на загрузку справочников.
		/// </summary>
		public ProcessResult GetRequest(SchedulerItem item)
		{
			log.DebugFormat("VocabularyProcessor.GetRequest вход в метод");

			// The decoded key supplies the owner object key, its entity name and the list
			// attribute name; together these address the named list on the server.
			var itemInfo = LocalStorage.TranslateSchedulerKey(item.Key);

			// Requests the list as a named list of the owner object, with no constraint, in the
			// ordinary attribute group.
			var commandGetData = new GetListProcessorData
			{
				IsNamedList = true,
				ObjectID = itemInfo.Key,
				ObjectType = itemInfo.EntityName,
				ListName = itemInfo.AttributeName,
				Group = GroupAttributes.Ordinary,
				Constraint = null,
				Skip = -1,
				Count = -1,
				ChunkLength = -1
			};

			var serializer = new BinarySerializer();

			// The serialized command travels inside a GetList request marked as coming from the
			// scheduler, with priority 1.
			var r = new CreateRequestData
			{
				Content = serializer.Serialize(commandGetData),
				SubType = RequestSubType.GetList,
				Source = RequestSource.Scheduler,
				Priority = 1
			};

			// The 1 passed here and the 2 passed by the stage-one handlers are the same numbers
			// that ProcessData later checks through item.Status.
			return ProcessResult.Continue(1, r);
		}

		/// <summary>
		/// Обработка данных справочника.
		/// </summary>
		public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			ProcessResult result;
			// Status 1 handles the list answer to GetRequest and status 2 the object answers to
			// the GetObjects requests built in stage one; any other value fails the item and gives
			// it a retry time.
			if (item.Status == 1)
				result = ProcessInitialState(item, data, requestCompleted);
			else if (item.Status == 2)
				result = ProcessSecondState(item, data, requestCompleted);
			else
			{
				log.WarnFormat("VocabularyProcessor.ProcessData: обработка данных должна проходить в два этапа. item.Status={0}", item.Status);
				result = ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
			}

			return result;
		}

		ProcessResult ProcessInitialState(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			// A failed list request fails the whole item and asks for a retry time; nothing local
			// is deleted.
			if (data.Error != null)
				return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));

			var itemInfo = LocalStorage.TranslateSchedulerKey(item.Key);

			ProcessResult result = null;

			// The attribute name chooses the path: object lists are compared by ID and
			// ServerLastUpdateTime, other lists by their model key columns.
			if (IsObject(itemInfo.AttributeName))
			{
				result = ProcessObjectVocabulary(item, data, requestCompleted);
			}
			else
			{
				result = ProcessNonObjectVocabulary(item, data, requestCompleted);
			}
						
			return result;
		}

		ProcessResult ProcessSecondState(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			var itemInfo = LocalStorage.TranslateSchedulerKey(item.Key);

			// Stage two can receive several answers, one per chunk request; a failed or empty
			// answer returns null unless it is the last expected request, in which case the item
			// still completes.
			if (data.Error != null || data.ObjectData == null)
			{
				log.WarnFormat("ProcessSecondState: данные с сервера приложений не получены или запрос был выполнен с ошибкой. {0}", data.RequestID);
				if (!LocalStorage.IsLastRequest(item.Key, data.RequestID))
					return null;
				return ProcessResult.Complete(PostProcessAction.Complete, GetNextTimeComplete(DateTime.Now, IsObject(itemInfo.EntityName)));
			}

			// childList is the list member of the owner entity; its Entity.Name is the table name
			// looked up in each returned object's dataset.
			var childList = Repository.GetChild(itemInfo.EntityName, itemInfo.AttributeName);
			log.InfoFormat("ProcessSecondState: сохраняется справочник {0}: {1} объектов", childList,
				data.ObjectData.Length);
				
			DataTable objectTable;
			DataRow objectRow;
			SyncActions childSyncAction;
			Dictionary<string, string> heacdrInfo;
			foreach(var itm in data.ObjectData)
			{
				// Objects whose dataset lacks this table, or holds it empty, are skipped here but
				// are still merged into the combined result below.
				if(!itm.Data.Tables.Contains(childList.Entity.Name)) continue;

				objectTable = itm.Data.Tables[childList.Entity.Name];
				if (objectTable.Rows.Count <= 0) continue;
				// Only the first row of the table is stored as the object itself.
				objectRow = objectTable.Rows[0];

				LocalStorage.SaveObject(itm.ID, itm.ObjectType, objectRow);

				// The header marks the object as just synchronised and locally unchanged; SyncMode
				// is the vocabulary sync type only when CheckPolicy allows the list's entity,
				// otherwise 0.
				heacdrInfo = new Dictionary<string, string>
				{
					{"LastSyncTime", CommonUtils.DateToString(DateTime.Now)},
					{"LocalStatus", ((int)TalbeVia.BusinessObjects.Interfaces.LocalObjectState.Unchanged).ToString()},
					{"SyncMode", CheckPolicy(childList.Entity, out childSyncAction) ? ((int)LocalSyncType.Vocabulary).ToString() : "0"},
				};
				// ServerLastUpdateTime is copied only when the server sent that column, and a
				// DBNull cell becomes a null header value.
				if (objectTable.Columns.Contains("ServerLastUpdateTime"))
					heacdrInfo.Add("ServerLastUpdateTime",
						objectRow["ServerLastUpdateTime"] == DBNull.Value? null : CommonUtils.DateToString(objectRow["ServerLastUpdateTime"].ConvertTo<DateTime>()));
				LocalStorage.UpdateHeader(
					 new TalbeVia.BusinessObjects.Interfaces.BusinessObjectKey(itm.ObjectType, itm.ID), heacdrInfo);

				//добавляем объект в список справочников
				LocalStorage.AddToList(CompoundKey.Global, "VOCABULARIESLIST", childList.Name, itm.ID);

				//синхронизируем вложенные списки:
				SyncChildLists(itm, childList.Entity);

				//делаем оповещения для подписчиков о завершении:
				EventSink.ReceiveData(
					itm.ID, 
					itm.ObjectType, 
					itm.Data);

				//синхронизация подзадач:
				SetSyncSubItemTasks(itm, childList.Entity);
			}
			
			// All answer datasets are merged under the list name and published once, with a null
			// ID and the VOCABULARIESLIST type, after the per-object notifications.
			var allLoadResult = new DataSet(childList.Name);
			foreach(var itm in data.ObjectData)
				allLoadResult.Merge(itm.Data);
				
				//сохраняем общий результат
				EventSink.ReceiveData(
					null, 
					"VOCABULARIESLIST", 
					allLoadResult);

			// Only the answer to the last request completes and reschedules the item; earlier
			// answers return null.
			if (LocalStorage.IsLastRequest(item.Key, data.RequestID))
				return ProcessResult.Complete(PostProcessAction.Complete,
					GetNextTimeComplete(DateTime.Now, IsObject(itemInfo.AttributeName)));
			return null;
			}

		/// <summary>
		/// For each nested list of the object that appears as a table in its dataset and whose
		/// entity passes CheckPolicy, stores every row as its own object, schedules a task for it
		/// unless one already exists, and records the collected keys as the object's list.
		/// </summary>
		protected void SyncChildLists(ObjectData data, TalbeVia.Repository.IEntity entity)
		{
			SyncActions action;
			TalbeVia.Repository.IEntity childEntity;
			DataTable datatable;
			List<CompoundKey> idsList;
			CompoundKey childId;
			ScheduleKeyInfo keyInfo;
			ScheduleKey schedKey;
			SchedulerItem existedItem;
			DateTime nextTime;
			// на примере документа:
			// для каждого листа документа (сабглавы типа СПРАВОЧНИК):
			foreach (var child in entity.AllChilds.Where(
				childList => data.Data.Tables.Contains(childList.Name)))
			{
				childEntity = child.Entity;

				// CheckPolicy also returns true, with SimpleObject, for entities it does not name,
				// so only private folders and journals switched off in the policy are skipped.
				if (CheckPolicy(childEntity, out action))
				{
					datatable = data.Data.Tables[child.Name];
					idsList = new List<CompoundKey>();

					foreach (DataRow childObject in datatable.Rows)
					{
						// The child key is built from the entity's model key columns in order,
						// each converted to a Guid; a row lacking one of those columns makes the
						// DataRow indexer throw.
						childId = new CompoundKey(childEntity.ModelKeys.Select(a => 
							childObject[a.Name].ConvertTo<Guid>()).ToArray());
						idsList.Add(childId);

						LocalStorage.SaveObject(childId, childEntity.Name, childObject);

						keyInfo = new ScheduleKeyInfo { EntityName = child.Entity.Name, Key = childId };
						schedKey = LocalStorage.TranslateKey(keyInfo);

						// если задача уже есть, не добавлять
						existedItem = LocalStorage.GetItem(schedKey);
						// An item already in the scheduler is left as it is, so a repeated sync
						// does not schedule it again.
						if (existedItem == null)
						{
							nextTime = GetNextTime(DateTime.Now, action, IsObject(keyInfo.EntityName));
							LocalStorage.SetItem(schedKey, action, nextTime, SetItemOptions.Default);
							log.InfoFormat("SyncChildLists: id {0}, entity {1}, child {2}, id {3}, entity {4}, action {5}",
								data.ID, data.ObjectType, child.Name, childId, child.Entity, action);
						}
					}

					// The list is written with every key of this table, including those whose
					// tasks already existed; an empty table writes an empty list.
					LocalStorage.AddToList(data.ID, data.ObjectType, child.Name, idsList.ToArray());
				}
			}
		}

		/// <summary>
		/// Добавляет задания для синхронизации подмембера объекта
		/// </summary>
		protected void SetSyncSubItemTasks(ObjectData data, TalbeVia.Repository.IEntity entity)
		{
			// A type mismatch is only logged; scheduling still proceeds with data.ObjectType and
			// the policy of entity.
			if (data.ObjectType != entity.Name)
				log.WarnFormat("SetSyncSubItemTasks: ObjectType {0}, entity {1}", data.ObjectType, entity);

			SyncActions action;
			// Policy is checked on the parent entity, and the action it returns is used for every
			// task scheduled below.
			if (!CheckPolicy(entity, out action))
				return;

			ScheduleKeyInfo keyInfo;
			ScheduleKey schedKey;
			SchedulerItem existedItem;
			DateTime nextTime;
			// Children in the Versions group are skipped; of the rest, only those whose entity
			// descends from one of the five document or instruction types produce a task.
			foreach(var child in entity.AllChilds.Where(c=>!c.IsMemberOfGroup(GroupAttributes.Versions.ToString())))
			{
				if(child.Entity.IsSuccessorOf("INSTRUCTION")
					||child.Entity.IsSuccessorOf("INSTRUCTIONFOLDER")
					||child.Entity.IsSuccessorOf("DOCUMENT")
					||child.Entity.IsSuccessorOf("DOCUMENTPROJECTFOLDER")
					||child.Entity.IsSuccessorOf("DOCUMENTSHORTCUT"))
				{
					// The key always targets the parent object; with SimpleObject the attribute is
					// empty, so all matching children share one key and the GetItem check below
					// leaves a single task.
					keyInfo = new ScheduleKeyInfo()
					{
						EntityName = data.ObjectType, 
						AttributeName = action == SyncActions.SimpleObject ? string.Empty : child.Name, 
						Key = new CompoundKey(data.ID)
					};

					schedKey = LocalStorage.TranslateKey(keyInfo);

					// если задача уже есть, не добавлять
					existedItem = LocalStorage.GetItem(schedKey);
					if (existedItem == null)
					{
						nextTime = GetNextTime(DateTime.Now, action, IsObject(data.ObjectType));
						LocalStorage.SetItem(schedKey, action, nextTime, SetItemOptions.Default);
						log.InfoFormat("SetSyncSubItemTasks: id {0}, entity {1}, attribute {2}, entity {3}, action {4}",
							data.ID, data.ObjectType, keyInfo.AttributeName, entity, action);
					}

				}
			}			
		}
		
		/// <summary>
		/// Compares the server list with the local one by ID, deletes local objects the server no
		/// longer lists and, unless the list is a Versions member, continues to stage two with
		/// GetObjects requests for new or newer objects; otherwise it completes with the object
		/// vocabulary timing.
		/// </summary>
		protected ProcessResult ProcessObjectVocabulary(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			var itemInfo = LocalStorage.TranslateSchedulerKey(item.Key);

			// Only the ID and ServerLastUpdateTime columns are read from the local copy of the
			// list.
			var localDs = LocalStorage.GetNamedList(itemInfo.Key, itemInfo.EntityName, itemInfo.AttributeName, null, 
				new []{"ID", "ServerLastUpdateTime"});

			DataTable serverTableResult = null;
			DataTable localTableResult = null;

			// A table lacking either column is treated as absent: a missing server table blocks
			// both deletion and updates, while a missing local table blocks deletion and makes
			// every server row an update.
			if (data.Data != null && data.Data.Tables.Contains(itemInfo.AttributeName)
				&& data.Data.Tables[itemInfo.AttributeName].Columns.Contains("ID")
				&& data.Data.Tables[itemInfo.AttributeName].Columns.Contains("ServerLastUpdateTime"))
				serverTableResult = data.Data.Tables[itemInfo.AttributeName];

			if (localDs != null && localDs.Tables.Count > 0
				&& localDs.Tables[0].Columns.Contains("ID")
				&& localDs.Tables[0].Columns.Contains("ServerLastUpdateTime"))
				localTableResult = localDs.Tables[0];
			// An unknown list, or one without an entity, raises VocabularySyncException before
			// anything is deleted.
			var memberForDeep = Repository.GetChild(itemInfo.EntityName, itemInfo.AttributeName);
			if (memberForDeep == null || memberForDeep.Entity == null)
				throw new Exceptions.VocabularySyncException(log, "Не найден список [{0}] или отсутствует сущность списка", itemInfo.AttributeName);
			string entityName = memberForDeep.Entity.Name;
			// Deletion runs before update requests are built, so local entries are cleared even
			// when no request follows.
			var allexceptionalKeys = GetDeleteListId(serverTableResult, localTableResult);
			foreach (var key in allexceptionalKeys)
			{
				LocalStorage.DeleteObject(key, entityName, false);
			}

			if (!memberForDeep.IsMemberOfGroup(GroupAttributes.Versions.ToString()))
			{
				var updateListId = GetObjectsUpdateListId(serverTableResult, localTableResult);
				// Continue with status 2 carries one request per chunk; when nothing is new or
				// newer the item completes at once.
				var requestLists = CreateRequestDataList(updateListId, memberForDeep.Entity);

				// Итого выходим на добавление запроса для BL
				if (requestLists.Count > 0)
					return ProcessResult.Continue(2, requestLists.ToArray());
			}

			// задача по обработке данных вложенных списков добавляется в сохранении данных

			return ProcessResult.Complete(PostProcessAction.Complete, GetNextTimeComplete(DateTime.Now, true));
		}

		/// <summary>
		/// Same flow for lists whose entity is not an OBJECT: rows are matched by the entity's
		/// model key columns and no time is compared, so every server row is requested again.
		/// </summary>
		ProcessResult ProcessNonObjectVocabulary(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			var itemInfo = LocalStorage.TranslateSchedulerKey(item.Key);

			var memberForDeep = Repository.GetChild(itemInfo.EntityName, itemInfo.AttributeName);
			if (memberForDeep == null || memberForDeep.Entity == null)
				throw new Exceptions.VocabularySyncException(log, "Не найден список [{0}] или отсутствует сущность списка", itemInfo.AttributeName);
			string entityName = memberForDeep.Entity.Name;

			var entity = Repository.GetEntity(entityName);
			// An entity without model keys cannot be matched row by row, so it raises
			// VocabularySyncException.
			if (entity.ModelKeys.Count == 0)
				throw new Exceptions.VocabularySyncException(log, "Попытка обработать объект-контейнер {0}, отсутствует ключ", entityName);

			string[] keys = entity.ModelKeys.Select(attribute => attribute.Name).ToArray();

			// The local list is read with just the key columns, named in the same order as keys,
			// so local and server rows build comparable keys in CreateCompoundKey.
			var localDs = LocalStorage.GetNamedList(itemInfo.Key, itemInfo.EntityName, itemInfo.AttributeName, null,
				keys);

			DataTable serverTableResult = null;
			DataTable localTableResult = null;

			if (data.Data != null && data.Data.Tables.Contains(itemInfo.AttributeName))
				serverTableResult = data.Data.Tables[itemInfo.AttributeName];

			if (localDs != null && localDs.Tables.Count > 0)
				localTableResult = localDs.Tables[0];

			var allexceptioinalKeys = GetDeleteListId(serverTableResult, localTableResult, keys);
			foreach (var key in allexceptioinalKeys)
				LocalStorage.DeleteObject(key, entityName, false);

			if (!memberForDeep.IsMemberOfGroup(GroupAttributes.Versions.ToString()))
			{
				var updateListId = GetNoneObjectsUpdateListId(serverTableResult, localTableResult, keys);
				var requestLists = CreateRequestDataList(updateListId, memberForDeep.Entity);

				if (requestLists.Count > 0)
					return ProcessResult.Continue(2, requestLists.ToArray());
			}

			return ProcessResult.Complete(PostProcessAction.Complete, GetNextTimeComplete(DateTime.Now, false));
		}

		/// <summary>
		/// Chooses the vocabulary timing by isObject and passes it to SchedulerStorage.Randomize
		/// with the factors 0.7 and 1.3.
		/// </summary>
		protected DateTime GetNextTimeComplete(DateTime lastRun, bool isObject)
		{
			var next = isObject
				? Policy.NextVocabularyTime(lastRun)
				: Policy.NextNonObjectVocabulryTime(lastRun);
			return SchedulerStorage.Randomize(next, 0.7, 1.3);
		}

		/// <summary>
		/// Maps an entity to its sync action and tells whether the policy allows it. The action
		/// starts as SimpleObject, and any name not in the switch returns true with it; private
		/// document and instruction folders need SyncPrivateFolders, journals need SyncJournals.
		/// Example: JOURNAL with SyncJournals off returns false and action stays SimpleObject.
		/// </summary>
		bool CheckPolicy(TalbeVia.Repository.IEntity entity, out SyncActions action)
		{
				action = SyncActions.SimpleObject;
			switch (entity.Name)
			{
				case "DOCUMENTPROJECTFOLDER":
					if (!Policy.SyncPrivateFolders)
					{
						return false;
					}
					action = SyncActions.DocumentFolder;
					break;

				case "JOURNAL":
					if (!Policy.SyncJournals)
					{
						return false;
					}
					action = SyncActions.Journal;
					break;

				case "DOCUMENT":
				case "REGISTEREDDOCUMENT":
				case "REGISTEREDARCHIVEDOCUMENT":
					action = SyncActions.Document;
					break;

				case "INSTRUCTIONFOLDER":
					if (!Policy.SyncPrivateFolders)
					{
						return false;
					}
					action = SyncActions.InstructionFolder;
					break;

				case "INSTRUCTION":
					action = SyncActions.Instruction;
					break;
			}
			return true;
		}

		/// <summary>
		/// Picks the Policy timing for the action; both folder actions share NextFolderTime, and an
		/// action without a case throws VocabularySyncException. The result gets the same Randomize
		/// factors as GetNextTimeComplete.
		/// </summary>
		DateTime GetNextTime(DateTime lastRun, SyncActions action, bool isObject)
		{
			DateTime next;
			switch (action)
			{
				case SyncActions.Vocabulary:
					next = isObject ? Policy.NextNonObjectVocabulryTime(lastRun) : Policy.NextVocabularyTime(lastRun);
					break;

				case SyncActions.Document:
					next = Policy.NextDocumentTime(lastRun);
					break;

				case SyncActions.DocumentFolder:
					next = Policy.NextFolderTime(lastRun);
					break;

				case SyncActions.Instruction:
					next = Policy.NextInstructionTime(lastRun);
					break;

				case SyncActions.InstructionFolder:
					next = Policy.NextFolderTime(lastRun);
					break;

				case SyncActions.Journal:
					next = Policy.NextJournalTime(lastRun);
					break;

				case SyncActions.File:
					next = Policy.NextFileTime(lastRun);
					break;

				case SyncActions.Repository:
					next = Policy.NextRepositoryTime(lastRun);
					break;
				case SyncActions.SimpleObject:
					next = Policy.NextSimpleObjectTime(lastRun);
					break;

				default:
					throw new Exceptions.VocabularySyncException(log, "Формирование времени следующего запуска задания: не определен Action = {0}", action);
			}
			return SchedulerStorage.Randomize(next, 0.7, 1.3);
		}

		/// <summary>
		/// Получает список идентификаторов, который необходимо удалить
		/// </summary>
		protected virtual IEnumerable<CompoundKey> GetDeleteListId(DataTable serverTableResult, DataTable localTableResult) 
		{
			// The object path compares rows on the single ID column.
			return GetDeleteListId(serverTableResult, localTableResult, new [] { "ID" });
		}

		protected virtual IEnumerable<CompoundKey> GetDeleteListId(DataTable serverTableResult, DataTable localTableResult, string[] keys)
		{
			// Nothing is deleted when either table is missing. Keys are compared through
			// CompoundKey equality on the raw column values.
			if (serverTableResult == null || localTableResult == null)
				return Enumerable.Empty<CompoundKey>();
			// Local keys not found among server keys are returned; Except also drops duplicates
			// and runs lazily, when the caller enumerates it. Example: local {A, B, C} and server
			// {B, C, D} give {A}.
			var leftIds = from r in localTableResult.AsEnumerable()
						  select CreateCompoundKey(keys, r);
			var rightIds = from r in serverTableResult.AsEnumerable()
						   select CreateCompoundKey(keys, r);

			var removeIds = leftIds.Except(rightIds);
			return removeIds;
		}

		protected virtual IEnumerable<CompoundKey> GetNoneObjectsUpdateListId(
			DataTable serverTableResult, 
			DataTable localTableResult, 
			string[] keys)
		{
			// Every server row is returned; the local table is ignored and no time is compared.
			if (serverTableResult == null)
				return Enumerable.Empty<CompoundKey>();
			var rights = serverTableResult.AsEnumerable();
			return from sr in rights
				   select CreateCompoundKey(keys, sr);
		}

		/// <summary>
		/// Copies the raw cell values in keyNames order without conversion; a missing column makes
		/// the DataRow indexer throw.
		/// </summary>
		static CompoundKey CreateCompoundKey(string[] keyNames, DataRow dataRow)
		{
			var keyCount = keyNames.Length;
			var keys = new object[keyCount];

			for (int i = 0; i < keyCount; i++)
			{
				keys[i] = dataRow[keyNames[i]];
			}

			return new CompoundKey(keys);
		}

		protected virtual IEnumerable<CompoundKey> GetObjectsUpdateListId(DataTable serverTableResult, DataTable localTableResult)
		{
			if (serverTableResult == null)
				return Enumerable.Empty<CompoundKey>();
			var serverID = serverTableResult.Columns["ID"];

			var rightsVersions = serverTableResult.AsEnumerable();

			// Without local rows, every server ID counts as an update.
			if (localTableResult == null || localTableResult.Rows.Count == 0)
				return from sr in rightsVersions
					   select new CompoundKey(sr[serverID]);

			var localID = localTableResult.Columns["ID"];
			var localTime = localTableResult.Columns["ServerLastUpdateTime"];
			var serverTime = serverTableResult.Columns["ServerLastUpdateTime"];

			var leftVersions = localTableResult.AsEnumerable();

			// Left join of server rows to local rows on ID: a server row is kept when no local row
			// matches, or when its time is later than that of the first matching local row.
			var updateIds = from data in
								from sd in
									from sr in rightsVersions
									select new { Key = new CompoundKey(sr[serverID]), Row = sr }
								join lr in leftVersions on sd.Key equals new CompoundKey(lr[localID]) into ls
								select new { sd.Key, SRow = sd.Row, LRow = ls.FirstOrDefault() }
							where data.LRow == null || TimeGT(data.SRow[serverTime], data.LRow[localTime])
							select data.Key;

			return updateIds;
		}

		/// <summary>
		/// Compares whole seconds: the difference is truncated toward zero, so a server time 0.8 s
		/// later counts as not later and one 1.2 s later counts as later. Each value goes through
		/// GetNotDbNullDateTime before the subtraction.
		/// </summary>
		static bool TimeGT(object time1, object time2)
		{
			var offset = GetNotDbNullDateTime(time1) - GetNotDbNullDateTime(time2);
			long secCount = (long)offset.TotalSeconds;
			return secCount > 0;
		}

		/// <summary>
		/// Builds one GetObjects request per part of the keys returned by SplitToCompoundKey for
		/// Policy.VocabularyChunkSize.
		/// </summary>
		protected List<CreateRequestData> CreateRequestDataList(IEnumerable<CompoundKey> updateListId, TalbeVia.Repository.IEntity entity)
		{
			GroupAttributes attributesGroup = GroupAttributes.GetVersions;
			List<string> filteredMembers = null;

			// Journals, private project folders and entities with a GetVersions child that is a
			// document, instruction or shortcut use CalculatingAttributes with an explicit member
			// list instead of the plain GetVersions group.
			if (entity.IsSuccessorOf("ABSTRACTJOURNAL") || entity.IsSuccessorOf("DOCUMENTPROJECTFOLDER"))
				attributesGroup = GroupAttributes.CalculatingAttributes;

			foreach (var child in entity.AllChilds.Where(a => a.IsMemberOfGroup(GroupAttributes.GetVersions.ToString())))
			{
				if (child.Entity.IsSuccessorOf("DOCUMENT")
					|| child.Entity.IsSuccessorOf("INSTRUCTION")
					|| child.Entity.IsSuccessorOf("DOCUMENTSHORTCUT"))
				{
					attributesGroup = GroupAttributes.CalculatingAttributes;
					break;
				}
			}

			if (attributesGroup == GroupAttributes.CalculatingAttributes)
				filteredMembers = FilterMembers(entity);
			
			var createRequestList = new List<CreateRequestData>();
			var serializer = new BinarySerializer();

			int chunkSize = Policy.VocabularyChunkSize;

			var idsPart = SplitToCompoundKey(updateListId, chunkSize);

			foreach (var id in idsPart)
			{
				// An empty member list is sent as null, the same as for the GetVersions group.
				var r = new CreateRequestData
				{
					Content = serializer.Serialize(new GetObjectsProcessorData
					{
						ObjectType = entity.Name,
						Group = attributesGroup,
						IDList = id,
						Members = (filteredMembers == null || filteredMembers.Count == 0) ? null : filteredMembers.ToArray()
					}),
					SubType = RequestSubType.GetObjects,
					Source = RequestSource.Scheduler,
					Priority = 1
				};
				createRequestList.Add(r);
				
				log.InfoFormat("GetObjectsProcessorData: entity {0}, group {1}, ids {2}", entity, attributesGroup, id.LogShort());
			}
				
			return createRequestList;
		}

		/// <summary>
		/// Takes the GetVersions members minus those whose child entity is a document, instruction
		/// or shortcut; a member without a matching child is kept.
		/// </summary>
		static List<string> FilterMembers(TalbeVia.Repository.IEntity entity)
		{
			var filteredMembers = new List<string>();
			var allExteraMembers = entity.GetAllGroupMembers(GroupAttributes.GetVersions.ToString());
			foreach (var exteraMember in allExteraMembers)
			{
				var child = entity.GetChild(exteraMember.Name);
				if (child != null && (child.Entity.IsSuccessorOf("DOCUMENT")
					|| child.Entity.IsSuccessorOf("INSTRUCTION")
					|| child.Entity.IsSuccessorOf("DOCUMENTSHORTCUT")))
					continue;
				filteredMembers.Add(exteraMember.Name);
			}

			//для объектов дополнительно берем информацию о правах
			if (entity.IsSuccessorOf("OBJECT"))
			{
				// For OBJECT descendants the three rights members are appended once each, after
				// the filtered members.
				if (!filteredMembers.Contains("RIGHTOBJECTS"))
					filteredMembers.Add("RIGHTOBJECTS");
				if (!filteredMembers.Contains("RIGHTS"))
					filteredMembers.Add("RIGHTS");
				if (!filteredMembers.Contains("RIGHTSFULL"))
					filteredMembers.Add("RIGHTSFULL");
			}

			return filteredMembers;
		}

		#endregion

		/// <summary>
		/// Определение что сущность справочника является объектом.
		/// </summary>
		/// <param name="entityName">наименование сущности справочника</param>
		bool IsObject(string entityName)
		{
			// A name that is a member of VOCABULARIESLIST is judged by that member's entity, and
			// any other name is looked up as an entity itself; either way the test is descent from
			// OBJECT.
			var rootEntity = Repository.GetEntity("OBJECT");
			var member = Repository.GetChild("VOCABULARIESLIST", entityName);

			if (member != null)
				return member.Entity.IsSuccessorOf(rootEntity);

			var entity = Repository.GetEntity(entityName);
			return entity.IsSuccessorOf(rootEntity);
		}
	}
}
