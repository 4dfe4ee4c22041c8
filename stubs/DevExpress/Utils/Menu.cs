// Stand-in for the DevExpress library: menus built from items, shown as context menu strips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.Menu
{
	/// <summary>A menu command; Click is raised when it is chosen.</summary>
	public class DXMenuItem
	{
		public DXMenuItem() { }
		public DXMenuItem(string caption) { Caption = caption; }
		public DXMenuItem(string caption, EventHandler click) { Caption = caption; Click += click; }

		public event EventHandler Click;

		public string Caption { get; set; }
		public object Tag { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool BeginGroup { get; set; }
		public Image Image { get; set; }

		internal void OnClick() { Click?.Invoke(this, EventArgs.Empty); }
	}

	public class DXMenuItemCollection : CollectionBase
	{
		public DXMenuItem this[int index] { get { return (DXMenuItem)List[index]; } }
		public int Add(DXMenuItem item) { return List.Add(item); }
		public void Insert(int index, DXMenuItem item) { List.Insert(index, item); }
		public void Remove(DXMenuItem item) { List.Remove(item); }
	}

	/// <summary>A menu of items.</summary>
	public class DXPopupMenu : DXMenuItem
	{
		public DXMenuItemCollection Items { get; } = new DXMenuItemCollection();

		/// <summary>Shows the visible items at a point of a control.</summary>
		public void Show(Control control, Point point)
		{
			var strip = new ContextMenuStrip();
			foreach (DXMenuItem item in Items)
			{
				if (!item.Visible) continue;
				if (item.BeginGroup && strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
				var i = item;
				var stripItem = new ToolStripMenuItem(item.Caption, item.Image, (s, e) => i.OnClick()) { Enabled = item.Enabled };
				strip.Items.Add(stripItem);
			}
			strip.Closed += (s, e) => control.BeginInvoke((Action)strip.Dispose);
			if (strip.Items.Count > 0) strip.Show(control, point); else strip.Dispose();
		}
	}
}
