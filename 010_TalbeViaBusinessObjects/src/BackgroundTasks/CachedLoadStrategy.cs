/*
 * Builds processor sequences for cached background loading through iterators, so each step after a
 * yield runs only when the caller asks for the next processor. Counts and exports read after a
 * yield therefore reflect what the earlier processor's factory has gathered by then. The initial
 * load runs Init, then optional Failed, Pending and delayed Refresh passes, and finally imports
 * job info. Refresh and batch runs follow the same pattern with their own data sources and
 * profiles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    internal class CachedLoadStrategy : StrategyBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public CachedLoadStrategy(Interfaces.IBusinessLayerContext businessContext)
            : base(businessContext)
        { }

        /// <summary>
        /// Load passes use the fast profile, while refresh passes use the medium one.
        /// </summary>
        private ProcessorProfile LoadProfile
        {
            get
            {
                return ProcessorProfile.FastProfile;
            }
        }

        private ProcessorProfile RefreshProfile
        {
            get
            {
                return ProcessorProfile.MediumProfile;
            }
        }

        protected override IEnumerable<IProcessor> CreateInitialProcessors()
        {
            var ds = new DefaultDataSource(Vocabularies, BusinessContext);
            // Shared by the Init and Pending passes, so its AllJobs at the end covers the jobs
            // from both.
            var fileCacheFactory = new FileCacheFactory(BusinessContext, ds, false, BackgroundConfiguration.JobTimeout);
            yield return new Processor("Init", ds.Jobs, fileCacheFactory, LoadProfile);
            log.InfoFormat("CreateInitialProcessors. {0} jobs after 1st pass", fileCacheFactory.AllJobs.Count);

            var failedJobsResult = fileCacheFactory.ExportFailedJobs();
            if (failedJobsResult.Count > 0)
            {
                log.InfoFormat("CreateInitialProcessors. {0} failed jobs to be repeated", failedJobsResult.Count);
                // The retry gets its own factory, so the jobs it handles are not part of the
                // AllJobs set imported at the end.
                var fileCacheFactory2 = new FileCacheFactory(BusinessContext, ds, false, BackgroundConfiguration.JobTimeout);
                yield return new Processor("Failed", failedJobsResult, fileCacheFactory2, LoadProfile);
            }

            var pendingJobs = ds.ExportPendingJobs();
            if (pendingJobs.Count > 0)
            {
                log.InfoFormat("CreateInitialProcessors. {0} pending jobs to be processed", pendingJobs.Count);
                yield return new Processor("Pending", pendingJobs, fileCacheFactory, LoadProfile);
            }

            // Duplicates are removed so a job loaded from file more than once is refreshed only
            // once.
            var jobs = fileCacheFactory.ExportJobsLoadedFromFile().Distinct().ToList();
            if (BackgroundConfiguration.RefreshCacheOnStart && jobs.Count > 0)
            {
                // A negative configured delay is clamped, so -5 seconds becomes zero.
                var delay = TimeUtils.Max(BackgroundConfiguration.RefreshCacheOnStartDelay, TimeSpan.Zero);
                log.InfoFormat("CreateInitialProcessors. {0} jobs to refresh. Delay {1}.", jobs.Count, delay);
                // Refresh factories take no data source and pass true instead of false.
                var fileCacheFactoryRefresh = new FileCacheFactory(BusinessContext, null, true, BackgroundConfiguration.JobTimeout);
                yield return new Processor("Refresh", jobs, fileCacheFactoryRefresh, RefreshProfile.Delayed(delay));
            }

            // Reached only if the caller enumerates every processor; stopping early skips the
            // import.
            ImportJobsInfo(fileCacheFactory.AllJobs);
        }

        protected override IEnumerable<IProcessor> CreateRefreshProcessors()
        {
            // Despite its name, this holds the job collection from GetAllJobs, not a factory.
            var fileCacheFactory = GetAllJobs();
            log.DebugFormat("CreateRefreshProcessors. {0} jobs to be proccessed", fileCacheFactory.Count);
            var refreshFactory = new FileCacheFactory(BusinessContext, null, true, BackgroundConfiguration.JobTimeout);
            yield return new Processor("Refresh", fileCacheFactory, refreshFactory, RefreshProfile);

            var failedJobs = refreshFactory.ExportFailedJobs();
            if (failedJobs.Count > 0)
            {
                log.InfoFormat("CreateRefreshProcessors. {0} failed jobs to be repeated", failedJobs.Count);
                // Unlike the initial load, the retry reuses the same refresh factory.
                yield return new Processor("Failed", failedJobs, refreshFactory, RefreshProfile);
            }
        }

        protected override IEnumerable<IProcessor> CreateBatchProcessors(Batch batch, IList<Job> failedJobsResult)
        {
            return GetBatchProcessors(batch, failedJobsResult, BusinessContext);
        }

        /// <summary>
        /// failedJobsResult acts as an output list and is filled only after the last yield, once
        /// the caller finishes enumerating.
        /// </summary>
        private static IEnumerable<IProcessor> GetBatchProcessors(Batch batch, IList<Job> failedJobsResult, Interfaces.IBusinessLayerContext businessContext)
        {
            var ds = new BatchDataSource(batch, businessContext);
            var fileCacheFactory = new FileCacheFactory(businessContext, ds, true, BackgroundConfiguration.JobTimeout);
            // Batch intensity picks the processing profile used for both batch passes.
            var profile = ProcessorProfile.GetBatchLoadProfile(batch.Intensity);
            yield return new Processor("Batch", ds.Jobs, fileCacheFactory, profile);
            log.InfoFormat("CreateBatchProcessors. {0} jobs after 1st pass", fileCacheFactory.AllJobs.Count);

            var pendingJobs = ds.ExportPendingJobs();
            if (pendingJobs.Count > 0)
            {
                log.InfoFormat("CreateBatchProcessors. {0} pending jobs to be processed", pendingJobs.Count);
                yield return new Processor("Pending", pendingJobs, fileCacheFactory, profile);
            }
            foreach (var job in fileCacheFactory.ExportFailedJobs())
            {
                failedJobsResult.Add(job);
            }
        }
    }
}
