/*
 * Callbacks that document import uses to report lock, rights and missing-file problems,
 * registration or update outcomes, and the lack of a suitable journal, plus a user choice among
 * candidate journals.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects.Exchange
{
    public interface IDocumentImportInteractionService
    {
        void OnDocumentBlocked(string documentName, string blockedByName);

        void OnDocumentLockFailed(string documentName);

        void OnDocumentNoCreateRight();

        void OnDocumentNoEditRight();

        void OnDocumentFilesNotFound();

        void OnDocumentRegistered(string documentRegistrationNumber);

        void OnDocumentRegisterationFailed();

        void OnDocumentUpdated(string documentRegistrationNumber);

        void OnFileNoCreateRight();

        void OnJournalNoAnyAppropriate();

        /// <summary>
        /// Picks one journal from the candidates and hands the choice back through the out
        /// parameter.
        /// </summary>
        bool TrySelectJournal(IEnumerable<IJournal> journals, out IJournal journal);
    }
}
