/*
 * Base for strategies that load lists into memory in passes. Subclasses supply only the load and
 * refresh profiles. Each Create method is an iterator that yields one Processor at a time. The
 * code after each yield reads that processor's results: all jobs, failed jobs and pending jobs. It
 * therefore relies on the caller running each processor before requesting the next. Initial load
 * runs the default source, retries failures, then handles pending jobs and imports every job's
 * info. Refresh re-runs all known jobs and retries failures once. Batch loading hands its failed
 * jobs back through the caller's list.
 */
using System.Collections.Generic;
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Кэширование данных в памяти на основе списков
    /// </summary>
    internal abstract class MemoryLoadStrategy : StrategyBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        protected abstract ProcessorProfile LoadProfile { get; }
        protected abstract ProcessorProfile RefreshProfile { get; }

        public MemoryLoadStrategy(Interfaces.IBusinessLayerContext businessContext)
            : base(businessContext)
        {
        }

        protected override IEnumerable<IProcessor> CreateInitialProcessors()
        {
            DefaultDataSource dataSource = new DefaultDataSource(Vocabularies, BusinessContext);

            // The third argument is false here but true for refresh and batch factories.
            MemoryStoreFactory storeFactory = new MemoryStoreFactory(BusinessContext, dataSource, false, BackgroundConfiguration.JobTimeout);
            Processor processor = new Processor("Init", dataSource.Jobs, storeFactory, LoadProfile);
            yield return processor;

            log.DebugFormat("CreateInitialProcessors. {0} jobs after 1st pass", storeFactory.AllJobs.Count);

            IList<Job> failedList = storeFactory.ExportFailedJobs();
            if (failedList.Count > 0)
            {
                log.InfoFormat("CreateInitialProcessors. {0} failed jobs to be repeated", failedList.Count);
                // Retries of failed jobs get their own factory, while pending jobs reuse
                // storeFactory.
                MemoryStoreFactory failedStoreFactory = new MemoryStoreFactory(BusinessContext, dataSource, false, BackgroundConfiguration.JobTimeout);
                processor = new Processor("Failed", failedList, failedStoreFactory, LoadProfile);
                yield return processor;
            }

            IList<Job> pendingList = dataSource.ExportPendingJobs();
            if (pendingList.Count > 0)
            {
                log.InfoFormat("CreateInitialProcessors. {0} pending jobs to be processed", pendingList.Count);
                processor = new Processor("Pending", pendingList, storeFactory, LoadProfile);
                yield return processor;
            }

            // This runs only if enumeration reaches the end. If the caller stops early, no job
            // info is imported.
            ImportJobsInfo(storeFactory.AllJobs);
        }

        protected override IEnumerable<IProcessor> CreateRefreshProcessors()
        {
            // These jobs come from the base class's record of jobs, such as those imported after
            // the initial load.
            IList<Job> listsToBeRefreshed = GetAllJobs();
            log.DebugFormat("CreateRefreshProcessors. {0} jobs to be proccessed", listsToBeRefreshed.Count);

            // 1st pass
            MemoryStoreFactory storeFactory = new MemoryStoreFactory(BusinessContext, null, true, BackgroundConfiguration.JobTimeout);
            Processor processor = new Processor("Refresh", listsToBeRefreshed, storeFactory, RefreshProfile);
            yield return processor;

            // 2nd pass
            IList<Job> repeatList = storeFactory.ExportFailedJobs();
            if (repeatList.Count > 0)
            {
                log.InfoFormat("CreateRefreshProcessors. {0} failed jobs to be repeated", repeatList.Count);

                // Unlike the initial load, the retry reuses the same factory. Failures of this
                // second attempt are not exported or retried here.
                processor = new Processor("Failed", repeatList, storeFactory, RefreshProfile);
                yield return processor;
            }
        }

        protected sealed override IEnumerable<IProcessor> CreateBatchProcessors(Batch batch, IList<Job> failedJobsResult)
        {
            // Sealed, so subclasses cannot change how batches load.
            return GetBatchProcessors(batch, failedJobsResult, BusinessContext);
        }

        /// <summary>
        /// Загрузка данных пакета в память
        /// </summary>
        private static IEnumerable<IProcessor> GetBatchProcessors(Batch batch, IList<Job> failedJobsResult, Interfaces.IBusinessLayerContext businessContext)
        {
            // 1st pass
            BatchDataSource dataSource = new BatchDataSource(batch, businessContext);
            MemoryStoreFactory storeFactory = new MemoryStoreFactory(businessContext, dataSource, true, BackgroundConfiguration.JobTimeout);
            // The profile depends on the batch's intensity, not on LoadProfile or RefreshProfile.
            ProcessorProfile profile = ProcessorProfile.GetBatchLoadProfile(batch.Intensity);
            Processor processor = new Processor("Batch", dataSource.Jobs, storeFactory, profile);
            yield return processor;

            log.DebugFormat("GetBatchProcessors. {0} jobs after 1st pass", storeFactory.AllJobs.Count);

            // 2nd pass
            IList<Job> pendingJobs = dataSource.ExportPendingJobs();
            if (pendingJobs.Count > 0)
            {
                log.InfoFormat("GetBatchProcessors. {0} pending jobs to be processed", pendingJobs.Count);
                processor = new Processor("Pending", pendingJobs, storeFactory, profile);
                yield return processor;
            }

            // store failed jobs 
            IList<Job> failedJobs = storeFactory.ExportFailedJobs();
            // Failures from both passes are appended to the caller's list. This happens only once
            // enumeration gets past the last yield.
            foreach (Job job in failedJobs)
            {
                failedJobsResult.Add(job);
            }
        }
    }
}
