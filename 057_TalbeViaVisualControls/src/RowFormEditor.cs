/*
 * Builds a dialog whose grid holds one row per table column, a read-only name and an editable
 * value; OK and Cancel close it with their DialogResult, also on Enter and Esc.
 */
using System.Windows.Forms;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Dialog of the row editor: one grid row per column of the table (name, value to enter)
    /// </summary>
    public class RowFormEditor : Form
    {
        internal DataGridView dataGridView;

        public RowFormEditor()
        {
            // Users can't add or remove rows, so the grid keeps only the rows that code puts in
            // it.
            dataGridView = new DataGridView { Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false };
            dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "ColumnName", HeaderText = "Колонка", ReadOnly = true });
            dataGridView.Columns.Add(new DataGridViewTextBoxColumn { Name = "ColumnValue", HeaderText = "Значение" });

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
            var cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);

            // Added before the bottom panel, the grid docks last and fills only the space above
            // the buttons.
            Controls.Add(dataGridView);
            Controls.Add(buttons);
            AcceptButton = ok;
            CancelButton = cancel;
            Text = "Значения строки";
            StartPosition = FormStartPosition.CenterParent;
        }
    }
}
