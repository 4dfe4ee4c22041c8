/*
 * Runs one scheduled document sync in two steps. GetRequest turns a scheduler item into a
 * GetObjects request for the document's full attribute group and its chain, child and parent
 * document sets. ProcessData takes the server reply, stores the document row and its child tables
 * locally, refreshes the object header and raises the receive event. It then queues file download
 * tasks according to the document sync level, and chooses whether the item is kept, rescheduled or
 * removed from Policy.DocumentSyncMode. ProcessData accepts only items whose Status is 1, the same
 * number GetRequest passes to ProcessResult.Continue. Every failure path returns Fail with a retry
 * time from GetNextRepeatTime.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;

using log4net;

using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.Services;
using TalbeVia.Offline.Common;
using TalbeVia.Offline.Common.Utils;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;
using System.IO;

namespace TalbeVia.Client.Offline.Sync.Processor
{
    /// <summary>
    /// Works only through the base class members LocalStorage, Policy, Repository and EventSink,
    /// and keeps no state of its own between the request and data steps.
    /// </summary>
    public class DocumentProcessor : AbstractProcessor, IActionProcessor
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="localDataStorage">Ссылка на <see cref="ILocalDataStorage" /> для получания/сохранения документа локально</param>
        /// <param name="policy">Синхронизационная политика <see cref="ISyncPolicy" /></param>
        /// <param name="eventSink">Ссылка на <see cref="IDataLayerEventSink" /></param>
        /// <param name="repository">Ссылка на <see cref="IRepositoryManager" /></param>
        public DocumentProcessor(ILocalDataStorage localDataStorage, ISyncPolicy policy, IDataLayerEventSink eventSink,
            IRepositoryManager repository)
            : base(policy, localDataStorage, eventSink, repository)
        {
        }

        /// <summary>
        /// Формирует запрос на сервер
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public ProcessResult GetRequest(SchedulerItem item)
        {
            // The header is looked up by ObjectID1 alone; a null result means the document no
            // longer exists locally, so no request is built.
            var header = LocalStorage.GetObjectHeader(item.Key.ObjectID1);
            if (header != null)
            {
                // новый запрос к серверу - получить свойства объекта
                var bs = new BinarySerializer();
                // The content is a binary-serialized GetObjectsProcessorData for exactly one ID,
                // asking for the Full group plus the three named member sets that ProcessData
                // later saves as child tables.
                var createRequestData = new CreateRequestData
                                            {
                                                Content =
                                                    bs.Serialize(new GetObjectsProcessorData
                                                                     {
                                                                         ObjectType = header.EntityName,
                                                                         Group = GroupAttributes.Full,
                                                                         Members = new[]
                                                                                       {
                                                                                           "CHAINSHEAFS",
                                                                                           "CHILDDOCUMENTS",
                                                                                           "PARENTDOCUMENTS"
                                                                                       },
                                                                         IDList = new[] { header.Key }
                                                                     }),
                                                SubType = RequestSubType.GetObjects,
                                                Source = RequestSource.Scheduler,
                                                Priority = 1
                                            };
                // Stage 1 here must match the Status check at the top of ProcessData; if it
                // changes, every reply will be rejected there.
                return ProcessResult.Continue(1, new[] { createRequestData });
            }

            // такого РО уже не существует
            log.WarnFormat("Хедер для item равен нуллу, не должно такого быть. item.Key.ObjectID1={0}", item.Key.ObjectID1);

            // Returning Fail with a repeat time leaves the item in the schedule to be tried again
            // later rather than dropping it.
            return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
        }

        /// <summary>
        /// Process d.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="data">The data.</param>
        /// <param name="requestCompleted">if set to <c>true</c> [request completed].</param>
        /// <returns></returns>
        public ProcessResult ProcessData(SchedulerItem item, SyncMethodResult data, bool requestCompleted)
        {
            // ищем данные в результате выполнения процессора
            if (data.Error != null)
            {
                // A server-side error is not inspected further; the item is simply failed and
                // retried.
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }

            try
            {
                // Document sync is a single round trip, so any stage other than 1 is treated as a
                // protocol mismatch.
                if (item.Status != 1)
                {
                    log.WarnFormat("DocumentProcessor.ProcessData. Синхронизация документа должна проходить в один этап. item.Status={0}", item.Status);
                    return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
                }

                // Null and empty reply arrays are handled alike, which protects the index into
                // element 0 below.
                if ((data.ObjectData == null) || (data.ObjectData.Length == 0))
                {
                    log.WarnFormat("DocumentProcessor.ProcessData. данные по документу не пришли. Запрос [{0}]", data.RequestID);
                    return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
                }

                // Only the first returned object is used; any further elements of ObjectData are
                // ignored.
                ObjectData objectData = data.ObjectData[0];
                // Translates the scheduler key into the entity name and compound key used to find
                // tables and save rows.
                var schedKeyInfo = LocalStorage.TranslateSchedulerKey(item.Key);

                // The entity is fetched up front because its AllChilds list drives which child
                // tables are saved later.
                var entity = Repository.GetEntity(schedKeyInfo.EntityName);

                // If the reply has no table named after the entity, control skips to the Fail
                // return after this block.
                if (objectData.Data.Tables.Contains(schedKeyInfo.EntityName))
                {
                    var entityTable = objectData.Data.Tables[schedKeyInfo.EntityName];
                    // The first row must carry the scheduled document's ID. For example, if the
                    // key is 42 and the table is empty or its first row has ID 43, the else branch
                    // deletes document 42 locally and removes the item.
                    if (entityTable.Rows.Count > 0 && CommonUtils.ConvertToLong(entityTable.Rows[0]["ID"]) == CommonUtils.ConvertToLong(schedKeyInfo.Key))
                    {
                        // Debug-only trace for registered documents, logging ID and ContainerID
                        // before the save when both columns exist.
                        if (log.IsDebugEnabled && schedKeyInfo.EntityName.Contains("REGISTEREDDOCUMENT") && entityTable.Columns.Contains("ContainerID") && entityTable.Columns.Contains("ID"))
                        {
                            log.DebugFormat("<DocumentProcessor: сохранение документа: [{0}] ContainerID = [{1}]>", CommonUtils.ConvertToLong(entityTable.Rows[0]["ID"]), CommonUtils.ConvertToLong(entityTable.Rows[0]["ContainerID"]));
                        }

                        // Only row 0 is stored; other rows in the entity table are not written.
                        LocalStorage.SaveObject(schedKeyInfo.Key, schedKeyInfo.EntityName, entityTable.Rows[0]);

                        // Debug-only check that reads the row back from local storage and lists
                        // Full-group attributes that did not arrive in the reply.
                        if (log.IsDebugEnabled && schedKeyInfo.EntityName.Contains("REGISTEREDDOCUMENT"))
                        {
                            var entityTest = Repository.GetEntity(schedKeyInfo.EntityName);
                            var constraintTest = new AttributeConstraint(ConstraintOperations.Equal, entityTest.GetAttribute("ID"), (long)schedKeyInfo.Key, false, false);

                            var dsTest = LocalStorage.GetObjectList(schedKeyInfo.EntityName, new[] { "ID", "ContainerID" }, constraintTest, 0, 1);

                            if (entityTable.Columns.Contains("ContainerID") && entityTable.Columns.Contains("ID"))
                            {
                                log.WarnFormat("<DocumentProcessor>: после сохранения: [{0}] ContainerID = [{1}]", CommonUtils.ConvertToLong(dsTest.Tables[0].Rows[0]["ID"]), CommonUtils.ConvertToLong(dsTest.Tables[0].Rows[0]["ContainerID"]));
                            }

                            var fullAttr = entityTest.GetAllGroupMembers("Full");

                            log.DebugFormat("<DocumentProcessor>: {0}: аттрибуты FULL: {1} пришло аттрибутов {2}", schedKeyInfo.EntityName, fullAttr.Count, entityTable.Columns.Count);
                            log.DebugFormat("<DocumentProcessor>: отсутствуют аттрибуты: {0}", fullAttr.Where(x => !entityTable.Columns.Contains(x.Name)).Select(x => x.Name).ToArray().GetText());
                        }

                        // Marks the local copy as unchanged and stamps the sync time.
                        // GetDocumentSyncLevel reads this same header again further down.
                        var oheaderAttr = new Dictionary<string, string>()
                            {
                                {"LocalStatus", ((int)LocalObjectState.Unchanged).ToString()},
                                {"SyncMode", ((int)ObjectSyncMode.IfReferenced).ToString()},
                                {"LastSyncTime", CommonUtils.DateToString(DateTime.Now)}
                            };
                        // ServerLastUpdateTime is copied into the header only when the server sent
                        // that column.
                        if (entityTable.Columns.Contains("ServerLastUpdateTime"))
                        {
                            oheaderAttr.Add("ServerLastUpdateTime", CommonUtils.DateToString(CommonUtils.ConvertTo<DateTime>(entityTable.Rows[0]["ServerLastUpdateTime"])));
                        }
                        // The compound key is cast to long here, so the header update assumes a
                        // single numeric document key.
                        LocalStorage.UpdateObjectHeader((long)schedKeyInfo.Key, oheaderAttr);
                    }
                    else
                    {
                        // Treats a mismatched or empty entity table as a document that is gone on
                        // the server: the local copy is deleted and the item is removed at once.
                        LocalStorage.DeleteObject(schedKeyInfo.Key, schedKeyInfo.EntityName, false);
                        return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, DateTime.Now);
                    }

                    // The table-name lists are wrapped in delegates and handed to Delayed.ToString
                    // rather than being built inline in the log calls.
                    Delayed.Function entityChilds = () => entity.AllChilds.Select(ch => ch.Name).ToArray().GetText();
                    Delayed.Function entityDataSet =
                        () => objectData.Data.Tables.Cast<DataTable>().Select(tb => tb.TableName).ToArray().GetText();

                    log.DebugFormat("ProcessData Entity.Childs={0}", Delayed.ToString(entityChilds));
                    log.DebugFormat("ProcessData objectData.Data.Tables={0}", Delayed.ToString(entityDataSet));
                    // save all related tables (as in ChainSheafs or ChildDocument member set)
                    foreach (IChild fi in entity.AllChilds)
                    {
                        // Each child that the entity declares is saved only if the reply contains
                        // a table of the same name; missing ones are logged and skipped without
                        // failing the sync.
                        if (objectData.Data.Tables.Contains(fi.Name))
                        {
                            var childTable = objectData.Data.Tables[fi.Name];
                            LocalStorage.SaveNamedList(schedKeyInfo.Key, schedKeyInfo.EntityName, childTable, true);
                        }
                        else
                        {
                            log.Debug(string.Format("Метод SimpleObjectProcessor.ProcessData: в полученных данных не найдена таблица {0}", fi.Name));
                        }
                    }

                    // Raise event to translate sended data to form
                    EventSink.ReceiveData(objectData.ID, objectData.ObjectType, objectData.Data);

                    // The level comes from GetDocumentSyncLevel, which combines the stored header
                    // value with the policy default.
                    DocumentSyncLevel documentSyncLevel = GetDocumentSyncLevel(schedKeyInfo);
                    switch (documentSyncLevel)
                    {
                        // Queues tasks only for the current files listed in the FILES table.
                        case DocumentSyncLevel.LastFileVersion:
                            // добавляем все файлы из таблицы FILES
                            CreateTasksForFiles(objectData.Data, false);
                            break;
                        // Queues tasks for every version listed in the VERSIONS table, old ones
                        // included.
                        case DocumentSyncLevel.AllFileVersion:
                            // добавляем все версии файлов из таблицы VERSIONS
                            CreateTasksForFiles(objectData.Data, true);
                            break;
                        // Properties-only sync queues no file tasks.
                        case DocumentSyncLevel.Properties:
                            break;
                    }

                    // File tasks are already queued at this point. The policy mode now decides
                    // only what happens to this document's own scheduler item.
                    ObjectSyncMode syncMode = Policy.DocumentSyncMode;
                    switch (syncMode)
                    {
                        // Always keeps the item and reschedules it through GetNextTimeComplete.
                        case ObjectSyncMode.Always:
                            return ProcessResult.Complete(PostProcessAction.Complete, GetNextTimeComplete(DateTime.Now));
                        // Once completes the item and drops it from the schedule.
                        case ObjectSyncMode.Once:
                            return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, DateTime.Now);
                        // IfReferenced keeps the item only while something local still references
                        // the document; otherwise it is removed.
                        case ObjectSyncMode.IfReferenced:
                            {
                                BusinessObjectKey key = new BusinessObjectKey(schedKeyInfo.EntityName, schedKeyInfo.Key);
                                if (LocalStorage.IsObjectReferenced(key))
                                {
                                    return ProcessResult.Complete(PostProcessAction.Complete, GetNextTimeComplete(DateTime.Now));
                                }
                                else
                                {
                                    return ProcessResult.Complete(PostProcessAction.CompleteAndRemove, DateTime.Now);
                                }

                            }
                        // Any unrecognised mode is treated as a failure and retried.
                        default:
                            return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
                    }
                }

                // Reached only when the entity's own table was absent from the reply.
                log.Debug(string.Format("Метод DocumentProcessor.ProcessData: в полученных данных не найдена таблица сущности {0}", schedKeyInfo.EntityName));
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }
            catch (Exception ex)
            {
                // Any exception during storing or scheduling is logged and turned into a retryable
                // failure instead of propagating to the scheduler.
                log.Error(ex);
                return ProcessResult.Complete(PostProcessAction.Fail, GetNextRepeatTime(DateTime.Now));
            }
        }

        /// <summary>
        /// Рассчитывает следующее время запуска Item в зависимости от политики, господа.
        /// </summary>
        /// <param name="lastRun">Время последнего запуска</param>
        /// <returns>время следующего забора данных документа</returns>
        private DateTime GetNextTimeComplete(DateTime lastRun)
        {
            // The policy supplies the base time of the next document sync after lastRun.
            DateTime nextRun = Policy.NextDocumentTime(lastRun);
            // The time is passed through SchedulerStorage.Randomize with bounds 0.7 and 1.3,
            // unlike the 0.3 and 1.0 used for new file tasks.
            return SchedulerStorage.Randomize(nextRun, 0.7, 1.3);
        }

        /// <summary>
        /// Определяет уровень синхронизации файлов документа.
        /// </summary>
        /// <param name="keyInfo">Ключ документа, версии которого мы пытаемся определить</param>
        /// <returns></returns>
        private DocumentSyncLevel GetDocumentSyncLevel(ScheduleKeyInfo keyInfo)
        {
            // The compound key is converted to long to fetch the header; the header must exist,
            // because its SyncMode is read without a null check.
            long documentId = CommonUtils.ConvertToLong(keyInfo.Key);
            ObjectHeader header = LocalStorage.GetObjectHeader(documentId);
            // The larger integer wins. For example, a header value of 1 and a policy default of 2
            // give level 2, so the policy sets a minimum that a header can only raise.
            return (DocumentSyncLevel)Math.Max(header.SyncMode, (int)Policy.DefaultDocumentLevel);
        }

        /// <summary>
        /// Извлекаем из переданного набора данных файлы и создаем для них задачи.
        /// </summary>
        /// <param name="dataSetContainTableFiles">Набор данных, содержащий таблицы FILES и VERSIONS</param>
        /// <param name="isAllFileVersion">True - если создавать задачи для всех файлов, в том числе и старых</param>
        /// <returns>Количество созданных для файлов задач</returns>
        private int CreateTasksForFiles(DataSet dataSetContainTableFiles, bool isAllFileVersion)
        {
            int taskCount = 0;
            // The sync level picks the source table: VERSIONS holds all versions, FILES only the
            // current files.
            string fileTableName = isAllFileVersion ? "VERSIONS" : "FILES";
            if (!dataSetContainTableFiles.Tables.Contains(fileTableName))
            {
                log.WarnFormat("DocumentProcessor.CreateTasksForFiles: данные с сервера приложений не содержит таблицу [{0}].", fileTableName);
                return 0;
            }

            DataTable table = dataSetContainTableFiles.Tables[fileTableName];
            // Without an ID column no file key can be formed, so no tasks are created and 0 is
            // returned.
            if (!table.Columns.Contains("ID"))
            {
                log.WarnFormat("DocumentProcessor.CreateTasksForFiles: В полученной таблице [{0}] отсутсвует колонка [ID]", fileTableName);
                return 0;
            }

            foreach (DataRow row in table.Rows)
            {
                // Each row ID becomes a DOCUMENTFILE scheduler key, so file tasks are scheduled
                // apart from the document item.
                ScheduleKey key = LocalStorage.TranslateKey(new ScheduleKeyInfo { Key = new CompoundKey(row["ID"]), EntityName = "DOCUMENTFILE" });
                SchedulerItem item = LocalStorage.GetItem(key);

                // An existing task for the same file is left untouched, so a repeated document
                // sync neither duplicates nor reschedules it; only newly added tasks are counted.
                if (item == null)
                {
                    DateTime nextRepeatTime = Policy.NextRepeatTime(DateTime.Now);
                    // The repeat time from the policy is randomized with bounds 0.3 and 1.0 before
                    // the File task is stored.
                    DateTime randomizedNextRepeatTime = SchedulerStorage.Randomize(nextRepeatTime, 0.3, 1.0);
                    LocalStorage.SetItem(key, SyncActions.File, randomizedNextRepeatTime, SetItemOptions.Default);
                    taskCount++;
                }
            }

            // ProcessData ignores this count; it is used only as the method's return value.
            return taskCount;
        }

        /// <summary>
        /// One logger is shared by all instances and named after the declaring type,
        /// DocumentProcessor.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
