// Stand-in for the DevExpress library: the ribbon, shown as page tabs whose groups are tool strips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars.Ribbon
{
	[Flags] public enum RibbonItemStyles { Default = 0, Large = 1, SmallWithText = 2, SmallWithoutText = 4, All = 7 }
	public enum RibbonQuickAccessToolbarLocation { Default, Above, Below, Hidden }

	/// <summary>Bar manager of a ribbon.</summary>
	public class RibbonBarManager : BarManager
	{
		public RibbonBarManager(RibbonControl ribbon) { Ribbon = ribbon; }
		public RibbonControl Ribbon { get; }

		protected override DevExpress.XtraBars.ViewInfo.BarSelectionInfo CreateSelectionInfo() { return new DevExpress.XtraBars.ViewInfo.RibbonSelectionInfo(this); }
	}

	/// <summary>A list that tells its owner when it changes.</summary>
	public class RibbonList<T> : CollectionBase where T : class
	{
		internal event EventHandler Changed;

		public T this[int index] { get { return (T)List[index]; } }
		public T this[string name] { get { return InnerList.OfType<T>().FirstOrDefault(i => (i as Component)?.Site?.Name == name || NameOf(i) == name); } }
		public int Add(T item) { return List.Add(item); }
		public void AddRange(T[] items) { foreach (var i in items) List.Add(i); }
		public void Insert(int index, T item) { List.Insert(index, item); }
		public void Remove(T item) { List.Remove(item); }
		public bool Contains(T item) { return List.Contains(item); }
		public int IndexOf(T item) { return List.IndexOf(item); }

		internal virtual string NameOf(T item) { return null; }

		protected override void OnInsertComplete(int index, object value) { OnAdded((T)value); Changed?.Invoke(this, EventArgs.Empty); }
		protected override void OnRemoveComplete(int index, object value) { Changed?.Invoke(this, EventArgs.Empty); }
		protected override void OnClearComplete() { Changed?.Invoke(this, EventArgs.Empty); }

		internal virtual void OnAdded(T item) { }
	}

	/// <summary>A group of item links in a page.</summary>
	public class RibbonPageGroup : Component, BarLinksHolder
	{
		private string _text = string.Empty;
		private bool _visible = true;

		public RibbonPageGroup() { ItemLinks.Changed += (s, e) => OnChanged(); }
		public RibbonPageGroup(string text) : this() { _text = text; }

		internal event EventHandler Changed;

		public string Name { get; set; }
		public object Tag { get; set; }
		public RibbonControl Ribbon { get { return Page?.Ribbon; } }
		public RibbonPage Page { get; internal set; }
		public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
		public string Text { get { return _text; } set { _text = value; OnChanged(); } }
		public bool Visible { get { return _visible; } set { _visible = value; OnChanged(); } }

		private void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
	}

	public class RibbonPageGroupCollection : RibbonList<RibbonPageGroup>
	{
		private readonly RibbonPage _page;
		internal RibbonPageGroupCollection(RibbonPage page) { _page = page; }
		internal override string NameOf(RibbonPageGroup item) { return item.Name; }
		internal override void OnAdded(RibbonPageGroup item) { item.Page = _page; item.Changed += (s, e) => _page.OnChanged(); }
	}

	/// <summary>A page of the ribbon.</summary>
	public class RibbonPage : Component
	{
		private string _text = string.Empty;
		private bool _visible = true;

		public RibbonPage()
		{
			Groups = new RibbonPageGroupCollection(this);
			Groups.Changed += (s, e) => OnChanged();
		}

		public RibbonPage(string text) : this() { _text = text; }

		internal event EventHandler Changed;

		public string Name { get; set; }
		public object Tag { get; set; }
		public RibbonPageGroupCollection Groups { get; }
		public RibbonPageCategory Category { get; internal set; }
		public RibbonControl Ribbon { get; internal set; }
		public string Text { get { return _text; } set { _text = value; OnChanged(); } }
		public bool Visible { get { return _visible; } set { _visible = value; OnChanged(); } }

		public override string ToString() { return Text; }

		internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
	}

	public class RibbonPageCollection : RibbonList<RibbonPage>
	{
		private readonly Action<RibbonPage> _onAdded;
		internal RibbonPageCollection(Action<RibbonPage> onAdded) { _onAdded = onAdded; }
		internal override string NameOf(RibbonPage item) { return item.Name; }
		internal override void OnAdded(RibbonPage item) { _onAdded(item); }
	}

	/// <summary>A coloured set of context pages.</summary>
	public class RibbonPageCategory : Component
	{
		private bool _visible = true;

		public RibbonPageCategory()
		{
			Pages = new RibbonPageCollection(p => { p.Category = this; p.Ribbon = Ribbon; p.Changed += (s, e) => OnChanged(); });
			Pages.Changed += (s, e) => OnChanged();
		}

		public RibbonPageCategory(string text, Color color) : this() { Text = text; Color = color; }

		internal event EventHandler Changed;

		public string Name { get; set; }
		public object Tag { get; set; }
		public string Text { get; set; }
		public Color Color { get; set; }
		public RibbonPageCollection Pages { get; }
		public RibbonControl Ribbon { get; internal set; }
		public bool Visible { get { return _visible; } set { _visible = value; OnChanged(); } }

		private void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
	}

	public class RibbonPageCategoryCollection : RibbonList<RibbonPageCategory>
	{
		private readonly RibbonControl _ribbon;
		internal RibbonPageCategoryCollection(RibbonControl ribbon) { _ribbon = ribbon; }
		internal override string NameOf(RibbonPageCategory item) { return item.Name; }
		internal override void OnAdded(RibbonPageCategory item) { item.Ribbon = _ribbon; item.Changed += (s, e) => _ribbon.Rebuild(); }
	}

	/// <summary>Quick access toolbar.</summary>
	public class RibbonQuickAccessToolbar : BarLinksHolder
	{
		private readonly RibbonControl _ribbon;

		internal RibbonQuickAccessToolbar(RibbonControl ribbon) { _ribbon = ribbon; }

		public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();

		/// <summary>Writes the ids of the toolbar's items to an XML file.</summary>
		public void SaveLayoutToXml(string path)
		{
			// The file holds only each item's Id and BeginGroup in elements of this stub's own,
			// not the library's layout format; restoring finds items by Id and skips ids the
			// manager lacks.
			new System.Xml.Linq.XElement("Toolbar", ItemLinks.Cast<BarItemLink>().Select(l => new System.Xml.Linq.XElement("Item", new System.Xml.Linq.XAttribute("Id", l.Item.Id), new System.Xml.Linq.XAttribute("BeginGroup", l.BeginGroup)))).Save(path);
		}

		/// <summary>Puts the items listed in the file (by id) on the toolbar.</summary>
		public void RestoreLayoutFromXml(string path)
		{
			if (!System.IO.File.Exists(path)) return;
			ItemLinks.Clear();
			foreach (var e in System.Xml.Linq.XElement.Load(path).Elements("Item"))
			{
				var item = _ribbon.Items.FindById((int)e.Attribute("Id"));
				if (item != null) ItemLinks.Add(item, (bool)e.Attribute("BeginGroup"));
			}
		}
	}

	/// <summary>The ribbon: page tabs on top, the selected page's groups as tool strips under them.</summary>
	public class RibbonControl : Control, ISupportInitialize
	{
		private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Top, Height = 24 };
		private readonly FlowLayoutPanel _groupsPanel = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = false };
		private readonly ToolStrip _toolbarStrip = new ToolStrip { Dock = DockStyle.Top, GripStyle = ToolStripGripStyle.Hidden };
		private RibbonPage _selectedPage;
		private int _initCount;
		private bool _rebuilding;

		public RibbonControl()
		{
			Manager = CreateBarManager();
			Toolbar = new RibbonQuickAccessToolbar(this);
			Pages = new RibbonPageCollection(p => { p.Ribbon = this; p.Changed += (s, e) => Rebuild(); });
			Pages.Changed += (s, e) => Rebuild();
			PageCategories = new RibbonPageCategoryCollection(this);
			PageCategories.Changed += (s, e) => Rebuild();
			Toolbar.ItemLinks.Changed += (s, e) => Toolbar.ItemLinks.Fill(_toolbarStrip.Items, false);
			Dock = DockStyle.Top;
			Height = 120;
			Controls.Add(_groupsPanel);
			Controls.Add(_tabs);
			Controls.Add(_toolbarStrip);
			_tabs.SelectedIndexChanged += (s, e) => { if (!_rebuilding && _tabs.SelectedTab != null) SelectedPage = (RibbonPage)_tabs.SelectedTab.Tag; };
		}

		protected virtual RibbonBarManager CreateBarManager() { return new RibbonBarManager(this); }

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			if (Manager.Form == null && Parent != null) Manager.Form = Parent;
		}

		public event ItemClickEventHandler ItemClick
		{
			add { Manager.ItemClick += value; }
			remove { Manager.ItemClick -= value; }
		}

		public RibbonBarManager Manager { get; }
		public RibbonPageCollection Pages { get; }
		public RibbonPageCategoryCollection PageCategories { get; }
		public BarManagerItems Items { get { return Manager.Items; } }
		public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
		public RibbonQuickAccessToolbar Toolbar { get; }
		public RibbonStatusBar StatusBar { get; set; }
		public object Images { get { return Manager.Images; } set { Manager.Images = value; } }
		public object LargeImages { get { return Manager.LargeImages; } set { Manager.LargeImages = value; } }
		public int MaxItemId { get { return Manager.MaxItemId; } set { Manager.MaxItemId = value; } }
		/// <summary>
		/// Minimized is only stored; the ribbon here keeps showing its groups, while the library
		/// collapses a minimized ribbon to its page tabs.
		/// </summary>
		public bool Minimized { get; set; }

		public RibbonQuickAccessToolbarLocation ToolbarLocation
		{
			// The getter gives Above for any shown toolbar, so Default or Below read back as
			// Above; the library returns the location that was set.
			get { return _toolbarStrip.Visible ? RibbonQuickAccessToolbarLocation.Above : RibbonQuickAccessToolbarLocation.Hidden; }
			set { _toolbarStrip.Visible = value != RibbonQuickAccessToolbarLocation.Hidden; if (value == RibbonQuickAccessToolbarLocation.Below) _toolbarStrip.SendToBack(); }
		}

		/// <summary>The first group of all pages with that name, or null.</summary>
		public RibbonPageGroup GetGroupByName(string name)
		{
			foreach (RibbonPage page in TotalPages) foreach (RibbonPageGroup group in page.Groups) if (group.Name == name) return group;
			return null;
		}

		/// <summary>All pages: the ribbon's own and those of its categories.</summary>
		public IEnumerable<RibbonPage> TotalPages
		{
			get
			{
				foreach (RibbonPage p in Pages) yield return p;
				foreach (RibbonPageCategory c in PageCategories) foreach (RibbonPage p in c.Pages) yield return p;
			}
		}

		public RibbonPage SelectedPage
		{
			get { return _selectedPage; }
			set
			{
				if (_selectedPage == value) return;
				_selectedPage = value;
				ShowGroups();
			}
		}

		public void SetPopupContextMenu(Control control, PopupMenuBase menu) { Manager.SetPopupContextMenu(control, menu); }

		public void BeginInit() { _initCount++; }
		public void EndInit() { if (--_initCount <= 0) { _initCount = 0; Rebuild(); } }

		/// <summary>Shows a tab for each visible page and the selected page's groups.</summary>
		internal void Rebuild()
		{
			if (_initCount > 0 || _rebuilding) return;
			_rebuilding = true;
			try
			{
				_tabs.TabPages.Clear();
				foreach (var page in TotalPages)
				{
					if (!page.Visible || (page.Category != null && !page.Category.Visible)) continue;
					var tab = new TabPage(page.Text) { Tag = page };
					// A category's Text is never shown here and its Color only becomes the tab
					// page's BackColor; the library draws the category caption in colour above its
					// pages.
					if (page.Category != null && !page.Category.Color.IsEmpty) tab.BackColor = page.Category.Color;
					_tabs.TabPages.Add(tab);
					if (page == _selectedPage) _tabs.SelectedTab = tab;
				}
				if ((_selectedPage == null || _tabs.SelectedTab == null || _tabs.SelectedTab.Tag != _selectedPage) && _tabs.TabPages.Count > 0)
					_selectedPage = (RibbonPage)_tabs.TabPages[0].Tag;
			}
			finally { _rebuilding = false; }
			ShowGroups();
		}

		private void ShowGroups()
		{
			_groupsPanel.Controls.Clear();
			if (_selectedPage == null) return;
			foreach (RibbonPageGroup group in _selectedPage.Groups)
			{
				if (!group.Visible) continue;
				var box = new GroupBox { Text = group.Text, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Padding = new Padding(2) };
				// Every item gets 32-pixel pictures with the caption under them; RibbonStyle is
				// not read, so the library's small-with-text and small-without-text layouts are
				// not reproduced.
				var strip = new ToolStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, LayoutStyle = ToolStripLayoutStyle.HorizontalStackWithOverflow, ImageScalingSize = new Size(32, 32) };
				group.ItemLinks.Fill(strip.Items, false);
				foreach (ToolStripItem item in strip.Items) { item.TextImageRelation = TextImageRelation.ImageAboveText; }
				box.Controls.Add(strip);
				_groupsPanel.Controls.Add(box);
			}
		}
	}

	/// <summary>Status bar of a ribbon form.</summary>
	public class RibbonStatusBar : StatusStrip, BarLinksHolder
	{
		public RibbonStatusBar()
		{
			Dock = DockStyle.Bottom;
			ItemLinks.Changed += (s, e) => ItemLinks.Fill(Items, false);
		}

		public RibbonControl Ribbon { get; set; }
		public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
	}

	/// <summary>Form with a ribbon.</summary>
	public class RibbonForm : XtraForm
	{
		public RibbonControl Ribbon { get; set; }
		public RibbonStatusBar StatusBar { get; set; }
	}

	/// <summary>Drop-down of a gallery; shown like a popup menu.</summary>
	public class GalleryDropDown : PopupMenu
	{
		public GalleryDropDown() { }
		public GalleryDropDown(IContainer container) : base(container) { }
	}

	/// <summary>Menu of the application button.</summary>
	public class ApplicationMenu : PopupMenu
	{
		public ApplicationMenu() { }
		public ApplicationMenu(IContainer container) : base(container) { }

	}
}
