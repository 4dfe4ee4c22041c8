/*
 * Tracks one background batch from pending through running to finished. A worker calls Start to
 * claim the batch, then Complete with the jobs that failed; Cancel may arrive from any thread.
 * Whichever of Start or Cancel first flips _isPending wins: Cancel before Start cancels the task
 * outright, while Cancel after Start only signals Token for the running work to observe.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	internal class BatchResult : IBatchResult
	{
		private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

		private int _batchNumber;
		private Batch _source;
		private IBusinessLayerContext _context;
		/// <summary>
		/// Finishes only once, either with the failed-job list from Complete or as cancelled from
		/// Cancel; later TrySet calls return false and change nothing.
		/// </summary>
		private TaskCompletionSource<IList<Job>> _task = new TaskCompletionSource<IList<Job>>().IgnoreExceptions();
		private CancellationTokenSource _cancellation = new CancellationTokenSource();
		private int _isPending = 1;

		private static int _batchCounter = 0;

		public BatchResult(Batch source, IBusinessLayerContext context)
		{
			_source = source;
			_context = context;

			// The counter is static, so numbers are unique across all batches in the process,
			// starting at 1.
			_batchNumber = Interlocked.Increment(ref _batchCounter);
		}

		public int BatchNumber
		{
			get
			{
				return _batchNumber;
			}
		}

		public Batch Source
		{
			get 
			{
				return _source;
			}
		}


		public bool IsCompleted
		{
			get 
			{
				return _task.Task.IsCompleted;
			}
		}

		public bool IsPending
		{
			get
			{
				return _isPending != 0;
			}
		}

		public void Cancel()
		{
			log.InfoFormat("Cancel. Запрос на отмену задачи #{0}.", BatchNumber);

			if (_cancellation.IsCancellationRequested)
				return;

			// Succeeds only if Start has not yet claimed the batch, so an unstarted batch is
			// cancelled at once.
			if (TakeInWork())
			{
				if (_task.TrySetCanceled())
				{
					log.InfoFormat("Cancel. Задача #{0} отменена не начавшись.", BatchNumber);
				}
			}
			
			_cancellation.Cancel();
		}

		public bool SubscribeOnComplete(EventHandler subscriber)
		{
			if (IsCompleted)
			{
				log.DebugFormat("SubscribeOnComplete. Задача #{0} уже завершена.", BatchNumber);
				return false;
			}
			else
			{
				log.DebugFormat("SubscribeOnComplete. Подписка на заврешение задачи #{0}.", BatchNumber);
				// The continuation runs however the task ends, cancellation included; a caller
				// that gets false must handle the completed batch itself.
				_task.Task.ContinueWith(t => PostComplete(subscriber))
					.IgnoreExceptions();
				return true;
			}
		}
		
		public IList<Job> FailedJobs
		{
			get
			{
				// Null both when cancelled and when not yet finished, so null does not mean there
				// were no failures.
				if (_task.Task.Status == TaskStatus.RanToCompletion) return _task.Task.Result;
				else return null;
			}
		}

		public bool Start()
		{
			if (!TakeInWork())
			{
				log.InfoFormat("Start. Задание #{0} уже было отменено к этому моменту.", BatchNumber);
				return false;
			}
			if (IsCompleted)
			{
				log.InfoFormat("Start. Задание #{0} уже было завершено к этому моменту.", BatchNumber);
				return false;
			}
			log.InfoFormat("Start. Задание #{0}.", BatchNumber);
			return true;
		}


		public void Complete(IList<Job> failedJobs)
		{
			if (_task.TrySetResult(failedJobs))
			{
				log.InfoFormat("Complete. Задача #{0}", BatchNumber);
			}
			else
			{
				log.InfoFormat("Complete. Задача #{0} уже была завершена", BatchNumber);
			}
		}


		public CancellationToken Token
		{
			get { return _cancellation.Token; }
		}

		private void PostComplete(EventHandler subscriber)
		{
			if(subscriber == null) return;
			// Handlers run on the context's SynchronizationContext, not on the thread that
			// completed the task.
			_context.SynchronizationContext.Post(InvokeComplete, subscriber);
		}	
			
		private void InvokeComplete(object state)
		{
			log.DebugFormat("InvokeComplete. Задача #{0}.", BatchNumber);
            var handler = state.Cast<EventHandler>();
			handler.Invoke(this, EventArgs.Empty);
		}	


		private bool TakeInWork()
		{
			return Interlocked.CompareExchange(ref _isPending, 0, 1) == 1;
		}
	}

}
