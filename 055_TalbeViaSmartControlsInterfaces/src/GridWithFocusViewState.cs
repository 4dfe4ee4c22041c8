/*
 * Names the view states of a grid with focus; Default is zero, the enum's default value.
 */
namespace TalbeVia.SmartControls.Interfaces
{
    public enum GridWithFocusViewState
    {
        Default,
        DisplayDataProcessing,
        DeletingRows,
        DisplayTreeDataProcessing,
        FilterRowVisible,
        FilterRowInputMode,
        FocusedRowIsChanging
    }
}
