/*
 * View side of the instruction list: shows instructions as a grid or through a tree-list view
 * model, previews one object, selects one by id, and reports selected and focused ids back.
 */
using System.Windows.Forms;

using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IInstructionsListView
    {
        long[] FullSelectionIds { get; }
        long FocusedId { get; }

        InstructionListPreviewMode PreviewMode { get; set; }

        void DisplayInstructionsAsGrid(IObjectList objectList, bool setSelectionAndFocus,
                                       long[] selectedObjectIds, long focusedObjectId);

        void DisplayInstructionsAsTreeList(InstructionsTreeListViewModel viewModel);
        void DisplayObjectPreview(IDocumentViewDocument objectToDisplay);
        bool SelectInstruction(long mailId);
    }
}
