/*
 * Navigation panel whose body is a DevExpress grid. The grid view's double-click and focused-row
 * events are raised again as panel events, with the panel as sender.
 */
using System;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Панель с таблицей: заголовок, таблица, подвал и кнопки перехода (в начало, назад, вперед, в конец).
	/// </summary>
	public class PanelObjectControlGrid : PanelObjectControl
	{
		public delegate void OnDoubleClickGridViewHandler(object sender, EventArgs e);
		public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);

		public event OnDoubleClickGridViewHandler DoubleClickGridView;
		public event FocusedRowChangedEventHandler FocusedRowChanged;

		public readonly GridControl gridMain;
		public readonly GridView gridView1;

		public PanelObjectControlGrid()
			: this(new GridControl())
		{
		}

		/// <summary>
		/// The private constructor takes the grid so the same instance can go to the base
		/// constructor and to gridMain.
		/// </summary>
		private PanelObjectControlGrid(GridControl grid)
			: base(grid)
		{
			gridMain = grid;
			gridView1 = new GridView(gridMain);
			gridView1.DoubleClick += (s, e) => DoubleClickGridView?.Invoke(this, e);
			gridView1.FocusedRowChanged += (s, e) => FocusedRowChanged?.Invoke(this, e);
		}

		/// <summary>
		/// Reads and writes the group panel text of the view.
		/// </summary>
		public string GroupText { get { return gridView1.GroupPanelText; } set { gridView1.GroupPanelText = value; } }
	}
}
