/*
 * Produces a job sequence in which child-list jobs, queued while earlier results are
 * post-processed, come out before the next initial job. When a job completes without error, the
 * derived PostProcessList runs on the business context's synchronization context. It may call
 * AddSubLists to queue one job per supplier table and child-list name. Jobs or ExportPendingJobs
 * then drain that queue under a lock.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using ServerTypes = TalbeVia.CommonTypes.ServerTypes;
using log4net;
using System.Reflection;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
	public abstract class DataSourceBase: IJobCompleteCallback
	{
		IBusinessLayerContext _businessContext;
		protected IBusinessLayerContext BusinessContext { get { return _businessContext; } }

		public DataSourceBase(IBusinessLayerContext businessContext)
		{
			_businessContext = businessContext;
		}

		private readonly List<Job> subLists = new List<Job>();

		public Task OnJobComplete(JobResult result)
		{
			log.DebugFormat("OnJobComplete. Enter {0}", result);

			// Failed results skip post-processing, so they queue no child jobs.
			if (result.Error != null)
				return CompletedTask.Default;

			var tsc = new TaskCompletionSource<int>().IgnoreExceptions();
			_businessContext.SynchronizationContext.Post(x => _PostProcessList(result, tsc), null);
			return tsc.Task;
		}

		private void _PostProcessList(JobResult result, TaskCompletionSource<int> tsc)
		{
			try
			{
				PostProcessList(result);
			}
			finally
			{
				log.DebugFormat("OnJobComplete. Complete {0}", result);
				// Set in finally so the returned task still completes if PostProcessList throws.
				tsc.SetResult(0);
			}
		}

		protected abstract void PostProcessList(JobResult result);

		public IEnumerable<Job> Jobs { get {return EnumerateLists();}}

		public IList<Job> ExportPendingJobs()
		{
			return ExtractPendingJobs()?? _empty;
		}

		protected void AddSubLists(Job job, IEnumerable<string> childListNames)
		{
			var list = job.GetObjectList();

			// Only lists in Minimal mode get child jobs.
			if(!list.IsInMode(ServerTypes.GroupAttributes.Minimal.ToString()))
			{
				log.InfoFormat("Job {0}: list is not in Minimal mode", job);
				return;
			}

			if(childListNames== null || !childListNames.Any())
				return;
			
			lock(subLists)
			{
				foreach(var table in list)
				{
					var supplier = table as IObjectListSupplier;
					if(supplier == null)
						continue;
					foreach(var listName in childListNames)
					{
						// For example, 3 supplier tables and 2 names queue 6 jobs.
						subLists.Add( new Job(supplier, listName));
					}
				}
			}
		}

		private IList<Job> ExtractPendingJobs()
		{
			List<Job> result;
			lock(subLists)
			{
				if(subLists.Count == 0)
					return null;

				// Copying and clearing under the same lock hands each pending job out only once.
				result = subLists.ToList();
				subLists.Clear();
				return result;
			}
		}

		private IEnumerable<Job> EnumerateLists()
		{
			var lists = GetInitialJobs();

			foreach (var list in lists)
			{
				// Checked lazily before each initial job, so jobs queued while earlier ones were
				// consumed come out first. Jobs queued after the last initial job are left for
				// ExportPendingJobs.
				var current = ExtractPendingJobs();
				if(current != null)
				{
					foreach(var l in current)
						yield return l;
				}

				yield return list;
			}
		}

		protected abstract IEnumerable<Job> GetInitialJobs();

		protected internal static IEnumerable<string> CheckDefaultChildList(Job job, DataSourceConfig dataSourceConfig)
		{
			IDictionary<string, IList<string>> supplierSublists;
			// Gives null for an unconfigured supplier, and also for a list name the supplier's
			// entry lacks.
			if(!dataSourceConfig.NestedLists.TryGetValue(job.Supplier.UID, out supplierSublists))
				return null;

			IList<string> listNames;
			supplierSublists.TryGetValue(job.ListName, out listNames);
			return listNames;
		}

		static readonly Job[] _empty = new Job[0];
		static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
