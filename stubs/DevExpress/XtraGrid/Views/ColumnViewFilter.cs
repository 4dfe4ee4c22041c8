// Stand-in for the DevExpress library: the column filters of a column view and the filter editor that sets them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
	/// <summary>The column filters in force: for each column the text its cells must contain.</summary>
	public class ViewFilter
	{
		private readonly Dictionary<GridColumn, string> _filters = new Dictionary<GridColumn, string>();

		public int Count { get { return _filters.Count; } }

		/// <summary>A filter was set once, so the rows are shown by the filters from then on (also after clearing).</summary>
		internal bool Used { get; private set; }

		internal void Set(GridColumn column, string text)
		{
			Used = true;
			if (string.IsNullOrEmpty(text)) _filters.Remove(column);
			else _filters[column] = text;
		}

		internal void Clear() { _filters.Clear(); }

		/// <summary>The row's display text of every filtered column contains its filter text (case ignored).</summary>
		internal bool Fits(ColumnView view, int rowHandle)
		{
			return _filters.All(f => (view.GetRowCellDisplayText(rowHandle, f.Key) ?? string.Empty).IndexOf(f.Value, StringComparison.CurrentCultureIgnoreCase) >= 0);
		}
	}

	public partial class ColumnView
	{
		public ViewFilter ActiveFilter { get; } = new ViewFilter();

		/// <summary>Asks for a column and the text its cells must contain, and filters the rows by it.</summary>
		public void ShowFilterEditor(GridColumn defaultColumn)
		{
			var columns = VisibleColumns.Where(c => c.OptionsFilter.AllowFilter).ToList();
			if (columns.Count == 0) return;
			using (var form = new Form { Text = "Filter", FormBorderStyle = FormBorderStyle.FixedDialog, MinimizeBox = false, MaximizeBox = false, ShowInTaskbar = false, StartPosition = FormStartPosition.CenterParent, ClientSize = new Size(360, 76) })
			{
				var cbColumn = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(8, 8), Width = 140 };
				cbColumn.Items.AddRange(columns.Select(c => (object)c.GetCaption()).ToArray());
				cbColumn.SelectedIndex = Math.Max(0, columns.IndexOf(defaultColumn));
				var txtValue = new TextBox { Location = new Point(156, 8), Width = 196 };
				var btnOk = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(196, 42) };
				var btnCancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(277, 42) };
				form.Controls.AddRange(new Control[] { cbColumn, txtValue, btnOk, btnCancel });
				form.AcceptButton = btnOk;
				form.CancelButton = btnCancel;
				if (form.ShowDialog(GridControl) != DialogResult.OK) return;
				ActiveFilter.Set(columns[cbColumn.SelectedIndex], txtValue.Text);
			}
			RefreshData();
		}

		/// <summary>Removes all column filters and shows the rows again.</summary>
		public void ClearColumnsFilter()
		{
			ActiveFilter.Clear();
			RefreshData();
		}
	}
}
