/*
 * Base for background strategies: subclasses supply processor sequences for initial load, refresh
 * and batch work, and this class runs each sequence in order. A run stops before the next
 * processor once the stop event is signaled. A strategy-wide token source, set by Cancel, is
 * linked into a fresh source for each initial load or refresh. ImportJobsInfo stores a job
 * snapshot that GetAllJobs later rebuilds on the data source's synchronization context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TalbeVia.BusinessObjects.Interfaces;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	public abstract class StrategyBase : IBackgroundStrategy, IDisposable
	{
		private static readonly log4net.ILog log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private IBusinessLayerContext _businessContext;
		private IVocabularyListEx _vocabularies;
		private readonly CancellationTokenSource _cancelToken = new CancellationTokenSource();
		/// <summary>
		/// Created signaled and never reset in this class, so batch processors given it never wait
		/// on a gate.
		/// </summary>
		static readonly ManualResetEvent _alwaysSetGate = new ManualResetEvent(true);

		public StrategyBase(IBusinessLayerContext businessContext)
		{
			_businessContext = businessContext;
			// Cast once at construction and reused by subclasses through Vocabularies.
			_vocabularies = CommonUtils.Cast<IVocabularyListEx>(businessContext.ObjectManager.Vocabularies);
		}

		protected IBusinessLayerContext BusinessContext
		{
			get { return _businessContext; }
		}

		protected IVocabularyListEx Vocabularies
		{
			get { return _vocabularies; }
		}

		public void InitialLoad(WaitHandle stopEvent, WaitHandle gateEvent)
		{
			// A null sequence means nothing to run, and the method returns before any token source
			// or registration exists.
			var initialProcessors = CreateInitialProcessors();
			if (initialProcessors == null)
				return;

			var cancel = new CancellationTokenSource();
			// Forwards Cancel on the strategy token into this run's source; the finally block
			// disposes the registration so it is detached after the run.
			var reg = _cancelToken.Token.Register(cancel.Cancel);
			try
			{
				if (_cancelToken.IsCancellationRequested)
					return;

				foreach (var processor in initialProcessors)
				{
					// WaitOne(0) polls without blocking and is checked only between processors, so
					// a running processor is not interrupted by this loop.
					if (stopEvent.WaitOne(0)) break;
					processor.Execute(stopEvent, gateEvent, cancel.Token);
				}

				if (_cancelToken.IsCancellationRequested)
					return;
			}
			finally
			{
				reg.Dispose();
			}
		}

		protected abstract IEnumerable<IProcessor> CreateInitialProcessors();

		public void Refresh(WaitHandle stopEvent, WaitHandle gateEvent)
		{
			var refreshProcessors = CreateRefreshProcessors();
			if (refreshProcessors == null)
				return;

			var cancel = new CancellationTokenSource();
			var reg = _cancelToken.Token.Register(cancel.Cancel);
			try
			{
				if (_cancelToken.IsCancellationRequested)
					return;

				foreach (var processor in refreshProcessors)
				{
					if (stopEvent.WaitOne(0)) break;
					processor.Execute(stopEvent, gateEvent, cancel.Token);
				}
			}
			finally
			{
				reg.Dispose();
			}
		}

		protected abstract IEnumerable<IProcessor> CreateRefreshProcessors();

		public virtual void Cancel()
		{
			_cancelToken.Cancel();
		}

		/// <summary>
		/// Failed jobs are collected in the list handed to CreateBatchProcessors, and it is
		/// returned read-only on every exit, possibly empty.
		/// </summary>
		public IList<Job> ProcessBatch(Batch batch, WaitHandle stopEvent, CancellationToken cancelToken)
		{
			List<Job> failedResult = new List<Job>();
			var processors = CreateBatchProcessors(batch, failedResult);
			if (processors == null)
				return failedResult.AsReadOnly();

			var cancel = new CancellationTokenSource();
			var reg = cancelToken.Register(cancel.Cancel);
			try
			{
				if (cancelToken.IsCancellationRequested)
					return failedResult.AsReadOnly();

				foreach (var processor in processors)
				{
					if (stopEvent.WaitOne(0)) break;
					// Batch processors receive the caller's token directly and the always-signaled
					// gate, not the gate used by initial load and refresh.
					processor.Execute(stopEvent, _alwaysSetGate, cancelToken);
				}
			}
			finally
			{
				reg.Dispose();
			}

			return failedResult.AsReadOnly();
		}

		protected abstract IEnumerable<IProcessor> CreateBatchProcessors(Batch batch, IList<Job> failedJobsResult);

		/// <summary>
		/// Null until ImportJobsInfo runs; each import replaces the previous snapshot.
		/// </summary>
		IList<JobInfo> allJobs;

		protected void ImportJobsInfo(IEnumerable<Job> jobs)
		{
			allJobs = jobs.Select(j => new JobInfo(j)).ToList();
			log.InfoFormat("ImportJobsInfo. {0} jobs stored to refresh", allJobs.Count);
		}

		protected IList<Job> GetAllJobs()
		{
			// Before any import, callers get an empty array.
			if (allJobs == null) return new Job[] {};

			List<Job> result = new List<Job>(allJobs.Count);
			// Send runs FillJobs synchronously on the data source context, filling result through
			// the state argument.
			BusinessContext.DataSource.SyncronizationContext.Send(FillJobs, result);
			return result.ToList();
		}

		private void FillJobs(object state)
		{
			var list = CommonUtils.Cast<IList<Job>>(state);
			// Up to three attempts; each clears the list first, so a failed partial fill is
			// discarded. After three failures, the list keeps whatever the last attempt added.
			for (int i = 0; i < 3; i++)
			{
				try
				{
					list.Clear();
					// Jobs that GetJob resolves to null are dropped.
					list.AddAll(allJobs.Select(j => j.GetJob(BusinessContext.ObjectManager)).Where(j => j != null));
					return;
				}
				catch (Exception ex)
				{
					log.Warn("FillJobs", ex);
				}
			}
		}

		public void Dispose()
		{
			// Subclass cleanup runs first, then the strategy token source is disposed.
			this.Dispose(true);
			_cancelToken.Dispose();
		}
		
		protected virtual void Dispose(bool disposing)
		{
		}
	}
}
