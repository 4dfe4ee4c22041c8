/*
 * Controller for the instruction list: switches between grid and tree-list views, displays an
 * object list with selected and focused ids, handles focus changes, and looks up instructions by
 * id.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.SmartControls.Interfaces
{
    internal interface IInstructionsListController
    {
        ViewTypes CurrentViewType { get; set;}

        bool FullRedirectionTreeFilter { get; set; }

        void ChangeViewToGrid();

        void ChangeViewToTreeList();
        void DisplayObjectList(IObjectList objectList, long[] selectedIds, long focusedId, bool fullReload);
        void ProcessFocusChanging(long focusedId, bool isGroupNode);
        Instruction GetInstructionByID(long id);
        bool HasInstructions();
    }
}
