/*
 * Builds the view model for an instructions tree list. The data source creator turns the object
 * list into the view model, and then the selection and focus are set on it. The result depends on
 * the creator having been built from the session context that is current when the builder is
 * constructed.
 */
using System.Linq;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.SmartControls
{
    public class InstructionsTreeListViewModelBuilder
    {
        private readonly ITreeListDataSourceCreator _instructionTreeListDataSourceCreator = new TreeListDataSourceCreator(SessionContext.CurrentContext);

        public InstructionsTreeListViewModel CreateInstructionsTreeListViewModel(IObjectList objectList, long[] selectedIds, long focusedId, IInstructionTreeInfoProvider provider, bool reload)
        {
            var viewModel = _instructionTreeListDataSourceCreator.CreateFromObjectList(objectList, provider, reload);
            // A null selectedIds leaves SelectedNodesIDs as the creator set it, while focusedId is
            // assigned in every case.
            if (selectedIds != null)
            {
                // Select is lazy, so GuidHelper.GetGuid runs again each time SelectedNodesIDs is
                // enumerated, not once here.
                viewModel.SelectedNodesIDs = selectedIds.Select(x => GuidHelper.GetGuid(x));
            }
            viewModel.FocusedNodeID = focusedId;
            return viewModel;
        }
    }
}
