/*
 * Holds the mode and default journal id for a journal selection dialog and builds the journal list
 * once, on first request. GetJournals uses double-checked locking on a private object. It reads
 * the rows of the JOURNALS vocabulary and keeps those that resolve to an IJournal. In
 * DocumentMovement mode it also drops journals for which CheckRight(509L) is false. The resulting
 * list is cached and returned on every later call.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;

// ReSharper disable CheckNamespace
namespace TalbeVia.SmartControls
// ReSharper restore CheckNamespace
{
    public sealed class SelectJournalDialogProvider:ISelectJournalDialogProvider
    {
        private readonly object _sync;
        private readonly SelectJournalDialogProviderMode _mode;
        private readonly long? _defaultSeelctedJournalId;

        private System.Collections.Generic.IEnumerable<BusinessObjects.Interfaces.IJournal> _journals;

        public SelectJournalDialogProviderMode Mode
        {
            get { return _mode; }
        }

        public long? DefaultSelectedJournalId
        {
            get { return _defaultSeelctedJournalId;}
        }

        public SelectJournalDialogProvider(SelectJournalDialogProviderMode mode,long? defaultSelectedJournalId )
        {
            _sync = new object();
            _mode = mode;
            _defaultSeelctedJournalId = defaultSelectedJournalId;
        }

        public System.Collections.Generic.IEnumerable<BusinessObjects.Interfaces.IJournal> GetJournals()
        {
            if (_journals == null)
            {
                lock (_sync)
                {
                    if (_journals == null)
                    {
                        // The list is filled in a local and assigned to the field only when
                        // complete, so a thread that skips the lock never sees a partial list.
                        var tmp = new System.Collections.Generic.List<BusinessObjects.Interfaces.IJournal>();
                        BusinessObjects.Interfaces.IRuntimeObjectList vocabularies = VocabulariesLists.Instance["JOURNALS"];
                       
                        foreach (System.Data.DataRow dr in vocabularies._GetContent().Rows)
                        {
	                        BusinessObjects.Interfaces.IJournal journal = vocabularies[dr] as BusinessObjects.Interfaces.IJournal;
							if (journal != null)
							{
								// Only DocumentMovement mode filters by the right; any other mode
								// keeps every journal that resolved.
								if (Mode == SelectJournalDialogProviderMode.DocumentMovement)
								{
									if (!journal.CheckRight(509L)) continue;
								}
								tmp.Add(journal);
							}
                        }
                        _journals = tmp;
                    }
                }
            }
            return _journals;
        }
    }
}
