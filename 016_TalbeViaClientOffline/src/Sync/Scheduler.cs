/*
 * Keeps a persistent table of sync jobs in local storage and drives them from a timer. Start first
 * runs Validate, which seeds jobs for the repository, the current user, each used vocabulary and
 * the mail folders according to the sync policy, and then starts a periodic task that calls Run.
 * Under a static lock, Run turns each due job into a request through the processor chosen by the
 * job's action, schedules jobs for objects flagged for reload, and then asks Synchronizer to send
 * the requests. OnRequestCompleted gives each returned scheduler result to the same kind of
 * processor and moves the job on to continue, complete, fail or be removed. Run does nothing until
 * Synchronizer is assigned, and StartDispose stops the timer and makes the job loops exit early.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Offline.Common;
using TalbeVia.Client.Offline.Data;
using TalbeVia.Client.Offline.Sync.Processor;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Offline.Common;
using TalbeVia.Repository;

namespace TalbeVia.Client.Offline.Sync
{
    public class Scheduler : IScheduler, IDisposableEx, IDisposable
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        protected IPeriodicTimerTask _periodicTask;
        protected ILocalDataStorage _localDataStorage;
        protected ISyncPolicy _policy;
        protected IRepositoryManager _repository;
        protected IDataLayerEventSink _eventSink;
        /// <summary>
        /// Static, so it is shared by every Scheduler instance: two schedulers in one process never
        /// execute Run at the same time.
        /// </summary>
        private static Object runObjectLock = new Object();

        #region private fields
        /// <summary>
        /// Comes from the "StartPeriod" app setting and defaults to 600 seconds; Start passes it to
        /// the periodic task that drives Run.
        /// </summary>
        private readonly TimeSpan _startPeriod = AppSettingsHelper.GetAppSettingsTimeSpan("StartPeriod", TimeSpan.FromSeconds(600));

        //список справочников которые загружаем перед запуском приложения (перед запуском SyncWorkFlow)
        private List<string> _firstLoadingVocabularies = new List<string>() {"OPERTYPES", "INSTRUCTIONTYPES", "VOCABULARYTREE", "JOURNALS", "ARCHIVEJOURNALS", "CONSOLIDATEDJOURNALS",
            "DOCUMENTFOLDERS", "ARCHIVEDOCUMENTSEARCHFOLDERS", "RIGHTS", "CARDS", "FLEXIBLECARDS", "FILESTATUSES", "DEPARTMENTS", "INSTRUCTIONFOLDERS", "DOCUMENTSEARCHFOLDERS"};

        #endregion

        #region construction
        /// <summary>
        /// Only stores the dependencies and creates the disposing event unsignalled; nothing is
        /// scheduled until Start, and Run stays idle until Synchronizer is assigned.
        /// </summary>
        public Scheduler(ILocalDataStorage dataStorage, ISyncPolicy syncPolicy, IDataLayerEventSink eventSink, IRepositoryManager repository)
        {
            _localDataStorage = dataStorage;
            _policy = syncPolicy;
            _repository = repository;
            _eventSink = eventSink;
            _disposing = false;
            _disposingEvent = new ManualResetEvent(false);
        }
        #endregion

        #region IScheduler Members

        public void Start()
        {
            log.Info("Start");

            // Validate runs before the timer is created, so the seeded jobs already exist when Run
            // first looks for due items.
            Validate();

            // The handle is kept so that StartDispose can dispose the periodic task; Run is the
            // callback, and it gets both a 5-second span and _startPeriod.
            _periodicTask = TimerUtils.StartPeriodicTask( TimeSpan.FromSeconds(5), _startPeriod, Run);

            log.Info("Start, return");
        }

        #endregion

        #region инициализация ядра
        public virtual void Validate()
        {
            // All seeding happens inside one storage transaction scope; scope.Complete is reached
            // only if every Validate step returns without throwing.
            using (ITransactionScope scope = _localDataStorage.OpenTransactionScope())
            {
                ValidateRepository(_policy.SyncRepository);

                ValidateCurrentUser();

                ValidateVocabulary(_policy.SyncVocabulary);

                ValidateMailFolder("INBOX", _policy.SyncInboxMailFolder);
                ValidateMailFolder("SENTITEMS", _policy.SyncSentItemsMailFolder);
                ValidateMailFolder("DRAFTS", _policy.SyncDraftMailFolder);
                // UNDERCONTROL and EXECUTIONCONTROL share the SyncOtherMailFolder flag, and the
                // four archive folders below share SyncArchiveMailFolder.
                ValidateMailFolder("UNDERCONTROL", _policy.SyncOtherMailFolder);
                ValidateMailFolder("EXECUTIONCONTROL", _policy.SyncOtherMailFolder);
                ValidateMailFolder("EXECUTIONCONTROLARCHIVE", _policy.SyncArchiveMailFolder);
                ValidateMailFolder("INBOXARCHIVE", _policy.SyncArchiveMailFolder);
                ValidateMailFolder("SENTITEMSARCHIVE", _policy.SyncArchiveMailFolder);
                ValidateMailFolder("CONTROLDISABLED", _policy.SyncArchiveMailFolder);

                scope.Complete();
            }
        }

        /// <summary>
        /// Keeps the single repository job in line with the policy flag. When syncing, an existing
        /// job keeps its schedule and only a missing one is created. When not syncing, the job is
        /// removed.
        /// </summary>
        protected void ValidateRepository(bool sync)
        {
            ScheduleKey repositoryKey = SchedulerStorage.GetRepositoryKey();
            if (sync)
            {
                //начинаем синхронизировать репозиторий
                SchedulerItem repositoryItem = _localDataStorage.GetItem(repositoryKey);
                if (repositoryItem == null)
                {
                    // Lands between 30% and 100% of the way from now to the policy's next
                    // repository time; if that time is 10 hours away, the first run falls 3 to 10
                    // hours from now.
                    DateTime nextRunTime = SchedulerStorage.Randomize(_policy.NextRepositoryTime(DateTime.Now), 0.3, 1);
                    _localDataStorage.SetItem(repositoryKey, SyncActions.Repository, nextRunTime, SetItemOptions.Default);
                }
            }
            else
            {
                _localDataStorage.RemoveItem(repositoryKey);
            }
        }

        /// <summary>
        /// Ensures the current-user job exists whatever the policy says, because no flag is checked
        /// here. The Online sync mode is set only when the job is created, so an existing job and
        /// its mode are left alone.
        /// </summary>
        protected void ValidateCurrentUser()
        {
            ScheduleKey currentUserKey = _localDataStorage.TranslateKey(new ScheduleKeyInfo
            {
                EntityName = "CURRENTUSER",
                Key = new CompoundKey(new long[4])
            });

            var currentUserItem = _localDataStorage.GetItem(currentUserKey);
            if (currentUserItem == null)
            {
                DateTime nextRunTime = SchedulerStorage.Randomize(_policy.FirstVocabularyTime(), 0.3, 1);
                _localDataStorage.SetItem(currentUserKey, SyncActions.CurrentUser, nextRunTime, SetItemOptions.Default);
                _localDataStorage.SetEntitySyncMode("CURRENTUSER", string.Empty, (int)SyncMode.Online);
            }
        }

        protected virtual void ValidateVocabulary(bool sync)
        {
            // Each child of the VOCABULARIESLIST entity that is not in the "Unused" group gets its
            // own job, keyed by the child's name as the attribute.
            var entity = _repository.GetEntity("VOCABULARIESLIST");
            foreach (var child in entity.Childs)
                if (!child.IsMemberOfGroup("Unused"))
                {
                    ScheduleKey vocKey = _localDataStorage.TranslateKey(new ScheduleKeyInfo
                    {
                        EntityName = "VOCABULARIESLIST",
                        AttributeName = child.Name,
                        Key = new CompoundKey(new long[4])
                    });
                    if (sync)
                    {
                        //начинаем синхронизировать справочник
                        SchedulerItem vocItem = _localDataStorage.GetItem(vocKey);
                        // Only a newly created job gets a staggered first run and the Online sync
                        // mode; an existing job keeps its schedule.
                        if (vocItem == null)
                        {
                            //определим для первоначального запуска границы (что бы можно было 'расставить по порядку' первоначальную загрузку справочников
                            Tuple<double, double> firstRunBounds = GetBoundsForFirstRun(child.Name, _firstLoadingVocabularies);
                            DateTime nextRunTime = SchedulerStorage.Randomize(_policy.FirstVocabularyTime(), firstRunBounds.Item1, firstRunBounds.Item2);
                            log.InfoFormat("sync voc {0}.{1}, nextRun {2:o}", entity, child, nextRunTime);
                            _localDataStorage.SetItem(vocKey, SyncActions.Vocabulary, nextRunTime, SetItemOptions.Default);
                            _localDataStorage.SetEntitySyncMode("VOCABULARIESLIST", child.Name, (int)SyncMode.Online);
                        }
                    }
                    else
                    {
                        _localDataStorage.RemoveItem(vocKey);
                    }
                }
        }

        /// <summary>
        /// For each JOURNAL, DOCUMENTPROJECTFOLDER or INSTRUCTIONFOLDER object, creates a job with
        /// the matching action if none exists. It ignores any other object type and a null array,
        /// and never changes existing jobs. Journals are keyed with the DOCUMENTS attribute, and
        /// folders with a null attribute.
        /// </summary>
        protected virtual void ValidateFolders(ObjectData[] objectData)
        {
            if (objectData != null)
            {
                foreach (ObjectData data in objectData)
                {
                    if (data.ObjectType == "JOURNAL")
                    {
                        //журналы
                        ScheduleKey journalKey = _localDataStorage.TranslateKey(new ScheduleKeyInfo
                        {
                            EntityName = data.ObjectType,
                            AttributeName = "DOCUMENTS",
                            Key = data.ID
                        });
                        SchedulerItem journalItem = _localDataStorage.GetItem(journalKey);
                        if (journalItem == null)
                        {
                            // Journals and both folder kinds all start between 30% and 100% of the
                            // way to the policy's next folder time.
                            DateTime nextRunTime = SchedulerStorage.Randomize(_policy.NextFolderTime(DateTime.Now), 0.3, 1);
                            _localDataStorage.SetItem(journalKey, SyncActions.Journal, nextRunTime, SetItemOptions.Default);
                        }
                    }
                    else if (data.ObjectType == "DOCUMENTPROJECTFOLDER")
                    {
                        //папки документов
                        ScheduleKey folderKey = _localDataStorage.TranslateKey(new ScheduleKeyInfo
                        {
                            EntityName = data.ObjectType,
                            AttributeName = null,
                            Key = data.ID
                        });
                        SchedulerItem folderItem = _localDataStorage.GetItem(folderKey);
                        if (folderItem == null)
                        {
                            DateTime nextRunTime = SchedulerStorage.Randomize(_policy.NextFolderTime(DateTime.Now), 0.3, 1);
                            _localDataStorage.SetItem(folderKey, SyncActions.DocumentFolder, nextRunTime, SetItemOptions.Default);
                        }
                    }
                    else if (data.ObjectType == "INSTRUCTIONFOLDER")
                    {
                        //папки поручений
                        ScheduleKey folderKey = _localDataStorage.TranslateKey(new ScheduleKeyInfo
                        {
                            EntityName = data.ObjectType,
                            AttributeName = null,
                            Key = data.ID
                        });
                        SchedulerItem folderItem = _localDataStorage.GetItem(folderKey);
                        if (folderItem == null)
                        {
                            DateTime nextRunTime = SchedulerStorage.Randomize(_policy.NextFolderTime(DateTime.Now), 0.3, 1);
                            _localDataStorage.SetItem(folderKey, SyncActions.InstructionFolder, nextRunTime, SetItemOptions.Default);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// When the flag is set, this marks the folder Online and creates a job under CURRENTUSER
        /// with the folder name as its attribute. When the flag is clear, nothing is removed, so a
        /// job created earlier stays scheduled.
        /// </summary>
        protected void ValidateMailFolder(string folderName, bool syncMailFolder)
        {
            if (syncMailFolder)
            {
                _localDataStorage.SetEntitySyncMode("CURRENTUSER", folderName, (int)SyncMode.Online);
                ScheduleKey monitorKey = _localDataStorage.TranslateKey(new ScheduleKeyInfo
                {
                    EntityName = "CURRENTUSER",
                    AttributeName = folderName,
                    Key = new CompoundKey(new long[4])
                });
                var vocItem = _localDataStorage.GetItem(monitorKey);
                if (vocItem == null)
                {
                    DateTime nextRunTime = SchedulerStorage.Randomize(_policy.NextFolderTime(DateTime.Now), 0.3, 1);
                    // Mail-folder jobs use the InstructionFolder action, so GetActionProcessor
                    // serves them with InstructionFolderProcessor.
                    _localDataStorage.SetItem(monitorKey, SyncActions.InstructionFolder, nextRunTime, SetItemOptions.Default);
                }
            }
        }
        #endregion

        private void Run()
        {
            // Без локка даже unit test'ы с паузами не проходят.
            log.Info("Run, lock");
            lock (runObjectLock)
            {
                // With no synchronizer nothing is touched, and due jobs stay due for a later tick.
                if (Synchronizer == null)
                    return;

                bool hasRequests = false;
                if (RunItems())
                    hasRequests = true;

                // Runs whether or not any job was due; reload jobs it creates here are turned into
                // requests only on a later tick, because RunItems has already finished.
                CheckObjectsToReload();

                // ProcessRequests is called only when RunItems returned true. If disposing stopped
                // RunItems midway, requests it already stored are not announced here.
                if (hasRequests)
                    //пошлем синхронизатору сигнал, что бы он забрал все обновленные запросы
                    Synchronizer.ProcessRequests();
            }
            log.Info("Run, return");
        }

        /// <summary>
        /// Returns true only when at least one job was due and the loop finished without disposing.
        /// For each due job, the processor for its action builds a request, and RunItem stores the
        /// job's next state and request data. An exception from GetActionProcessor or GetRequest
        /// leaves Run before CheckObjectsToReload and ProcessRequests.
        /// </summary>
        private bool RunItems()
        {
            log.Debug("RunItems");
            SchedulerItem[] itemsToRun = _localDataStorage.GetItemsToRun(DateTime.Now);
            if ((itemsToRun == null) || (itemsToRun.Length == 0))
                return false;
            log.InfoFormat("RunItems, {0} items to run", itemsToRun.Length);
            foreach (SchedulerItem schedulerItem in itemsToRun)
            {
                if (_disposing)
                    return false;
                var processor = GetActionProcessor(schedulerItem.Action);
                ProcessResult res = processor.GetRequest(schedulerItem);
                _localDataStorage.RunItem(schedulerItem.Key, res.NextState, res.RequestData);
            }
            log.Debug("RunItems, return");
            return true;
        }

        /// <summary>
        /// For each object flagged for reload, this ensures a job will fetch it and stamps its
        /// header with NeedReload and the server update time. A missing job is created with an
        /// action chosen by entity name. A completed job is pulled earlier if needed. A job that
        /// exists but is not completed is left alone, and its header is not updated.
        /// </summary>
        private void CheckObjectsToReload()
        {
            ObjectHeader[] objectsToReload = _localDataStorage.GetObjectsToReload();
            if ((objectsToReload == null) || (objectsToReload.Length == 0))
                return;

            foreach (ObjectHeader toReload in objectsToReload)
            {
                if (_disposing)
                    break;
                var keyInfo = new ScheduleKeyInfo
                {
                    EntityName = toReload.EntityName,
                    AttributeName = null,
                    Key = toReload.Key
                };
                // The key has a null attribute, so it matches the object-level job and not an
                // attribute job such as a journal's DOCUMENTS.
                ScheduleKey itemKey = _localDataStorage.TranslateKey(keyInfo);
                SchedulerItem item = _localDataStorage.GetItem(itemKey);

                BusinessObjectKey businessObjectKey = new BusinessObjectKey(toReload.EntityName, toReload.Key);
                Dictionary<string, string> headerProperties = new Dictionary<string, string>();
                headerProperties.Add("EntityName", toReload.EntityName);
                headerProperties.Add("ServerLastUpdateTime", toReload.ServerLastUpdateTime.ToString());
                headerProperties.Add("LocalStatus", ((int)LocalObjectState.NeedReload).ToString());

                if (item != null)
                {
                    //объект загружается
                    if (item.Status == (int)SchedulerItemStatus.Completed)
                    {
                        //загрузка была выполнена
                        DateTime nextTime = _policy.NextReloadTime(item.LastRun.Value);
                        // If the job is already due no later than the reload time, only the header
                        // is changed; otherwise it is rescheduled earlier.
                        if (item.NextRun <= nextTime)
                        {
                            //объект можно загрузить по законному расписанию
                            _localDataStorage.UpdateHeader(businessObjectKey, headerProperties);
                        }
                        else
                        {
                            //расписание приготовило что-то :)
                            DateTime nextRun = SchedulerStorage.Randomize(nextTime, 0.01, 1);
                            _localDataStorage.CompleteItem(itemKey, nextRun, item.LastRun.Value, true);
                            _localDataStorage.UpdateHeader(businessObjectKey, headerProperties);
                        }
                    }
                }
                else
                {
                    //объект для загрузки не планируется, сделаем пинок
                    DateTime nextRunTime = _policy.NextReloadTime(DateTime.Now);
                    SyncActions action = SyncActions.SimpleObject;

                    // INSTRUCTION and DOCUMENT get their own processors, and every other entity is
                    // reloaded as a SimpleObject.
                    switch (toReload.EntityName)
                    {
                        case "INSTRUCTION":
                            action = SyncActions.Instruction;
                            break;
                        case "DOCUMENT":
                            action = SyncActions.Document;
                            break;
                        default:
                            action = SyncActions.SimpleObject;
                            break;
                    }
                    DateTime nextRun = SchedulerStorage.Randomize(nextRunTime, 0.01, 1);
                    _localDataStorage.SetItem(itemKey, action, nextRun, SetItemOptions.Default);
                    _localDataStorage.UpdateHeader(businessObjectKey, headerProperties);
                }
            }
        }

        public void OnRequestCompleted(object sender, SyncMethodResult dataResult)
        {
            // Results from sources other than the scheduler belong to other consumers and are
            // ignored.
            if (dataResult.Source != RequestSource.Scheduler)
                return;
            log.DebugFormat("OnRequestCompleted dataResult={0}", dataResult);
            SchedulerItem schedulerItem = _localDataStorage.GetItemByRequestID(dataResult.RequestID);
            // A request whose job has been removed or is unknown is logged and dropped without
            // other changes.
            if (schedulerItem == null)
            {
                log.WarnFormat("OnRequestCompleted. item для Request={0} равен null", dataResult);
                return;
            }

            log.DebugFormat("OnRequestCompleted item={0}", schedulerItem);
            log.InfoFormat("OnRequestCompleted: request {0}, action {1}", dataResult.RequestID, schedulerItem.Action);
            IActionProcessor actionProcessor = GetActionProcessor(schedulerItem.Action);

            ProcessResult result;
            try
            {
                var sw = Stopwatch.StartNew();
                log.InfoFormat("обработка пришедших данных {0} процессором {1}", schedulerItem, actionProcessor.GetType().Name);
                if (dataResult.Error != null)
                {
                    log.Warn(dataResult.Error);
                }
                // The processor's storage writes run in their own transaction; the job update
                // below happens after the scope has been completed.
                using (ITransactionScope scope = _localDataStorage.OpenTransactionScope())
                {
                    result = actionProcessor.ProcessData(schedulerItem, dataResult, dataResult.RequestCompleted);
                    scope.Complete();
                }
                sw.Stop();
                // Integer division reports whole seconds: 12 500 ms is logged as a 12s warning,
                // and 1 500 ms as a 1s info.
                if (sw.ElapsedMilliseconds > 1000)
                {
                    if (sw.ElapsedMilliseconds > 10000)
                        log.WarnFormat("very long actionProcessor.ProcessData: {0}s; {1}", sw.ElapsedMilliseconds / 1000, actionProcessor.GetType().Name);
                    else
                        log.InfoFormat("long actionProcessor.ProcessData: {0}s", sw.ElapsedMilliseconds / 1000);
                }
                // A null result leaves the job exactly as it is.
                if (result == null)
                {
                    log.InfoFormat("OnRequestCompleted {0}.ProcessData вернул null", actionProcessor.GetType().Name);
                    return;
                }
                log.DebugFormat("OnRequestCompleted result.Action={0} request={1}", result.Action, dataResult.Request);

                // Complete and Fail read result.NextRun.Value, so for those actions the processor
                // must return a NextRun. The ...IfLast variants act only when this request is the
                // job's last one, so a job with several outstanding requests is settled once.
                // Continue stores a follow-up request for the same job. Any other action value
                // changes nothing.
                switch (result.Action)
                {
                    case PostProcessAction.Continue:
                        _localDataStorage.RunItem(schedulerItem.Key, result.NextState, result.RequestData);
                        break;
                    case PostProcessAction.Complete:
                        _localDataStorage.CompleteItem(schedulerItem.Key, result.NextRun.Value, schedulerItem.LastRun.Value, true);
                        break;
                    case PostProcessAction.CompleteAndRemove:
                        _localDataStorage.RemoveItem(schedulerItem.Key);
                        break;
                    case PostProcessAction.Fail:
                        _localDataStorage.CompleteItem(schedulerItem.Key, result.NextRun.Value, schedulerItem.LastRun.Value, false);
                        break;
                    case PostProcessAction.CompleteIfLast:
                        if (_localDataStorage.IsLastRequest(schedulerItem.Key, dataResult.RequestID))
                            _localDataStorage.CompleteItem(schedulerItem.Key, result.NextRun.Value, schedulerItem.LastRun.Value, true);
                        break;
                    case PostProcessAction.RemoveIfLast:
                        if (_localDataStorage.IsLastRequest(schedulerItem.Key, dataResult.RequestID))
                            _localDataStorage.RemoveItem(schedulerItem.Key);
                        break;
                    case PostProcessAction.FailIfLast:
                        if (_localDataStorage.IsLastRequest(schedulerItem.Key, dataResult.RequestID))
                            _localDataStorage.CompleteItem(schedulerItem.Key, result.NextRun.Value, schedulerItem.LastRun.Value, false);
                        break;
                }
            }
            catch (Exception ex)
            {
                //если произошла ошибка - корректируем состояние задания и переносим его обработку на завтра (на всякий случай, что бы не свалиться, неважно куда.)
                log.ErrorFormat("OnRequestCompleted. key:{0} action:{1} ошибка {2}", schedulerItem.Key, schedulerItem.Action, ex);
                // Any exception, including one from the job update above, reschedules the job by
                // the repeat policy. With a repeat time 60 minutes ahead, Randomize with 0.7 to
                // 1.3 gives 42 to 78 minutes from now. dataResult.RequestCompleted is passed as
                // the success flag.
                DateTime nextRun = _policy.NextRepeatTime(schedulerItem.LastRun.Value);
                nextRun = SchedulerStorage.Randomize(nextRun, 0.7, 1.3);
                _localDataStorage.CompleteItem(schedulerItem.Key, nextRun, schedulerItem.LastRun.Value, dataResult.RequestCompleted);
            }
            log.Debug("OnRequestCompleted выход.");
        }

        /// <summary>
        /// Builds a new processor for every call, each with the same four dependencies. An
        /// unhandled action throws LoggedException. Being virtual, a derived scheduler can supply
        /// other processors.
        /// </summary>
        protected virtual IActionProcessor GetActionProcessor(SyncActions action)
        {
            IActionProcessor actionProcessor = null;
            switch (action)
            {
                case SyncActions.Document:
                    actionProcessor = new DocumentProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.File:
                    actionProcessor = new FileProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.Instruction:
                    actionProcessor = new InstructionProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.Vocabulary:
                    actionProcessor = new VocabularyProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.Repository:
                    actionProcessor = new RepositoryProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.InstructionFolder:
                    actionProcessor = new InstructionFolderProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.DocumentFolder:
                    actionProcessor = new DocumentFolderProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.Journal:
                    actionProcessor = new JournalProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.SimpleObject:
                    actionProcessor = new SimpleObjectProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                case SyncActions.CurrentUser:
                    actionProcessor = new CurrentUserProcessor(_localDataStorage, _policy, _eventSink, _repository);
                    break;
                default:
                    throw new LoggedException(string.Format("Процессор не определен для Action = {0}", action), log);
            }
            return actionProcessor;
        }

        /// <summary>
        /// Must be assigned before Run does any work; Run reads it under runObjectLock, but the
        /// setter takes no lock.
        /// </summary>
        public ISynchronizer Synchronizer { get; set; }

        //определим границы для первоначального запуска. childName - имя справочника, priorityList - список приоритетных
        //для первоначальной загрузки справочников. minTime - граница между справочниками не из списка и приоритетными
        //возвращает границы в долях от всего времени запуска
        private Tuple<double, double> GetBoundsForFirstRun(string childName, List<string> priorityList)
        {
            // Vocabularies not in the priority list get the 0.3 to 0.35 band, so they start before
            // every listed one.
            double minTime = 0.35;
            if (priorityList.Contains(childName))
            {
                // The 0.65 of the span above minTime is split into equal slots; with the 15 listed
                // names each slot is about 0.0433 wide.
                double regionWidth = (1 - minTime) / priorityList.Count;
                // Later list entries get lower slots. Index 14 gets about 0.354 to 0.389, and
                // index 0 gets about 0.961 to 0.996. Trimming a tenth of a slot from each side
                // keeps neighbouring slots from touching.
                double min = minTime + (priorityList.Count - 1 - priorityList.IndexOf(childName)) * regionWidth + regionWidth / 10;
                double max = minTime + (priorityList.Count - 1 - priorityList.IndexOf(childName)) * regionWidth + 9 * regionWidth / 10;
                return new Tuple<double, double>(min, max);
            }
            return new Tuple<double, double>(0.3, minTime);
        }

        #region IDisposable Members
        /// <summary>
        /// A second Dispose is a no-op; StartDispose called directly has no such guard.
        /// </summary>
        public void Dispose()
        {
            if (_disposing)
                return;
            StartDispose();
        }

        #endregion

        #region IDisposableEx Members
        /// <summary>
        /// Sets the flag that the job loops check, signals DisposingHandle and disposes the timer.
        /// It does not take runObjectLock, so a Run already in progress stops only at its next
        /// _disposing check.
        /// </summary>
        public void StartDispose()
        {
            _disposing = true;
            _disposingEvent.Set();
            if (_periodicTask != null)
                _periodicTask.Dispose();
        }

        /// <summary>
        /// The setter can clear the flag again, but it neither resets the event nor restarts the
        /// disposed timer.
        /// </summary>
        public bool IsDisposing
        {
            get
            {
                return _disposing;
            }
            set
            {
                _disposing = value;
            }
        }

        /// <summary>
        /// Volatile so that the timer thread sees a flag set from another thread without taking a
        /// lock.
        /// </summary>
        private volatile bool _disposing;
        /// <summary>
        /// Once signalled by StartDispose it stays set; none of this code resets it.
        /// </summary>
        private ManualResetEvent _disposingEvent;

        public WaitHandle DisposingHandle
        {
            get
            {
                return _disposingEvent;
            }
        }
        #endregion
    }
}
