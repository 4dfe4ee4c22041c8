/*
 * Synchronises a journal, a named list of documents owned by one object, between the server and
 * the local store. GetRequest turns a scheduler item's key into one serialized GetList request.
 * That request asks for at most Policy.MaxDocumentsInJournal header rows carrying only the entity
 * name, and ProcessData handles the answer for the same item. ProcessData checks the answer and
 * saves the list locally. It then drops local entries the server no longer lists unless their
 * LocalStatus is 0, and stores each document that is new or newer on the server. Failures return
 * Fail with a retry time from GetNextRepeatTime, and success returns Complete with a randomized
 * next journal time.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Offline.Common;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.Client.Offline.Sync.Processor
{
	/// <summary>
	/// Процессор журнала.
	/// </summary>
	public class JournalProcessor : AbstractProcessor, IActionProcessor
	{
		#region private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		#endregion


		#region public JournalProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository)

		public JournalProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository)
			: base(policy, localDataStorage, eventSink, repository)
		{

		}

		#endregion



		#region public ProcessResult GetRequest(SchedulerItem item)

		/// <summary>
		/// Создает запросы необходимые для получения данных синхронизации для одного элемента расписания с типом журнала.
		/// </summary>
		/// <param name="item">Элемент распсиания для которого необходимо создать запрос.</param>
		/// <returns>Массив запросов необходимо, выполнить для успешного создания строк таблицы очереди на отправку данных синхронизации.</returns>
		public ProcessResult GetRequest(SchedulerItem item)
		{
			// The scheduler key is resolved into the owning object's key, its entity name and the
			// list attribute name, which together address the named list on the server.
			ScheduleKeyInfo keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
			GetListProcessorData requestData;
			requestData = new GetListProcessorData
			{
				IsNamedList = true,
				ObjectID = keyInfo.Key, //идентификатор объекта для списка
				ObjectType = keyInfo.EntityName, //внутреннее имя типа объекта, которому принадлежит список
				ListName = keyInfo.AttributeName, //название именованного списка
				Group = GroupAttributes.Header, //набор атрибутов. пока не нужны никакие атрибуты документа зависимые от него. Везде мы их забираем сами.
				Constraint = null, //ограничение, зависящее от объекта, владеющего списком
				Skip = 0, //количество записей, которые нужно пропустить
				Count = Policy.MaxDocumentsInJournal, //количество записей, которые нужно получить
				ChunkLength = -1, //размер пакета данных для одной передачи
				Members = new string[] { CommonMemberNames.EntityName } //набор свойств/именованных списков, которые должны присутствовать в возвращенном объекте
			};
			BinarySerializer serializer = new BinarySerializer();
			CreateRequestData request = new CreateRequestData
			{
				Content = serializer.Serialize(requestData),
				SubType = RequestSubType.GetList,
				Source = RequestSource.Scheduler,
				Priority = 1
			};

			// The single request is returned through Continue, and the matching answer is handled
			// by ProcessData.
			return ProcessResult.Continue(1, new CreateRequestData[] { request });

		}

		#endregion

		#region public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)

		/// <summary>
		/// Обрабатывает данные полученные элементом расписания.
		/// </summary>
		/// <param name="item">Элемент расписания по которому получения данные.</param>
		/// <param name="data">Данные полученные для элемента расписания.</param>
		/// <param name="requestCompleted">Флаг указывающий, что запрос закончился.</param>
		public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
		{
			// A server or transport error ends the item at once as Fail, with a retry time
			// computed from now by the base class.
			if (data.Error != null)
			{
				log.ErrorFormat("JournalProcessor.ProcessData Fail error={0}", data.Error);
				return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
			}

			// Timing covers everything after the error check, including early returns and
			// exceptions, because the finally block logs it.
			Stopwatch sw = Stopwatch.StartNew();

			try
			{
                // Only items with Status 1 are processed, and any other status fails without
                // touching local storage.
                if (item.Status != 1)
                {
                    log.WarnFormat("JournalProcessor.ProcessData Будет Fail так как item.Status!=1");
                    return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
                }
				DocumentSyncLevel docLevel = Policy.DefaultDocInJournalLevel;
				GroupAttributes docAttrGroup;
				// Maps the policy's document level to an attribute group: ListItem gives ListItem,
				// Properties and both file-version levels give All, and any other level gives
				// None, which fails the item below.
				switch (docLevel)
				{
					case DocumentSyncLevel.ListItem:
						docAttrGroup = GroupAttributes.ListItem;
						break;
					case DocumentSyncLevel.Properties:
						docAttrGroup = GroupAttributes.All;
						break;
					case DocumentSyncLevel.LastFileVersion:
						docAttrGroup = GroupAttributes.All;
						break;
					case DocumentSyncLevel.AllFileVersion:
						docAttrGroup = GroupAttributes.All;
						break;
					default:
						docAttrGroup = GroupAttributes.None;
						break;
				}
				if (docAttrGroup == GroupAttributes.None)
				{
					log.WarnFormat("JournalProcessor.ProcessData Будет Fail так как Group=None");
					return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
				}

				ScheduleKeyInfo keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
				// A missing DataSet or one without tables fails, and only the first table is read
				// afterwards.
				if (data.Data == null || data.Data.Tables.Count <= 0)
				{
					log.Warn("JournalProcessor.ProcessData Будет Fail Data==null или Data.Tables.Count==0");
					return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
				}
				DataTable dataTable = data.Data.Tables[0];
                // The comparisons below need ID and ServerLastUpdateTime, and saving needs
                // EntityName, so a table lacking any of them fails and the log records which of
                // the columns were present.
                if (!dataTable.Columns.Contains(CommonMemberNames.ID) 
                    || !dataTable.Columns.Contains(CommonMemberNames.ServerLastUpdateTime) 
                    || !dataTable.Columns.Contains(CommonMemberNames.EntityName))
				{
					log.WarnFormat("JournalProcessor.ProcessData Будет Fail IdAttr={0} ServerLastUpdateTime={1} EntityNameAttr={2} RowCount={3}",
						dataTable.Columns.Contains(CommonMemberNames.ID), dataTable.Columns.Contains(CommonMemberNames.ServerLastUpdateTime), dataTable.Columns.Contains(CommonMemberNames.EntityName),
						dataTable.Rows.Count);
					return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
				}

				// The previous local journal is read before SaveNamedList stores the server table,
				// so the comparisons below see the old local state rather than the rows just
				// received.
				DataSet localSavedJournal = 
					LocalStorage.GetNamedList(keyInfo.Key, keyInfo.EntityName, keyInfo.AttributeName, null, CommonMemberNames.ID, CommonMemberNames.ServerLastUpdateTime, CommonMemberNames.LocalStatus, CommonMemberNames.SyncMode, CommonMemberNames.EntityName);
				//сохранение журнала в локальной базе
				LocalStorage.SaveNamedList(keyInfo.Key, keyInfo.EntityName, data.Data.Tables[0], true);
				List<DataRow> localDocumentList = localSavedJournal.Tables[0].Rows.Cast<DataRow>().ToList();
				IEnumerable<DataRow> serverDocuments = data.Data.Tables[0].Rows.Cast<DataRow>();

				// Collects local rows whose ID, compared as a long, matches no server row; each
				// local row is checked against every server row.
				List<DataRow> notOnServer = localDocumentList.Where(localDocument => 
					!serverDocuments.Any(serverRow => serverRow[CommonMemberNames.ID].ConvertToLong() == localDocument[CommonMemberNames.ID].ConvertToLong())).ToList();
				//Чистим документы из журнала которые были отмечены как не появлявшиеся на сервере.
				foreach (DataRow nonServerDocument in notOnServer.Where(nonServerDocument => nonServerDocument[CommonMemberNames.LocalStatus].ConvertTo<int>() != 0))
				{
					// Only absent rows with a nonzero LocalStatus are removed from the list, and
					// absent rows with LocalStatus 0 stay in place.
					LocalStorage.DeleteFromList(keyInfo.Key, keyInfo.EntityName, keyInfo.AttributeName, nonServerDocument[CommonMemberNames.ID].ConvertTo<CompoundKey>());
				}

				//на основании полученного журнала документов строим набор объектов синхронизации документов
				DocumentSyncLevel docRequiredLevel = Policy.DefaultDocInJournalLevel;
				// A server row is reloaded when no local row has its ID, or when the local row
				// with that ID has an earlier ServerLastUpdateTime or a LocalStatus of NeedReload.
				// For example, local 10:00 against server 10:05 reloads the row, while equal times
				// with any other status skip it.
				List<DataRow> goingToReload = serverDocuments.Where(serverDocument =>
					localDocumentList.Any(syncDocument =>
						syncDocument[CommonMemberNames.ID].ConvertToLong() == serverDocument[CommonMemberNames.ID].ConvertToLong() &&
							(CompareDateTime(GetNotDbNullDateTime(syncDocument[CommonMemberNames.ServerLastUpdateTime]), GetNotDbNullDateTime(serverDocument[CommonMemberNames.ServerLastUpdateTime])) < 0 ||
							 syncDocument[CommonMemberNames.LocalStatus].ConvertTo<int>() == (int)LocalObjectState.NeedReload)
					)
					|| !localDocumentList.Any(syncDocument => (syncDocument[CommonMemberNames.ID].ConvertToLong() == serverDocument[CommonMemberNames.ID].ConvertToLong()))
				).ToList();

				//сохранение обновившихся документов в локальной базе
				foreach (DataRow documentRow in goingToReload)
				{
					// The entity name is taken from each row, so documents of different entity
					// types in one journal are each saved under their own type.
					string entityName = documentRow[CommonMemberNames.EntityName].ConvertTo<string>();
					long id = documentRow[CommonMemberNames.ID].ConvertToLong();
					// The long ID is converted to a CompoundKey for SaveObject, while
					// UpdateObjectHeader takes the raw long.
					CompoundKey key = id.ConvertTo<CompoundKey>();
					LocalStorage.SaveObject(key, entityName, documentRow);
						// The header records the policy level just used, the current sync time, an
						// Unchanged local status and the server's update time, which the next
						// journal pass compares against.
						LocalStorage.UpdateObjectHeader(id,
						new Dictionary<string, string>
							{
								{CommonMemberNames.SyncMode, ((int) docRequiredLevel).ToString()},
								{CommonMemberNames.LastSyncTime, CommonUtils.DateToString(DateTime.Now)},
								{CommonMemberNames.LocalStatus, ((int) LocalObjectState.Unchanged).ToString()},
								{
									CommonMemberNames.ServerLastUpdateTime,
									CommonUtils.DateToString(documentRow[CommonMemberNames.ServerLastUpdateTime].ConvertTo<DateTime>())
								}
							});
					log.DebugFormat("JournalProcessor.ProcessData: JournalID=[{0}] сохранение {1}: [{2}]", keyInfo.Key.ConvertToLong(),
						keyInfo.AttributeName, key.ConvertToLong());
					// Only the two file-version levels schedule a separate Document action for the
					// object, keyed by entity and ID with no attribute, at the policy's next
					// reload time.
					if (docRequiredLevel == DocumentSyncLevel.LastFileVersion ||
						docRequiredLevel == DocumentSyncLevel.AllFileVersion)
					{
						ScheduleKey objectKey = LocalStorage.TranslateKey(new ScheduleKeyInfo
						{
							EntityName = entityName,
							AttributeName = null,
							Key = key
						});
						LocalStorage.SetItem(objectKey, SyncActions.Document, Policy.NextReloadTime(DateTime.Now), SetItemOptions.Default);
						log.DebugFormat("JournalProcessor.ProcessData: JournalID=[{0}] постановка документa на синхронизацию: [{1}]", keyInfo.Key.ConvertToLong(), key.ConvertToLong());
					}
				}

				// Success schedules the next journal run rather than a retry.
				return ProcessResult.Complete(PostProcessAction.Complete, GetNextJournalTimeComplete());
			}
			catch (Exception ex)
			{
				// Any exception, including one from a local storage call, is logged and turned
				// into Fail with a retry time; saves already made before it are not undone here.
				log.Warn("JournalProcessor.ProcessData  Ошибка в процессоре журнала.", ex);
				return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
			}
			finally
			{
				sw.Stop();
				log.DebugFormat("ProcessData продолжительность: {0}ms", sw.ElapsedMilliseconds);
			}
		}

		#endregion

		#region private DateTime GetNextJournalTimeComplete()

		private DateTime GetNextJournalTimeComplete()
		{
			// The policy's next journal time from now is passed to SchedulerStorage.Randomize with
			// the factors 0.7 and 1.3.
			return SchedulerStorage.Randomize(Policy.NextJournalTime(DateTime.Now), 0.7, 1.3D);
		}

		#endregion
	}
}
