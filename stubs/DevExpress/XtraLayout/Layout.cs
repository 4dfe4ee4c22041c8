// Stand-in for the DevExpress library: layout control that places each item's control (and caption) in the item's bounds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraLayout
{
	public enum SizeConstraintsType { Default, SupportHorzAlignment, Custom }

	/// <summary>An area of the layout: location and size inside its group.</summary>
	public class BaseLayoutItem : Component, ISupportInitialize
	{
		private Point _location;
		private Size _size;
		private string _text = string.Empty;
		private bool _textVisible = true;

		public string Name { get; set; }
		public string CustomizationFormText { get; set; }

		public bool Visible
		{
			get { return Visibility != DevExpress.XtraLayout.Utils.LayoutVisibility.Never; }
			set { Visibility = value ? DevExpress.XtraLayout.Utils.LayoutVisibility.Always : DevExpress.XtraLayout.Utils.LayoutVisibility.Never; }
		}
		public bool AllowHotTrack { get; set; }
		public LayoutControlGroup Parent { get; internal set; }
		private DevExpress.XtraLayout.Utils.LayoutVisibility _visibility;

		public DevExpress.XtraLayout.Utils.LayoutVisibility Visibility { get { return _visibility; } set { _visibility = value; Owner?.PerformLayout(); } }

		public Point Location { get { return _location; } set { _location = value; Owner?.PerformLayout(); } }
		public Size Size { get { return _size; } set { _size = value; Owner?.PerformLayout(); } }
		public string Text { get { return _text; } set { _text = value; Owner?.PerformLayout(); } }
		public bool TextVisible { get { return _textVisible; } set { _textVisible = value; Owner?.PerformLayout(); } }

		internal virtual LayoutControl Owner { get { return Parent?.Owner; } }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>Item that holds one control and its caption.</summary>
	public class LayoutControlItem : BaseLayoutItem
	{
		private Control _control;

		public Control Control { get { return _control; } set { _control = value; Owner?.PerformLayout(); } }
		/// <summary>
		/// MinSize, MaxSize, SizeConstraintsType, ControlAlignment and Padding are only stored and
		/// never read by the layout, unlike DevExpress, which sizes and aligns items by them.
		/// </summary>
		public Size MinSize { get; set; }
		public Size MaxSize { get; set; }
		public SizeConstraintsType SizeConstraintsType { get; set; }
		public Size TextSize { get; set; }
		public int TextToControlDistance { get; set; } = 5;
		public Locations TextLocation { get; set; }
		public ContentAlignment ControlAlignment { get; set; }
		public DevExpress.XtraLayout.Utils.Padding Padding { get; set; }
	}

	public class EmptySpaceItem : LayoutControlItem
	{
	}

	public class LayoutItemCollection : CollectionBase
	{
		private readonly LayoutControlGroup _group;

		internal LayoutItemCollection(LayoutControlGroup group) { _group = group; }

		public BaseLayoutItem this[int index] { get { return (BaseLayoutItem)List[index]; } }
		public int Add(BaseLayoutItem item) { return List.Add(item); }
		public void AddRange(BaseLayoutItem[] items) { foreach (var i in items) List.Add(i); }
		public void Remove(BaseLayoutItem item) { List.Remove(item); }

		protected override void OnInsertComplete(int index, object value) { ((BaseLayoutItem)value).Parent = _group; _group.Owner?.PerformLayout(); }
	}

	/// <summary>A group of items (the root of a layout control is one).</summary>
	public class LayoutControlGroup : LayoutControlItem
	{
		public LayoutControlGroup() { Items = new LayoutItemCollection(this); }

		public LayoutItemCollection Items { get; }
		/// <summary>
		/// Only stored: a group here draws no border or caption, while DevExpress frames a group
		/// and shows its caption when this is true.
		/// </summary>
		public bool GroupBordersVisible { get; set; } = true;
		public DefaultBoolean EnableIndentsWithoutBorders { get; set; }

		internal LayoutControl RootOwner { get; set; }
		internal override LayoutControl Owner { get { return RootOwner ?? base.Owner; } }

		public LayoutControlItem AddItem(string text, Control control)
		{
			var item = new LayoutControlItem { Text = text, Control = control };
			int bottom = Items.Cast<BaseLayoutItem>().Select(i => i.Location.Y + i.Size.Height).DefaultIfEmpty(0).Max();
			item.Location = new Point(0, bottom);
			item.Size = new Size(Size.Width, Math.Max(24, control.Height));
			Items.Add(item);
			return item;
		}
	}

	public class OptionsCustomizationForm
	{
		public Rectangle DesignTimeCustomizationFormPositionAndSize { get; set; }
	}

	/// <summary>Places the controls of its items at the items' bounds, scaled to its own width, with captions left of them.</summary>
	public class LayoutControl : Control, ISupportInitialize, IStyleController
	{
		private LayoutControlGroup _root;
		private readonly Dictionary<LayoutControlItem, Label> _captions = new Dictionary<LayoutControlItem, Label>();
		private int _initCount;

		public LayoutControl() { Root = new LayoutControlGroup { Name = "Root" }; }

		public OptionsCustomizationForm OptionsCustomizationForm { get; } = new OptionsCustomizationForm();
		public bool AllowCustomizationMenu { get; set; } = true;

		/// <summary>All items of the layout, groups included.</summary>
		public List<BaseLayoutItem> Items
		{
			get
			{
				var result = new List<BaseLayoutItem>();
				Action<LayoutControlGroup> walk = null;
				walk = g => { foreach (BaseLayoutItem i in g.Items) { result.Add(i); var sub = i as LayoutControlGroup; if (sub != null) walk(sub); } };
				if (_root != null) walk(_root);
				return result;
			}
		}
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();

		public LayoutControlGroup Root
		{
			get { return _root; }
			set { if (_root != null) _root.RootOwner = null; _root = value; if (value != null) value.RootOwner = this; PerformLayout(); }
		}

		void ISupportInitialize.BeginInit() { _initCount++; }
		void ISupportInitialize.EndInit() { if (--_initCount <= 0) { _initCount = 0; PerformLayout(); } }

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (_initCount > 0 || _root == null) return;
			int rootWidth = Math.Max(1, _root.Size.Width > 0 ? _root.Size.Width : Width);
			double scale = Width > 0 ? (double)Width / rootWidth : 1;
			Place(_root, Point.Empty, scale);
		}

		private void Place(LayoutControlGroup group, Point origin, double scale)
		{
			foreach (BaseLayoutItem item in group.Items)
			{
				var location = new Point(origin.X + (int)(item.Location.X * scale), origin.Y + item.Location.Y);
				var size = new Size((int)(item.Size.Width * scale), item.Size.Height);
				// OnlyInCustomization and OnlyInRuntime both count as visible here, whereas
				// DevExpress hides an item set to OnlyInCustomization at runtime.
				bool visible = item.Visibility != DevExpress.XtraLayout.Utils.LayoutVisibility.Never;
				var subGroup = item as LayoutControlGroup;
				if (subGroup != null) { Place(subGroup, location, scale); continue; }
				var controlItem = item as LayoutControlItem;
				if (controlItem?.Control == null) continue;
				int captionWidth = 0;
				// Only Top gets a row of its own; any other TextLocation puts the caption left of
				// the control, while DevExpress puts Right and Bottom captions on those sides.
				if (controlItem.TextVisible && !string.IsNullOrEmpty(controlItem.Text) && controlItem.TextLocation == Locations.Top)
				{
					int textHeight = controlItem.TextSize.Height > 0 ? controlItem.TextSize.Height : Font.Height;
					Label topCaption;
					if (!_captions.TryGetValue(controlItem, out topCaption)) { topCaption = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft }; _captions[controlItem] = topCaption; Controls.Add(topCaption); }
					topCaption.Text = controlItem.Text;
					topCaption.Bounds = new Rectangle(location.X, location.Y, size.Width, textHeight);
					topCaption.Visible = visible;
					location.Y += textHeight + 2;
					size.Height = Math.Max(0, size.Height - textHeight - 2);
				}
				else if (controlItem.TextVisible && !string.IsNullOrEmpty(controlItem.Text))
				{
					Label caption;
					if (!_captions.TryGetValue(controlItem, out caption)) { caption = new Label { AutoSize = false, TextAlign = ContentAlignment.MiddleLeft }; _captions[controlItem] = caption; Controls.Add(caption); }
					captionWidth = controlItem.TextSize.Width > 0 ? controlItem.TextSize.Width : TextRenderer.MeasureText(controlItem.Text, Font).Width;
					caption.Text = controlItem.Text;
					caption.Bounds = new Rectangle(location.X, location.Y, captionWidth, size.Height);
					caption.Visible = visible;
					captionWidth += controlItem.TextToControlDistance;
				}
				var control = controlItem.Control;
				if (control.Parent != this) Controls.Add(control);
				control.Dock = DockStyle.None;
				control.Bounds = new Rectangle(location.X + captionWidth + 2, location.Y + 2, Math.Max(0, size.Width - captionWidth - 4), Math.Max(0, size.Height - 4));
				control.Visible = visible;
			}
		}
	}
}

namespace DevExpress.XtraLayout.Utils
{
	public enum LayoutVisibility { Always, Never, OnlyInCustomization, OnlyInRuntime }

	/// <summary>Indents of a layout item.</summary>
	public struct Padding
	{
		public Padding(int all) : this(all, all, all, all) { }
		public Padding(int left, int right, int top, int bottom) { Left = left; Right = right; Top = top; Bottom = bottom; }
		public int Left { get; set; }
		public int Right { get; set; }
		public int Top { get; set; }
		public int Bottom { get; set; }
	}
}
