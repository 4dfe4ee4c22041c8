/*
 * Column description for attribute grids: name, value, visibility, required and editable flags,
 * input length, editor kind and the bound WinForms grid column; ColumnEditorType lists four editor
 * kinds.
 */
namespace TalbeVia.VisualControls.Interfaces
{
    public interface IAttributeColumn
    {
        string Name { get; set; }
        string Value { get; set; }
        bool Visible { get; set; }
        bool Required { get; set; }
        int MaxInputLength { get; set; }
        ColumnEditorType EditorType { get; set; }
        System.Windows.Forms.DataGridViewColumn GridColumn { get; set; }
        bool Editable { get; set; }
    }

    public enum ColumnEditorType
    {
        Text,
        DropDown,
        SelectWindow,
        Order
    }
}
