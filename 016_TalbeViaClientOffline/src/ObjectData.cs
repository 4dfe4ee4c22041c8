/*
 * Two sync-level enums numbered by declaration order; SyncPolicy casts configured ints straight
 * into them, so inserting a member changes what each number means.
 */
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Offline.Common;

namespace TalbeVia.Client.Offline
{
    public enum DocumentSyncLevel
    {
        None,
        Properties,
        LastFileVersion,
        AllFileVersion,
        ListItem
    }

    public enum InstructionSyncLevel
    {
        ListItem,
        Properties,
        Files
    }  
}
