/*
 * Resource keys for the instruction tree nodes: *Caption constants name caption strings and *Image
 * constants name icons. Being const, these values are copied into each calling assembly at compile
 * time, so a changed value only reaches callers once they are rebuilt.
 */
namespace TalbeVia.SmartControls
{
    public static class InstructionNodesResourceNames
    {
        public const string InboxCaption = "treeNodeInbox";
        public const string DraftsCaption = "treeNodeDrafts";
        public const string SentItemsCaption = "treeNodeSentItems";
        public const string UnderControlCaption = "treeNodeUnderControl";
        public const string ExecutionControlCaption = "treeNodeExecutionControl";
        public const string ArchiveCaption = "treeNodeArchive";
        public const string InboxArchiveCaption = "treeNodeInboxArchive";
        public const string SentItemsArchiveCaption = "treeNodeSentItemsArchive";
        public const string ControlDisabledCaption = "treeNodeControlDisabled";
        public const string ConsolidatedInstructionFolder = "treeNodeConsolidatedInstructionFolder";
        public const string InitiatorTaskFolderCaption = "treeNodeInitiatorTaskFolder";

        /// <summary>
        /// InboxArchive and SentItemsArchive have captions above but no image constant of their own
        /// here.
        /// </summary>
        public const string InboxImage = "icoInbox";
        public const string DraftsImage = "icoProjects";
        public const string SentItemsImage = "icoSentItems";
        public const string UnderControlImage = "icoOnControl";
        public const string ExecutionControlImage = "icoExecutionControl";
        public const string ArchiveImage = "icoArchive";
        public const string ControlDisabledImage = "icoControlDisabled";
        public const string ConsolidatedInstructionFolderImage = "icoConsolidatedInstructionFolder";
        public const string InitiatorTaskFolderImage = "icoInitiatorTaskFolder";
    }
}
