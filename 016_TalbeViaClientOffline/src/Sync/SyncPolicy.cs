/*
 * Reads sync settings through AppSettingsHelper. Bool, int and level properties query it on every
 * get, while each next-run offset is read once into a readonly field when the policy is built and
 * is then added to lastRun. Several values depend on others. With SyncJournals false, the document
 * mode is Always and the journal and general document levels are None. With SyncPrivateFolders
 * false, the folder document level is None.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Client.Offline.Sync
{
    public class SyncPolicy : ISyncPolicy
    {
        /// <summary>
        /// Starts ten years before construction, so FirstVocabularyTime returns a moment in the
        /// past.
        /// </summary>
        private DateTime _firstVocabularySync = DateTime.Now.AddYears(-10);

        /// <summary>
        /// Each offset below is fetched once per instance in a field initializer, keyed by the
        /// string and given the TimeSpan as fallback; this one is 1400 minutes, i.e. 23 h 20 min.
        /// </summary>
        private readonly TimeSpan _nextRepositoryTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan("NextRepositoryTime", TimeSpan.FromMinutes(1400));

        /// <summary>
        /// 10 seconds.
        /// </summary>
        private readonly TimeSpan _firstVocabularyTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "FirstVocabularyTime", TimeSpan.FromSeconds(10));

        /// <summary>
        /// 1440 minutes, i.e. 24 hours, the same span as the one-day offset below.
        /// </summary>
        private readonly TimeSpan _defaultNextVocabularyTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextVocabularyTime", TimeSpan.FromMinutes(1440));

        private readonly TimeSpan _nextNonObjectVocabulryTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan("NextNonObjectVocabulryTime", TimeSpan.FromDays(1));

        private readonly TimeSpan _nextJournalTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan("NextJournalTime", TimeSpan.FromSeconds(5));

        /// <summary>
        /// 1440 seconds, i.e. 24 minutes; the next four offsets use the same 1440-second value.
        /// </summary>
        private readonly TimeSpan _nextFolderTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextFolderTime", TimeSpan.FromSeconds(1440));

        private readonly TimeSpan _nextDocumentTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextDocumentTime", TimeSpan.FromSeconds(1440));

        private readonly TimeSpan _nextInstructionTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextInstructionTime", TimeSpan.FromSeconds(1440));

        private readonly TimeSpan _nextFileTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextFileTime", TimeSpan.FromSeconds(1440));

        private readonly TimeSpan _nextSimpleObjectTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextSimpleObjectTime", TimeSpan.FromSeconds(1440));

        /// <summary>
        /// 1440 milliseconds, i.e. 1.44 seconds.
        /// </summary>
        private readonly TimeSpan _nextReloadTimeDefault =
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextReloadTime", TimeSpan.FromMilliseconds(1440));

        /// <summary>
        /// 10 seconds, the same as the first vocabulary offset.
        /// </summary>
        private readonly TimeSpan _nextRepeatTimeDefault =           
            AppSettingsHelper.GetAppSettingsTimeSpan(
                "NextRepeatTime", TimeSpan.FromSeconds(10));

        #region ISyncPolicy Members

        /// <summary>
        /// Re-read on every get with true as the fallback argument; each Sync flag below works the
        /// same way.
        /// </summary>
        public bool SyncRepository
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncRepository", true); }
        }

        public bool SyncVocabulary
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncVocabulary", true); }
        }


        public bool SyncJournals
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncJournals", true); }
        }

        public bool SyncPrivateFolders
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncPrivateFolders", true); }
        }

        public bool SyncInboxMailFolder
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncInboxMailFolder", true); }
        }

        public bool SyncSentItemsMailFolder
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncSentItemsMailFolder", true); }
        }

        public bool SyncDraftMailFolder
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncDraftMailFolder", true); }
        }

        public bool SyncOtherMailFolder
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncOtherMailFolder", true); }
        }

        public bool SyncArchiveMailFolder
        {
            get { return AppSettingsHelper.GetAppSettingsBool("SyncArchiveMailFolder", true); }
        }

        public ObjectSyncMode DocumentSyncMode
        {
            get
            {
                // Without journal sync the setting is not read and Always is used; the int is cast
                // with no range check.
                int sync = SyncJournals?AppSettingsHelper.GetAppSettingsInt("DocumentSyncMode", (int)ObjectSyncMode.Always):(int)ObjectSyncMode.Always;
                return (ObjectSyncMode) sync;
            }
        }
        
        public ObjectSyncMode InstructionSyncMode
        {
            get
            {
                int sync = AppSettingsHelper.GetAppSettingsInt("InstructionSyncMode", (int)ObjectSyncMode.Always);
                return (ObjectSyncMode) sync;
            }
        }

        public DocumentSyncLevel DefaultDocInFolderLevel
        {
            get
            {
                // SyncPrivateFolders off forces None; otherwise the setting is read, falling back
                // to AllFileVersion, which is 3.
                int sync = SyncPrivateFolders?AppSettingsHelper.GetAppSettingsInt("DefaultDocInFolderLevel", (int)DocumentSyncLevel.AllFileVersion):(int)DocumentSyncLevel.None;
                return (DocumentSyncLevel) sync;
            }
        }

        public DocumentSyncLevel DefaultDocInJournalLevel
        {
            get
            {
                // Same gate as DocumentSyncMode, but off gives None instead of a read value.
                int sync = SyncJournals?AppSettingsHelper.GetAppSettingsInt("DefaultDocInJournalLevel", (int)DocumentSyncLevel.AllFileVersion):(int)DocumentSyncLevel.None;
                return (DocumentSyncLevel)sync;
            }
        }

        public DocumentSyncLevel DefaultDocInInstructionLevel
        {
            get
            {
                // Not gated by any flag, unlike the folder and journal levels.
                int sync = AppSettingsHelper.GetAppSettingsInt("DefaultDocInInstructionLevel", (int)DocumentSyncLevel.AllFileVersion);
                return (DocumentSyncLevel)sync;
            }
        }

        public DocumentSyncLevel DefaultDocumentLevel
        {
            get
            {
                int sync = SyncJournals?AppSettingsHelper.GetAppSettingsInt("DefaultDocumentLevel", (int)DocumentSyncLevel.AllFileVersion):(int)DocumentSyncLevel.None;
                return (DocumentSyncLevel)sync;
            }
        }

        public InstructionSyncLevel DefaultInstructionLevel
        {
            get
            {
                // Falls back to ListItem, value 0 of InstructionSyncLevel.
                int sync = AppSettingsHelper.GetAppSettingsInt("DefaultInstructionLevel", (int)InstructionSyncLevel.ListItem);
                return (InstructionSyncLevel) sync;
            }
        }

        public DateTime NextRepositoryTime(DateTime lastRun)
        {
            // lastRun plus the offset; e.g. a run at 10:00 gives 09:20 the next day. DateTime.Add
            // throws ArgumentOutOfRangeException if the sum passes DateTime.MaxValue.
            return lastRun.Add(_nextRepositoryTimeDefault);
        }

       
        public DateTime FirstVocabularyTime()
        {
            // The field starts ten years back, not at DateTime.MinValue, so this early return
            // supplies the value; the offset is added only when the field equals MinValue.
            if (_firstVocabularySync != DateTime.MinValue)
                return _firstVocabularySync;
            
            _firstVocabularySync = _firstVocabularySync.Add(_firstVocabularyTimeDefault);
            return _firstVocabularySync;
        }
        public DateTime NextVocabularyTime(DateTime lastRun)
        {
            // 24 hours past lastRun with the built-in offset.
            return lastRun.Add(_defaultNextVocabularyTimeDefault);
        }

        public DateTime NextNonObjectVocabulryTime(DateTime lastRun)
        {
            return lastRun.Add(_nextNonObjectVocabulryTimeDefault);
        }

        public DateTime NextJournalTime(DateTime lastRun)
        {
            // Five seconds after lastRun, the shortest built-in offset apart from the 1.44-second
            // reload.
            return lastRun.Add(_nextJournalTimeDefault);
        }

        public DateTime NextFolderTime(DateTime lastRun)
        {
            // e.g. lastRun 12:00:00 gives 12:24:00 with the built-in 1440 seconds.
            return lastRun.Add(_nextFolderTimeDefault);
        }

        public DateTime NextDocumentTime(DateTime lastRun)
        {
            return lastRun.Add(_nextDocumentTimeDefault);
        }

        public DateTime NextInstructionTime(DateTime lastRun)
        {
            return lastRun.Add(_nextInstructionTimeDefault);
        }

        public DateTime NextFileTime(DateTime lastRun)
        {
            return lastRun.Add(_nextFileTimeDefault);
        }

        public DateTime NextSimpleObjectTime(DateTime lastRun)
        {
            return lastRun.Add(_nextSimpleObjectTimeDefault);
        }

        public DateTime NextReloadTime(DateTime lastRun)
        {
            // e.g. lastRun 12:00:00.000 gives 12:00:01.440.
            return lastRun.Add(_nextReloadTimeDefault);
        }

        public DateTime NextRepeatTime(DateTime lastRun)
        {
            // Ten seconds after lastRun with the built-in offset.
            return lastRun.Add(_nextRepeatTimeDefault);
        }

        public bool CheckHashOnFileSync
        {
            // Same pattern: true as fallback, re-read on each get.
            get { return AppSettingsHelper.GetAppSettingsBool("CheckHashOnFileSync", true); }
        }

        public int VocabularyChunkSize
        {
            // Falls back to 1000; the document and instruction chunk sizes fall back to 100.
            get { return AppSettingsHelper.GetAppSettingsInt("VocabularyChunkSize", 1000); }
        }

        public int DocumentChunkSize
        {
            get { return AppSettingsHelper.GetAppSettingsInt("DocumentChunkSize", 100); }
        }

        public int InstructionChunkSize
        {
            get { return AppSettingsHelper.GetAppSettingsInt("InstructionChunkSize", 100); }
        }

        public int MaxDocumentsInJournal
        {
            // Both maximums also fall back to 1000.
            get { return AppSettingsHelper.GetAppSettingsInt("MaxDocumentsInJournal", 1000); }
        }

        public int MaxInstructionInArchiveFolders
        {
            get { return AppSettingsHelper.GetAppSettingsInt("MaxInstructionInArchiveFolders", 1000); }
        }
        #endregion
    }
}
