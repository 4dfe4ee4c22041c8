/*
 * Keeps an offline copy of an instruction folder, or of the current user's list, in step with the
 * server through the scheduler. GetRequest turns a scheduler item into one or two server list
 * requests. ProcessData receives each response and routes it by its tag. List responses are merged
 * into local named lists: stale local rows are removed and new or changed entries are marked for
 * loading. Instructions get their own Instruction sync items, while changed subfolders trigger a
 * further GetObjects request whose response is saved and scheduled as separate InstructionFolder
 * items. GetDeleteList and GetNeedLoadItems do the ID and ServerLastUpdateTime comparison shared
 * by both merges.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.Client.Offline.Common;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Offline.Common;


namespace TalbeVia.Client.Offline.Sync.Processor
{
    /// <summary>
    /// Handles scheduler items for instruction folders; Policy, LocalStorage, EventSink and
    /// GetNextRepeatTime come from AbstractProcessor.
    /// </summary>
    public class InstructionFolderProcessor : AbstractProcessor, IActionProcessor
    {
        /// <summary>
        /// The base constructor takes policy before storage, the reverse of this constructor's
        /// parameter order.
        /// </summary>
        public InstructionFolderProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy,
            BusinessObjects.Interfaces.IDataLayerEventSink eventSink, Repository.IRepositoryManager repository)
			: base(policy,localDataStorage, eventSink, repository)
        {
        }

        /// <summary>
        /// Builds the requests for a folder item without touching the server itself; each request
        /// carries a RequestTag that ProcessData later uses to pick the handler for its response.
        /// </summary>
        public ProcessResult GetRequest(SchedulerItem item)
        {
            log.DebugFormat("GetRequest вход item={0}", item);

            var keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
            log.DebugFormat("GetRequest вход keyInfo={0}", keyInfo);

            var key = keyInfo.Key;

            // A CURRENTUSER scheduler key does not hold the object's ID, so it is read from the
            // first stored CURRENTUSER row; this needs at least one such row to exist.
            if (keyInfo.EntityName == "CURRENTUSER")
            {
                var currentUserList = LocalStorage.GetObjectList("CURRENTUSER", new[] { "ID" }, null, -1, 1);
                key = CommonUtils.ConvertTo<CompoundKey>(currentUserList.Tables[0].Rows[0]["ID"]);
            }
            log.DebugFormat("GetRequest newKey={0}", key);


            // A missing attribute name is only logged; the request is still built with that name
            // as ListName.
            if (string.IsNullOrEmpty(keyInfo.AttributeName))
            {
                log.WarnFormat("GetRequest. AttributeName is missed. Schedule={0}, actual key={1}", item, key);
            }

            var serializer = new BinarySerializer();
            var requestList = new List<CreateRequestData>();
            // With SyncArchiveMailFolder on, the instruction list is read from offset 0 and capped
            // at MaxInstructionInArchiveFolders; otherwise Skip and Count are both -1, as in the
            // subfolder request.
            requestList.Add(new CreateRequestData
            {
                Content = serializer.Serialize(new GetListProcessorData
                {
                    IsNamedList = true,
                    ObjectID = key,
                    ObjectType = keyInfo.EntityName,
                    ListName = keyInfo.AttributeName,
                    Group = GroupAttributes.CommonAttr,
                    Constraint = null,
                    Tag = RequestTag.InstructionList,
                    Skip = Policy.SyncArchiveMailFolder ? 0 : -1,
                    Count = Policy.SyncArchiveMailFolder ? Policy.MaxInstructionInArchiveFolders : -1,
                    ChunkLength = Policy.InstructionChunkSize
                }),
                Source = RequestSource.Scheduler,
                SubType = RequestSubType.GetList,
                Priority = 1,
                Tag = RequestTag.InstructionList
            });

            // Subfolders are requested with the untranslated keyInfo.Key and never for
            // CURRENTUSER, so the current user's list gets only the instruction request.
            if (Policy.SyncPrivateFolders && keyInfo.EntityName != "CURRENTUSER")
                requestList.Add(new CreateRequestData
                {
                    Content = serializer.Serialize(new GetListProcessorData
                    {
                        IsNamedList = true,
                        ObjectID = keyInfo.Key,
                        ObjectType = "INSTRUCTIONFOLDER",
                        ListName = "SUBFOLDERS",
                        Group = GroupAttributes.CommonAttr,
                        Constraint = null,
                        Tag = RequestTag.InstructionSubfolders,
                          Skip = -1,
                          Count = -1,
                          ChunkLength = -1
                    }),
                    Source = RequestSource.Scheduler,
                    SubType = RequestSubType.GetList,
                    Priority = 1,
                    Tag = RequestTag.InstructionSubfolders
                });

            log.Debug("GetRequest выход");
            // One or two requests go out together; their responses arrive separately in
            // ProcessData.
            return ProcessResult.Continue(1, requestList.ToArray());
        }


        /// <summary>
        /// Turns each response into a ProcessResult. A server error yields FailIfLast with a repeat
        /// time, and every other failure path yields Fail with a repeat time.
        /// </summary>
        public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
        {
            log.Debug("ProcessData вход");

            if (data.Error != null)
            {
                log.InfoFormat("ProcessData Запрос был обработан с ошибкой. Ошибка:{0}", data.Error);
                return ProcessResult.Complete(PostProcessAction.FailIfLast, GetNextRepeatTime(DateTime.Now));
            }
            try
            {
                ProcessResult res = null;
                // Only items with status 1 are processed; for any other status res stays null and
                // the method returns Fail.
                if (item.Status == 1)
                    switch (data.Tag)
                    {
                        case RequestTag.InstructionSubfolders:
                            res = ProcessInstructionSubfolder(item, data);
                            break;
                        case RequestTag.InstructionList:
                            res = ProcessInstructionList(item, data);
                            break;
                        // Subfolder object data and instruction data share one handler, because
                        // both arrive as ObjectData arrays.
                        case RequestTag.InstructionData:
                        case RequestTag.SubfolderData:
                            res = ProcessInstructionFolderData(data);
                            break;
                        default:
                            log.ErrorFormat("ProcessData Неожидаемый тег={0}",data.Tag);
                            // The exception is caught a few lines below, so an unexpected tag also
                            // ends as Fail with a repeat time instead of propagating.
                            throw new ArgumentOutOfRangeException();
                    }

                log.Debug("ProcessData выход");
                // The handlers return null when the response lacks the expected tables, columns or
                // objects, and that also becomes Fail.
                return res??ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }
            catch (Exception ex)
            {
                log.WarnFormat("ProcessData Ошибка при обработке запроса:\nObjectID={0}\nEntityId={1}\nAttributeID={2}\nRequestId={3} error={4}",
                    item.Key.ObjectID1, item.Key.EntityID, item.Key.AttributeID, data.RequestID, ex);
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }
        }


        /// <summary>
        /// Merges a server instruction list into the local named list, removes stale entries, and
        /// schedules an Instruction sync for each new or changed instruction before rescheduling
        /// the folder.
        /// </summary>
        private ProcessResult ProcessInstructionList(SchedulerItem item, SyncMethodResult data)
        {
            log.DebugFormat("ProcessInstructionList вход");
            if (data.Data == null || data.Data.Tables.Count == 0)
            {
                log.InfoFormat("ProcessInstructionList выход data.Data == null || data.Data.Tables.Count == 0");
                return null;
            }
            DataTable list = data.Data.Tables[0];
            // Both columns are required because the delete and load comparisons read ID and
            // ServerLastUpdateTime from every server row.
            if (!list.Columns.Contains("ID") || !list.Columns.Contains("ServerLastUpdateTime"))
            {
                log.InfoFormat("ProcessInstructionList выход Нет Ид столбца или столбца ServerLastUpdateTime");
                return null;
            }

            var keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
            log.DebugFormat("ProcessInstructionList keyInfo={0}", keyInfo);

            CompoundKey key;
            DataSet localListData;
            // Same current-user lookup as in GetRequest, but here the whole CURRENTUSER list is
            // read and only its first row is used.
            if (keyInfo.EntityName == "CURRENTUSER")
            {
                localListData = LocalStorage.GetObjectList(keyInfo.EntityName, new[] { "ID" }, null, -1, -1);
                key = CommonUtils.ConvertTo<CompoundKey>(localListData.Tables[0].Rows[0]["ID"]);
            }
            else
            {
                key = keyInfo.Key;
            }
            
            // The local snapshot must be read before SaveNamedList overwrites the list; read
            // afterwards, it would already equal the server rows and nothing would be found to
            // delete or load.
            DataSet newInfo = LocalStorage.GetNamedList(key, keyInfo.EntityName, keyInfo.AttributeName, null, new[] { "ID", "ServerLastUpdateTime", "LocalStatus", "SyncMode" });


            LocalStorage.SaveNamedList(key, keyInfo.EntityName, list, true);

            var localItems = newInfo.Tables[0].Rows.Cast<DataRow>().ToArray();
            var newItems = data.Data.Tables[0].Rows.Cast<DataRow>().ToArray();

            log.DebugFormat("ProcessInstructionList начинается удаление не новых поручений");
            // Local entries missing from the server and not New are removed only from this list;
            // the instruction objects themselves are not deleted here.
            DataRow[] dl = GetDeleteList(newItems, localItems);
            log.DebugFormat("ProcessInstructionList nonServerList={0}", dl.LogClassArray());
            foreach (DataRow row in dl)
            {
                LocalStorage.DeleteFromList(key, keyInfo.EntityName, keyInfo.AttributeName, new[] { CommonUtils.ConvertTo<CompoundKey>(row["ID"]) });
            }
            log.DebugFormat("ProcessInstructionList завершено удаление не новых поручений");

            DataRow[] needLoadItems = GetNeedLoadItems(localItems, newItems);
            log.DebugFormat("ProcessInstructionList needLoadItems={0}", needLoadItems.LogClassArray());

            // SyncMode is only ever raised to the policy default, never lowered: with a default of
            // 1, a header at 0 becomes 1 and a header at 2 stays 2.
            int minLevel = (int) Policy.DefaultInstructionLevel;
            if (needLoadItems.Length > 0)
            {
                foreach (DataRow row in needLoadItems)
                {
                    long id = CommonUtils.ConvertToLong(row["ID"]);
                    CompoundKey itemKey = new CompoundKey(id);

                    var header = LocalStorage.GetObjectHeader(id);
                    int newLevel = Math.Max(minLevel, header.SyncMode);

                    // Each header also takes the server row's update time and the INSTRUCTION
                    // entity name, so the next comparison sees the new time.
                    LocalStorage.UpdateObjectHeader(id, new Dictionary<string, string> { { "SyncMode", newLevel.ToString() }, { "ServerLastUpdateTime", CommonUtils.DateToString(CommonUtils.ConvertTo<DateTime>(row["ServerLastUpdateTime"])) }, { "EntityName", "INSTRUCTION" } });

                    var delayKey = new ScheduleKeyInfo { EntityName = "INSTRUCTION", AttributeName = null, Key = itemKey };
                    var delayItem = LocalStorage.TranslateKey(delayKey);
                    log.DebugFormat("ProcessInstructionList Создание итема синхронизации: keyInfo={0}",delayKey);
                    // The instruction itself is loaded later by its own scheduler item at the
                    // policy's reload time.
                    LocalStorage.SetItem(delayItem, SyncActions.Instruction, Policy.NextReloadTime(DateTime.Now));
                }
            }

            // The folder comes due again at a randomized folder time; CompleteIfLast is passed
            // with it.
            var nextFolderTime = GetNextTimeComplete(DateTime.Now);
            log.DebugFormat("ProcessInstructionList выход. NextTime ={0}",nextFolderTime);
            return ProcessResult.Complete(PostProcessAction.CompleteIfLast, nextFolderTime);
        }

        /// <summary>
        /// Merges a folder's subfolder list. Unlike the instruction list, stale subfolders are
        /// deleted as objects, and changed ones are fetched in a follow-up request.
        /// </summary>
        private ProcessResult ProcessInstructionSubfolder(SchedulerItem item, SyncMethodResult data)
        {
            log.DebugFormat("ProcessInstructionSubfolder вход");
            if (data.Data == null || data.Data.Tables.Count == 0)
            {
                log.InfoFormat("ProcessInstructionSubfolder выход, так как data.Data == null || data.Data.Tables.Count == 0");
                return null;
            }
            // Columns are checked on the table named SUBFOLDERS, while the server rows below come
            // from the first table.
            DataTable list = data.Data.Tables["SUBFOLDERS"];
            if (!list.Columns.Contains("ID") || !list.Columns.Contains("ServerLastUpdateTime"))
            {
                log.InfoFormat("ProcessInstructionSubfolder выход, так как нет ID или ServerLastUpdateTime столбца");
                return null;
            }

            var keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
            log.DebugFormat("ProcessInstructionSubfolder keyInfo={0}", keyInfo);

            CompoundKey key = keyInfo.Key;
            // As with instructions, the snapshot is read before SaveNamedList so the comparison
            // runs against the state before the save.
            DataSet newInfo = LocalStorage.GetNamedList(key, "INSTRUCTIONFOLDER", "SUBFOLDERS", null, new[] { "ID", "ServerLastUpdateTime", "LocalStatus", "SyncMode" });

            LocalStorage.SaveNamedList(key, "INSTRUCTIONFOLDER", list, true);

            var localList = newInfo.Tables[0].Rows.Cast<DataRow>().ToArray();
            var serverList = data.Data.Tables[0].Rows.Cast<DataRow>().ToArray();

            log.DebugFormat("ProcessInstructionSubfolder localList={0} serverList={1}", localList.LogClassArray(),serverList.LogClassArray());

            DataRow[] nonserverList = GetDeleteList(serverList, localList);
            log.DebugFormat("ProcessInstructionSubfolder nonserverList={0}", nonserverList.LogClassArray());
            foreach (DataRow row in nonserverList)
            {
                // Each stale subfolder is removed as an INSTRUCTIONFOLDER object, not just taken
                // out of the list.
                LocalStorage.DeleteObject(CommonUtils.ConvertTo<CompoundKey>(row["ID"]), "INSTRUCTIONFOLDER", false);
            }


            DataRow[] needLoadItems = GetNeedLoadItems(localList, serverList);
            var idsArray = needLoadItems.Select(row => CommonUtils.ConvertTo<CompoundKey>(row["ID"])).ToArray();
            log.DebugFormat("ProcessInstructionSubfolder needLoadItems={0} idsArray={1}", needLoadItems.LogClassArray(), idsArray.LogClassArray());
            // When anything needs loading, the method returns Continue with a GetObjects request
            // tagged SubfolderData instead of completing. The response is then handled by
            // ProcessInstructionFolderData, which completes the item.
            if (needLoadItems.Length > 0)
            {
                log.DebugFormat("ProcessInstructionSubfolder выход. Так как needLoadItems.Count>0 возвращаем Continue c запроси идшников");
                return ProcessResult.Continue(1, new[]
                {
                    new CreateRequestData
                    {
                        Content =  new BinarySerializer().Serialize(
                                new GetObjectsProcessorData
                                {
                                    ObjectType = "INSTRUCTIONFOLDER",
                                    Group =  GroupAttributes.DocAttr,
                                    IDList = idsArray,
                                    Members = null,
                                    Tag = RequestTag.SubfolderData
                                }
                            ),
                        SubType = RequestSubType.GetObjects,
                        Source = RequestSource.Scheduler, 
                        Priority = 1,
                        Tag = RequestTag.SubfolderData
                    }
                });
                
            }

            var nextFolderTime = GetNextTimeComplete(DateTime.Now);
            log.DebugFormat("ProcessInstructionSubfolder выход. nextTime={0}", nextFolderTime);            
            return ProcessResult.Complete(PostProcessAction.CompleteIfLast, nextFolderTime);
        }

		    /// <summary>
		    /// Saves each returned object and its header, schedules an InstructionFolder item for
		    /// it, and notifies EventSink. A subfolder's own GetRequest then fetches its
		    /// instructions and subfolders, so the tree is walked one scheduler item at a time.
		    /// </summary>
		    private ProcessResult ProcessInstructionFolderData(SyncMethodResult data)
        {
            log.DebugFormat("ProcessInstructionData вход");
            if (data.ObjectData == null || data.ObjectData.Length == 0)
            {
                log.InfoFormat("ProcessInstructionData выход data.ObjectData == null || data.ObjectData.Length == 0");
                return null;
            }


            log.DebugFormat("ProcessInstructionData data.ObjectData={0}", data.ObjectData.LogClassArray());
            foreach (ObjectData objectData in data.ObjectData)
            {
                log.DebugFormat("ProcessInstructionData objectData={0}", objectData);
                // Only the first row of the object's first table is stored; the object data must
                // hold at least one row.
                DataRow objectRow = objectData.Data.Tables[0].Rows[0];
                LocalStorage.SaveObject(objectData.ID, objectData.ObjectType, objectRow);

                // SyncMode is set to 1 or 0 from SyncPrivateFolders, overwriting any earlier
                // value, unlike the Math.Max step used for instructions.
                LocalStorage.UpdateObjectHeader(CommonUtils.ConvertToLong(objectData.ID), new Dictionary<string, string> { 
                    { "SyncMode", Policy.SyncPrivateFolders ? "1" : "0" }, 
                    { "ServerLastUpdateTime", CommonUtils.DateToString(CommonUtils.ConvertTo<DateTime>(objectRow["ServerLastUpdateTime"])) }
                });

                var key = LocalStorage.TranslateKey(new ScheduleKeyInfo { EntityName = objectData.ObjectType, AttributeName = null, Key = objectData.ID });
                // Unlike GetNextTimeComplete, this new folder item uses the policy folder time
                // without randomizing it.
                var nextFolderTime = Policy.NextFolderTime(DateTime.Now);
                log.DebugFormat("ProcessInstructionData Ставится задание на синхронизацию. nextFolderTime={0}", nextFolderTime);
                LocalStorage.SetItem(key, SyncActions.InstructionFolder, nextFolderTime);



                // The event is raised only after the object, its header and its schedule are
                // stored.
                EventSink.ReceiveData(objectData.ID, objectData.ObjectType, objectData.Data);
            }

            var nextTime = GetNextTimeComplete(DateTime.Now);
            log.DebugFormat("ProcessInstructionData выход. nextTime={0}", nextTime);

            return ProcessResult.Complete(PostProcessAction.CompleteIfLast, nextTime);
        }


		    /// <summary>
		    /// Returns local rows that are not New and whose ID, compared as long, appears in no
		    /// server row. Example: local rows 5 (Synced), 7 (New) and 9 (Synced) against server ID
		    /// 5 return only row 9; row 7 is kept because it was created locally.
		    /// </summary>
		    private static DataRow[] GetDeleteList(IEnumerable<DataRow> serverList, IEnumerable<DataRow> localList)
        {
            DataRow[] nonServerList = localList.Where(localItem =>
                                                     (LocalItemStatus)localItem["LocalStatus"] != LocalItemStatus.New && serverList.
                                                     Any(
                                                         serverRow =>
                                                         CommonUtils.ConvertToLong(serverRow["ID"]) == CommonUtils.ConvertToLong(localItem["ID"]))
                                                     == false)
                                                 .ToArray();
            return nonServerList;
        }

        /// <summary>
        /// Returns server rows that have no local row with the same ID, that
        /// CompareDateTime(server, local) rates as 1, or whose local row has Error status. Example:
        /// server ID 8 with no local row is loaded; ID 5 with equal times but an Error local row is
        /// loaded as well.
        /// </summary>
        private DataRow[] GetNeedLoadItems(IEnumerable<DataRow> localList, IEnumerable<DataRow> serverList)
        {
            var needLoadRows = new List<DataRow>();
            foreach (DataRow serverRow in serverList)
            {
                bool isExists = false;

                foreach (DataRow localRow in localList)
                {
                    if (CommonUtils.ConvertToLong(localRow["ID"]) == CommonUtils.ConvertToLong(serverRow["ID"]))
                    {
                        var serverDate = CommonUtils.ConvertTo<DateTime>(serverRow["ServerLastUpdateTime"]);
                        var localDate = CommonUtils.ConvertTo<DateTime>(localRow["ServerLastUpdateTime"]);
                        if (CompareDateTime(serverDate, localDate) == 1 || (LocalItemStatus)localRow["LocalStatus"] == LocalItemStatus.Error)
                            needLoadRows.Add(serverRow);
                        isExists = true;
                        // The first local row with a matching ID decides the outcome; any later
                        // duplicates are not checked.
                        break;
                    }
                }
                if (!isExists)
                    needLoadRows.Add(serverRow);
            }

            return needLoadRows.ToArray();
        }


        /// <summary>
        /// Next completion time for a folder: the policy's folder time passed through
        /// SchedulerStorage.Randomize with factors 0.7 and 1.3.
        /// </summary>
        private DateTime GetNextTimeComplete(DateTime lastRun)
        {
            var nextFolderTime = Policy.NextFolderTime(lastRun);
            return SchedulerStorage.Randomize(nextFolderTime, 0.7, 1.3);
        }



        /// <summary>
        /// A single static logger, named after the declaring class, is used by all instances.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
