/*
 * Extends ITask with a Versions list, vocabulary-name lookups for the executer, initiator, auditor
 * and responsible roles, editing limits for the name and comment, and getters that return dates,
 * user names, counts and state as display values.
 */
namespace TalbeVia.BusinessObjects.Interfaces
{
    using TalbeVia.BusinessObjects.Utils;

    public interface IRuntimeTask : ITask
    {
        IModifiableRuntimeObjectList Versions { get; }

        string[] ExecuterVocabulariesNames();

        string[] InitiatorVocabulariesNames();

        string[] ExecAuditorVocabulariesNames();

        string[] ResponsibleExecuterVocabulariesNames();

        /// <summary>
        /// The comment's limit is read through a method, and the Comment property stands apart from
        /// it.
        /// </summary>
        int GetCommentMaxLength();

        string Comment { get; set; }

        int GetNameMaxLength();

        /// <summary>
        /// The name is constrained in three ways: a maximum length, restricted characters, and
        /// whether it is editable at all.
        /// </summary>
        char[] GetNameRestrictedChars();

        bool IsNameEditable();

        string Name { get; set; }

        IRuntimeTaskType Type { get; }

        /// <summary>
        /// The activated, edited, created and taken-off dates are nullable, so each can report that
        /// it is absent.
        /// </summary>
        System.DateTime? GetDateActivatedAt();

        string GetActivatedByAsString();

        System.DateTime? GetDateEditedAt();

        string GetEditedByAsString();

        System.DateTime? GetDateCreatedAt();

        string GetCreatedByAsString();

        int GetDocumentsCount();

        int GetInstructionsCount();

        string GetStateAsString();

        System.DateTime? GetDateTakenOffAt();

        string GetTakenOffByAsString();

        int GetVersionsCount();
    }
}
