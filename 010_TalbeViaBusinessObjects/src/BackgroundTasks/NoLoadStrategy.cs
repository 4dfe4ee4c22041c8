/*
 * A background strategy that loads nothing by itself: dispose, initial load, refresh and cancel do
 * nothing, and batches are passed to a SoftLoadStrategy built on the same business context.
 */
using System;
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Base;
using System.Threading;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    public sealed class NoLoadStrategy : IBackgroundStrategy
    {
        private IBusinessLayerContext _businessContext;

        public NoLoadStrategy(IBusinessLayerContext businessContext)
        {
            _businessContext = businessContext;
        }

        void IDisposable.Dispose()
        {
        }

        void IBackgroundStrategy.InitialLoad(WaitHandle stopEvent, WaitHandle gateEvent)
        {
        }

        public void Refresh(WaitHandle stopEvent, WaitHandle gateEvent)
        {
        }

        void IBackgroundStrategy.Cancel()
        {
        }

        /// <summary>
        /// A new SoftLoadStrategy is created for every batch, so no state is kept between calls;
        /// the jobs it returns are returned unchanged.
        /// </summary>
        public IList<Job> ProcessBatch(Batch batch, WaitHandle stopEvent, CancellationToken cancelToken)
        {
            MemoryLoadStrategy strategy = new SoftLoadStrategy(_businessContext);
            return strategy.ProcessBatch(batch, stopEvent, cancelToken);
        }
    }
}
