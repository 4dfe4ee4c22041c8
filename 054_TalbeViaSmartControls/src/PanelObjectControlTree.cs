using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Панель с деревом: заголовок, дерево, подвал и кнопки перехода (в начало, назад, вперед, в конец).
	/// </summary>
	public class PanelObjectControlTree : UserControl
	{
		public delegate void DoubleClickTreeEventArgs(object sender, EventArgs e);
		public delegate void FocusedNodeChangedEventArgs(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e);
		public delegate void OnButtonFastBackHandler(object sender, EventArgs e);
		public delegate void OnButtonBackHandler(object sender, EventArgs e);
		public delegate void OnButtonForwardHandler(object sender, EventArgs e);
		public delegate void OnButtonFastForwardHandler(object sender, EventArgs e);

		public event DoubleClickTreeEventArgs DoubleClickTree;
		public event FocusedNodeChangedEventArgs FocusedNodeChanged;
		public event OnButtonFastBackHandler OnClickButtonFastBack;
		public event OnButtonBackHandler OnClickButtonBack;
		public event OnButtonForwardHandler OnClickButtonForward;
		public event OnButtonFastForwardHandler OnClickButtonFastForward;

		private readonly Label labelHeader;
		private readonly Label labelFooter;
		public readonly Panel panelButtons;
		public readonly TreeList treeMain;

		public PanelObjectControlTree()
		{
			treeMain = new TreeList { Dock = DockStyle.Fill };
			treeMain.DoubleClick += (s, e) => DoubleClickTree?.Invoke(this, e);
			treeMain.FocusedNodeChanged += (s, e) => FocusedNodeChanged?.Invoke(this, e);
			labelHeader = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20 };
			labelFooter = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 20 };
			panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
			AddButton(">>", (s, e) => OnClickButtonFastForward?.Invoke(this, e));
			AddButton(">", (s, e) => OnClickButtonForward?.Invoke(this, e));
			AddButton("<", (s, e) => OnClickButtonBack?.Invoke(this, e));
			AddButton("<<", (s, e) => OnClickButtonFastBack?.Invoke(this, e));
			Controls.Add(treeMain);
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
		public bool PanelHeaderVisible { get { return labelHeader.Visible; } set { labelHeader.Visible = value; } }
		public bool PanelFooterVisible { get { return labelFooter.Visible; } set { labelFooter.Visible = value; } }
		public bool PanelButtonsVisible { get { return panelButtons.Visible; } set { panelButtons.Visible = value; } }
		public bool PanelBodyVisible { get { return treeMain.Visible; } set { treeMain.Visible = value; } }

		/// <summary>
		/// Раскладывает заголовок, дерево, кнопки и подвал по текущему размеру панели.
		/// </summary>
		public void SetSize()
		{
			PerformLayout();
		}
	}
}
