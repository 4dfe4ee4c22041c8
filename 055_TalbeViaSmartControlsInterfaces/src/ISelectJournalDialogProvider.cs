/*
 * Supplies the journals to choose from and a default journal ID. The default is nullable, so a
 * provider can leave no journal preselected.
 */
using System.Collections.Generic;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ISelectJournalDialogProvider
    {
        long? DefaultSelectedJournalId { get; }

        IEnumerable<IJournal> GetJournals();
    }
}
