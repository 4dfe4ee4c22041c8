/*
 * Keeps one document project folder in sync between the server and local storage. GetRequest asks
 * for the folder's SHORTCUTS named list and, only when the SyncPrivateFolders policy is on, also
 * for its SUBFOLDERS list. ProcessData sends each response by the name of its first table.
 * Shortcut lists are merged into local storage, and changed documents get rescheduled. Subfolder
 * lists cause a GetObjects request for new or changed folders. Any other response is saved as
 * folder object data, and each folder is rescheduled as a DocumentFolder action. Comparisons
 * between the local and received lists use nested loops over DataTable rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Common;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;

namespace TalbeVia.Client.Offline.Sync.Processor
{
    /// <summary>
    /// Scheduler processor for the DocumentFolder action. It works in one stage: requests go out
    /// with stage 1, and ProcessData only handles items whose Status is 1. Local state goes through
    /// LocalStorage, and ReceiveData notifications go through EventSink.
    /// </summary>
    public class DocumentFolderProcessor : AbstractProcessor, IActionProcessor
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public DocumentFolderProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy,
                                       IDataLayerEventSink eventSink, IRepositoryManager repository)
            : base(policy, localDataStorage, eventSink, repository)
        {
        }


        #region IActionProcessor Members

        /// <summary>
        /// Builds the named-list requests for the folder in the scheduler item. Skip, Count and
        /// ChunkLength are all -1 in both requests, and Constraint is null. The shortcuts request
        /// limits Members to the document entity name. The subfolders request leaves Members unset.
        /// </summary>
        public ProcessResult GetRequest(SchedulerItem item)
        {
            // keyInfo.Key is the folder's compound ID, used as ObjectID in both requests.
            ScheduleKeyInfo keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
            BinarySerializer bs = new BinarySerializer();

            //request for shortcuts list
            CreateRequestData request1 = new CreateRequestData
                {
                    Content = bs.Serialize(new GetListProcessorData
                        {
                            IsNamedList = true,
                            ObjectID = keyInfo.Key,
                            ObjectType = "DOCUMENTPROJECTFOLDER",
                            ListName = "SHORTCUTS",
                            Group = GroupAttributes.Main,
                            Members = new[] { ReservedProps.DocumentEntityName },
                            Constraint = null,
                            Skip = -1,
                            Count = -1,
                            ChunkLength = -1
                        }),
                    SubType = RequestSubType.GetList,
                    Source = RequestSource.Scheduler,
                    Priority = 1
                };

            //check option
            if (!Policy.SyncPrivateFolders)
                return ProcessResult.Continue(1, request1);

            //request for subfolders
            CreateRequestData request2 = new CreateRequestData
                {
                    Content = bs.Serialize(new GetListProcessorData
                        {
                            IsNamedList = true,
                            ObjectID = keyInfo.Key,
                            ObjectType = "DOCUMENTPROJECTFOLDER",
                            ListName = "SUBFOLDERS",
                            Group = GroupAttributes.Main,
                            Constraint = null,
                            Skip = -1,
                            Count = -1,
                            ChunkLength = -1
                        }),
                    SubType = RequestSubType.GetList,
                    Source = RequestSource.Scheduler,
                    Priority = 1
                };

            // Both requests go out under stage 1, so each response comes back into ProcessData
            // separately and is routed by its table name.
            return ProcessResult.Continue(1, request1, request2);
        }

        /// <summary>
        /// Handles one response for the folder item. Errors and any stage other than 1 end the item
        /// with a repeat time. Otherwise the response is dispatched on its first table's name.
        /// </summary>
        public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
        {
            // FailIfLast is passed with the repeat time for any transport or server error,
            // whichever request produced it.
            if (data.Error != null)
                return ProcessResult.Complete(PostProcessAction.FailIfLast, GetNextRepeatTime(DateTime.Now));

            if (item.Status == 1)
            {
                log.DebugFormat("DocumentFolderProcessor: Обработка ответа item:{0} data:{1}", item, data);

                // When Data is null or has no tables, tableName is empty, and the default branch
                // handles it. For example, a GetObjects response for subfolders that carries only
                // ObjectData goes that way.
                var tableName = data.Data == null || data.Data.Tables.Count == 0 ? string.Empty : data.Data.Tables[0].TableName;

                ProcessResult ret = null;

                switch (tableName)
                {
                    case "SHORTCUTS":
                        {
                            ret = ProcessShortcuts(item, data);
                            break;
                        }
                    case "SUBFOLDERS":
                        {
                            ret = ProcessSubfolders(item, data);
                            break;
                        }
                    // Any table name other than SHORTCUTS or SUBFOLDERS, including the empty one,
                    // is treated as folder object data.
                    default:
                        {
                            ret = ProcessFolderData(data);
                            break;
                        }
                }

                log.Debug("ProcessData выход");

                // ProcessFolderData returns null when ObjectData is empty, so that case ends as
                // Fail with a repeat time.
                return ret ?? ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }

            return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Saves every folder object in the response and its header, reschedules it, and notifies
        /// the event sink. Entries without a usable first row are logged and skipped, and the rest
        /// are still processed.
        /// </summary>
        private ProcessResult ProcessFolderData(SyncMethodResult data)
        {
            if (data.ObjectData == null || data.ObjectData.Length == 0)
            {
                log.WarnFormat("Отсутствуют данные папки документов {0}", data);
                // Returning null lets ProcessData turn this into a Fail result.
                return null;
            }

            foreach (var od in data.ObjectData)
            {
                DataRow row = GetObjectDataRow(od.Data);

                if (row == null)
                {
                    log.WarnFormat("Пришли пустые данные для объекта: ID = <{0}>, Type = <{1}>", od.ID,
                                   od.ObjectType);
                    continue;
                }

                // The object row is saved before its header is updated, and the header update
                // reads ServerLastUpdateTime from the same row.
                LocalStorage.SaveObject(od.ID, od.ObjectType, row);

                // Header sync mode records the current SyncPrivateFolders setting as "1" or "0".
                // The local status is reset to Unchanged.
                LocalStorage.UpdateHeader(new BusinessObjectKey(od.ObjectType, od.ID),
                                          new Dictionary<string, string>
                                          {
                                              {
                                                  ObjectHeader.KEY_SYNC_MODE,
                                                  Policy.SyncPrivateFolders ? "1" : "0"
                                              },
                                              {
                                                  ObjectHeader.KEY_S_LAST_UPDATE_TIME,
                                                  CommonUtils.DateToString(CommonUtils.ConvertTo<DateTime>(row[ReservedProps.ServerLastUpdateTime]))
                                              },
                                              {
                                                  ObjectHeader.KEY_LOCAL_STATUS,
                                                  ((int) LocalObjectState.Unchanged).ToString()
                                              }
                                          });

                // Each received folder, including subfolders fetched through GetObjects, is
                // scheduled for its own DocumentFolder run at Policy.NextFolderTime.
                ScheduleKeyInfo ki = new ScheduleKeyInfo {Key = od.ID, EntityName = od.ObjectType};
                ScheduleKey key = LocalStorage.TranslateKey(ki);
                DateTime nextDocTime = Policy.NextFolderTime(DateTime.Now);
                LocalStorage.SetItem(key, SyncActions.DocumentFolder, nextDocTime, SetItemOptions.Default);

                // The sink gets the whole DataSet of the entry, not just the saved row.
                EventSink.ReceiveData(od.ID, od.ObjectType, od.Data);
            }

            // CompleteIfLast is used because the item may still have another list request
            // outstanding.
            return ProcessResult.Complete(PostProcessAction.CompleteIfLast, Policy.NextFolderTime(DateTime.Now));
        }

        /// <summary>
        /// Merges the received SHORTCUTS list into local storage. Local shortcuts that are no
        /// longer in the received list and whose header status is not the default LocalObjectState
        /// are removed. Each document that is new or has a changed server timestamp is saved, its
        /// header updated, and a Document sync scheduled for it.
        /// </summary>
        private ProcessResult ProcessShortcuts(SchedulerItem item, SyncMethodResult data)
        {
            // The local list is read before SaveNamedList below writes the received table. Reading
            // it afterwards would compare the received list with itself, so nothing would show as
            // removed or changed.
            DataSet local = LocalStorage.GetNamedList(item.Key.ObjectID1.ConvertTo<CompoundKey>(), "DOCUMENTPROJECTFOLDER", "SHORTCUTS", null,
                                                      new[] { ReservedProps.DocID, ReservedProps.DocumentServerLastUpdateTime, ReservedProps.ContainerID });
            LocalStorage.SaveNamedList(item.Key.ObjectID1.ConvertTo<CompoundKey>(), "DOCUMENTPROJECTFOLDER", data.Data.Tables["SHORTCUTS"], true);

            DataTable receivedTable = data.Data.Tables["SHORTCUTS"];
            DataTable localTable = local.Tables["SHORTCUTS"];
            //"удаленные" из фильтра (#19708)
            var removedIds = CollectNotExistedIds(receivedTable, localTable);
            foreach (var pair in removedIds)
            {
                // The header lookup uses the DocumentShortcut entity with the DocID. A missing
                // header is only logged.
                ObjectHeader h = LocalStorage.GetHeader(new BusinessObjectKey(ReservedEntities.DocumentShortcut, pair.Value));
                if (h == null)
                {
                    log.WarnFormat("DocumentFolderProcessor.ProcessShortcuts: объект с ID [{0}] не найден в ЛХД.", pair.Value);
                    continue;
                }
                // Only headers whose status differs from the default enum value lead to
                // DeleteFromList. Headers with the default status are left as they are.
                if (h.Status != default(LocalObjectState))
                {
                    LocalStorage.DeleteFromList((CompoundKey) item.Key.ObjectID1, ReservedEntities.DocumentProjectFolder,
                                                ReservedProps.Shortcuts, new[] { (CompoundKey) pair.Key });
                }
            }
            // The rows returned have the columns ID (Guid), EntityName and ServerLastUpdateTime.
            var objects = GetDocsForSync(receivedTable, localTable);

            // All selected documents are added to the folder's SHORTCUTS list in one call before
            // the per-document loop.
            LocalStorage.AddToList((CompoundKey) item.Key.ObjectID1, "DOCUMENTPROJECTFOLDER", "SHORTCUTS",
                                   objects.Select(r => r["ID"].ConvertTo<CompoundKey>()).ToArray());

            foreach (DataRow obj in objects)
            {
                var id = obj["ID"].ConvertTo<CompoundKey>();
                var entityName = obj["EntityName"].ToString();
                var key = new BusinessObjectKey(entityName, id);
                var header = LocalStorage.GetHeader(key);

                int defaultDocInFolderLevel = (int) Policy.DefaultDocInFolderLevel;
                
                // The sync mode never drops below the policy default. For example, with
                // DefaultDocInFolderLevel 1 and an existing header SyncMode 2, it stays 2. With no
                // header, it becomes 1.
                int syncMode = header == null ? defaultDocInFolderLevel : Math.Max(header.SyncMode,defaultDocInFolderLevel);
                DateTime sLastUpdateTime = obj[ObjectHeader.KEY_S_LAST_UPDATE_TIME].ConvertTo<DateTime>();

                LocalStorage.SaveObject(id, entityName, obj);
                LocalStorage.UpdateHeader(key, new Dictionary<string, string>
                {
                    {ObjectHeader.KEY_SYNC_MODE, syncMode.ToString()},
                    {ObjectHeader.KEY_S_LAST_UPDATE_TIME, CommonUtils.DateToString(sLastUpdateTime)}
                });

                ScheduleKeyInfo ki = new ScheduleKeyInfo { EntityName = entityName, Key = id };
                ScheduleKey documentKey = LocalStorage.TranslateKey(ki);
                DateTime nextDocTime = Policy.NextReloadTime(DateTime.Now);
                // The document is scheduled for the Document action at Policy.NextReloadTime, not
                // at the folder time.
                LocalStorage.SetItem(documentKey, SyncActions.Document, nextDocTime, SetItemOptions.Default);
            }

            DateTime nextRun = Policy.NextFolderTime(DateTime.Now);
            return ProcessResult.Complete(PostProcessAction.CompleteIfLast, nextRun);
        }

        /// <summary>
        /// Removes local subfolders that the server no longer lists and whose header status is not
        /// the default. It then requests full objects for new or changed subfolders. When there are
        /// none, it completes at once with the next folder time.
        /// </summary>
        private ProcessResult ProcessSubfolders(SchedulerItem item, SyncMethodResult data)
        {
            // Only ID and ServerLastUpdateTime are read locally, because these two columns are all
            // the comparison needs.
            DataSet local = LocalStorage.GetNamedList(item.Key.ObjectID1.ConvertTo<CompoundKey>(), ReservedEntities.DocumentProjectFolder, ReservedProps.Subfolders, null,
                                                      new[] { ReservedProps.ID, ReservedProps.ServerLastUpdateTime });

            DataTable receivedTable = data.Data.Tables[ReservedProps.Subfolders];
            DataTable localTable = local.Tables[ReservedProps.Subfolders];

            //"удаленные" из фильтра (#19708)
            var removedIds = CollectNotExistedSubfoldersIds(receivedTable, localTable);
            foreach (var rId in removedIds)
            {
                // Subfolders are looked up by their numeric ID alone, so the entity name comes
                // from the header.
                ObjectHeader h = LocalStorage.GetObjectHeader(rId);
                if (h == null)
                {
                    log.WarnFormat("DocumentFolderProcessor.ProcessSubfolders: объект с ID [{0}] не найден в ЛХД.", rId);
                    continue;
                }
                if (h.Status != default(LocalObjectState))
                {
                    // DeleteObject gets false as its third argument.
                    LocalStorage.DeleteObject(rId, h.EntityName, false);
                }
            }

            var objects = GetFoldersIdsForSync(receivedTable, localTable);

            // An empty list completes here. No GetObjects request goes out with an empty IDList.
            if (objects.Count == 0)
                return ProcessResult.Complete(PostProcessAction.CompleteIfLast, Policy.NextFolderTime(DateTime.Now));

            // The fetch uses the System group and tags both the data and the request as
            // SubfolderData. The response reaches ProcessData with no named table and is handled
            // by ProcessFolderData.
            GetObjectsProcessorData mData = new GetObjectsProcessorData
                {
                    ObjectType = ReservedEntities.DocumentProjectFolder,
                    Group = GroupAttributes.System,
                    IDList = objects.ToArray(),
                    Members = null,
                    Tag = RequestTag.SubfolderData
                };
            BinarySerializer bs = new BinarySerializer();
            CreateRequestData request = new CreateRequestData
                {
                    Content = bs.Serialize(mData),
                    SubType = RequestSubType.GetObjects,
                    Source = RequestSource.Scheduler,
                    Priority = 1,
                    Tag = RequestTag.SubfolderData
                };

            // Continuing with stage 1 keeps the item in the single stage that ProcessData accepts.
            return ProcessResult.Continue(1, request);
        }

        /// <summary>
        /// Returns the first row of the first table, or null after logging when the DataSet is
        /// null, has no tables, or its first table is empty.
        /// </summary>
        private DataRow GetObjectDataRow(DataSet data)
        {
            if (data == null)
            {
                log.Warn("ObjectData.Data==null");
                return null;
            }
            if (data.Tables.Count == 0)
            {
                log.Warn("ObjectData.Data.Tables.Count == 0");
                return null;
            }
            if (data.Tables[0].Rows.Count == 0)
            {
                log.Warn("ObjectData.Data.Tables[0].RowsCount==0");
                return null;
            }
            // Any further rows or tables are ignored.
            return data.Tables[0].Rows[0];
        }


        /// <summary>
        /// Collects the IDs of local rows with no received row of the same ID, comparing both as
        /// long. The check is O(local × received). A local ID listed twice that is missing from the
        /// response is added twice.
        /// </summary>
        private IList<long> CollectNotExistedSubfoldersIds(DataTable receivedTable, DataTable localTable)
        {
            var result = new List<long>();
            foreach (DataRow localRow in localTable.Rows)
            {
                var found = false;
                foreach (DataRow receivedRow in receivedTable.Rows)
                {
                    if (CommonUtils.ConvertToLong(localRow[ReservedProps.ID]) == CommonUtils.ConvertToLong(receivedRow[ReservedProps.ID]))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    result.Add(CommonUtils.ConvertToLong(localRow[ReservedProps.ID]));
                }
            }

            return result;
        }
        /// <summary>
        /// Finds local shortcut rows whose pair of model keys is not in the received table, keyed
        /// by the row's DocID. Dictionary.Add throws if two missing local rows share a DocID.
        /// </summary>
        private IDictionary<long, CompoundKey> CollectNotExistedIds(DataTable receivedTable, DataTable localTable)
        {
            var result = new Dictionary<long, CompoundKey>();
            foreach (DataRow localRow in localTable.Rows)
            {
                // The local pair is computed once per local row, but the received pairs are
                // recomputed for every local row.
                var localKeys = GetModelKeyPair(localRow, ReservedEntities.DocumentShortcut);
                var found = false;
                foreach (DataRow receivedRow in receivedTable.Rows)
                {
                    var receivedKeys = GetModelKeyPair(receivedRow, ReservedEntities.DocumentShortcut);
                    // A row counts as present only when both model keys match.
                    if (receivedKeys.Key == localKeys.Key && receivedKeys.Value == localKeys.Value)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    result.Add(CommonUtils.ConvertToLong(localRow[ReservedProps.DocID]), new CompoundKey(localKeys.Key, localKeys.Value));
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the IDs of received folders that are new locally or whose ServerLastUpdateTime
        /// differs. For example, with local {A: t1} and received {A: t2, B: t3}, the result is [A,
        /// B]. With received {A: t1}, it is empty.
        /// </summary>
        private IList<CompoundKey> GetFoldersIdsForSync(DataTable receivedTable, DataTable localTable)
        {
            IList<CompoundKey> result = new List<CompoundKey>();
            foreach (DataRow receivedRow in receivedTable.Rows)
            {
                bool found = false;
                foreach (DataRow localRow in localTable.Rows)
                {
                    if (CommonUtils.ObjectsEqual(localRow[ReservedProps.ID], receivedRow[ReservedProps.ID]))
                    {
                        found = true;
                        //Если серверная дата отличается - синхронизируем документ
                        DateTime localSLastUpdateTime = CommonUtils.ConvertTo<DateTime>(localRow[ReservedProps.ServerLastUpdateTime]);
                        DateTime receivedSLastUpdateTime = CommonUtils.ConvertTo<DateTime>(receivedRow[ReservedProps.ServerLastUpdateTime]);
                        if (localSLastUpdateTime != receivedSLastUpdateTime)
                        {
                            // Each matching local row is compared, so a received ID that matches
                            // several local rows with other timestamps is added more than once.
                            result.Add(receivedRow[ReservedProps.ID].ConvertTo<CompoundKey>());
                        }
                    }
                }
                if (!found)
                {
                    result.Add(receivedRow[ReservedProps.ID].ConvertTo<CompoundKey>());
                }
            }

            return result;
        }

        /// <summary>
        /// Same comparison as GetFoldersIdsForSync, but matching on DocID and
        /// DocumentServerLastUpdateTime. The result is a fresh three-column table that
        /// ProcessShortcuts can save as object rows. For example, local {D1: t1} and received {D1:
        /// t1, D2: t2} give one row for D2.
        /// </summary>
        private IList<DataRow> GetDocsForSync(DataTable receivedTable, DataTable localTable)
        {
            DataTable t = new DataTable();
            t.Columns.Add(ReservedProps.ID, typeof(Guid));
            t.Columns.Add(ReservedProps.EntityName, typeof(string));
            t.Columns.Add(ReservedProps.ServerLastUpdateTime, typeof (DateTime));

            foreach (DataRow receivedRow in receivedTable.Rows)
            {
                bool found = false;
                foreach (DataRow localRow in localTable.Rows)
                {
                    if (CommonUtils.ObjectsEqual(localRow[ReservedProps.DocID], receivedRow[ReservedProps.DocID]))
                    {
                        found = true;
                        //Если серверная дата отличается - синхронизируем документ
                        DateTime localSLastUpdateTime = CommonUtils.ConvertTo<DateTime>(localRow[ReservedProps.DocumentServerLastUpdateTime]);
                        DateTime receivedSLastUpdateTime = CommonUtils.ConvertTo<DateTime>(receivedRow[ReservedProps.DocumentServerLastUpdateTime]);
                        if (localSLastUpdateTime != receivedSLastUpdateTime)
                        {
                            // DocID is converted to Guid to fit the ID column. A DocID that does
                            // not convert fails here.
                            t.Rows.Add(CommonUtils.ConvertTo<Guid>(receivedRow[ReservedProps.DocID]), receivedRow[ReservedProps.DocumentEntityName],receivedRow[ReservedProps.DocumentServerLastUpdateTime]);
                        }
                    }
                }
                if (!found)
                {
                    t.Rows.Add(CommonUtils.ConvertTo<Guid>(receivedRow[ReservedProps.DocID]), receivedRow[ReservedProps.DocumentEntityName], receivedRow[ReservedProps.DocumentServerLastUpdateTime]);
                }
            }

            // The rows still belong to the table t, which keeps them attached while the caller
            // reads them.
            return t.Rows.Cast<DataRow>().ToList();
        }


        //NOTE: slow!
        private KeyValuePair<CompoundKey, CompoundKey> GetModelKeyPair(DataRow data, string entityName)
        {
            // Builds the key pair from the entity's first two model keys, so the entity must
            // define at least two. The repository lookup runs on every call, including each pass
            // of CollectNotExistedIds' inner loop.
            var entity = Repository.GetEntity(entityName);
            var pair = new KeyValuePair<CompoundKey, CompoundKey>(data[entity.ModelKeys[0].Name].ConvertTo<CompoundKey>(),
                                                                  data[entity.ModelKeys[1].Name].ConvertTo<CompoundKey>());
            return pair;
        }
        #endregion
    }
}
