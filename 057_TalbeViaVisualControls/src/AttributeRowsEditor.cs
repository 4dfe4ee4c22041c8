/*
 * Edits a collection of AttributeRow items, each a name plus one string per attribute column.
 * EditValue reads the columns from the first object selected in the hosting PropertyGrid and then
 * runs the base collection editor. When an item is added, CreateInstance shows a RowFormEditor
 * grid with one line per column and turns the entered values into a new row named by a running
 * counter. The collection form is stored so it can own that dialog, and it is cleared once editing
 * ends.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using TalbeVia.VisualControls.Interfaces;


namespace TalbeVia.VisualControls
{
  public class AttributeRow
  {
    private string _Name = "";
    
    public string Name
    {
      get
      {
        return _Name;
      }
      set
      {
        _Name = value;
      }
    }

    /// <summary>
    /// Holds one entry per attribute column, in column order, when created by AttributeRowsEditor.
    /// </summary>
    private string[] _Value;

    [ReadOnly(true)]
    public string[] Value
    {
      get
      {
        return _Value;
      }
      set
      {
        _Value = value;
      }
    }

    public AttributeRow()
    {
    }

    public AttributeRow(string name, string[] value)
    {
      _Name = name;
      _Value = value;
    }
  }

  public class AttributeRowsEditor : CollectionEditor
  {
    /// <summary>
    /// Source of row names "0", "1", ...; it lives as long as the editor instance and is not reset
    /// between EditValue calls.
    /// </summary>
    private int counter = 0;
    private IAttributeColumnsCollection columns;
    private Form collectionForm;

    public AttributeRowsEditor(Type type)
      : base(type)
    {

    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      PropertyGrid grid = (PropertyGrid)provider.GetService(typeof(PropertyGrid));
      // Requires a PropertyGrid service whose first selected object implements
      // IAttributeChoiceView; columns must be set before base.EditValue, which opens the form that
      // calls CreateInstance.
      columns = ((IAttributeChoiceView)grid.SelectedObjects[0]).AttributeColumns;

      object obj = base.EditValue(context, provider, value);

      collectionForm = null;

      return obj;
    }

    /// <summary>
    /// Override the CreateCollectionForm method.
    /// </summary>
    /// <returns>Returns a new CollectionForm.</returns>
    protected override CollectionForm CreateCollectionForm()
    {
      // First, call the base function.
      collectionForm = base.CreateCollectionForm();
      return collectionForm as CollectionForm;
    }

    protected override object CreateInstance(Type ItemType)
    {
      AttributeRow row = (AttributeRow)base.CreateInstance(ItemType);

      // Without columns, or when the dialog is cancelled, no item is created and null is returned.
      if (columns != null)
      {
        RowFormEditor editor = new RowFormEditor();

        foreach (AttributeColumn column in columns)
        {
          editor.dataGridView.Rows.Add(new string[] { column.Value, "" });
        }

        if (editor.ShowDialog(collectionForm) == DialogResult.OK)
        {
          // With three columns the grid gets three lines and values[0..2] are filled in that
          // order.
          string[] values = new string[columns.Count];

          int k = 0;
          foreach (DataGridViewRow r in editor.dataGridView.Rows)
          {
            // Lines with an empty ColumnName cell are skipped, so k counts only lines that carry a
            // column.
            if (r.Cells["ColumnName"].Value != null)
            {
              values[k] = r.Cells["ColumnValue"].Value.ToString();
              k++;
            }
          }

          row.Name = counter.ToString();
          counter++;
          row.Value = values;

          return row;
        }
        else
          return null;
      }
      else
        return null;
    }
  }
}
