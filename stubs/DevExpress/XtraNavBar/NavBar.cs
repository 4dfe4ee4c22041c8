// Stand-in for the DevExpress library: navigation pane that shows the active group's container and a button per group.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraNavBar
{
	public enum NavBarGroupStyle { Default, LargeIconsText, SmallIconsText, LargeIconsList, SmallIconsList, ControlContainer }
	public enum NavBarViewKind { Default, ExplorerBar, SideBar, NavigationPane }

	/// <summary>The panel of a group that holds the group's controls.</summary>
	public class NavBarGroupControlContainer : Panel
	{
		public NavBarGroupControlContainer() { Appearance.Changed += (s, e) => Appearance.ApplyTo(this); }

		public DevExpress.Utils.AppearanceObject Appearance { get; } = new DevExpress.Utils.AppearanceObject();
	}

	/// <summary>A group of the navigation pane.</summary>
	public class NavBarGroup : Component
	{
		private string _caption = string.Empty;
		private bool _visible = true;

		public NavBarControl NavBar { get; internal set; }
		public string Name { get; set; }
		public object Tag { get; set; }
		/// <summary>
		/// GroupStyle, GroupClientHeight and Expanded are only stored, and a group shows just its
		/// ControlContainer, unlike DevExpress, which draws item links for the styles other than
		/// ControlContainer.
		/// </summary>
		public NavBarGroupStyle GroupStyle { get; set; }
		public int GroupClientHeight { get; set; }
		public bool Expanded { get; set; }
		public NavBarGroupControlContainer ControlContainer { get; set; }
		public string Caption { get { return _caption; } set { _caption = value; NavBar?.Rebuild(); } }
		public bool Visible { get { return _visible; } set { _visible = value; NavBar?.Rebuild(); } }
	}

	/// <summary>An item of the navigation bar.</summary>
	public class NavBarItem : Component
	{
		public string Name { get; set; }
		public string Caption { get; set; }
	}

	public class NavGroupCollection : CollectionBase
	{
		private readonly NavBarControl _navBar;

		internal NavGroupCollection(NavBarControl navBar) { _navBar = navBar; }

		public NavBarGroup this[int index] { get { return (NavBarGroup)List[index]; } }
		public int Add(NavBarGroup group) { return List.Add(group); }
		public NavBarGroup Add() { var g = new NavBarGroup(); List.Add(g); return g; }
		public void AddRange(NavBarGroup[] groups) { foreach (var g in groups) List.Add(g); }
		public void Remove(NavBarGroup group) { List.Remove(group); }
		public bool Contains(NavBarGroup group) { return List.Contains(group); }

		protected override void OnInsertComplete(int index, object value) { ((NavBarGroup)value).NavBar = _navBar; _navBar.Rebuild(); }
		protected override void OnRemoveComplete(int index, object value) { ((NavBarGroup)value).NavBar = null; _navBar.Rebuild(); }
	}

	public class NavBarGroupEventArgs : EventArgs
	{
		public NavBarGroupEventArgs(NavBarGroup group) { Group = group; }
		public NavBarGroup Group { get; }
	}
	public delegate void NavBarGroupEventHandler(object sender, NavBarGroupEventArgs e);

	public class OptionsNavPane
	{
		/// <summary>
		/// Only stored: this pane neither collapses nor shows an expand button, as the DevExpress
		/// navigation pane does.
		/// </summary>
		public int ExpandedWidth { get; set; }
		public bool ShowExpandButton { get; set; } = true;
	}

	/// <summary>Shows the active group's container above one button per visible group; raises ActiveGroupChanged.</summary>
	public class NavBarControl : Control, ISupportInitialize
	{
		private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, AutoSize = true, FlowDirection = FlowDirection.TopDown, WrapContents = false };
		private readonly Label _header = new Label { Dock = DockStyle.Top, Height = 22, TextAlign = ContentAlignment.MiddleLeft, Font = new Font(SystemFonts.DefaultFont, FontStyle.Bold) };
		private NavBarGroup _activeGroup;
		private int _updateCount;

		public NavBarControl()
		{
			Groups = new NavGroupCollection(this);
			Controls.Add(_header);
			Controls.Add(_buttons);
		}

		public event NavBarGroupEventHandler ActiveGroupChanged;

		public NavGroupCollection Groups { get; }
		public System.Collections.Generic.List<NavBarItem> Items { get; } = new System.Collections.Generic.List<NavBarItem>();
		public OptionsNavPane OptionsNavPane { get; } = new OptionsNavPane();
		/// <summary>
		/// Only stored, so the look never changes, whereas DevExpress switches among the
		/// ExplorerBar, SideBar and NavigationPane views.
		/// </summary>
		public NavBarViewKind PaintStyleKind { get; set; }
		public bool StoreDefaultPaintStyleName { get; set; }
		public string ContentButtonHint { get; set; }

		public NavBarGroup ActiveGroup
		{
			get { return _activeGroup; }
			set
			{
				if (_activeGroup == value) return;
				_activeGroup = value;
				Rebuild();
				ActiveGroupChanged?.Invoke(this, new NavBarGroupEventArgs(value));
			}
		}

		public void BeginUpdate() { _updateCount++; }
		public void EndUpdate() { if (--_updateCount <= 0) { _updateCount = 0; Rebuild(); } }

		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }

		internal void Rebuild()
		{
			if (_updateCount > 0) return;
			var visible = Groups.Cast<NavBarGroup>().Where(g => g.Visible).ToList();
			if (_activeGroup == null || !visible.Contains(_activeGroup)) _activeGroup = visible.FirstOrDefault();
			_buttons.Controls.Clear();
			foreach (var group in visible)
			{
				var g = group;
				var button = new Button { Text = group.Caption, Width = Math.Max(50, Width - 6), Height = 26, TextAlign = ContentAlignment.MiddleLeft, ImageAlign = ContentAlignment.MiddleLeft, TextImageRelation = TextImageRelation.ImageBeforeText, FlatStyle = g == _activeGroup ? FlatStyle.Flat : FlatStyle.Standard };
				button.Click += (s, e) => ActiveGroup = g;
				_buttons.Controls.Add(button);
			}
			_header.Text = _activeGroup?.Caption;
			foreach (NavBarGroup group in Groups)
			{
				var container = group.ControlContainer;
				if (container == null) continue;
				if (container.Parent != this) Controls.Add(container);
				container.Dock = DockStyle.Fill;
				container.Visible = group == _activeGroup;
				if (container.Visible) container.BringToFront();
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			foreach (Control c in _buttons.Controls) c.Width = Math.Max(50, Width - 6);
		}
	}
}
