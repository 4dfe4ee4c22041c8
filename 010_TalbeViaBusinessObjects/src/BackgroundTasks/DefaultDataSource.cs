/*
 * Decides which vocabulary lists to preload, and in what order. GetInitialJobs gives each child of
 * the VOCABULARIESLIST entity its configured rate. A child with no configured rate starts at zero,
 * unless it is in the "Unused" group. Each reference from INSTRUCTION or from a
 * REGISTEREDDOCUMENT_ entity to a preloadable vocabulary then adds one to that list's rank. Lists
 * ranked above zero become jobs on the shared vocabularies supplier, highest rank first.
 * PostProcessList overrides the base hook and queues a finished job's child lists through
 * AddSubLists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using System.Reflection;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.BackgroundTasks
{
    /// <summary>
    /// Источник данных для предварительной загрузки
    /// </summary>
    public class DefaultDataSource : DataSourceBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private IVocabularyListEx _vocabularies;

        private readonly DataSourceConfig _config;

        public DefaultDataSource(IVocabularyListEx vocabularies, IBusinessLayerContext businessContext)
            : base(businessContext)
        {
            _vocabularies = vocabularies;
            // The config is built from the vocabularies UID, the current user UID and the current
            // repository. GetInitialJobs reads its VocabularyListRates.
            _config = new DataSourceConfig(vocabularies.UID, businessContext.ObjectManager.CurrentUser.UID, businessContext.RepositoryManager.CurrentRepository);
        }

        protected override void PostProcessList(JobResult result)
        {
            Job job = result.Job;
            IEnumerable<string> lists = CheckDefaultChildList(job, _config);
            // A null result means the job has no default child lists, so nothing is added.
            if (lists == null)
                return;
            AddSubLists(job, lists);
        }

        protected override IEnumerable<Job> GetInitialJobs()
        {
            IEntity restrictions = BusinessContext.RepositoryManager.CurrentRepository.GetEntity("VOCABULARIESLIST");

            // Keys ignore case, so a reference still raises the rank of a list whose name differs
            // only in case. Example: a list with rate 3 that is referenced twice ends at 5. An
            // unconfigured list that nothing references stays at 0 and is dropped.
            Dictionary<string, int> lists = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            foreach (IChild child in restrictions.AllChilds)
            {
                int rate;
                if (_config.VocabularyListRates.TryGetValue(child.Name, out rate))
                {
                    // Dictionary.Add throws if two children share a name when case is ignored.
                    lists.Add(child.Name, rate);
                }
                else
                    if (child.IsMemberOfGroup("Unused"))
                    {
                        log.DebugFormat("Load. Skip unused [{0}]", child.Name);
                    }
                    else
                        lists.Add(child.Name, 0);
            }

            var supplier = CommonUtils.Cast<IObjectListSupplier>(BusinessContext.ObjectManager.Vocabularies);

            // references from INSTRUCTION
            IEntity instruction = BusinessContext.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION");
            ProcessEntityReferencies(instruction, lists);

            // references from REGISTEREDDOCUMENT*
            foreach (IEntity registeredDocument in BusinessContext.RepositoryManager.CurrentRepository.Entities.Where(e => e.Name.StartsWith("REGISTEREDDOCUMENT_")))
            {
                ProcessEntityReferencies(registeredDocument, lists);
            }

            // Both this and initialJobs are deferred queries over lists. They are evaluated only
            // when enumerated.
            var selectedLists = lists.Where(x => x.Value > 0);
            log.InfoFormat("GetSortedListNames. {0} lists selected", Delayed.ToString(() => selectedLists.Count()));

            // OrderByDescending is stable, so lists of equal rank keep the order in which the
            // dictionary enumerates them.
            IEnumerable<Job> initialJobs = from kv in selectedLists.OrderByDescending(kv => kv.Value)
                                           select new Job(supplier, kv.Key);
            return initialJobs;
        }

        private void ProcessEntityReferencies(IEntity entity, Dictionary<string, int> lists)
        {
            // A missing entity adds no rank.
            if (entity == null)
                return;
            // Each reference counts separately, so three references to one preloadable vocabulary
            // add 3 to its list.
            IEnumerable<string> referenced =
                from r in entity.AllReferencies
                let vn = _vocabularies.GetVocabularyByEntity(r.Entity)
                where vn != null && vn.Preload != PreloadMode.None
                select vn.Name;

            foreach (string name in referenced)
            {
                IncrementRank(lists, name);
            }
        }

        private static void IncrementRank(IDictionary<string, int> lists, string listName)
        {
            int value;
            // Only names already in lists are raised. References never add new lists, so unused or
            // unknown names are ignored.
            if (lists.TryGetValue(listName, out value))
            {
                lists[listName] = value + 1;
            }
        }
    }
}
