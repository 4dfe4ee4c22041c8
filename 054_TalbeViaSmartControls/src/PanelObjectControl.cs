/*
 * Base layout for a panel that puts one body control under a header label, with a bar of four
 * navigation buttons and a footer label at the bottom. The subclasses pass in the table or tree
 * body. Each button click is raised as a panel event, with the panel as sender. The Visible
 * properties show or hide each part on its own.
 */
using System;
using System.Windows.Forms;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Общая часть панелей PanelObjectControlGrid и PanelObjectControlTree: заголовок, тело (таблица или дерево),
	/// подвал и кнопки перехода (в начало, назад, вперед, в конец).
	/// </summary>
	public abstract class PanelObjectControl : UserControl
	{
		/// <summary>
		/// One delegate per button, all with the shape of EventHandler.
		/// </summary>
		public delegate void OnButtonFastBackHandler(object sender, EventArgs e);
		public delegate void OnButtonBackHandler(object sender, EventArgs e);
		public delegate void OnButtonForwardHandler(object sender, EventArgs e);
		public delegate void OnButtonFastForwardHandler(object sender, EventArgs e);

		public event OnButtonFastBackHandler OnClickButtonFastBack;
		public event OnButtonBackHandler OnClickButtonBack;
		public event OnButtonForwardHandler OnClickButtonForward;
		public event OnButtonFastForwardHandler OnClickButtonFastForward;

		private readonly Label labelHeader;
		private readonly Label labelFooter;
		private readonly Control body;
		/// <summary>
		/// Public so that callers can add their own controls to the button bar.
		/// </summary>
		public readonly Panel panelButtons;

		protected PanelObjectControl(Control body)
		{
			this.body = body;
			// The body fills whatever space the docked labels and button bar leave free.
			body.Dock = DockStyle.Fill;
			labelHeader = new Label { Dock = DockStyle.Top, AutoSize = false, Height = 20 };
			labelFooter = new Label { Dock = DockStyle.Bottom, AutoSize = false, Height = 20 };
			panelButtons = new Panel { Dock = DockStyle.Bottom, Height = 28 };
			// WinForms docks the most recently added control first, so these Left-docked buttons
			// appear left to right as <<, <, >, >>. Each one raises its panel event with the
			// panel, not the button, as sender.
			AddButton(">>", (s, e) => OnClickButtonFastForward?.Invoke(this, e));
			AddButton(">", (s, e) => OnClickButtonForward?.Invoke(this, e));
			AddButton("<", (s, e) => OnClickButtonBack?.Invoke(this, e));
			AddButton("<<", (s, e) => OnClickButtonFastBack?.Invoke(this, e));
			// The body is added first so it is docked last and gets the remaining space. The
			// footer, added last, sits below the button bar at the very bottom.
			Controls.Add(body);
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

		/// <summary>
		/// These properties pass straight through to the child controls. Hiding a docked part lets
		/// the body grow into its space.
		/// </summary>
		public string TextHeadr { get { return labelHeader.Text; } set { labelHeader.Text = value; } }
		public string TextFooter { get { return labelFooter.Text; } set { labelFooter.Text = value; } }
		public bool PanelHeaderVisible { get { return labelHeader.Visible; } set { labelHeader.Visible = value; } }
		public bool PanelFooterVisible { get { return labelFooter.Visible; } set { labelFooter.Visible = value; } }
		public bool PanelButtonsVisible { get { return panelButtons.Visible; } set { panelButtons.Visible = value; } }
		public bool PanelBodyVisible { get { return body.Visible; } set { body.Visible = value; } }

		/// <summary>
		/// Раскладывает заголовок, тело, кнопки и подвал по текущему размеру панели.
		/// </summary>
		public void SetSize()
		{
			PerformLayout();
		}
	}
}
