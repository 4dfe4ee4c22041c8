/*
 * Immutable result of a journal selection dialog: the chosen journal and whether a new numeration
 * was requested, both fixed at construction.
 */
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public class SelectJournalDialogResult
    {
        private readonly bool _isNewNumeration;
        private readonly IJournal _selectedJournal;

        public bool IsNewNumeration
        {
            get { return _isNewNumeration; }
        }

        public IJournal SelectedJournal
        {
            get { return _selectedJournal; }
        }

        /// <summary>
        /// Neither argument is checked, so a null journal is kept as given.
        /// </summary>
        public SelectJournalDialogResult(IJournal selectedJournal, bool isNewNumeration)
        {
            _selectedJournal = selectedJournal;
            _isNewNumeration = isNewNumeration;
        }
    }
}
