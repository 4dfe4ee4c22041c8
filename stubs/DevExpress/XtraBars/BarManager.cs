// Stand-in for the DevExpress library: bar manager, bars shown as tool strips, popup menus.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DevExpress.XtraBars
{
	/// <summary>Options of a bar.</summary>
	public class BarOptions
	{
		public bool AllowQuickCustomization { get; set; } = true;
		public bool DrawDragBorder { get; set; } = true;
		public bool UseWholeRow { get; set; }
		public bool MultiLine { get; set; }
		public bool DisableClose { get; set; }
		public bool DisableCustomization { get; set; }
	}

	/// <summary>Items of a manager.</summary>
	public class BarManagerItems : CollectionBase
	{
		private readonly BarManager _manager;

		internal BarManagerItems(BarManager manager) { _manager = manager; }

		public BarItem this[int index] { get { return (BarItem)List[index]; } }
		public BarItem this[string name] { get { return this.OfType<BarItem>().FirstOrDefault(i => i.Name == name); } }
		public int Add(BarItem item) { return Contains(item) ? List.IndexOf(item) : List.Add(item); }
		public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
		public bool Contains(BarItem item) { return List.Contains(item); }
		public BarItem FindById(int id) { return InnerList.OfType<BarItem>().FirstOrDefault(i => i.Id == id); }
		public void Remove(BarItem item) { List.Remove(item); }

		protected override void OnInsertComplete(int index, object value)
		{
			var item = (BarItem)value;
			item.Manager = _manager;
			if (item.Id < 0) item.Id = _manager.GetNewItemId();
		}

		public IEnumerable<T> OfType<T>() { return InnerList.OfType<T>(); }
	}

	public class Bars : CollectionBase
	{
		private readonly BarManager _manager;

		internal Bars(BarManager manager) { _manager = manager; }

		public Bar this[int index] { get { return (Bar)List[index]; } }
		public Bar this[string barName] { get { return InnerList.OfType<Bar>().FirstOrDefault(b => b.BarName == barName); } }
		public int Add(Bar bar) { return List.Add(bar); }
		public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }

		protected override void OnInsertComplete(int index, object value) { ((Bar)value).Manager = _manager; _manager.Rebuild(); }
	}

	public class BarDockControls : CollectionBase
	{
		public BarDockControl this[int index] { get { return (BarDockControl)List[index]; } }
		public int Add(BarDockControl control) { return List.Add(control); }
		public void AddRange(BarDockControl[] controls) { foreach (var c in controls) Add(c); }
	}

	/// <summary>Holds the items and bars of a form; shows each bar as a tool strip in the dock control of its side.</summary>
	public class BarManager : Component, ISupportInitialize
	{
		private int _initCount;
		private Control _form;
		private readonly Dictionary<Control, PopupMenuBase> _contextMenus = new Dictionary<Control, PopupMenuBase>();

		public BarManager() { Items = new BarManagerItems(this); Bars = new Bars(this); }
		public BarManager(IContainer container) : this() { container?.Add(this); }

		public event ItemClickEventHandler ItemClick;
		public event EventHandler EndCustomization;

		public BarManagerItems Items { get; }
		public Bars Bars { get; }
		public BarDockControls DockControls { get; } = new BarDockControls();
		public Bar MainMenu { get; set; }
		public Bar StatusBar { get; set; }
		public object Images { get; set; }
		public object LargeImages { get; set; }
		public int MaxItemId { get; set; }
		/// <summary>
		/// These flags are only stored here, and users cannot drag, customize or quick-customize
		/// the strips. DevExpress allows all of these when the flags are true.
		/// </summary>
		public bool AllowCustomization { get; set; } = true;
		public bool AllowQuickCustomization { get; set; } = true;
		public bool AllowShowToolbarsPopup { get; set; } = true;
		public bool AllowMoveBarOnToolbar { get; set; } = true;
		public bool ShowFullMenus { get; set; }

		public Control Form
		{
			get { return _form; }
			set
			{
				var oldForm = _form as Form;
				if (oldForm != null) oldForm.KeyDown -= OnFormKeyDown;
				_form = value;
				var form = (value as Form) ?? value?.FindForm();
				if (form != null) { form.KeyPreview = true; form.KeyDown += OnFormKeyDown; }
				Rebuild();
			}
		}

		private DevExpress.XtraBars.ViewInfo.BarSelectionInfo _selectionInfo;

		internal DevExpress.XtraBars.ViewInfo.BarSelectionInfo SelectionInfo { get { return _selectionInfo ?? (_selectionInfo = CreateSelectionInfo()); } }

		protected virtual DevExpress.XtraBars.ViewInfo.BarSelectionInfo CreateSelectionInfo() { return new DevExpress.XtraBars.ViewInfo.BarSelectionInfo(this); }

		/// <summary>A pressed shortcut clicks its item.</summary>
		private void OnFormKeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyData != Keys.None && SelectionInfo.ProcessShortcut(e.KeyData)) { e.Handled = true; e.SuppressKeyPress = true; }
		}

		public int GetNewItemId() { return MaxItemId++; }

		/// <summary>Writes the bars' layout: per bar its name, visibility, dock style, row and column.</summary>
		public void SaveToStream(System.IO.Stream stream)
		{
			// Only each bar's name, visibility and placement are written here. A DevExpress layout
			// also keeps the bars' item links and other user customization.
			new System.Xml.Linq.XElement("Bars", Bars.Cast<Bar>().Select(b => new System.Xml.Linq.XElement("Bar",
				new System.Xml.Linq.XAttribute("Name", b.BarName ?? string.Empty), new System.Xml.Linq.XAttribute("Visible", b.Visible),
				new System.Xml.Linq.XAttribute("DockStyle", b.DockStyle), new System.Xml.Linq.XAttribute("DockRow", b.DockRow), new System.Xml.Linq.XAttribute("DockCol", b.DockCol)))).Save(stream);
		}

		public void RestoreFromStream(System.IO.Stream stream)
		{
			foreach (var e in System.Xml.Linq.XElement.Load(stream).Elements("Bar"))
			{
				var bar = Bars[(string)e.Attribute("Name")];
				if (bar == null) continue;
				bar.Visible = (bool)e.Attribute("Visible");
				BarDockStyle dock;
				if (Enum.TryParse((string)e.Attribute("DockStyle"), out dock)) bar.DockStyle = dock;
				bar.DockRow = (int)e.Attribute("DockRow");
				bar.DockCol = (int)e.Attribute("DockCol");
			}
			Rebuild();
			EndCustomization?.Invoke(this, EventArgs.Empty);
		}

		internal void RaiseItemClick(ItemClickEventArgs e) { ItemClick?.Invoke(this, e); }

		public void BeginUpdate() { _initCount++; }
		public void EndUpdate() { if (--_initCount <= 0) { _initCount = 0; Rebuild(); } }

		void ISupportInitialize.BeginInit() { BeginUpdate(); }
		void ISupportInitialize.EndInit() { EndUpdate(); }

		/// <summary>Shows the menu when the control is right-clicked.</summary>
		public void SetPopupContextMenu(Control control, PopupMenuBase menu)
		{
			if (control == null) return;
			if (!_contextMenus.ContainsKey(control)) control.MouseUp += OnContextMouseUp;
			if (menu == null) { _contextMenus.Remove(control); control.MouseUp -= OnContextMouseUp; }
			else _contextMenus[control] = menu;
		}

		public void SetBarPopupMenu(Bar bar, PopupMenu menu) { if (bar != null) bar.PopupMenu = menu; }

		private void OnContextMouseUp(object sender, MouseEventArgs e)
		{
			PopupMenuBase menu;
			var control = (Control)sender;
			if (e.Button == MouseButtons.Right && _contextMenus.TryGetValue(control, out menu)) menu.ShowPopup(control.PointToScreen(e.Location));
		}

		/// <summary>Puts the bars' strips into the dock controls (or onto the form).</summary>
		internal void Rebuild()
		{
			if (_initCount > 0 || _form == null) return;
			foreach (Bar bar in Bars)
			{
				var strip = bar.Strip;
				// Strips are added in the order of Bars, so DockRow and DockCol do not decide
				// their row or position here. DevExpress places each bar at its row and column.
				var target = FindDockControl(bar.DockStyle) ?? _form;
				if (strip.Parent != target) target.Controls.Add(strip);
				// Any dock style other than Bottom, Left and Right, floating ones included, ends
				// up docked at the top. DevExpress shows a floating bar in a window of its own.
				strip.Dock = bar.DockStyle == BarDockStyle.Bottom ? DockStyle.Bottom : bar.DockStyle == BarDockStyle.Left ? DockStyle.Left : bar.DockStyle == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
				bar.RebuildStrip();
			}
			foreach (BarDockControl dock in DockControls) dock.FitToContent();
		}

		private Control FindDockControl(BarDockStyle style)
		{
			var dock = style == BarDockStyle.Bottom ? DockStyle.Bottom : style == BarDockStyle.Left ? DockStyle.Left : style == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
			return DockControls.OfType<BarDockControl>().FirstOrDefault(d => d.Dock == dock);
		}
	}

	/// <summary>A tool bar, main menu or status bar.</summary>
	public class Bar : BarLinksHolder
	{
		private ToolStrip _strip;
		private bool _visible = true;

		public Bar()
		{
			ItemLinks = new BarItemLinkCollection();
			LinksPersistInfo = new LinksInfo(ItemLinks);
			ItemLinks.Changed += (s, e) => RebuildStrip();
		}

		public Bar(BarManager manager) : this() { manager?.Bars.Add(this); }
		public Bar(BarManager manager, string name) : this(manager) { BarName = name; Text = name; }

		public BarManager Manager { get; internal set; }
		public string BarName { get; set; }
		public string Text { get; set; }
		public int DockCol { get; set; }
		public int DockRow { get; set; }
		public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
		public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
		public int Offset { get; set; }
		public BarOptions OptionsBar { get; } = new BarOptions();
		public BarItemLinkCollection ItemLinks { get; }
		public LinksInfo LinksPersistInfo { get; }
		internal PopupMenu PopupMenu { get; set; }

		public bool Visible
		{
			get { return _visible; }
			set { _visible = value; if (_strip != null) _strip.Visible = value; }
		}

		public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }

		public bool IsMainMenu { get { return Manager != null && Manager.MainMenu == this; } }
		public bool IsStatusBar { get { return Manager != null && Manager.StatusBar == this; } }
		public bool IsFloating { get { return DockStyle == BarDockStyle.None; } }

		/// <summary>Puts the bar at its DockRow/DockCol again.</summary>
		public void ApplyDockRowCol() { Manager?.Rebuild(); }

		internal ToolStrip Strip
		{
			get
			{
				if (_strip == null)
				{
					_strip = Manager != null && Manager.MainMenu == this ? new MenuStrip() : Manager != null && Manager.StatusBar == this ? new StatusStrip() : new ToolStrip();
					_strip.Visible = _visible;
					_strip.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right && PopupMenu != null) PopupMenu.ShowPopup(_strip.PointToScreen(e.Location)); };
				}
				return _strip;
			}
		}

		internal void RebuildStrip()
		{
			if (_strip == null) return;
			ItemLinks.Fill(_strip.Items, _strip is MenuStrip);
		}
	}

	/// <summary>Area at a side of the form that holds the bars docked there.</summary>
	public class BarDockControl : Panel
	{
		public BarDockControl() { Size = Size.Empty; }

		public BarManager Manager { get; set; }

		internal void FitToContent()
		{
			int extent = 0;
			foreach (Control c in Controls)
				if (c.Visible) extent += Dock == DockStyle.Left || Dock == DockStyle.Right ? c.Width : c.Height;
			if (Dock == DockStyle.Left || Dock == DockStyle.Right) Width = extent; else Height = extent;
		}
	}

	public class StandaloneBarDockControl : BarDockControl
	{
	}

	/// <summary>Context menu built from item links.</summary>
	public class PopupMenuBase : Component, BarLinksHolder, ISupportInitialize
	{
		private readonly ContextMenuStrip _strip = new ContextMenuStrip();

		protected PopupMenuBase()
		{
			ItemLinks = new BarItemLinkCollection();
			LinksPersistInfo = new LinksInfo(ItemLinks);
			_strip.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
		}

		public event CancelEventHandler BeforePopup;
		public event EventHandler Popup;
		public event EventHandler CloseUp;

		private int _updateCount;

		public string Name { get; set; }
		public string MenuCaption { get; set; }
		public bool ShowCaption { get; set; }

		public void BeginUpdate() { _updateCount++; }
		public void EndUpdate() { if (_updateCount > 0) _updateCount--; }
		public BarManager Manager { get; set; }
		public DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get; set; }
		public BarItemLinkCollection ItemLinks { get; }
		public LinksInfo LinksPersistInfo { get; }
		public bool Visible { get { return _strip.Visible; } }

		public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }

		/// <summary>Raises BeforePopup, builds the menu from the links and shows it at a screen point.</summary>
		public void ShowPopup(Point screenPoint)
		{
			var e = new CancelEventArgs();
			BeforePopup?.Invoke(this, e);
			if (e.Cancel || _updateCount > 0) return;
			ItemLinks.Fill(_strip.Items, true);
			if (ShowCaption && !string.IsNullOrEmpty(MenuCaption)) { _strip.Items.Insert(0, new ToolStripLabel(MenuCaption) { Font = new Font(_strip.Font, FontStyle.Bold) }); _strip.Items.Insert(1, new ToolStripSeparator()); }
			Popup?.Invoke(this, EventArgs.Empty);
			if (_strip.Items.Count > 0) _strip.Show(screenPoint);
		}

		public void ShowPopup(BarManager manager, Point screenPoint) { Manager = manager; ShowPopup(screenPoint); }

		public void HidePopup() { _strip.Close(); }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }

		protected override void Dispose(bool disposing)
		{
			if (disposing) _strip.Dispose();
			base.Dispose(disposing);
		}
	}

	public class PopupMenu : PopupMenuBase
	{
		public PopupMenu() { }
		public PopupMenu(IContainer container) { container?.Add(this); }
		public PopupMenu(BarManager manager) { Manager = manager; }
	}

	/// <summary>Panel shown as a drop-down.</summary>
	public class PopupControlContainer : Panel, ISupportInitialize
	{
		private ToolStripDropDown _dropDown;
		private DevExpress.XtraEditors.Controls.BorderStyles _borderStyle;

		public PopupControlContainer() { Visible = false; }
		public PopupControlContainer(IContainer container) : this() { }

		public event EventHandler CloseUp;

		public bool CloseOnLostFocus { get; set; } = true;
		public bool CloseOnOuterMouseClick { get; set; } = true;
		public bool ShowSizeGrip { get; set; }

		public new DevExpress.XtraEditors.Controls.BorderStyles BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; base.BorderStyle = value == DevExpress.XtraEditors.Controls.BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}

		public BarManager Manager { get; set; }
		public DevExpress.XtraBars.Ribbon.RibbonControl Ribbon { get; set; }
		public bool ShowCloseButton { get; set; }

		public void ShowPopup(Point screenPoint)
		{
			if (_dropDown == null)
			{
				// AutoClose takes the value of CloseOnOuterMouseClick, and the host takes the
				// panel's Size, only when the drop-down is first built. ShowSizeGrip and
				// ShowCloseButton draw nothing here, unlike DevExpress.
				_dropDown = new ToolStripDropDown { AutoClose = CloseOnOuterMouseClick };
				_dropDown.Items.Add(new ToolStripControlHost(this) { AutoSize = false, Size = Size });
				_dropDown.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
			}
			Visible = true;
			_dropDown.Show(screenPoint);
		}

		public void HidePopup() { _dropDown?.Close(); }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}
