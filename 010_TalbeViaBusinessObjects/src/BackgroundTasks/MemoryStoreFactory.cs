/*
 * Makes background jobs load in-memory lists: JobUtils.ForceList is used when the factory was
 * built with forceLoad, otherwise JobUtils.EnsureList. Every job gets the same business context
 * and timeout.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    public class MemoryStoreFactory : JobFactoryBase
    {
        private readonly bool _forceLoad;
        private readonly IBusinessLayerContext _context;
        private readonly TimeSpan _timeout;

        public MemoryStoreFactory(IBusinessLayerContext context, IJobCompleteCallback callback, bool forceLoad, TimeSpan jobTimeout) : base(callback)
        {
            _timeout = jobTimeout;
            _forceLoad = forceLoad;
            _context = context;
        }

        /// <summary>
        /// The task completes when the list is in the job's mode.
        /// </summary>
        protected override Task<JobResult> CreateTask(Job job, CancellationToken cancellationToken)
        {
            return _forceLoad ? JobUtils.ForceList(_context, job, _timeout, cancellationToken) : JobUtils.EnsureList(_context, job, _timeout, cancellationToken);
        }
    }
}
