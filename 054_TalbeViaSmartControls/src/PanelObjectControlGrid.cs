using System;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Панель с таблицей: заголовок, таблица, подвал и кнопки перехода (в начало, назад, вперед, в конец).
	/// </summary>
	public class PanelObjectControlGrid : UserControl
	{
		public delegate void OnDoubleClickGridViewHandler(object sender, EventArgs e);
		public delegate void FocusedRowChangedEventHandler(object sender, FocusedRowChangedEventArgs e);
		public delegate void OnButtonFastBackHandler(object sender, EventArgs e);
		public delegate void OnButtonBackHandler(object sender, EventArgs e);
		public delegate void OnButtonForwardHandler(object sender, EventArgs e);
		public delegate void OnButtonFastForwardHandler(object sender, EventArgs e);

		public event OnDoubleClickGridViewHandler DoubleClickGridView;
		public event FocusedRowChangedEventHandler FocusedRowChanged;
		public event OnButtonFastBackHandler OnClickButtonFastBack;
		public event OnButtonBackHandler OnClickButtonBack;
		public event OnButtonForwardHandler OnClickButtonForward;
		public event OnButtonFastForwardHandler OnClickButtonFastForward;

		private readonly Label labelHeader;
		private readonly Label labelFooter;
		public readonly Panel panelButtons;
		public readonly GridControl gridMain;
		public readonly GridView gridView1;

		public PanelObjectControlGrid()
		{
			gridMain = new GridControl { Dock = DockStyle.Fill };
			gridView1 = new GridView(gridMain);
			gridView1.DoubleClick += (s, e) => DoubleClickGridView?.Invoke(this, e);
			gridView1.FocusedRowChanged += (s, e) => FocusedRowChanged?.Invoke(this, e);
			labelHeader = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20 };
			labelFooter = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 20 };
			panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
			AddButton(">>", (s, e) => OnClickButtonFastForward?.Invoke(this, e));
			AddButton(">", (s, e) => OnClickButtonForward?.Invoke(this, e));
			AddButton("<", (s, e) => OnClickButtonBack?.Invoke(this, e));
			AddButton("<<", (s, e) => OnClickButtonFastBack?.Invoke(this, e));
			Controls.Add(gridMain);
			Controls.Add(labelHeader);
			Controls.Add(panelButtons);
			Controls.Add(labelFooter);
		}

		private void AddButton(string text, EventHandler click)
		{
			var button = new Button { Text = text, Dock = DockStyle.Left, Width = 32 };
			button.Click += click;
			panelButtons.Controls.Add(button);
		}

		public string TextHeadr { get { return labelHeader.Text; } set { labelHeader.Text = value; } }
		public string TextFooter { get { return labelFooter.Text; } set { labelFooter.Text = value; } }
		public string GroupText { get { return gridView1.GroupPanelText; } set { gridView1.GroupPanelText = value; } }
		public bool PanelHeaderVisible { get { return labelHeader.Visible; } set { labelHeader.Visible = value; } }
		public bool PanelFooterVisible { get { return labelFooter.Visible; } set { labelFooter.Visible = value; } }
		public bool PanelButtonsVisible { get { return panelButtons.Visible; } set { panelButtons.Visible = value; } }
		public bool PanelBodyVisible { get { return gridMain.Visible; } set { gridMain.Visible = value; } }

		/// <summary>
		/// Раскладывает заголовок, таблицу, кнопки и подвал по текущему размеру панели.
		/// </summary>
		public void SetSize()
		{
			PerformLayout();
		}
	}
}
