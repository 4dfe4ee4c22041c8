/*
 * Settings that steer sync: on/off flags per area, object sync modes, default document and
 * instruction levels, next-run times computed from a last run, and chunk and size limits.
 */
using System;

namespace TalbeVia.Client.Offline
{
    public interface ISyncPolicy
    {
        bool SyncRepository { get; }
        bool SyncVocabulary { get; }
        bool SyncJournals { get; }
        bool SyncPrivateFolders { get; }

        bool SyncInboxMailFolder { get; }
        bool SyncSentItemsMailFolder { get; }
        bool SyncDraftMailFolder { get; }
        bool SyncOtherMailFolder { get; }
        bool SyncArchiveMailFolder { get; }

        /// <summary>
        /// SyncPolicy below derives DocumentSyncMode and three of the document levels from
        /// SyncJournals or SyncPrivateFolders.
        /// </summary>
        ObjectSyncMode DocumentSyncMode { get; }
        ObjectSyncMode InstructionSyncMode { get; }

        DocumentSyncLevel DefaultDocInFolderLevel { get; }
        DocumentSyncLevel DefaultDocInJournalLevel { get; }
        DocumentSyncLevel DefaultDocInInstructionLevel { get; }
        DocumentSyncLevel DefaultDocumentLevel { get; }
        InstructionSyncLevel DefaultInstructionLevel { get; }

        /// <summary>
        /// Each Next method maps a last run to the next run; SyncPolicy adds a fixed offset to
        /// lastRun, and FirstVocabularyTime takes no argument.
        /// </summary>
        DateTime NextRepositoryTime(DateTime lastRun);
        DateTime FirstVocabularyTime();
        DateTime NextVocabularyTime(DateTime lastRun);
        DateTime NextJournalTime(DateTime lastRun);
        DateTime NextNonObjectVocabulryTime(DateTime lastRun);
        DateTime NextFolderTime(DateTime lastRun);
        DateTime NextDocumentTime(DateTime lastRun);
        DateTime NextInstructionTime(DateTime lastRun);
        DateTime NextFileTime(DateTime lastRun);
        DateTime NextSimpleObjectTime(DateTime lastRun);
        DateTime NextReloadTime(DateTime lastRun);
        DateTime NextRepeatTime(DateTime lastRun);

        bool CheckHashOnFileSync { get; }

        /// <summary>
        /// Counts, each read as an int in SyncPolicy.
        /// </summary>
        int VocabularyChunkSize { get; }
        int DocumentChunkSize { get; }
        int InstructionChunkSize { get; }
        int MaxDocumentsInJournal { get; }
        int MaxInstructionInArchiveFolders { get; }
    }
}
