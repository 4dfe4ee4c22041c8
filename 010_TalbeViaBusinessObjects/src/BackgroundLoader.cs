/*
 * Runs a below-normal-priority background thread that waits up to 30 seconds for the business
 * context to reach the Regular stage, performs one initial load through the chosen strategy, then
 * refreshes on a fixed interval until stopped. Batches submitted through StartBatch are queued
 * under a lock and run on thread-pool tasks, each finished task scheduling another pass over the
 * queue. A manual-reset gate event is closed while batches are queued or running and is handed to
 * the strategy's load and refresh calls. Tracers are told when each load, refresh or batch starts
 * and ends, using a shared counter for ids.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.BusinessObjects.BackgroundTasks;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.BusinessObjects
{
	internal class BackgroundLoader : IBackgroundLoader
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Set only by Dispose; the load loop uses it both as its sleep timer and its exit signal,
		/// and it is also handed to every strategy call.
		/// </summary>
		private readonly ManualResetEvent _stopEvent = new ManualResetEvent(false);
		/// <summary>
		/// Starts signaled, is reset when a batch enters an empty queue, and is set again only when
		/// a pass starts nothing and no batch is running.
		/// </summary>
		private readonly ManualResetEvent _gateEvent = new ManualResetEvent(true);

		private Thread _background;
		/// <summary>
		/// Holds the DefaultTracer added by the constructor, followed by any tracers passed to
		/// AttachTracer; every status event goes to each of them in order.
		/// </summary>
		private readonly List<IBackgroundLoadTracer> _tracers = new List<IBackgroundLoadTracer>();
		private readonly IBackgroundStrategy _strategy;
		private TimeSpan _refreshTime;
		private IBusinessLayerContext _businessContext;
		private LoadStrategies _strategyType;

		/// <summary>
		/// Forwards status events to the application services provider, turning the strategy into
		/// an icon key and a localized description through the outer static helpers.
		/// </summary>
		private class DefaultTracer : IBackgroundLoadTracer
		{
			private IAppServicesProvider _appServicesProvider;

			public DefaultTracer(IAppServicesProvider appServicesProvider)
			{
				_appServicesProvider = appServicesProvider;
			}

			public void FireSetStatus(long stateId, LoadStrategies strategy)
			{
				_appServicesProvider.SetBackgoundLoadingStatus(
					stateId,
					GetIcon(strategy),
					GetDescription(strategy));
			}

			public void FireRemoveStatus(long stateId)
			{
				_appServicesProvider.RemoveBackgoundLoadingStatus(stateId);
			}
		}

		/// <summary>
		/// Reads the "BackgroundLoadType" setting (default Medium) once to build the strategy and
		/// once more to record its type.
		/// </summary>
		public BackgroundLoader(IBusinessLayerContext businessContext) : this(GetLoadStrategy(businessContext, GetStrategyType()), GetStrategyType(), BackgroundConfiguration.RefreshTime, businessContext)
		{ }

		internal BackgroundLoader(IBackgroundStrategy strategy, LoadStrategies strategyType, TimeSpan refreshTime, IBusinessLayerContext businessContext)
		{
			// A configured interval below MinRefreshTime is raised to MinRefreshTime.
			_refreshTime = TimeUtils.Max(refreshTime, BackgroundConfiguration.MinRefreshTime);
			_strategyType = strategyType;
			_strategy = strategy;
			_businessContext = businessContext;
			_tracers.Add(new DefaultTracer(_businessContext.AppServicesProvider));

			ThreadStart load = Load;

			// The thread starts inside the constructor, so every field Load reads is assigned
			// before this point; as a background thread it does not keep the process alive.
			_background = new Thread(load);
			_background.IsBackground = true;
			_background.Start();
		}

		/// <summary>
		/// Guards _batchQueue and _runningBatches, which StartBatch and concurrent ProcessBatches
		/// passes both change.
		/// </summary>
		private readonly object _stateLock = new object();
		private readonly Queue<BatchResult> _batchQueue = new Queue<BatchResult>();
		private int _runningBatches = 0;
		private int _disposed = 0;

		public void Dispose()
		{
			log.Info("Disposing...");

			// Only the first caller moves _disposed from 0 to 1; later calls log and return.
			if (Interlocked.CompareExchange(ref _disposed, 1, 0) != 0)
			{
				log.Info("Dispose. Twice.");
				return;
			}

			if (_background != null)
			{
				_stopEvent.Set();
				// The strategy is cancelled before the join so that a strategy call in progress
				// can return within the 10-second wait.
				_strategy.Cancel();

				if (!_background.Join(TimeSpan.FromSeconds(10)))
				{
					log.WarnFormat("BackgroundLoader. Failed to join background thread.");
				}

				_background = null;

				_strategy.Dispose();
			}

			_stopEvent.Dispose();
			_gateEvent.Dispose();

			log.Info("Disposed");
		}

		public bool IsDisposed
		{
			get { return _disposed != 0; }
		}

		public void AttachTracer(IBackgroundLoadTracer tracer)
		{
			if (tracer != null)
				_tracers.Add(tracer);
		}

		public IBatchResult StartBatch(Batch batch)
		{
			var batchResult = new BatchResult(batch, _businessContext);

			lock (_stateLock)
			{
				_batchQueue.Enqueue(batchResult);

				// Only the step from empty to one item schedules a pass. For example, if A is
				// enqueued (count 1, gate reset, pass scheduled) and B follows before that pass
				// runs, B sees count 2 and relies on the pending pass, which drains both.
				if (_batchQueue.Count == 1)
				{
					_gateEvent.Reset();

					Task.Factory.StartNew(ProcessBatches, null, CancellationToken.None).IgnoreExceptions();
				}
			}

			return batchResult;
		}

		/// <summary>
		/// State is null when StartBatch schedules the pass, and is the finished batch task when it
		/// runs as a continuation; only the continuation case decrements _runningBatches.
		/// </summary>
		private void ProcessBatches(object state)
		{
			var stateTask = state as Task;

			if (stateTask != null && stateTask.IsFaulted)
			{
				// Access to exception to prevent "Unobserved exception" message
				var ignore = stateTask.Exception.GetHashCode();
			}

			lock (_stateLock)
			{
				if (stateTask != null)
					_runningBatches--;

				// After disposal, queued batches are cancelled and the gate is left closed.
				if (IsDisposed)
				{
					log.Info("ProcessBatches. Dispose detected. Cancel all and exit");

					while(_batchQueue.Count > 0)
					{
						var batch = _batchQueue.Dequeue();

						batch.Cancel();
					}

					return;
				}

				var hasBatches = false;

				// Drains the whole queue and starts every startable batch at once. Each one
				// schedules another pass when it finishes, so the gate reopens only when a pass
				// finds nothing to start and no batch is running.
				while (_batchQueue.Count > 0)
				{
					var batchResult = _batchQueue.Dequeue();

					// A batch whose Start returns false is dropped from the queue without running.
					if (!batchResult.Start())
						continue;

					hasBatches = true;
					_runningBatches++;

					log.InfoFormat("ProcessBatches. Start batch #{0}", batchResult.BatchNumber);

					var task = Task.Factory.StartNew(ProcessSingleBatch, batchResult, CancellationToken.None).IgnoreExceptions();

					task.ContinueWith(ProcessBatches, CancellationToken.None).IgnoreExceptions();
				}

				// With two batches running, the first to finish leaves the count at 1 and the gate
				// closed; the second brings it to 0, and its pass opens the gate.
				if (!hasBatches && _runningBatches == 0)
				{
					log.Info("ProcessBatches. Queue is empty. Resume.");
					_gateEvent.Set();
				}
			}
		}

		/// <summary>
		/// Every path calls Complete exactly once: with null after disposal, with the strategy's
		/// result, or with the batch's full job list when the strategy throws.
		/// </summary>
		private void ProcessSingleBatch(object state)
		{
			var batchResult = state.Cast<BatchResult>();

			if (IsDisposed)
			{
				batchResult.Complete(null);
				return;
			}

			// The counter is static, so ids stay unique across instances and each Set/Remove pair
			// matches.
			var statusId = Interlocked.Increment(ref _statusCounter);

			try
			{
				// Batches always report the Medium status, whatever strategy type is configured.
				FireSetStatus(statusId, LoadStrategies.Medium);

				batchResult.Complete(_strategy.ProcessBatch(batchResult.Source, _stopEvent, batchResult.Token));
			}
			catch(Exception ex)
			{
				log.WarnFormat("ProcessSingleBatch. Failed batch #{0}: {1}", batchResult.BatchNumber, ex);

				batchResult.Complete(batchResult.Source.Jobs.ToList());
			}
			finally
			{
				FireRemoveStatus(statusId);
			}
		}

		private static long _statusCounter;

		private void Load()
		{
			Thread.CurrentThread.Priority = ThreadPriority.BelowNormal;

			try
			{
				log.Info("Load. Starting...");

				// Polls the stage once a second for at most 30 seconds, then loads anyway; a stop
				// signal during this wait exits before any load.
				var exitTime = DateTime.UtcNow.AddSeconds(30);

				while (_businessContext.ExecutionStage != ExecutionStage.Regular && DateTime.UtcNow < exitTime)
				{
					if (_stopEvent.WaitOne(TimeSpan.FromSeconds(1)))
					{
						log.Info("Load. Stop signal received. Exit");
						return;
					}
				}

				var sw = Stopwatch.StartNew();

				log.InfoFormat("Load. Start strategy {0}. Refresh time: {1}",
					Delayed.ToString(() => _strategy.GetType().Name),
					_refreshTime
					);

				SafeInitLoad();

				sw.Stop();

				log.InfoFormat("Load. Complete in {0}", sw.Elapsed);

				// WaitOne returns true only when the stop event is set, which ends the loop; a
				// timeout triggers another refresh.
				while (!_stopEvent.WaitOne(_refreshTime))
				{
					sw = Stopwatch.StartNew();

					log.InfoFormat("Refresh. Use strategy {0}", Delayed.ToString(() => _strategy.GetType().Name));
					
					SafeRefresh();

					sw.Stop();

					log.InfoFormat("Refresh. Complete in {0}", sw.Elapsed);
				}
			}
			catch (Exception ex)
			{
				// Any exception escaping the waits or logging ends the thread after being logged,
				// so no further refreshes happen.
				log.Warn("Load. Unhandled.", ex);
			}

			log.Info("Load. Exited");
		}

		private void SafeRefresh()
		{
			var statusId = Interlocked.Increment(ref _statusCounter);

			try
			{
				// Refreshes report the None status; the initial load reports the configured type.
				FireSetStatus(statusId, LoadStrategies.None);

				_strategy.Refresh(_stopEvent, _gateEvent);
			}
			catch (Exception ex)
			{
				log.Warn("Refresh", ex);
			}
			finally
			{
				FireRemoveStatus(statusId);
			}
		}

		private void SafeInitLoad()
		{
			var statusId = Interlocked.Increment(ref _statusCounter);

			try
			{
				FireSetStatus(statusId, _strategyType);

				_strategy.InitialLoad(_stopEvent, _gateEvent);
			}
			catch (Exception ex)
			{
				log.Warn("InitLoad", ex);
			}
			finally
			{
				FireRemoveStatus(statusId);
			}
		}

		/// <summary>
		/// Values not matched fall back to SoftLoadStrategy, the same as Medium.
		/// </summary>
		internal static IBackgroundStrategy GetLoadStrategy(IBusinessLayerContext businessContext, LoadStrategies strategyType)
		{
			switch (strategyType)
			{
				case LoadStrategies.Medium:
					return new SoftLoadStrategy(businessContext);
				case LoadStrategies.Fast:
					return new HardLoadStrategy(businessContext);
				case LoadStrategies.Cached:
					return new CachedLoadStrategy(businessContext);
				case LoadStrategies.None:
					return new NoLoadStrategy(businessContext);
				default:
					return new SoftLoadStrategy(businessContext);
			}
		}

		internal static LoadStrategies GetStrategyType()
		{
			return global::TalbeVia.Common.Interfaces.CommonTypes.Utils.AppSettingsHelper.GetAppSettingsEnum("BackgroundLoadType", LoadStrategies.Medium);
		}

		private void FireRemoveStatus(long stateId)
		{
			for (var i = 0; i < _tracers.Count; i++)
			{
				_tracers[i].FireRemoveStatus(stateId);
			}
		}

		private void FireSetStatus(long stateId, LoadStrategies strategy)
		{
			for (var i = 0; i < _tracers.Count; i++)
			{
				_tracers[i].FireSetStatus(stateId, strategy);
			}
		}

		/// <summary>
		/// Picks a resource key per type, looks up its text with the enum name as fallback, and
		/// inserts it into the localized format string.
		/// </summary>
		private static string GetDescription(LoadStrategies type)
		{
			var typeKey = "statusDescBkgLoadRegular";

			switch (type)
			{
				case LoadStrategies.Medium:
					typeKey = "statusDescBkgLoadMeduim";
					break;
				case LoadStrategies.Fast:
					typeKey = "statusDescBkgLoadFast";
					break;
				case LoadStrategies.None:
					typeKey = "statusDescBkgLoadRegular";
					break;
				case LoadStrategies.Cached:
					typeKey = "statusDescBkgLoadFastest";
					break;
			}

			var typeDesc = GuiBase.TalbeViaResourceManager.Instance.GetString("MessagesGroup", typeKey, type.ToString());
			var formatted = GuiBase.TalbeViaResourceManager.Instance.GetString("MessagesGroup", "statusDescBkgLoadFormat", "Background loading in on. Mode is {0}");

			return string.Format(formatted, typeDesc);
		}

		/// <summary>
		/// Returns an icon key, defaulting to the regular icon for unmatched values.
		/// </summary>
		private static string GetIcon(LoadStrategies type)
		{
			string icon = "statusBackgroundRegular";

			switch (type)
			{
				case LoadStrategies.Medium:
					icon = "statusBackgroundMedium";
					break;
				case LoadStrategies.Fast:
					icon = "statusBackgroundFast";
					break;
				case LoadStrategies.None:
					icon = "statusBackgroundRegular";
					break;
				case LoadStrategies.Cached:
					icon = "statusBackgroundFastest";
					break;
			}

			return icon;
		}
	}
}
