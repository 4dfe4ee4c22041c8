/*
 * Periodically asks the INSTRUCTION entity's GetOrphanInstructions method for instruction IDs in a
 * time window, then calls UpdateInstructionLinks once for each returned ID. Start creates one
 * instance whose _lastTime carries the end of the last completed window from run to run. Each run
 * therefore covers from _lastTime minus the overlap up to now. Each ID is processed under a lock
 * on that ID and inside its own transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalbeVia.CommonTypes.Exceptions;
using log4net;
using TalbeVia.Server.Constants;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces.Locks;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Processing.Tasks
{
    /// <summary>
    /// Периодически подсчитывает ссылки на поручения.
    /// По умолчанию период 15 минут, overlap 1 минута.
    /// Период указывается в HH:mm:ss
    /// </summary>
    public sealed class UpdateInstructionLinksTask
    {
        private static readonly TimeSpan MINIMAL_TIMEOUT = TimeSpan.FromMinutes(1);
        private static readonly TimeSpan DEFAULT_TIMEOUT = TimeSpan.FromMinutes(15);

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// This value is computed when the instance is created, so the first run looks back by the
        /// configured rollback (five days by default) plus the overlap.
        /// </summary>
        private DateTime _lastTime = DateTime.Now.Subtract(AppSettingsHelper.GetAppSettingsTimeSpan("UpdateInstructionLinksInitialRollback", TimeSpan.FromDays(5)));
        private readonly TimeSpan _overlap = AppSettingsHelper.GetAppSettingsTimeSpan("UpdateInstructionLinksOverlap", MINIMAL_TIMEOUT);

        public static IPeriodicTimerTask Start(IDataManagerEx dataManager)
        {
            TimeSpan timeout = AppSettingsHelper.GetAppSettingsTimeSpan("UpdateInstructionLinksPeriod", DEFAULT_TIMEOUT);
            // Zero or negative disables the task and returns null. A positive period under one
            // minute, such as 00:00:20, is raised to one minute.
            if (timeout <= TimeSpan.Zero)
            {
                return null;
            }
            if (timeout < MINIMAL_TIMEOUT)
            {
                timeout = MINIMAL_TIMEOUT;
            }
            log.InfoFormat("Период задания: {0} с", timeout);

            UpdateInstructionLinksTask task = new UpdateInstructionLinksTask();

            IPeriodicTimerTask timerTask = TimerUtils.StartPeriodicTask(timeout, task.Execute, dataManager);

            return timerTask;
        }

        /// <summary>
        /// When the entity or either method is missing, this throws before _lastTime is changed, so
        /// the next run retries the same window.
        /// </summary>
        private void Execute(IDataManagerEx dataManager)
        {
            IServerRepository repo = dataManager.RepositoryManager.CurrentRepository;

            string entityName = "INSTRUCTION";
            var entity = repo.GetEntity(entityName);
            if (entity == null)
            {
                throw new ProcessingException(log, "Не найдена сущность `{0}`", "INSTRUCTION");
            }

            var methodName = "GetOrphanInstructions";
            var method = entity.GetMethod(methodName);
            if (method == null)
            {
                throw new ProcessingException(log, "У сущности `{0}` не найден метод `{1}`", entity, methodName);
            }

            // With the default one-minute overlap, if the previous window ended at 10:15, this run
            // starts at 10:14. Records near the boundary are therefore seen twice rather than
            // missed.
            var startTime = _lastTime - _overlap;
            var endTime = DateTime.Now;

            var query =
                new CallQuery(method,
                    new Dictionary<string, object> { { "StartTime", startTime }, { "EndTime", endTime } });
            var ids = SimpleDataLoader.CallListMethod(dataManager, query);

            if (ids.Count == 0)
            {
                _lastTime = endTime;
                return;
            }

            methodName = "UpdateInstructionLinks";
            method = entity.GetMethod(methodName);
            if (method == null)
            {
                throw new ProcessingException(log, "У сущности `{0}` не найден метод `{1}`", entity, methodName);
            }

            query =
                new CallQuery(method,
                    new Dictionary<string, object>());
            
            ILockServiceClient client = dataManager.LockService;
            int count = 0;

            // Duplicate IDs are processed once. The single CallQuery is reused, and only its
            // InstructionID argument is replaced for each ID.
            foreach (var id in ids.Distinct())
            {
                query.Arguments["InstructionID"] = id;
                
                // The transaction is disposed before the lock is released, and commit happens only
                // if CallMethod returns. An exception ends the run without advancing _lastTime, so
                // the whole window is repeated on the next run.
                using (client.Lock(id))
                using (var transaction = dataManager.CreateTransaction())
                {
                    SimpleDataLoader.CallMethod(dataManager, query);
                    dataManager.CommitTransaction(transaction);
                }

                count++;
            }
            log.InfoFormat("Обработано {0} поручений", count);
            _lastTime = endTime;
        }
    }
}
