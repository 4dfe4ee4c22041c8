using System.Collections.Generic;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Names of instruction types as the instruction tree shows them: the system folders by their
    /// node captions, any other type by the resource of its own name.
    /// </summary>
    public class InstructionNodeInfoProvider
    {
        private static readonly Dictionary<InstructionType, string> FolderCaptions = new Dictionary<InstructionType, string>
        {
            { InstructionType.Inbox, InstructionNodesResourceNames.InboxCaption },
            { InstructionType.Drafts, InstructionNodesResourceNames.DraftsCaption },
            { InstructionType.Sentitems, InstructionNodesResourceNames.SentItemsCaption },
            { InstructionType.UnderControl, InstructionNodesResourceNames.UnderControlCaption },
            { InstructionType.ExecutionControl, InstructionNodesResourceNames.ExecutionControlCaption },
            { InstructionType.ExecutionControlArchive, InstructionNodesResourceNames.ExecutionControlCaption },
            { InstructionType.InboxArchive, InstructionNodesResourceNames.InboxArchiveCaption },
            { InstructionType.SentitemsArchive, InstructionNodesResourceNames.SentItemsArchiveCaption },
            { InstructionType.ControlDisabled, InstructionNodesResourceNames.ControlDisabledCaption }
        };

        /// <summary>
        /// Returns the displayed name of the type; the type's own name when no resource has it.
        /// </summary>
        public string GetInstructionTypeName(InstructionType type)
        {
            string key;
            if (!FolderCaptions.TryGetValue(type, out key))
                key = type.ToString();
            return TalbeViaResourceManager.Instance.GetString("FormsGroup", key, type.ToString());
        }
    }
}
