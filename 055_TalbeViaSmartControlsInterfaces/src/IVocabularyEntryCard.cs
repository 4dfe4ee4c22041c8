/*
 * A flexible-card form that exposes an ILegacyWindowManager and opens an object selection form for
 * an entity. entityConstraint defaults to null, so callers may omit it.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IVocabularyEntryCard : IFormWithFlexibleCard
    {
        ILegacyWindowManager WindowManagerRef { get; }
        ISelectObjectsForm OpenSelectObjectsForm(string entityName, IConstraint entityConstraint = null);
    }
}
