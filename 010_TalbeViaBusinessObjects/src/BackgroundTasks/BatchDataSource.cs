/*
 * Supplies jobs from one batch: the batch's jobs are the starting set, and after each list result
 * the job's own child lists are queued, plus, when the batch allows it, any default child lists
 * the job does not already hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    public class BatchDataSource : DataSourceBase
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        private readonly DataSourceConfig _config;
        private Batch _batch;

        public BatchDataSource(Batch batch, Interfaces.IBusinessLayerContext businessContext)
            : base(businessContext)
        {
            _batch = batch;
            _config = new DataSourceConfig(
                businessContext.ObjectManager.Vocabularies.UID,
                businessContext.ObjectManager.CurrentUser.UID,
                businessContext.RepositoryManager.CurrentRepository);
        }

        protected override IEnumerable<Job> GetInitialJobs()
        {
            return _batch.Jobs;
        }

        protected override void PostProcessList(JobResult result)
        {
            var job = result.Job;
            if (job.ChildLists.Count > 0)
                AddSubLists(job, job.ChildLists);

            // Default children are considered only when the batch enables them; a null default
            // list ends processing here too.
            if (!_batch.ProcessDefaultChildren) return;

            var defaultChildList = CheckDefaultChildList(job, _config);
            if (defaultChildList == null) return;
            // The filter stops a default child that is also an explicit child from being queued
            // twice.
            AddSubLists(job, defaultChildList.Where(n => !job.ChildLists.Contains(n)));
        }
    }
}
