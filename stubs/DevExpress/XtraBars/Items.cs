// Stand-in for the DevExpress library: bar items, their links and click events.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
	public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
	[Flags] public enum BarLinkUserDefines { None = 0, Caption = 1, Glyph = 2, PaintStyle = 4, Width = 8 }

	public class LinkEventArgs : EventArgs
	{
		public LinkEventArgs(BarItemLink link) { Link = link; }
		public BarItemLink Link { get; }
	}
	public delegate void LinkEventHandler(object sender, LinkEventArgs e);

	/// <summary>A named group of items.</summary>
	public class BarManagerCategory
	{
		public BarManagerCategory(string name) { Name = name; }
		public string Name { get; set; }
	}
	public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
	public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
	public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
	[Flags] public enum BarCanDockStyle { Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }

	public class ItemClickEventArgs : EventArgs
	{
		public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
		public BarItem Item { get; }
		public BarItemLink Link { get; }
	}
	public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

	/// <summary>A key combination shown beside an item.</summary>
	public class BarShortcut : KeyShortcut
	{
		public BarShortcut() { }
		public BarShortcut(Keys key) : base(key) { }
		/// <summary>
		/// The two keys are joined into one combination here; in the library the second argument is
		/// a second keystroke, so the shortcut is a two-step chord such as Ctrl+K then Ctrl+C.
		/// </summary>
		public BarShortcut(Keys key1, Keys key2) : base(key1 | key2) { }

		public static new readonly BarShortcut Empty = new BarShortcut();
	}

	/// <summary>A command shown by its links in bars, menus and ribbon groups; raises ItemClick.</summary>
	public class BarItem : Component
	{
		private string _caption = string.Empty;
		private bool _enabled = true;
		private BarItemVisibility _visibility;
		private Image _glyph, _largeGlyph;
		private BarManager _manager;
		private int _updateCount;
		private bool _changedWhileUpdating;

		public event ItemClickEventHandler ItemClick;

		/// <summary>Raised when a shown property changes, so that links redraw.</summary>
		internal event EventHandler Changed;

		public BarManager Manager
		{
			get { return _manager; }
			set { if (_manager == value) return; _manager?.Items.Remove(this); _manager = value; if (value != null && !value.Items.Contains(this)) value.Items.Add(this); }
		}

		public string Name { get; set; }
		public int Id { get; set; } = -1;
		public object Tag { get; set; }
		public string Hint { get; set; }
		public string Description { get; set; }
		public SuperToolTip SuperTip { get; set; }
		public BarShortcut ItemShortcut { get; set; } = new BarShortcut();
		public BarItemPaintStyle PaintStyle { get; set; }
		public int ImageIndex { get; set; } = -1;
		public int LargeImageIndex { get; set; } = -1;
		public int ImageIndexDisabled { get; set; } = -1;
		public BarManagerCategory Category { get; set; }
		public DevExpress.XtraBars.Ribbon.RibbonItemStyles RibbonStyle { get; set; }
		public List<BarItemLink> Links { get; } = new List<BarItemLink>();

		public string Caption { get { return _caption; } set { _caption = value ?? string.Empty; OnChanged(); } }
		public bool Enabled { get { return _enabled; } set { _enabled = value; OnChanged(); } }
		public BarItemVisibility Visibility { get { return _visibility; } set { _visibility = value; OnChanged(); } }
		public Image Glyph { get { return _glyph; } set { _glyph = value; OnChanged(); } }
		public Image LargeGlyph { get { return _largeGlyph; } set { _largeGlyph = value; OnChanged(); } }

		internal bool IsShown { get { return _visibility == BarItemVisibility.Always || _visibility == BarItemVisibility.OnlyInRuntime; } }

		public void PerformClick() { OnClick(Links.FirstOrDefault()); }

		/// <summary>Makes a link of this item in the holder.</summary>
		protected internal virtual BarItemLink CreateLink(BarItemLinkCollection holder) { return new BarItemLink(this, holder); }

		/// <summary>Raises ItemClick on the item and on its manager.</summary>
		protected internal virtual void OnClick(BarItemLink link)
		{
			if (!Enabled) return;
			var e = new ItemClickEventArgs(this, link);
			ItemClick?.Invoke(this, e);
			Manager?.RaiseItemClick(e);
		}

		public void BeginUpdate() { _updateCount++; }

		public void EndUpdate()
		{
			if (_updateCount > 0 && --_updateCount == 0 && _changedWhileUpdating) { _changedWhileUpdating = false; OnChanged(); }
		}

		protected void OnChanged()
		{
			if (_updateCount > 0) { _changedWhileUpdating = true; return; }
			Changed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Makes the strip item that shows a link of this item.</summary>
		internal virtual ToolStripItem CreateStripItem(BarItemLink link, bool inMenu)
		{
			ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
			item.Click += (s, e) => OnClick(link);
			return item;
		}

		internal virtual void UpdateStripItem(ToolStripItem item)
		{
			item.Text = Caption;
			// Only Glyph and LargeGlyph give the picture: ImageIndex and the manager's image lists
			// are not read, and PaintStyle is ignored, so the caption and any glyph are both shown
			// whatever the paint style, unlike the library.
			item.Image = Glyph ?? LargeGlyph;
			item.Enabled = Enabled;
			// The tooltip comes from Hint alone; a SuperTip is never shown here, unlike the
			// library.
			item.ToolTipText = Hint;
			var menuItem = item as ToolStripMenuItem;
			// The shortcut is only written beside the menu text; pressing the keys does not click
			// the item here, while the library runs the item when its ItemShortcut is pressed.
			if (menuItem != null && ItemShortcut != null && ItemShortcut.IsExist)
				menuItem.ShortcutKeyDisplayString = ItemShortcut.ToString();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				foreach (var link in Links.ToArray()) link.Holder?.Remove(link);
				Manager = null;
			}
			base.Dispose(disposing);
		}
	}

	/// <summary>Button that can stay down; buttons of one GroupIndex release each other.</summary>
	public class BarBaseButtonItem : BarItem
	{
		private bool _down;

		public virtual BarButtonStyle ButtonStyle { get; set; }
		public int GroupIndex { get; set; }

		public bool Down
		{
			get { return _down; }
			set
			{
				if (_down == value) return;
				_down = value;
				if (value && GroupIndex != 0 && Manager != null)
					foreach (var other in Manager.Items.OfType<BarBaseButtonItem>())
						if (other != this && other.GroupIndex == GroupIndex) other.Down = false;
				OnChanged();
				OnDownChanged();
			}
		}

		protected virtual void OnDownChanged() { }

		protected internal override void OnClick(BarItemLink link)
		{
			if (!Enabled) return;
			if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown) Down = GroupIndex != 0 ? true : !Down;
			base.OnClick(link);
		}

		internal override void UpdateStripItem(ToolStripItem item)
		{
			base.UpdateStripItem(item);
			var button = item as ToolStripButton;
			if (button != null) button.Checked = Down;
			var menuItem = item as ToolStripMenuItem;
			if (menuItem != null) menuItem.Checked = Down;
		}
	}

	/// <summary>Button item; with ButtonStyle Check it stays down, with DropDown it opens its menu.</summary>
	public class BarButtonItem : BarBaseButtonItem
	{
		public BarButtonItem() { }
		public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; }
		public BarButtonItem(BarManager manager, string caption, int imageIndex) : this(manager, caption) { ImageIndex = imageIndex; }

		public PopupMenu DropDownControl { get; set; }

		protected internal override BarItemLink CreateLink(BarItemLinkCollection holder) { return new BarButtonItemLink(this, holder); }

		protected internal override void OnClick(BarItemLink link)
		{
			// The popup opens at the mouse pointer, and ItemClick is raised on the same click; the
			// library drops the menu below the button when its arrow is clicked and raises
			// ItemClick only for the main part.
			if (Enabled && DropDownControl != null && ButtonStyle == BarButtonStyle.DropDown) DropDownControl.ShowPopup(Cursor.Position);
			base.OnClick(link);
		}
	}

	/// <summary>Item with a check mark: a button that is always a check button; Checked is Down.</summary>
	public class BarCheckItem : BarBaseButtonItem
	{
		public BarCheckItem() { }
		public BarCheckItem(BarManager manager) { Manager = manager; }
		public BarCheckItem(BarManager manager, bool isChecked) : this(manager) { Checked = isChecked; }

		public event ItemClickEventHandler CheckedChanged;

		public override BarButtonStyle ButtonStyle { get { return BarButtonStyle.Check; } set { } }

		public bool Checked { get { return Down; } set { Down = value; } }

		protected internal override BarItemLink CreateLink(BarItemLinkCollection holder) { return new BarCheckItemLink(this, holder); }

		protected override void OnDownChanged()
		{
			base.OnDownChanged();
			CheckedChanged?.Invoke(this, new ItemClickEventArgs(this, null));
		}
	}

	/// <summary>Text item.</summary>
	public class BarStaticItem : BarItem
	{
		public bool AutoSize { get; set; } = true;
		public int Width { get; set; }

		internal override ToolStripItem CreateStripItem(BarItemLink link, bool inMenu) { return new ToolStripLabel(); }
	}

	/// <summary>Item that hosts an editor.</summary>
	public class BarEditItem : BarItem
	{
		private object _editValue;

		public event EventHandler EditValueChanged;

		public RepositoryItem Edit { get; set; }
		public int Width { get; set; } = 100;

		public object EditValue
		{
			get { return _editValue; }
			set { if (Equals(_editValue, value)) return; _editValue = value; OnChanged(); EditValueChanged?.Invoke(this, EventArgs.Empty); }
		}

		internal override ToolStripItem CreateStripItem(BarItemLink link, bool inMenu)
		{
			var editor = (Edit ?? new RepositoryItemTextEdit()).CreateEditor();
			editor.Width = Width;
			editor.EditValue = EditValue;
			editor.EditValueChanged += (s, e) => EditValue = editor.EditValue;
			return new ToolStripControlHost(editor);
		}

		internal override void UpdateStripItem(ToolStripItem item)
		{
			item.Enabled = Enabled;
			var editor = ((ToolStripControlHost)item).Control as DevExpress.XtraEditors.BaseEdit;
			if (editor != null) editor.EditValue = EditValue;
		}
	}

	/// <summary>A place of an item in a bar, menu or ribbon group.</summary>
	public class BarItemLink
	{
		private bool _beginGroup;
		private bool _visible = true;

		protected internal BarItemLink(BarItem item, BarItemLinkCollection holder) { Item = item; Holder = holder; }

		public BarItem Item { get; }
		public BarItemLinkCollection Holder { get; internal set; }
		public int ItemId { get { return Item.Id; } }
		public int ImageIndex { get; set; } = -1;
		public BarLinkUserDefines UserDefine { get; set; }
		public string UserCaption { get; set; }
		/// <summary>The item's caption, or the link's own once one is set.</summary>
		public string Caption
		{
			get { return (UserDefine & BarLinkUserDefines.Caption) != 0 ? UserCaption : Item.Caption; }
			set { UserCaption = value; UserDefine |= BarLinkUserDefines.Caption; Holder?.OnChanged(); }
		}

		/// <summary>Removes the link from its holder.</summary>
		public void Dispose() { Holder?.Remove(this); }
		public bool BeginGroup { get { return _beginGroup; } set { _beginGroup = value; Holder?.OnChanged(); } }
		public bool Visible { get { return _visible; } set { _visible = value; Holder?.OnChanged(); } }
		public object Data { get; set; }
	}

	public class BarButtonItemLink : BarItemLink
	{
		protected internal BarButtonItemLink(BarItem item, BarItemLinkCollection holder) : base(item, holder) { }

		public new BarButtonItem Item { get { return (BarButtonItem)base.Item; } }
	}

	public class BarCheckItemLink : BarItemLink
	{
		protected internal BarCheckItemLink(BarItem item, BarItemLinkCollection holder) : base(item, holder) { }

		public new BarCheckItem Item { get { return (BarCheckItem)base.Item; } }
	}

	/// <summary>The links of a bar, menu, sub-menu or ribbon group; raises Changed so that the owner rebuilds.</summary>
	public class BarItemLinkCollection : IEnumerable
	{
		private readonly List<BarItemLink> _links = new List<BarItemLink>();

		internal event EventHandler Changed;
		internal event LinkEventHandler LinkAdded;

		public int Count { get { return _links.Count; } }
		public BarItemLink this[int index] { get { return _links[index]; } }

		public BarItemLink Add(BarItem item) { return Insert(_links.Count, item); }
		public BarItemLink Add(BarItem item, bool beginGroup) { var link = Add(item); link.BeginGroup = beginGroup; return link; }

		public BarItemLink Insert(int index, BarItem item)
		{
			var link = item.CreateLink(this);
			_links.Insert(index, link);
			item.Links.Add(link);
			item.Changed += OnItemChanged;
			OnChanged();
			LinkAdded?.Invoke(this, new LinkEventArgs(link));
			return link;
		}

		public BarItemLink Insert(BarItemLink before, BarItem item) { int index = _links.IndexOf(before); return Insert(index < 0 ? _links.Count : index, item); }

		public void Remove(BarItemLink link)
		{
			if (!_links.Remove(link)) return;
			Detach(link);
			OnChanged();
		}

		public void Remove(BarItem item) { var link = _links.FirstOrDefault(l => l.Item == item); if (link != null) Remove(link); }

		public void RemoveAt(int index) { Remove(_links[index]); }

		public int IndexOf(BarItemLink link) { return _links.IndexOf(link); }

		public void Clear()
		{
			foreach (var link in _links) Detach(link);
			_links.Clear();
			OnChanged();
		}

		public IEnumerator GetEnumerator() { return _links.GetEnumerator(); }

		internal void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

		private void Detach(BarItemLink link)
		{
			link.Item.Links.Remove(link);
			link.Item.Changed -= OnItemChanged;
			link.Holder = null;
		}

		private void OnItemChanged(object sender, EventArgs e) { OnChanged(); }

		/// <summary>Fills strip items from the links: shown items, with separators before groups.</summary>
		internal void Fill(ToolStripItemCollection target, bool inMenu)
		{
			target.Clear();
			foreach (var link in _links)
			{
				if (!link.Visible || !link.Item.IsShown) continue;
				if (link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
				var stripItem = link.Item.CreateStripItem(link, inMenu);
				link.Item.UpdateStripItem(stripItem);
				// Of a link's own settings only the caption is applied; the link's ImageIndex and
				// a user-defined glyph, paint style or width are ignored here, unlike the library.
				if ((link.UserDefine & BarLinkUserDefines.Caption) != 0) stripItem.Text = link.UserCaption;
				target.Add(stripItem);
			}
		}
	}

	/// <summary>An item and whether a group begins with it, as designers list them.</summary>
	public class LinkPersistInfo
	{
		public LinkPersistInfo(BarItem item) : this(item, false) { }
		public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; }
		public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption) : this(item) { UserDefine = userDefine; Caption = caption; }
		public BarItem Item { get; }
		public bool BeginGroup { get; }
		public BarLinkUserDefines UserDefine { get; }
		public string Caption { get; }
	}

	/// <summary>Persisted links: adding them adds links to the owner.</summary>
	public class LinksInfo : CollectionBase
	{
		private readonly BarItemLinkCollection _links;

		public LinksInfo() { }

		internal LinksInfo(BarItemLinkCollection links) { _links = links; }

		public void Add(LinkPersistInfo info) { List.Add(info); }
		public void AddRange(LinkPersistInfo[] infos) { foreach (var i in infos) List.Add(i); }

		protected override void OnInsertComplete(int index, object value)
		{
			var info = (LinkPersistInfo)value;
			if (_links == null) return;
			var link = _links.Add(info.Item, info.BeginGroup);
			link.UserDefine = info.UserDefine;
			link.UserCaption = info.Caption;
		}
	}

	/// <summary>Something that owns item links.</summary>
	public interface BarLinksHolder
	{
		BarItemLinkCollection ItemLinks { get; }
	}

	/// <summary>Item with its own links (sub-menu).</summary>
	public class BarCustomContainerItem : BarItem, BarLinksHolder
	{
		public BarCustomContainerItem()
		{
			ItemLinks = new BarItemLinkCollection();
			LinksPersistInfo = new LinksInfo(ItemLinks);
			ItemLinks.Changed += (s, e) => OnChanged();
		}

		public event EventHandler Popup;
		public event EventHandler CloseUp;
		public event EventHandler GetItemData;

		public event LinkEventHandler LinkAdded
		{
			add { ItemLinks.LinkAdded += value; }
			remove { ItemLinks.LinkAdded -= value; }
		}

		public BarItemLinkCollection ItemLinks { get; }
		public LinksInfo LinksPersistInfo { get; }

		public void ClearLinks() { ItemLinks.Clear(); }

		public BarItemLink AddItem(BarItem item) { return ItemLinks.Add(item); }

		internal override ToolStripItem CreateStripItem(BarItemLink link, bool inMenu)
		{
			ToolStripDropDownItem item = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
			item.DropDownOpening += (s, e) => { GetItemData?.Invoke(this, EventArgs.Empty); Popup?.Invoke(this, EventArgs.Empty); ItemLinks.Fill(item.DropDownItems, true); };
			item.DropDownClosed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
			item.DropDownItems.Add(new ToolStripSeparator());
			return item;
		}
	}

	public class BarSubItem : BarCustomContainerItem
	{
		public BarSubItem() { }
		public BarSubItem(BarManager manager, string caption) { Manager = manager; Caption = caption; }
	}

	public class BarLinkContainerItem : BarCustomContainerItem
	{
	}

	public class BarButtonGroup : BarCustomContainerItem
	{
	}

	/// <summary>Sub-menu listing the bars of the manager to show or hide them.</summary>
	public class BarToolbarsListItem : BarCustomContainerItem
	{
		internal override ToolStripItem CreateStripItem(BarItemLink link, bool inMenu)
		{
			var item = (ToolStripDropDownItem)base.CreateStripItem(link, inMenu);
			item.DropDownOpening += (s, e) =>
			{
				item.DropDownItems.Clear();
				if (Manager == null) return;
				foreach (Bar bar in Manager.Bars)
				{
					var b = bar;
					var menuItem = new ToolStripMenuItem(bar.Text) { Checked = bar.Visible };
					menuItem.Click += (s2, e2) => b.Visible = !b.Visible;
					item.DropDownItems.Add(menuItem);
				}
			};
			return item;
		}
	}
}
