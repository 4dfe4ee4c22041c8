// Stand-in for the DevExpress library: tab control whose pages are shown one at a time by a TabControl.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.LookAndFeel;

namespace DevExpress.XtraTab
{
	/// <summary>A page: a panel holding the controls shown when its tab is selected.</summary>
	public class XtraTabPage : Panel
	{
		private bool _pageVisible = true;
		private string _text = string.Empty;

		public XtraTabPage() { Dock = DockStyle.Fill; }

		public XtraTabControl TabControl { get; internal set; }
		/// <summary>
		/// Image and the header appearance are never shown, and tabs show only Text, unlike
		/// DevExpress, which draws a page's image and header appearance on its tab.
		/// </summary>
		public Image Image { get; set; }
		public PageAppearance Appearance { get; } = new PageAppearance();

		public override string Text { get { return _text; } set { _text = value ?? string.Empty; TabControl?.ShowPages(); } }

		public bool PageVisible { get { return _pageVisible; } set { _pageVisible = value; TabControl?.ShowPages(); } }
	}

	/// <summary>Appearances of a page's header and client area.</summary>
	public class PageAppearance
	{
		public AppearanceObject Header { get; } = new AppearanceObject();
	}

	/// <summary>Pages of a tab control.</summary>
	public class XtraTabPageCollection : CollectionBase
	{
		public XtraTabPageCollection(XtraTabControl tabControl) { TabControl = tabControl; }

		public XtraTabControl TabControl { get; }

		public XtraTabPage this[int index] { get { return (XtraTabPage)List[index]; } }

		public XtraTabPage Add() { var page = CreatePage(); List.Add(page); return page; }
		public XtraTabPage Add(string text) { var page = CreatePage(); page.Text = text; List.Add(page); return page; }
		public int Add(XtraTabPage page) { return List.Add(page); }
		public void AddRange(XtraTabPage[] pages) { foreach (var p in pages) List.Add(p); }
		public void Insert(int index, XtraTabPage page) { List.Insert(index, page); }
		public void Remove(XtraTabPage page) { List.Remove(page); }
		public bool Contains(XtraTabPage page) { return List.Contains(page); }
		public int IndexOf(XtraTabPage page) { return List.IndexOf(page); }

		protected virtual XtraTabPage CreatePage() { return new XtraTabPage(); }

		protected override void OnInsertComplete(int index, object value) { ((XtraTabPage)value).TabControl = TabControl; TabControl.ShowPages(); }
		protected override void OnRemoveComplete(int index, object value) { ((XtraTabPage)value).TabControl = null; TabControl.ShowPages(); }
		protected override void OnClearComplete() { TabControl.ShowPages(); }
	}

	/// <summary>Tab strip on top; the selected page fills the rest.</summary>
	public class XtraTabControl : Control, ISupportInitialize
	{
		private readonly TabControl _strip = new TabControl { Dock = DockStyle.Top, Height = 22 };
		private readonly Panel _body = new Panel { Dock = DockStyle.Fill };
		private XtraTabPageCollection _pages;
		private XtraTabPage _selected;
		private bool _showing;

		public XtraTabControl()
		{
			Controls.Add(_body);
			Controls.Add(_strip);
			_strip.SelectedIndexChanged += (s, e) => { if (!_showing && _strip.SelectedTab != null) SelectedTabPage = (XtraTabPage)_strip.SelectedTab.Tag; };
		}

		public virtual XtraTabPageCollection TabPages { get { return _pages ?? (_pages = CreateTabCollection()); } }
		/// <summary>
		/// Appearance, LookAndFeel and BorderStyle are only stored and do not change how this stub
		/// draws the control.
		/// </summary>
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public DevExpress.XtraEditors.Controls.BorderStyles BorderStyle { get; set; }
		public DefaultBoolean MultiLine { get { return _strip.Multiline ? DefaultBoolean.True : DefaultBoolean.False; } set { _strip.Multiline = value == DefaultBoolean.True; } }


		/// <summary>
		/// Changing the page raises no event here, unlike DevExpress, which raises
		/// SelectedPageChanging and SelectedPageChanged.
		/// </summary>
		public virtual XtraTabPage SelectedTabPage
		{
			get { return _selected; }
			set
			{
				if (_selected == value) return;
				_selected = value;
				ShowPages();
			}
		}

		public int SelectedTabPageIndex
		{
			get { return _selected == null ? -1 : TabPages.IndexOf(_selected); }
			set { if (value >= 0 && value < TabPages.Count) SelectedTabPage = TabPages[value]; }
		}

		protected virtual XtraTabPageCollection CreateTabCollection() { return new XtraTabPageCollection(this); }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { ShowPages(); }

		/// <summary>Shows a tab for each visible page and puts the selected page in the body.</summary>
		internal void ShowPages()
		{
			if (_showing) return;
			_showing = true;
			try
			{
				if ((_selected == null || !TabPages.Contains(_selected) || !_selected.PageVisible))
				{
					_selected = null;
					foreach (XtraTabPage p in TabPages) if (p.PageVisible) { _selected = p; break; }
				}
				_strip.TabPages.Clear();
				foreach (XtraTabPage page in TabPages)
				{
					if (!page.PageVisible) continue;
					var tab = new TabPage(page.Text) { Tag = page };
					_strip.TabPages.Add(tab);
					if (page == _selected) _strip.SelectedTab = tab;
				}
				foreach (XtraTabPage page in TabPages)
				{
					if (page.Parent != _body) _body.Controls.Add(page);
					page.Visible = page == _selected;
				}
				foreach (Control c in _body.Controls.OfType<Control>().ToArray())
					if (c is XtraTabPage && !TabPages.Contains((XtraTabPage)c)) _body.Controls.Remove(c);
			}
			finally { _showing = false; }
		}

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			var page = e.Control as XtraTabPage;
			if (page != null && !TabPages.Contains(page)) { Controls.Remove(page); TabPages.Add(page); }
		}
	}
}
