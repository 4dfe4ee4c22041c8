// Stand-in for the DevExpress library: labels, buttons, panels, forms, split containers and list boxes.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
	public enum ImageLocation { Default, TopCenter, TopLeft, TopRight, MiddleCenter, MiddleLeft, MiddleRight, BottomCenter, BottomLeft, BottomRight }
	public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopLeft, TopCenter, TopRight, BottomLeft, BottomCenter, BottomRight }
	public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
	public enum SplitPanelVisibility { Both, Panel1, Panel2 }
	public enum SplitFixedPanel { None, Panel1, Panel2 }
	public enum SplitCollapsePanel { None, Panel1, Panel2 }
	public enum LineLocation { Default, Top, Bottom, Left, Right, Center }
	public enum HighlightStyle { Default, Standard, Skinned }
	public enum HotTrackSelectMode { SelectItemOnHotTrack, SelectItemOnHotTrackEx, SelectItemOnClick }

	/// <summary>Holds shared appearance and look-and-feel settings of editors.</summary>
	public class StyleController : Component, IStyleController
	{
		public StyleController() { }
		public StyleController(IContainer container) { container?.Add(this); }

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public BorderStyles BorderStyle { get; set; }
	}

	/// <summary>Text label.</summary>
	public class LabelControl : Label, ISupportInitialize
	{
		private LabelAutoSizeMode _autoSizeMode = LabelAutoSizeMode.Default;

		public LabelControl()
		{
			AutoSize = true;
			Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); if (Appearance.Options.UseTextOptions) TextAlign = Appearance.TextOptions.ToContentAlignment(); Invalidate(); };
		}

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		/// <summary>
		/// BorderStyle is only stored and no border is ever drawn around the label, unlike
		/// DevExpress, where the label draws the chosen border.
		/// </summary>
		public new BorderStyles BorderStyle { get; set; }

		public LabelAutoSizeMode AutoSizeMode
		{
			get { return _autoSizeMode; }
			set { _autoSizeMode = value; AutoSize = value != LabelAutoSizeMode.None && value != LabelAutoSizeMode.Vertical; }
		}

		public LineLocation LineLocation { get; set; }
		/// <summary>
		/// AllowHtmlString is only stored here and the text is always drawn as plain text, unlike
		/// DevExpress, where a label with this set to true renders its HTML-like formatting tags.
		/// </summary>
		public bool AllowHtmlString { get; set; }
		public string ToolTip { get { return ToolTips.Get(this); } set { ToolTips.Set(this, value); } }

		/// <summary>Where the image stands beside the text.</summary>
		public ImageAlignToText ImageAlignToText
		{
			get { return _imageAlignToText; }
			set
			{
				_imageAlignToText = value;
				string side = value.ToString();
				ImageAlign = side.EndsWith("Top") ? ContentAlignment.TopLeft : side.EndsWith("Bottom") ? ContentAlignment.BottomLeft : ContentAlignment.MiddleLeft;
				TextImageRelation = side.StartsWith("Left") ? TextImageRelation.ImageBeforeText : side.StartsWith("Right") ? TextImageRelation.TextBeforeImage : side.StartsWith("Top") ? TextImageRelation.ImageAboveText : side.StartsWith("Bottom") ? TextImageRelation.TextAboveImage : TextImageRelation.Overlay;
			}
		}

		private ImageAlignToText _imageAlignToText;

		/// <summary>Relation of image and text (drawn by OnPaint).</summary>
		private TextImageRelation TextImageRelation { get; set; } = TextImageRelation.Overlay;

		private bool _lineVisible;

		/// <summary>Draws a line beside the text.</summary>
		public bool LineVisible { get { return _lineVisible; } set { _lineVisible = value; Invalidate(); } }

		protected override void OnPaint(PaintEventArgs e)
		{
			if (Appearance.Options.UseTextOptions) TextAlign = Appearance.TextOptions.ToContentAlignment();
			if (Image != null && TextImageRelation != TextImageRelation.Overlay)
			{
				e.Graphics.Clear(BackColor);
				bool before = TextImageRelation == TextImageRelation.ImageBeforeText || TextImageRelation == TextImageRelation.ImageAboveText;
				bool vertical = TextImageRelation == TextImageRelation.ImageAboveText || TextImageRelation == TextImageRelation.TextAboveImage;
				var text = TextRenderer.MeasureText(Text, Font);
				var imageRect = vertical ? new Rectangle(0, before ? 0 : text.Height, Image.Width, Image.Height) : new Rectangle(before ? 0 : text.Width, (Height - Image.Height) / 2, Image.Width, Image.Height);
				var textRect = vertical ? new Rectangle(0, before ? Image.Height : 0, Width, text.Height) : new Rectangle(before ? Image.Width + 2 : 0, 0, Math.Max(0, Width - Image.Width - 2), Height);
				e.Graphics.DrawImage(Image, imageRect);
				TextRenderer.DrawText(e.Graphics, Text, Font, textRect, ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
			}
			else base.OnPaint(e);
			// The line is always drawn to the right of the text at half the label's height,
			// whatever LineLocation holds, unlike DevExpress, where LineLocation chooses where the
			// line goes.
			if (_lineVisible)
			{
				int x = TextRenderer.MeasureText(Text, Font).Width + 4;
				e.Graphics.DrawLine(SystemPens.ControlDark, x, Height / 2, Width, Height / 2);
			}
		}

		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);
			if (AutoSize && Image != null && TextImageRelation != TextImageRelation.Overlay)
			{
				var text = TextRenderer.MeasureText(Text, Font);
				bool vertical = TextImageRelation == TextImageRelation.ImageAboveText || TextImageRelation == TextImageRelation.TextAboveImage;
				MinimumSize = vertical ? new Size(Math.Max(text.Width, Image.Width), text.Height + Image.Height) : new Size(text.Width + Image.Width + 2, Math.Max(text.Height, Image.Height));
			}
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>Push button.</summary>
	public class SimpleButton : Button, ISupportInitialize
	{
		public SimpleButton()
		{
			Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); Invalidate(); };
		}

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public BorderStyles ButtonStyle { get; set; }
		public bool AllowFocus { get { return GetStyle(ControlStyles.Selectable); } set { SetStyle(ControlStyles.Selectable, value); } }
		public ImageLocation ImageLocation { get; set; }
		/// <summary>
		/// StyleController is only stored on the button and none of its settings are applied,
		/// unlike DevExpress, where the button takes its appearance from the controller.
		/// </summary>
		public IStyleController StyleController { get; set; }
		public int ImageToTextIndent { get; set; } = 4;
		public bool ShowToolTips { get; set; } = true;

		/// <summary>Images: an ImageList or an ImageCollection.</summary>
		public new object ImageList
		{
			get { return _images; }
			set { _images = value; base.ImageList = value as ImageList ?? (value as ImageCollection)?.ImageList; }
		}

		private object _images;

		/// <summary>The size that fits text and image.</summary>
		public Size CalcBestSize()
		{
			var text = TextRenderer.MeasureText(Text ?? string.Empty, Font);
			int imageWidth = Image != null ? Image.Width + ImageToTextIndent : 0;
			return new Size(text.Width + imageWidth + 16, Math.Max(text.Height, Image != null ? Image.Height : 0) + 10);
		}
		public string ToolTip { get { return ToolTips.Get(this); } set { ToolTips.Set(this, value); } }
		public SuperToolTip SuperTip { get; set; }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>Button that stays pressed; buttons of the same GroupIndex release each other.</summary>
	public class CheckButton : SimpleButton
	{
		private bool _checked;

		public event EventHandler CheckedChanged;

		public int GroupIndex { get; set; } = -1;

		public bool Checked
		{
			get { return _checked; }
			set
			{
				if (_checked == value) return;
				_checked = value;
				FlatStyle = value ? FlatStyle.Flat : FlatStyle.Standard;
				if (value && GroupIndex >= 0 && Parent != null)
					foreach (Control c in Parent.Controls)
					{
						var other = c as CheckButton;
						if (other != null && other != this && other.GroupIndex == GroupIndex) other.Checked = false;
					}
				CheckedChanged?.Invoke(this, EventArgs.Empty);
				Invalidate();
			}
		}

		protected override void OnClick(EventArgs e)
		{
			if (!_checked || GroupIndex < 0) Checked = !_checked;
			base.OnClick(e);
		}
	}

	/// <summary>Button that opens its drop-down control (a popup menu) when clicked.</summary>
	public class DropDownButton : SimpleButton
	{
		public object DropDownControl { get; set; }

		/// <summary>
		/// The popup menu opens on every click of the button, unlike DevExpress, where by default
		/// only the button's drop-down arrow part opens it and a click on the rest just raises
		/// Click.
		/// </summary>
		protected override void OnClick(EventArgs e)
		{
			base.OnClick(e);
			var menu = DropDownControl as DevExpress.XtraBars.PopupMenu;
			if (menu != null) menu.ShowPopup(PointToScreen(new Point(0, Height)));
		}
	}

	/// <summary>Panel with a border style and an appearance.</summary>
	public class PanelControl : Panel, ISupportInitialize
	{
		private BorderStyles _borderStyle;

		public PanelControl()
		{
			Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); Invalidate(); };
		}

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

		public new BorderStyles BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D : System.Windows.Forms.BorderStyle.FixedSingle; }
		}


		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>Panel with a caption line.</summary>
	public class GroupControl : PanelControl
	{
		private const int CaptionHeight = 20;

		public GroupControl()
		{
			Padding = new Padding(2, CaptionHeight, 2, 2);
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public bool ShowCaption { get; set; } = true;
		public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();

		[Browsable(true)]
		public override string Text { get { return base.Text; } set { base.Text = value; Invalidate(); } }

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (!ShowCaption) return;
			var rect = new Rectangle(0, 0, Width, CaptionHeight);
			e.Graphics.FillRectangle(SystemBrushes.ControlLight, rect);
			TextRenderer.DrawText(e.Graphics, Text, AppearanceCaption.Font ?? Font, rect, AppearanceCaption.Options.UseForeColor ? AppearanceCaption.ForeColor : ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
		}
	}

	public class XtraPanel : Panel
	{
	}

	/// <summary>Form with look-and-feel settings.</summary>
	public class XtraForm : Form
	{
		public XtraForm()
		{
			Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
		}

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
	}

	/// <summary>User control with look-and-feel settings.</summary>
	public class XtraUserControl : UserControl
	{
		private readonly DevExpress.LookAndFeel.Helpers.ContainerUserLookAndFeel _lookAndFeel = new DevExpress.LookAndFeel.Helpers.ContainerUserLookAndFeel();

		public XtraUserControl()
		{
			Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
		}

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public virtual DevExpress.LookAndFeel.Helpers.ContainerUserLookAndFeel LookAndFeel { get { return _lookAndFeel; } }
	}

	public class SplitGroupPanelCollapsedEventArgs : EventArgs
	{
		public SplitGroupPanelCollapsedEventArgs(SplitGroupPanel panel, bool collapsed) { Panel = panel; Collapsed = collapsed; }
		public SplitGroupPanel Panel { get; }
		public bool Collapsed { get; }
	}
	public delegate void SplitGroupPanelCollapsedEventHandler(object sender, SplitGroupPanelCollapsedEventArgs e);

	/// <summary>Scrollable panel.</summary>
	public class XtraScrollableControl : ScrollableControl
	{
		public XtraScrollableControl() { AutoScroll = true; }

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public bool FireScrollEventOnMouseWheel { get; set; }
	}

	/// <summary>One of the two panels of a split container.</summary>
	public class SplitGroupPanel : PanelControl
	{
		public SplitGroupPanel() { AutoScroll = true; }

		/// <summary>
		/// ShowCaption and CaptionLocation are only stored and a split panel never draws a caption
		/// here, unlike DevExpress, which draws one when ShowCaption is true.
		/// </summary>
		public bool ShowCaption { get; set; }
		public int MinSize { get; set; } = 10;
		public Locations CaptionLocation { get; set; }
		public bool FireScrollEventOnMouseWheel { get; set; }
	}

	/// <summary>Two panels with a splitter between; Horizontal puts them side by side. The fixed panel keeps its size.</summary>
	public class SplitContainerControl : PanelControl
	{
		private const int SplitterSize = 5;
		private SplitPanelVisibility _visibility;
		private SplitCollapsePanel _collapsePanel;
		private bool _collapsed;
		private bool _horizontal = true;
		private int _position = 100;
		private Point? _dragStart;

		public SplitContainerControl()
		{
			Panel1 = new SplitGroupPanel { Name = "Panel1" };
			Panel2 = new SplitGroupPanel { Name = "Panel2" };
			Controls.Add(Panel1);
			Controls.Add(Panel2);
			BorderStyle = BorderStyles.NoBorder;
			SetStyle(ControlStyles.ResizeRedraw, true);
		}

		public event SplitGroupPanelCollapsedEventHandler SplitGroupPanelCollapsed;
		public event EventHandler SplitterMoved;

		public SplitGroupPanel Panel1 { get; }
		public SplitGroupPanel Panel2 { get; }
		public SplitFixedPanel FixedPanel { get; set; } = SplitFixedPanel.Panel1;
		public bool IsSplitterFixed { get; set; }
		public bool ShowCaption { get; set; }

		public bool Horizontal { get { return _horizontal; } set { _horizontal = value; PerformLayout(); } }

		/// <summary>Size of the fixed panel (of Panel1 when none is fixed).</summary>
		public int SplitterPosition
		{
			get { return _position; }
			set
			{
				if (_position == value) return;
				_position = Math.Max(0, value);
				PerformLayout();
			}
		}

		public SplitPanelVisibility PanelVisibility { get { return _visibility; } set { _visibility = value; PerformLayout(); } }

		public SplitCollapsePanel CollapsePanel { get { return _collapsePanel; } set { _collapsePanel = value; PerformLayout(); } }

		public bool Collapsed
		{
			get { return _collapsed; }
			set
			{
				if (_collapsed == value) return;
				_collapsed = value;
				PerformLayout();
				SplitGroupPanelCollapsed?.Invoke(this, new SplitGroupPanelCollapsedEventArgs(_collapsePanel == SplitCollapsePanel.Panel2 ? Panel2 : Panel1, value));
			}
		}

		/// <summary>
		/// No splitter bar is painted, so the SplitterSize-pixel gap between the panels shows only
		/// the container's background, unlike DevExpress, which draws a visible splitter.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			var area = DisplayRectangle;
			bool show1 = _visibility != SplitPanelVisibility.Panel2 && !(_collapsed && _collapsePanel == SplitCollapsePanel.Panel1);
			bool show2 = _visibility != SplitPanelVisibility.Panel1 && !(_collapsed && _collapsePanel == SplitCollapsePanel.Panel2);
			Panel1.Visible = show1;
			Panel2.Visible = show2;
			if (!show1 || !show2) { (show1 ? Panel1 : Panel2).Bounds = area; return; }
			int extent = _horizontal ? area.Width : area.Height;
			int first = FixedPanel == SplitFixedPanel.Panel2 ? extent - _position - SplitterSize : _position;
			first = Math.Max(Panel1.MinSize, Math.Min(first, extent - SplitterSize - Panel2.MinSize));
			if (_horizontal)
			{
				Panel1.Bounds = new Rectangle(area.X, area.Y, first, area.Height);
				Panel2.Bounds = new Rectangle(area.X + first + SplitterSize, area.Y, Math.Max(0, area.Width - first - SplitterSize), area.Height);
			}
			else
			{
				Panel1.Bounds = new Rectangle(area.X, area.Y, area.Width, first);
				Panel2.Bounds = new Rectangle(area.X, area.Y + first + SplitterSize, area.Width, Math.Max(0, area.Height - first - SplitterSize));
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!IsSplitterFixed && Panel1.Visible && Panel2.Visible) Cursor = _horizontal ? Cursors.VSplit : Cursors.HSplit;
			if (_dragStart == null) return;
			int delta = _horizontal ? e.X - _dragStart.Value.X : e.Y - _dragStart.Value.Y;
			_dragStart = e.Location;
			SplitterPosition += FixedPanel == SplitFixedPanel.Panel2 ? -delta : delta;
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (!IsSplitterFixed && e.Button == MouseButtons.Left) _dragStart = e.Location;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (_dragStart != null) { _dragStart = null; SplitterMoved?.Invoke(this, EventArgs.Empty); }
		}
	}

	/// <summary>Splitter between docked controls.</summary>
	public class SplitterControl : Splitter, ISupportInitialize
	{
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	public class ListBoxDrawItemEventArgs : EventArgs
	{
		public ListBoxDrawItemEventArgs(Graphics graphics, AppearanceObject appearance, Rectangle bounds, object item, int index, DrawItemState state)
		{
			Graphics = graphics; Appearance = appearance; Bounds = bounds; Item = item; Index = index; State = state;
		}
		public Graphics Graphics { get; }
		public AppearanceObject Appearance { get; }
		public Rectangle Bounds { get; }
		public object Item { get; }
		public int Index { get; }
		public DrawItemState State { get; }
		public bool Handled { get; set; }
	}
	public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

	/// <summary>List box; DrawItem lets the caller paint items; with HotTrackItems the item under the mouse is selected.</summary>
	public class ListBoxControl : ListBox, ISupportInitialize
	{
		public bool HotTrackItems { get; set; }
		public HotTrackSelectMode HotTrackSelectMode { get; set; }
		public HighlightStyle HighlightedItemStyle { get; set; }

		public SortOrder SortOrder
		{
			get { return Sorted ? SortOrder.Ascending : SortOrder.None; }
			set { Sorted = value != SortOrder.None; }
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!HotTrackItems || HotTrackSelectMode == HotTrackSelectMode.SelectItemOnClick) return;
			int index = IndexFromPoint(e.Location);
			if (index >= 0 && index != SelectedIndex) SelectedIndex = index;
		}

		private ListBoxDrawItemEventHandler _drawItem;

		public new event ListBoxDrawItemEventHandler DrawItem
		{
			add { _drawItem += value; DrawMode = DrawMode.OwnerDrawFixed; }
			remove { _drawItem -= value; if (_drawItem == null) DrawMode = DrawMode.Normal; }
		}

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		/// <summary>
		/// BorderStyle is only stored and does not reach the base ListBox border, unlike
		/// DevExpress, where the list box draws the chosen border.
		/// </summary>
		public new BorderStyles BorderStyle { get; set; }

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			if (e.Index < 0) return;
			var args = new ListBoxDrawItemEventArgs(e.Graphics, Appearance, e.Bounds, Items[e.Index], e.Index, e.State);
			_drawItem?.Invoke(this, args);
			if (!args.Handled) { e.DrawBackground(); TextRenderer.DrawText(e.Graphics, GetItemText(Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter); e.DrawFocusRectangle(); }
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>List box whose items carry image indexes.</summary>
	public class ImageListBoxControl : ListBoxControl
	{
		public ImageListBoxControl()
		{
			Items.CollectionChanged += (s, e) => { base.Items.Clear(); foreach (ImageListBoxItem item in Items) base.Items.Add(item); };
		}

		/// <summary>
		/// ImageList and GlyphAlignment are only stored and items are drawn as text without any
		/// image, unlike DevExpress, which draws each item's image from the list.
		/// </summary>
		public object ImageList { get; set; }
		public HorzAlignment GlyphAlignment { get; set; }
		public new ImageListBoxItemCollection Items { get; } = new ImageListBoxItemCollection();
	}

	/// <summary>Message box.</summary>
	public static class XtraMessageBox
	{
		/// <summary>
		/// Each overload passes its arguments straight to the standard WinForms MessageBox, unlike
		/// DevExpress, which shows its own skinned message form.
		/// </summary>
		public static DialogResult Show(string text) { return MessageBox.Show(text); }
		public static DialogResult Show(string text, string caption) { return MessageBox.Show(text, caption); }
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) { return MessageBox.Show(text, caption, buttons); }
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(text, caption, buttons, icon); }
		public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) { return MessageBox.Show(text, caption, buttons, icon, defaultButton); }
		public static DialogResult Show(IWin32Window owner, string text) { return MessageBox.Show(owner, text); }
		public static DialogResult Show(IWin32Window owner, string text, string caption) { return MessageBox.Show(owner, text, caption); }
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons) { return MessageBox.Show(owner, text, caption, buttons); }
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { return MessageBox.Show(owner, text, caption, buttons, icon); }
		public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton) { return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton); }
	}

	public class XtraScrollEventArgs : ScrollEventArgs
	{
		public XtraScrollEventArgs(ScrollEventType type, int newValue) : base(type, newValue) { }
	}

	public class VScrollBar : System.Windows.Forms.VScrollBar
	{
	}

	public class HScrollBar : System.Windows.Forms.HScrollBar
	{
	}
}

namespace DevExpress.XtraEditors
{
	/// <summary>A scroll bar of a control: its size.</summary>
	public class ScrollBarBase : Control
	{
	}
}
