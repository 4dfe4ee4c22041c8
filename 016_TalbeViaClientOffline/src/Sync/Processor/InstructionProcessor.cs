/*
 * Runs the offline sync of one scheduled instruction. GetRequest turns the scheduler key into a
 * serialized GetObjects request, and ProcessData then routes each server reply by its tag. The
 * instruction reply is written to local storage with its child lists and header, and may schedule
 * file jobs. It can also start two more requests: a DocumentHeader request for the document in its
 * ERCID column, and, when State is 1, a GetList request for instructions whose ParentID is this
 * instruction. That list reply requests those instructions under the ProjectData tag, and they are
 * saved the same way. Success times come from policy times passed through
 * SchedulerStorage.Randomize; errors give Fail results with GetNextRepeatTime.
 */
namespace TalbeVia.Client.Offline.Sync.Processor
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Linq;
	using System.Reflection;
	using log4net;
	using TalbeVia.BusinessObjects.Interfaces;
	using TalbeVia.CommonTypes;
	using TalbeVia.CommonTypes.ServerTypes;
	using TalbeVia.CommonTypes.Utils;
	using TalbeVia.Common.Interfaces.CommonTypes.Utils;
	using TalbeVia.Offline.Common;
	using TalbeVia.Repository;

	/// <summary>
	/// Обработчик для поручения.
	/// </summary>
	public class InstructionProcessor : AbstractProcessor, IActionProcessor
	{
		/// <summary>
		/// Логгер.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Инициализирует новый экземпляр класса InstructionProcessor.
		/// </summary>
		/// <param name="localDataStorage">Локальное хранилище.</param>
		/// <param name="policy">Политика синхронизации</param>
		/// <param name="eventSink">Event Sink</param>
		/// <param name="repository">Репозиторий</param>
		public InstructionProcessor(
			ILocalDataStorage localDataStorage,
			ISyncPolicy policy,
			IDataLayerEventSink eventSink,
			IRepositoryManager repository
			)
			: base(policy, localDataStorage, eventSink, repository)
		{
		}

		/// <summary>
		/// Получает запрос для инициализации обработки задания.
		/// </summary>
		/// <param name="item">Элемент расписания.</param>
		/// <returns>Результирующая информация для создания запроса.</returns>
		public ProcessResult GetRequest(SchedulerItem item)
		{
			log.DebugFormat("InstructionProcessor.GetRequest вход item={0}", item);
			// The scheduler key is turned back into an entity name and key. These give the object
			// type and the single ID to request, so one scheduler item always asks for exactly one
			// object.
			ScheduleKeyInfo scheduleKeyInfo = LocalStorage.TranslateSchedulerKey(item.Key);

			// attrs starts at 0, so a DefaultInstructionLevel that matches none of the three cases
			// sends the request with no group attributes. Only ListItem asks for Nested.
			// Properties and Files both ask for None, because files are scheduled later by
			// ProcessFiles, not loaded through this request.
			GroupAttributes attrs = 0;
			switch (Policy.DefaultInstructionLevel)
			{
				case InstructionSyncLevel.ListItem:
					attrs = GroupAttributes.Nested;
					break;
				case InstructionSyncLevel.Properties:
					attrs = GroupAttributes.None;
					break;
				case InstructionSyncLevel.Files:
					attrs = GroupAttributes.None;
					break;
			}

			// The InstructionData tag is copied onto the request, and the reply carrying it is
			// sent by ProcessData to ProcessInstructionDataTag.
			GetObjectsProcessorData getObjectsData = new GetObjectsProcessorData()
			{
				// Для загрузки поручения достаточно объекта, его полей и списков вложений.
				ObjectType = scheduleKeyInfo.EntityName,
				Group = attrs,
				IDList = new[] { scheduleKeyInfo.Key },
				Members = null,
				Tag = RequestTag.InstructionData
			};

			// Подготовка запроса.
			var request = new CreateRequestData()
			{
				Content = new BinarySerializer().Serialize(getObjectsData),
				SubType = RequestSubType.GetObjects,
				Source = RequestSource.Scheduler,
				Priority = 1,
				Tag = getObjectsData.Tag
			};

			log.DebugFormat("InstructionProcessor.GetRequest выход для item={0} getObjectsData={1}", item, getObjectsData);
			// This first request passes 1 to ProcessResult.Continue. The follow-up requests made
			// through the private Continue helper pass 2.
			return ProcessResult.Continue(1, request);
		}

		/// <summary>
		/// Обработка данных, полученных по запросу.
		/// </summary>
		/// <param name="item">Элемент расписания.</param>
		/// <param name="data">Полученные данные.</param>
		/// <param name="requestCompleted">True, если все запросы созданные в процессе обработка данного задания
		/// уже были выполнены.</param>
		/// <returns>Результирующая информация для создания запроса.
		/// Если формируется значение для выполнения (в PostProcessAction), то
		/// исключения, произошедшие при исполнении, фиксироваться не будут.</returns>
		public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			log.DebugFormat("InstructionProcessor.ProcessData вход item={0} data={1} requestCompleted={2}",
			                item, data, requestCompleted);

			// A server error is checked before the tag, so any failed request fails the item,
			// whatever it asked for. The item is then rescheduled at the repeat time computed from
			// now.
			if (data.Error != null)
			{
				var date = GetNextRepeatTime(System.DateTime.Now);
				log.ErrorFormat("InstructionProcessor.ProcessData Fail выход. nextRepeatTime={0} data.Error={1} ", date,
				                data.Error);
				return ProcessResult.Complete(PostProcessAction.Fail, date);
			}

			// Each tag here is set by a request built in this class. InstructionData comes from
			// GetRequest, DocumentHeader from CheckERC, InstructionProjectList from CheckProject,
			// and ProjectData from ProcessInstructionProjectListTag.
			switch (data.Tag)
			{
				case RequestTag.InstructionData:
					return ProcessInstructionDataTag(data);
				case RequestTag.ProjectData:
					return ProcessProjectDataTag(data);
				case RequestTag.DocumentHeader:
					return ProcessDocumentHeaderTag(data);
				case RequestTag.InstructionProjectList:
					return ProcessInstructionProjectListTag(data);
				default:

					log.ErrorFormat("InstructionProcessor.ProcessData FailIfLast выход. " +
					                "Неожидаемый тег={0} для item={1}", data.Tag, item);
					// An unknown tag is not a hard Fail. It returns FailIfLast with a repeat time,
					// so the outcome depends on whether this was the last pending request.
					return ProcessResult.Complete(PostProcessAction.FailIfLast, GetNextRepeatTime(System.DateTime.Now));
			}
		}

		/// <summary>
		/// Обрабатывает данные поручения
		/// </summary>
		/// <param name="data">Данные процессора</param>
		/// <returns>Реузльтат обработки</returns>
		private ProcessResult ProcessInstructionDataTag(SyncMethodResult data)
		{
			log.DebugFormat("InstructionProcessor.ProcessInstructionDataTag data={0}", data);
			// One instruction was requested, so more than one object throws, while zero objects
			// returns Fail with a repeat time instead of throwing.
			if (data.ObjectData.Length > 1)
			{
				log.WarnFormat("InstructionProcessor.ProcessInstructionDataTag data.ObjectData.Length > 1");
				throw new System.Exception("InstructionProcessor.ProcessInstructionDataTag некорректные данные");
			}

			if (data.ObjectData.Length == 0)
			{
				var nextRepeatTime = GetNextRepeatTime(System.DateTime.Now);
				log.WarnFormat("InstructionProcessor.ProcessInstructionDataTag выход. " +
				               "data.ObjectData.Length=0 " +
				               "nextRepeatTime={0}", nextRepeatTime);
				return ProcessResult.Complete(PostProcessAction.Fail, nextRepeatTime);
			}

			log.DebugFormat("InstructionProcessor.ProcessInstructionDataTag Сохраняем объект {0}",
			                data.ObjectData[0]);
			// SaveObject returns null after a normal save. It returns a result only when the
			// instruction table came back with no rows; the object is then deleted and
			// CompleteAndRemove is returned. ProcessFiles still runs before that result is
			// returned.
			ProcessResult result = SaveObject(data.ObjectData[0]);

			log.DebugFormat("InstructionProcessor.ProcessInstructionDataTag обрабатываем файлы");
			ProcessFiles(data.ObjectData[0]);

			if (result != null)
			{
				return result;
			}

			log.DebugFormat("InstructionProcessor.ProcessInstructionDataTag Проверяем ERC");
			// CheckERC and CheckProject each return null when they have nothing to request. For
			// example, if ERCID is 0 and State is 1, only the project list request is made, and
			// Continue gets a one-element array after dropping the null.
			CreateRequestData requestData = CheckERC(data.ObjectData[0]);

			log.DebugFormat("InstructionProcessor.ProcessInstructionDataTag Проверяем Project");
			CreateRequestData projectRequestData = CheckProject(data.ObjectData[0]);

			
			// No follow-up request means the instruction is fully loaded, so the item completes
			// with the success timing.
			if (requestData == null && projectRequestData == null)
			{
				log.DebugFormat("InstructionProcessor.ProcessInstructionDataTag Выход, так как оба реквеста нуллы");
				return Complete();
			}

			log.DebugFormat("InstructionProcessor.ProcessInstructionDataTag выход");	
			var requestsData = new List<CreateRequestData> { requestData, projectRequestData };
			return Continue(requestsData);
		}

		/// <summary>
		/// Обрабатывает тег заголовков документов
		/// </summary>
		/// <param name="data">Данные</param>
		/// <returns>Результат выполнения</returns>
		private ProcessResult ProcessDocumentHeaderTag(SyncMethodResult data)
		{
			log.DebugFormat("InstructionProcessor.ProcessDocumentHeaderTag вход data={0}", data);

			// Each object's DOCUMENT table holds the document rows for this reply. Objects without
			// that table are skipped rather than treated as an error.
			foreach (ObjectData obj in data.ObjectData)
			{
				// Если сервер вернул не все данные, заслуживающие нашего внимания
				if (!obj.Data.Tables.Contains("DOCUMENT"))
				{
					log.WarnFormat("InstructionProcessor.ProcessDocumentHeaderTag датасет не содержит таблицу документов");
					continue;
				}

				// Only these two columns are read back, because the local lookup below only needs
				// to know whether a row exists.
				string[] members = {
				                   	"ID",
				                   	"ServerLastUpdateTime" };

				// The ID attribute is taken from the reply's object type but used to filter the
				// list of each row's own EntityName. The constraint is therefore "ID equals this
				// row's ID".
				IAttribute headerAttribute = this.Repository.GetEntity(obj.ObjectType).GetAttribute("ID");
				log.DebugFormat("InstructionProcessor.ProcessDocumentHeaderTag obj.Data.Tables[Constants.Document].Rows={0}",
				                obj.Data.Tables["DOCUMENT"].Rows.Count);
				foreach (DataRow row in obj.Data.Tables["DOCUMENT"].Rows)
				{
					long id = CommonUtils.ConvertToLong(row["ID"]);
					DateTime serverLastUpdateTime = CommonUtils.ConvertTo<DateTime>(row["ServerLastUpdateTime"]);
					var entityName = CommonUtils.ConvertTo<string>(row["EntityName"]);

					var attributeConstraint = new AttributeConstraint(ConstraintOperations.Equal, headerAttribute, id, true, true);
					// A row is saved, and added to the parent object's DOCUMENTS list, only when
					// the local result contains the entity table and that table has no rows. If
					// the table is missing or already has the row, nothing is written.
					var localCopyDataSet = LocalStorage.GetObjectList(entityName, members, attributeConstraint, 0, -1);

					// если локально элемент не найден, сохраняем его.
					if (localCopyDataSet.Tables.Contains(entityName)
						&& localCopyDataSet.Tables[entityName].Rows.Count == 0)
					{
						log.DebugFormat("InstructionProcessor.ProcessDocumentHeaderTag сохраняем объект и добавляем его в список");
						var key = new CompoundKey(new[] { id });
						LocalStorage.AddToList(obj.ID, obj.ObjectType, "DOCUMENTS", key);
						LocalStorage.SaveObject(key, entityName, row);
					}

					// Уровень синхронизации документа может быть задан относительно просматриваемого поручения.
					var documentHeader = LocalStorage.GetObjectHeader(id);
					// Math.Max only ever raises the document's sync mode. For example, a policy
					// level of 1 with a stored SyncMode of 3 keeps 3, and a stored 0 with policy 2
					// becomes 2.
					var mode = Math.Max(((int)Policy.DefaultDocInInstructionLevel), documentHeader.SyncMode);
					LocalStorage.UpdateObjectHeader(id, new Dictionary<string, string> { { "SyncMode", mode.ToString() } });

					// A Document reload job is set for every row at Policy.NextReloadTime(now),
					// whether or not the row was new locally.
					var scheduleKey = LocalStorage.TranslateKey(
						new ScheduleKeyInfo() { EntityName = entityName, Key = id });

					// Ставим задание на обновление документа.
					LocalStorage.SetItem(scheduleKey, SyncActions.Document, Policy.NextReloadTime(System.DateTime.Now),
										 SetItemOptions.Default);
				}
			}

			log.DebugFormat("InstructionProcessor.ProcessDocumentHeaderTag выход");
			// The document header reply ends this branch with the same success result as a fully
			// loaded instruction.
			return Complete();
		}

		/// <summary>
		/// Обрабатывает результат запроса на получение списка поручений подпроекта
		/// </summary>
		/// <param name="data">Результат выполнения команды на сервере</param>
		/// <returns>Результат выполнения команды</returns>
		private ProcessResult ProcessInstructionProjectListTag(SyncMethodResult data)
		{
			log.DebugFormat("InstructionProcessor.ProcessInstructionProjectListTag data={0}", data);
			// A missing or empty INSTRUCTION table returns null here, not a ProcessResult.
			// ProcessData passes that null straight back to its caller.
			if (!data.Data.Tables.Contains("INSTRUCTION") || data.Data.Tables["INSTRUCTION"].Rows.Count == 0)
			{
				log.InfoFormat("InstructionProcessor.ProcessInstructionProjectListTag выход " +
				               "data.Data.Tables.Contains(Constants.Instruction)={0} \r\n                    " +
				               "data.Data.Tables[Constants.Instruction].Rows.Count={1}",
				               data.Data.Tables.Contains("INSTRUCTION"),
				               data.Data.Tables.Contains("INSTRUCTION") ? data.Data.Tables["INSTRUCTION"].Rows.Count : 0);
				return null;
			}

			// One key is built per row, converted from the ID column, and row order is kept in the
			// array.
			var compoundKeys = new CompoundKey[data.Data.Tables["INSTRUCTION"].Rows.Count];
			for (int i = 0; i < compoundKeys.Length; i++)
			{
				var row = data.Data.Tables["INSTRUCTION"].Rows[i];
				compoundKeys[i] = CommonUtils.ConvertTo<CompoundKey>(row["ID"]);
			}

			log.DebugFormat("InstructionProcessor.ProcessInstructionProjectListTag " +
			                "Создадим запрос на загрузку [{0}] поручений", compoundKeys.LogClassArray());
			// The ProjectData tag makes the reply go to ProcessProjectDataTag. Group None asks for
			// no extra attribute groups.
			var instructionData = new GetObjectsProcessorData
				                  {
				                  	IDList = compoundKeys,
				                  	ObjectType = "INSTRUCTION",
				                  	Group = GroupAttributes.None,
				                  	Tag = RequestTag.ProjectData
				                  };

			// Подготовка запроса
			var instructionRequestData = new CreateRequestData
				             {
				             	Content = new BinarySerializer().Serialize(instructionData),
				             	Source = RequestSource.Scheduler,
				             	Priority = 1,
				             	SubType = RequestSubType.GetObjects,
				             	Tag = instructionData.Tag
				             };

			log.DebugFormat("InstructionProcessor.ProcessInstructionProjectListTag выход " +
			                "content={0}", instructionData);
			// A single follow-up request is sent through Continue, which passes 2 as the first
			// argument.
			return Continue(new[] { instructionRequestData });
		}

		/// <summary>
		/// Обрабатывает данные подпроекта
		/// </summary>
		/// <param name="data">Данные результата выполнения</param>
		/// <returns>Результат выполнения обработчика</returns>
		private ProcessResult ProcessProjectDataTag(SyncMethodResult data)
		{
			log.DebugFormat("InstructionProcessor.ProcessProjectTag data={0}", data);
			// Every returned object is saved and its files are checked. SaveObject ignores objects
			// whose type is not INSTRUCTION, and its return value is discarded here, so an empty
			// table does not stop the loop.
			foreach (ObjectData projectObject in data.ObjectData)
			{
				SaveObject(projectObject);
				ProcessFiles(projectObject);
			}
			log.DebugFormat("InstructionProcessor.ProcessProjectTag выход");
			// The branch always completes, even when no objects came back.
			return Complete();
		}

		/// <summary>
		/// Проверяет, нужно ли подгружть подпроекты или нет
		/// </summary>
		/// <param name="obj">Объект поручения</param>
		/// <returns>Запрос</returns>
		private CreateRequestData CheckProject(ObjectData obj)
		{
			log.DebugFormat("вход InstructionProcessor.CheckProject obj={0}", obj);
			if (!obj.Data.Tables.Contains("INSTRUCTION"))
			{
				log.InfoFormat("InstructionProcessor.CheckProject выход, датасет не содержит таблицы поручений");
				return null;
			}

			var table = obj.Data.Tables["INSTRUCTION"];
			// The State column must exist and the table must have at least one row. Only the first
			// row is read, since an instruction has one resolution.
			if (table.Rows.Count == 0 || !table.Columns.Contains("State"))
			{
				log.InfoFormat("InstructionProcessor.CheckProject выход, table.Rows.Count={0} " +
				               "table.Columns.Contains(Constants.StateAttr)={1}", 
				               table.Rows.Count, table.Columns.Contains("State"));
				return null;
			}

			// У поручения может быть только одна резолюция 
			var row = table.Rows[0];
			int state = row.AsInt("State");
			// Нас интересуют только проекты документов
			if (state != 1)
			{
				// Any State other than 1 stops the check, so child instructions are requested only
				// for that state.
				return null;
			}

			// The request asks for INSTRUCTION rows whose ParentID equals this object's ID. The
			// constraint is serialized with ConstraintSaver so it can travel inside the binary
			// content. The InstructionProjectList tag sends the reply to
			// ProcessInstructionProjectListTag.
			var entity = Repository.GetEntity(obj.ObjectType);
			IAttribute parentIdAttribute = entity.GetAttribute("ParentID");
			var getListProcessorData = new GetListProcessorData
				                  		{
				                  			IsNamedList = false,
				                  			ObjectType = "INSTRUCTION",
				                  			Group = GroupAttributes.Children,
				                  			Constraint = ConstraintSaver.ConstraintSave(new AttributeConstraint(ConstraintOperations.Equal, parentIdAttribute, obj.ID, true, true)),
				                  			Tag = RequestTag.InstructionProjectList
				                  		};

			var createRequestData = new CreateRequestData
				              {
				              	Content = new BinarySerializer().Serialize(getListProcessorData),
				              	SubType = RequestSubType.GetList,
				              	Source = RequestSource.Scheduler,
				              	Priority = 1,
				              	Tag = RequestTag.InstructionProjectList
				              };

			log.DebugFormat("InstructionProcessor.CheckProject выход " +
			                "getListProcessorData={0}", getListProcessorData);
			return createRequestData;
		}

		/// <summary>
		/// Получает документ к которому относится поручение
		/// </summary>
		/// <param name="obj">Объект</param>
		/// <returns>Обработчик</returns>
		private CreateRequestData CheckERC(ObjectData obj)
		{
			log.DebugFormat("вход InstructionProcessor.CheckERC obj={0}", obj);
			if (!obj.Data.Tables.Contains("INSTRUCTION"))
			{
				log.InfoFormat("InstructionProcessor.CheckERC выход, нет таблицы поручений");
				return null;
			}
			var table = obj.Data.Tables["INSTRUCTION"];
			// The same guards as CheckProject apply: an INSTRUCTION table with rows and an ERCID
			// column. Only the first row is read.
			if (table.Rows.Count == 0 || !table.Columns.Contains("ERCID"))
			{
				log.InfoFormat("InstructionProcessor.CheckERC выход, table.Rows.Count={0} " +
				               "table.Columns.Contains(Constants.BaseERCIDAttr)={1}",
				               table.Rows.Count, table.Columns.Contains("ERCID"));
				return null;
			}

			// ERCID is read as a long and cast to CompoundKey. A value of 0 is taken to mean there
			// is no linked document.
			var baseErcKey = (CompoundKey)CommonUtils.ConvertToLong(table.Rows[0]["ERCID"]);
			if (baseErcKey == (CompoundKey)0)
			{
				log.InfoFormat("InstructionProcessor.CheckERC выход, baseErcKey = 0");
				return null;
			}

			// Определение существующего задания.
			var documentKeyInfo = new ScheduleKeyInfo()
			                      {
			                      	EntityName = "DOCUMENT",
			                      	AttributeName = null,
			                      	Key = baseErcKey
			                      };

			var scheduleKey = LocalStorage.TranslateKey(documentKeyInfo);
			log.DebugFormat("InstructionProcessor.CheckERC documentKeyInfo={0} scheduleKey={1}", 
			                documentKeyInfo, scheduleKey);
			// The existing schedule entry for this DOCUMENT key is looked up. A Document job is
			// created only when none exists, so a job that is already scheduled keeps its own
			// time.
			var documentItem = LocalStorage.GetItem(scheduleKey);

			// Ставим документ на обновление	
			if (documentItem == null)
			{
				// The run time is Policy.NextDocumentTime(now), passed through
				// SchedulerStorage.Randomize with the arguments 0.3 and 1.
				var nextRun = SchedulerStorage.Randomize(Policy.NextDocumentTime(System.DateTime.Now), 0.3, 1);
				log.DebugFormat("InstructionProcessor.CheckERC Ставится задание на синхронизацию " +
				                "scheduleKey={0} nextRun={1}", scheduleKey, nextRun);
				//Ставим задания на загрузку кэш
				LocalStorage.SetItem(scheduleKey, SyncActions.Document, nextRun,
				                     SetItemOptions.Default);
			}
			else
			{
				log.DebugFormat("InstructionProcessor.CheckERC Задание поставлено не будет, так как documentItem=null");
			}

			// The DocumentHeader request is built whether or not a job was just scheduled. Its
			// reply must carry a DOCUMENT table with the ID, ServerLastUpdateTime and EntityName
			// columns that ProcessDocumentHeaderTag reads.
			var getObjectsData = new GetObjectsProcessorData()
			                     {
			                     	IDList = new [] { baseErcKey },
									ObjectType = "DOCUMENT",
			                     	Group = GroupAttributes.Children,
			                     	Members = new[] { "EntityName" },
			                     	Tag = RequestTag.DocumentHeader
			                     };

			// Подготовка запроса.
			var request = new CreateRequestData
			              {
			              	Content = new BinarySerializer().Serialize(getObjectsData),
			              	SubType = RequestSubType.GetObjects,
			              	Source = RequestSource.Scheduler,
			              	Priority = 1,
			              	Tag = getObjectsData.Tag
			              };

			log.DebugFormat("InstructionProcessor.CheckERC выход");
			return request;
		}

		/// <summary>
		/// Возвращает результат об успешном завершении загрузки.
		/// </summary>
		/// <returns>Результат обработки.</returns>
		private ProcessResult Complete()
		{
			log.DebugFormat("InstructionProcessor.Complete вход");
			var nextRun = GetNextTimeComplete(System.DateTime.Now);
			// InstructionSyncMode picks the post action. Once gives RemoveIfLast; any other mode
			// gives CompleteIfLast. Both use the randomized success time.
			ObjectSyncMode mode = Policy.InstructionSyncMode;
			log.DebugFormat("InstructionProcessor.Complete nextRun={0} mode={1}", nextRun, mode);
			
			if (mode == ObjectSyncMode.Once)
			{
				log.DebugFormat("InstructionProcessor.Complete выход");
				return ProcessResult.Complete(PostProcessAction.RemoveIfLast, nextRun);
			}

			log.DebugFormat("InstructionProcessor.Complete выход");
			return ProcessResult.Complete(PostProcessAction.CompleteIfLast, nextRun);
		}

		/// <summary>
		/// Возвращает результат об успешном завершении загрузки.
		/// </summary>
		/// <param name="requestsData">Запросы на получение данных.</param>
		/// <returns>Результат обработки.</returns>
		private ProcessResult Continue(IEnumerable<CreateRequestData> requestsData)
		{
			log.DebugFormat("InstructionProcessor.Continue requestsData={0}", requestsData);
			// Null requests are dropped here, so callers can pass a fixed pair in which either
			// entry may be missing. ProcessInstructionDataTag already handles the case where both
			// are null.
			CreateRequestData[] data = requestsData.Where(r => r != null).ToArray();

			return ProcessResult.Continue(2, data);
		}

		/// <summary>
		/// Сохраняет поручение
		/// </summary>
		/// <param name="obj">Объект поручения</param>
		/// <returns>Реузльтат обработки</returns>
		private ProcessResult SaveObject(ObjectData obj)
		{
			log.DebugFormat("InstructionProcessor.SaveObject obj={0}", obj);
			// Every path returns null except the empty-table case, so callers treat null as "go on
			// processing".
			if (obj.ObjectType != "INSTRUCTION")
			{
				log.Info("InstructionProcessor.SaveObject. тип данных !='INSTRUCTION'");
				return null;
			}

			if (obj.Data == null || obj.Data.Tables.Count == 0)
			{
				log.Info("InstructionProcessor.SaveObject. Пришли пустые данные.");
				return null;
			}

			var entity = Repository.GetEntity(obj.ObjectType);
			DataTable table = obj.Data.Tables["INSTRUCTION"];

			// An instruction table with no rows counts as a removal. The local object is deleted
			// and the item ends with CompleteAndRemove at the current time.
			if (table.Rows.Count == 0)
			{
				LocalStorage.DeleteObject(obj.ID, obj.ObjectType, false);
				return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, System.DateTime.Now);
			}

			if (table.Rows.Count > 0)
			{
				log.DebugFormat("InstructionProcessor.SaveObject Сохраняем объект obj={0}", obj);
				// Only the first row is stored as the object. The header update that follows
				// stamps the sync time and status.
				LocalStorage.SaveObject(obj.ID, obj.ObjectType, table.Rows[0]);
				SaveObjectHeader(obj, table.Rows[0]);
			}

			//Сохраняем данные списков
			foreach (var child in entity.AllChilds)
			{
				if (obj.Data.Tables.Contains(child.Name))
				{
					DataTable dataTable = obj.Data.Tables[child.Name];
					LocalStorage.SaveNamedList(obj.ID, obj.ObjectType, dataTable, true);
				}
				else log.DebugFormat("Метод InstructionProcessor.SaveObject: в полученных данных не найдена таблица {0}", child.Name);
			}

			// Вызываем, чтобы обновить GUI
			EventSink.ReceiveData(obj.ID, obj.ObjectType, obj.Data);
			log.DebugFormat("Метод InstructionProcessor выход");
			return null;
		}

		/// <summary>
		/// Сохранение хидер объекта
		/// </summary>
		/// <param name="data">Объект данных</param>
		/// <param name="row">Строка</param>
		private void SaveObjectHeader(ObjectData data, DataRow row)
		{
			// разбираемся с заголовком объекта
			var values = new Dictionary<string, string>
			             {
			             	{ 
								// LastSyncTime
			             		"LastSyncTime", 
			             		CommonUtils.DateToString(
			             			System.DateTime.Now) },
								// LocalStatus
			             	{ 
								"LocalStatus", 
			             		3.ToString() 
			             	}
			             };

			// record server update time, if we can
			if (row.Table.Columns.Contains("ServerLastUpdateTime"))
			{
				// ServerLastUpdateTime is added only when the row's table has that column.
				// Otherwise the stored value is not replaced.
				values.Add("ServerLastUpdateTime",
						   CommonUtils.DateToString(CommonUtils.ConvertTo<System.DateTime>(row["ServerLastUpdateTime"])));
			}

			// The header is keyed by the object ID converted to long, the same conversion
			// ProcessFiles uses when it reads the header back.
			LocalStorage.UpdateObjectHeader(CommonUtils.ConvertToLong(data.ID), values);
		}

		/// <summary>
		/// Ставит задания на получение файлов
		/// </summary>
		/// <param name="obj">Объект</param>
		private void ProcessFiles(ObjectData obj)
		{
			log.DebugFormat("InstructionProcessor.ProcessFiles obj={0}", obj);
			//Если включена загрузка файлов, то проверяем это
			// I. Определение уровня синхронизации
			ObjectHeader header = LocalStorage.GetObjectHeader(CommonUtils.ConvertToLong(obj.ID));
			// Without a stored header the sync level cannot be found, so no file jobs are made.
			// For instructions, SaveObject writes the header before this call.
			if (header == null)
			{
				log.InfoFormat("InstructionProcessor.ProcessFiles Выход " +
							   "так как хедер для {0} нулл", CommonUtils.ConvertToLong(obj.ID));
				return;
			}

			// A positive SyncMode in the header overrides the policy default; 0 or less falls back
			// to it. For example, a stored 0 with the default set to Files goes ahead, while a
			// stored Properties value stops here.
			var level = header.SyncMode > 0
							? (InstructionSyncLevel)header.SyncMode
							: Policy.DefaultInstructionLevel;

			if (level != InstructionSyncLevel.Files)
			{
				log.InfoFormat("InstructionProcessor.ProcessFiles Выход " +
				               "так как level!= InstructionSyncLevel.Files level={0}", 
				               level);
				return;
			}

			// II. Создание заданий.
			if (!obj.Data.Tables.Contains("FILES"))
			{
				log.WarnFormat("InstructionProcessor.ProcessFiles obj.Data.Tables не содержит таблицы файлов. Выход");
				return;
			}
			
			log.DebugFormat("InstructionProcessor.ProcessFiles obj.Data.Tables[Constants.Files].Rows.Count={0}",
			                obj.Data.Tables["FILES"].Rows.Count);
			foreach (DataRow row in obj.Data.Tables["FILES"].Rows)
			{
				// Rows with a DBNull ID are skipped. Each other row is scheduled as a VERSION key,
				// and a File job is added only when none already exists.
				if (row["ID"] != DBNull.Value)
				{
					CompoundKey id = CommonUtils.ConvertTo<CompoundKey>(row["ID"]);

					// Определение существующего задания.
					var keyInfo = new ScheduleKeyInfo()
					{
						EntityName = "VERSION",
						AttributeName = null,
						Key = id
					};

					var scheduleKey = LocalStorage.TranslateKey(keyInfo);
					log.DebugFormat("InstructionProcessor.ProcessFiles. Попытка поставить задание на синхронизацию. " +
									" keyInfo={0}", keyInfo);
					var documentItem = LocalStorage.GetItem(scheduleKey);

					if (documentItem == null)
					{
						// New file jobs run at Policy.NextFileTime(now), passed through
						// SchedulerStorage.Randomize with the arguments 0.3 and 1.
						var nextRun = SchedulerStorage.Randomize(Policy.NextFileTime(System.DateTime.Now), 0.3, 1);
						log.DebugFormat("InstructionProcessor.ProcessFiles. " +
							"Ставим задание на синхронизацию. nextRun ={0}", nextRun);
						// Ставим файл в расписание.
						LocalStorage.SetItem(scheduleKey, SyncActions.File, nextRun,
									 SetItemOptions.Default);
					}
					else
					{
						log.InfoFormat("InstructionProcessor.ProcessFiles. " +
							"Задание не будет поставлено, так как documentItem = null");
					}
				}
			}

			log.DebugFormat("InstructionProcessor.ProcessFiles выход");
		}

		/// <summary>
		/// Получает время следующего повтора при условии, что все успешно.
		/// </summary>
		/// <param name="lastRun">Время последней загрузки.</param>
		/// <returns>Дата и время следующего запуска.</returns>
		private System.DateTime GetNextTimeComplete(System.DateTime lastRun)
		{
			// The success time is Policy.NextInstructionTime(lastRun), passed through Randomize
			// with 0.7 and 1.3. These are wider arguments than the 0.3 and 1 used for document and
			// file jobs.
			var result = Policy.NextInstructionTime(lastRun);
			return SchedulerStorage.Randomize(result, 0.7, 1.3);
		}
	}
}
