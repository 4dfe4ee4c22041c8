/*
 * Fetches one object by its scheduler key and stores it locally with its child lists. GetRequest
 * builds a single serialized GetObjects request for the key's entity and ID with all attributes.
 * ProcessData saves the object's first row and header, then saves each child table named by the
 * entity's metadata from Repository, and reports the data to EventSink. A successful item returns
 * CompleteAndRemove with a randomized next time from Policy.NextSimpleObjectTime, and each failure
 * returns Fail with a retry time.
 */
using System;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.Client.Offline.Sync.Processor
{
	/// <summary>
	///  Реализует логику для обработки объектов задаваемых при синхронизации в правиле синхронизации простыми.
	/// </summary>
	public class SimpleObjectProcessor : AbstractProcessor, IActionProcessor
	{
		#region private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion

		#region public SimpleObjectProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository) : base(policy, localDataStorage, eventSink, repository)

		public SimpleObjectProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository)
			: base(policy, localDataStorage, eventSink, repository)
		{

		}

		#endregion

		#region public ProcessResult GetRequest(SchedulerItem item)

		/// <summary>
		/// Создает запросы необходимые для получения данных синхронизации для одного элемента расписания с типом простой объект.
		/// </summary>
		/// <param name="item">Элемент распсиания для которого необходимо создать запрос.</param>
		/// <returns>Массив запросов необходимо, выполнить для успешного создания строк таблицы очереди на отправку данных синхронизации.</returns>
		public ProcessResult GetRequest(SchedulerItem item)
		{
			log.DebugFormat("GetRequest вход item={0}", item);
			ScheduleKeyInfo keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
			GetObjectsProcessorData requestData;
			// Requests exactly one ID, the key from the scheduler item, with Group All and no
			// Members list.
			requestData = new GetObjectsProcessorData
			{
				ObjectType = keyInfo.EntityName, //имя объекта, который запрашиваем
				Group = GroupAttributes.All,//группа атрибутов
				IDList = new CompoundKey[] { keyInfo.Key }, //идентификаторы, по которым запрашиваем объекты
				Members = null //набор атрибутов и списков, которые необходимо получить
			};
			BinarySerializer serializer = new BinarySerializer();
			CreateRequestData request = new CreateRequestData
			{
				Content = serializer.Serialize(requestData),
				SubType = RequestSubType.GetObjects,
				Source = RequestSource.Scheduler,
				Priority = 1
			};
			log.DebugFormat("GetRequest выход item={0} keyInfo={1}", item, keyInfo);
			log.InfoFormat("GetObjectsProcessorData: created request for {0}, group {1}, id {2}", requestData.ObjectType, requestData.Group, keyInfo.Key);

			return ProcessResult.Continue(1, new CreateRequestData[] { request });
		}

		#endregion

		#region public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)

		/// <summary>
		/// Обрабатывает данные полученные элементом расписания.
		/// </summary>
		/// <param name="item">Элемент расписания по которому получения данные.</param>
		/// <param name="data">Данные полученные для элемента расписания.</param>
		/// <param name="requestCompleted">Флаг показывает, что запрос закончился.</param>
		public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			log.Debug("SimpleObjectProcessor.ProcessData вход");
			// The entity metadata is looked up before the error checks, so this lookup runs even
			// for failed answers; it supplies the child list names used below.
			ScheduleKeyInfo keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
			IEntity entity = Repository.GetEntity(keyInfo.EntityName);
			if (data.Error != null)
			{
				log.ErrorFormat("SimpleObjectProcessor.ProcessData Fail т.к запрос завершен с ошибкой {0} keyInfo={1}", data.Error, keyInfo);
				return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
			}
            if (item.Status != 1)
            {
                log.ErrorFormat("SimpleObjectProcessor.ProcessData Fail т.к запрос item.Status!=1 keyInfo={0}", keyInfo);
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }
			// A null ObjectData array fails here, while an empty array falls through the loop and
			// fails as unprocessed.
			if (data.ObjectData == null)
			{
				log.ErrorFormat("SimpleObjectProcessor.ProcessData Fail т.к data.ObjectData == null keyInfo={0}", keyInfo);
				return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
			}
			bool dataProcessed = false;
			foreach (var objd in data.ObjectData)
			{
				// Null entries are skipped so a later entry can still match.
				if (objd.Data == null)
				{
					log.WarnFormat("SimpleObjectProcessor.ProcessData В массиве data.ObjectData есть неинициализированные объект keyInfo={0}", keyInfo);
					continue;
				}
				// Only a DataSet with a table named after the entity counts; the first such entry
				// is processed and the method returns, so any later entries are ignored.
				if (objd.Data.Tables.Contains(keyInfo.EntityName))
				{
					dataProcessed = true;
					var table = objd.Data.Tables[keyInfo.EntityName];
					// An empty table still counts as processed: the object row and header are
					// skipped, but child lists are saved and the event is raised.
					if (table.Rows.Count > 0)
					{
						// Only the first row is saved, under the key from the scheduler item
						// rather than the row's own ID.
						LocalStorage.SaveObject(keyInfo.Key, keyInfo.EntityName, table.Rows[0]);
						var header = new System.Collections.Generic.Dictionary<string, string> { { CommonMemberNames.LocalStatus, ((int)LocalObjectState.Unchanged).ToString() }, { CommonMemberNames.LastSyncTime, CommonUtils.DateToString(DateTime.Now) } };
						// ServerLastUpdateTime is added to the header only when the answer has
						// that column.
						if (table.Columns.Contains(CommonMemberNames.ServerLastUpdateTime))
							header.Add(CommonMemberNames.ServerLastUpdateTime, CommonUtils.DateToString(table.Rows[0][CommonMemberNames.ServerLastUpdateTime].ConvertTo<DateTime>()));
						LocalStorage.UpdateHeader(new BusinessObjectKey(keyInfo.EntityName, keyInfo.Key), header);
					}
					// Each child table found under the child's name is saved as a named list of
					// this object, and children without a table are left alone.
					foreach (IChild childEntity in entity.AllChilds)
					{
						if (objd.Data.Tables.Contains(childEntity.Name))
						{
							var childTable = objd.Data.Tables[childEntity.Name];
							LocalStorage.SaveNamedList(keyInfo.Key, keyInfo.EntityName, childTable, true);
						}
					}
					// Listeners receive the raw DataSet with the ID and type reported in the
					// returned entry, not the scheduler key.
					EventSink.ReceiveData(objd.ID, objd.ObjectType, objd.Data);
					log.Debug("SimpleObjectProcessor.ProcessData выход");
					// CompleteAndRemove is returned here, whereas the journal and repository
					// processors return Complete on success.
					return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, GetNextTimeComplete(DateTime.Now));
				}
			}
			// Reached when ObjectData is empty or no entry had the entity's table.
			if (!dataProcessed)
			{
				log.ErrorFormat("SimpleObjectProcessor.ProcessData Fail т.к никак данных по итему расписания не получили keyInfo={0}", keyInfo);
				return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
			}
			log.Debug("SimpleObjectProcessor.ProcessData выход");
			return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, GetNextTimeComplete(DateTime.Now));
		}

		#endregion

		#region private DateTime GetNextTimeComplete(DateTime lastRun)

		private DateTime GetNextTimeComplete(DateTime lastRun)
		{
			// The policy's next simple-object time after the last run is passed to Randomize with
			// the factors 0.7 and 1.3.
			DateTime newDate = Policy.NextSimpleObjectTime(lastRun);
			return SchedulerStorage.Randomize(newDate, 0.7, 1.3D);
		}

		#endregion
	}
}
