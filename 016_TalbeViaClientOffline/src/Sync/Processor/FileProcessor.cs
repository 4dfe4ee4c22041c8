/*
 * Downloads one file and its owning entity in the same scheduler item. GetRequest reads the object
 * header by numeric ID and sends a DownloadFile request and a GetObjects request for it.
 * ProcessData saves each response that carries object data, together with its header and child
 * lists. The item completes and is removed only when the response belongs to the last outstanding
 * request. A server fault that says the file is missing also completes and removes the item
 * instead of failing it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ServiceModel;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Common;
using TalbeVia.Offline.Common.Faults;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using log4net;
using static TalbeVia.CommonTypes.Utils.Delayed;

namespace TalbeVia.Client.Offline.Sync.Processor
{
    /// <summary>
    /// Scheduler processor for file items, working in the single stage 1.
    /// </summary>
    public class FileProcessor : AbstractProcessor, IActionProcessor
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


        public FileProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink, IRepositoryManager repository)
            : base(policy, localDataStorage, eventSink, repository)
        {
        }


        #region IActionProcessor Members

        /// <summary>
        /// Needs an existing local header to learn the entity name. Without one, the item fails
        /// with a repeat time and no request is sent.
        /// </summary>
        public ProcessResult GetRequest(SchedulerItem item)
        {
            ScheduleKeyInfo keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
            log.DebugFormat("FileProcessor.GetRequest вход item={0} keyInfo={1}", item, keyInfo);
            // The scheduler key is turned into a long. File items therefore assume a numeric
            // object ID.
            long id = CommonUtils.ConvertToLong(keyInfo.Key);

            ObjectHeader header = LocalStorage.GetObjectHeader(id);
            
            if (header == null)
            {
                log.WarnFormat("FileProcessor.GetRequest. Будет Fail т.к. хедер объекта равен нуллу.item={0} keyInfo={1}", item,keyInfo);
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }

            // The first request downloads the file by ID. The second fetches the entity row with
            // Group None, using the header's entity name.
            BinarySerializer bs = new BinarySerializer();

            //request for file
            CreateRequestData request1 = new CreateRequestData
                {
                    SubType = RequestSubType.DownloadFile,
                    Source = RequestSource.Scheduler,
                    Priority = 1,
                    Files = new[] {id}
                };

            //request for entity
            CreateRequestData request2 = new CreateRequestData
                {
                    Content = bs.Serialize(new GetObjectsProcessorData
                        {
                            ObjectType = header.EntityName,
                            Members = null,
                            IDList = new CompoundKey[] {keyInfo.Key},
                            Group = GroupAttributes.None,
                        }),
                    SubType = RequestSubType.GetObjects,
                    Source = RequestSource.Scheduler,
                    Priority = 1,
                };

            log.DebugFormat("FileProcessor.GetRequest выход");
            // Both requests share stage 1, and ProcessData runs once per response.
            return ProcessResult.Continue(1, request1, request2);
        }

        /// <summary>
        /// Processes each response of the two-request stage. A null result means the item waits for
        /// the other response.
        /// </summary>
        public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
        {
            log.DebugFormat("FileProcessor.ProcessData item={0} data={1} requestCompleted={2}", item, data, requestCompleted);
            if (data.Error != null)
            {
                // A missing file on the server removes the item rather than scheduling a retry.
                if (data.Error is FaultException<AASFileNotFoundFault>)
                {
                    log.ErrorFormat("FileProcessor.ProcessData CompleteAndRemove т.к. файла нет на садде");
                    return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, GetNextRepeatTime(DateTime.Now));
                }

                log.ErrorFormat("FileProcessor.ProcessData Fail т.к. запрос завершился с ошибкой: {0}", data.Error);
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }

            // Any stage other than 1 is treated as a failure.
            if (item.Status != 1)
            {
                log.ErrorFormat("FileProcessor.ProcessData Fail т.к. этап обработки для данного процесса только 1");
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }

            ScheduleKeyInfo keyInfo = LocalStorage.TranslateSchedulerKey(item.Key);
            long id = CommonUtils.ConvertToLong(keyInfo.Key);

            ObjectHeader header = LocalStorage.GetObjectHeader(id);

            // Only the first ObjectData entry is used. A response without object data, such as a
            // file download, skips straight to the last-request check.
            if (data.ObjectData != null && data.ObjectData.Length > 0 && data.ObjectData[0].Data != null)
            {
                var ds = data.ObjectData[0].Data;
                // The entity table must be named after the header's entity. The logged table list
                // is built only if the message is actually formatted.
                if (!ds.Tables.Contains(header.EntityName))
                {
                    log.ErrorFormat("FileProcessor.ProcessData Fail т.к. нет таблицы {0} в ответе [{1}]", header.EntityName,
                                    Lazy.Text(() => ds.Tables.Cast<DataTable>().Select(t => t.TableName).ToArray()));
                    return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
                }

                var table = ds.Tables[header.EntityName];
                // An empty entity table skips the save and header update, but child lists are
                // still stored.
                if (table.Rows.Count > 0)
                {
                    var row = table.Rows[0];

                    LocalStorage.SaveObject(data.ObjectData[0].ID, data.ObjectData[0].ObjectType, row);

                    // The header is marked as fully synced, Unchanged, and synced now.
                    var updates = new Dictionary<string, string> {
                        {ObjectHeader.KEY_LAST_SYNC_TIME, CommonUtils.DateToString(DateTime.Now)},
                        {ObjectHeader.KEY_SYNC_MODE, ((int) DocumentSyncMode.Full).ToString()},
                        {ObjectHeader.KEY_LOCAL_STATUS, ((int) LocalObjectState.Unchanged).ToString()},
                    };
                    // The server update time is written only when the response has that column.
                    if (table.Columns.Contains(ReservedProps.ServerLastUpdateTime))
                        updates.Add(ObjectHeader.KEY_S_LAST_UPDATE_TIME, CommonUtils.DateToString(CommonUtils.ConvertTo<DateTime>(row[ReservedProps.ServerLastUpdateTime])));

                    LocalStorage.UpdateHeader(new BusinessObjectKey(data.ObjectData[0].ObjectType, data.ObjectData[0].ID),
                                              updates);
                }

                // Each child of the entity whose table is present in the response is saved as a
                // named list of the object.
                IEntity entity = Repository.GetEntity(header.EntityName);
                foreach (IChild child in entity.Childs)
                {
                    if (ds.Tables.Contains(child.Name))
                        LocalStorage.SaveNamedList(data.ObjectData[0].ID,
                                                   data.ObjectData[0].ObjectType,
                                                   ds.Tables[child.Name], true);
                }
                EventSink.ReceiveData(data.ObjectData[0].ID, data.ObjectData[0].ObjectType, data.ObjectData[0].Data);
            }

            // IsLastRequest decides completion, so whichever of the two responses arrives last
            // completes the item.
            if (LocalStorage.IsLastRequest(item.Key, data.RequestID))
            {
                log.DebugFormat("FileProcessor.ProcessData CompleteAndRemove. Выход.");
                return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, GetNextTimeComplete(DateTime.Now));
            }

            log.InfoFormat("FileProcessor.ProcessData null, так как запрос не последний");
            return null;
        }
        #endregion

        /// <summary>
        /// Takes Policy.NextFileTime and passes it to SchedulerStorage.Randomize with the factors
        /// 0.7 and 1.3.
        /// </summary>
        private DateTime GetNextTimeComplete(DateTime lastRun)
        {
            DateTime nextFile = Policy.NextFileTime(lastRun);
            return SchedulerStorage.Randomize(nextFile, 0.7, 1.3);
        }
    }
}
