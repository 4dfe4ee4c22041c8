// Stand-in for the DevExpress library: rich text editor over a RichTextBox, with a position-based document API.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraRichEdit.API.Native;

namespace DevExpress.XtraRichEdit
{
	public enum DocumentCapability { Default, Disabled, Enabled, Hidden }
	public enum RichEditScrollbarVisibility { Auto, Visible, Hidden }
	public enum RichEditRulerVisibility { Auto, Visible, Hidden }
	public enum RichEditViewType { Simple, Draft, PrintLayout }

	/// <summary>
	/// The capability settings here and in RichEditBehaviorOptions are only stored and nothing in
	/// this stub reads them, while DevExpress applies them to what the editor allows.
	/// </summary>
	public class DocumentCapabilitiesOptions
	{
		public DocumentCapability Bookmarks { get; set; }
		public DocumentCapability CharacterStyle { get; set; }
		public DocumentCapability HeadersFooters { get; set; }
		public DocumentCapability InlinePictures { get; set; }
		public DocumentCapability ParagraphFormatting { get; set; }
		public DocumentCapability ParagraphStyle { get; set; }
		public DocumentCapability ParagraphTabs { get; set; }
		public DocumentCapability Paragraphs { get; set; }
		public DocumentCapability Sections { get; set; }
		public DocumentCapability TabSymbol { get; set; }
		public DocumentCapability Tables { get; set; }
		public DocumentCapability Undo { get; set; }
	}

	public class RichEditBehaviorOptions
	{
		public DocumentCapability Copy { get; set; }
		public DocumentCapability CreateNew { get; set; }
		public DocumentCapability Cut { get; set; }
		public DocumentCapability Drag { get; set; }
		public DocumentCapability Drop { get; set; }
		public DocumentCapability Open { get; set; }
		public DocumentCapability Paste { get; set; }
		public DocumentCapability Printing { get; set; }
		public DocumentCapability Save { get; set; }
		public DocumentCapability SaveAs { get; set; }
		public DocumentCapability ShowPopupMenu { get; set; }
		public DocumentCapability Zooming { get; set; }
	}

	public class ScrollbarOptions
	{
		private readonly Action _changed;
		private RichEditScrollbarVisibility _visibility;
		internal ScrollbarOptions(Action changed) { _changed = changed; }
		public RichEditScrollbarVisibility Visibility { get { return _visibility; } set { _visibility = value; _changed(); } }
	}

	/// <summary>
	/// Ruler visibility is only stored, and this stub draws no ruler.
	/// </summary>
	public class RulerOptions
	{
		public RichEditRulerVisibility Visibility { get; set; }
	}

	public class HyperlinkOptions
	{
		public Keys ModifierKeys { get; set; } = Keys.Control;
		public bool ShowToolTip { get; set; } = true;
	}

	public class FieldOptions
	{
		public Color HighlightColor { get; set; }
	}

	public class RichEditControlOptions
	{
		internal RichEditControlOptions(Action scrollbarsChanged)
		{
			HorizontalScrollbar = new ScrollbarOptions(scrollbarsChanged);
			VerticalScrollbar = new ScrollbarOptions(scrollbarsChanged);
		}

		public DocumentCapabilitiesOptions DocumentCapabilities { get; } = new DocumentCapabilitiesOptions();
		public RichEditBehaviorOptions Behavior { get; } = new RichEditBehaviorOptions();
		public ScrollbarOptions HorizontalScrollbar { get; }
		public ScrollbarOptions VerticalScrollbar { get; }
		public RulerOptions HorizontalRuler { get; } = new RulerOptions();
		public RulerOptions VerticalRuler { get; } = new RulerOptions();
		public HyperlinkOptions Hyperlinks { get; } = new HyperlinkOptions();
		public FieldOptions Fields { get; } = new FieldOptions();
	}

	/// <summary>A view of the editor: its background and padding apply to the control.</summary>
	public class RichEditView
	{
		private readonly Control _owner;
		internal RichEditView(Control owner) { _owner = owner; }
		public Color BackColor { get { return _owner.BackColor; } set { _owner.BackColor = value; } }
		public Padding Padding { get { return _owner.Padding; } set { _owner.Padding = value; } }
	}

	public class RichEditViewRepository
	{
		internal RichEditViewRepository(Control owner) { SimpleView = new RichEditView(owner); }
		public RichEditView SimpleView { get; }
	}

	public class RichEditAppearance
	{
		public AppearanceObject Text { get; } = new AppearanceObject();
	}

	public class HyperlinkClickEventArgs : EventArgs
	{
		public HyperlinkClickEventArgs(Hyperlink hyperlink, Keys modifierKeys) { Hyperlink = hyperlink; ModifierKeys = modifierKeys; }
		public Hyperlink Hyperlink { get; }
		public Keys ModifierKeys { get; }
		public bool Handled { get; set; }
	}
	public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

	/// <summary>Rich text editor; its Document edits the text by positions and keeps hyperlinks, raised by HyperlinkClick.</summary>
	public class RichEditControl : RichTextBox
	{
		private BorderStyles _borderStyle;

		public RichEditControl()
		{
			Document = new Document(this);
			Options = new RichEditControlOptions(ApplyScrollbars);
			Views = new RichEditViewRepository(this);
			Appearance.Text.Changed += (s, e) =>
			{
				if (Appearance.Text.Options.UseFont && Appearance.Text.Font != null) Font = Appearance.Text.Font;
				WordWrap = Appearance.Text.TextOptions.WordWrap != DevExpress.Utils.WordWrap.NoWrap;
			};
		}

		public event HyperlinkClickEventHandler HyperlinkClick;

		public Document Document { get; }
		public RichEditControlOptions Options { get; }
		public RichEditViewRepository Views { get; }
		public RichEditView ActiveView { get { return Views.SimpleView; } }
		/// <summary>
		/// The view type is only stored and ActiveView returns SimpleView whatever it is set to,
		/// while DevExpress changes the layout by it.
		/// </summary>
		public RichEditViewType ActiveViewType { get; set; }
		public RichEditAppearance Appearance { get; } = new RichEditAppearance();
		public DevExpress.LookAndFeel.UserLookAndFeel LookAndFeel { get; } = new DevExpress.LookAndFeel.UserLookAndFeel();
		public float DpiX { get { using (var g = CreateGraphics()) return g.DpiX; } }
		public float DpiY { get { using (var g = CreateGraphics()) return g.DpiY; } }

		public new BorderStyles BorderStyle
		{
			get { return _borderStyle; }
			set { _borderStyle = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}

		/// <summary>The position under a point given in document units (1/300 inch).</summary>
		public DocumentPosition GetPositionFromPoint(Point documentPoint)
		{
			var pixels = new Point((int)(documentPoint.X * DpiX / 300f), (int)(documentPoint.Y * DpiY / 300f));
			return new DocumentPosition(GetCharIndexFromPosition(pixels));
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			if (e.Button != MouseButtons.Left || HyperlinkClick == null) return;
			int index = GetCharIndexFromPosition(e.Location);
			var link = Document.Hyperlinks.FirstOrDefault(h => index >= h.Range.Start.ToInt() && index < h.Range.End.ToInt());
			// Handled is never read afterwards, so nothing more happens when a handler leaves it
			// false, while DevExpress then follows the link.
			if (link != null && (ModifierKeys & Keys.Modifiers) == Options.Hyperlinks.ModifierKeys)
				HyperlinkClick(this, new HyperlinkClickEventArgs(link, ModifierKeys));
		}

		protected override void OnTextChanged(EventArgs e)
		{
			Document.OnTextChanged();
			base.OnTextChanged(e);
		}

		private void ApplyScrollbars()
		{
			bool h = Options.HorizontalScrollbar.Visibility != RichEditScrollbarVisibility.Hidden;
			bool v = Options.VerticalScrollbar.Visibility != RichEditScrollbarVisibility.Hidden;
			ScrollBars = h && v ? RichTextBoxScrollBars.Both : h ? RichTextBoxScrollBars.Horizontal : v ? RichTextBoxScrollBars.Vertical : RichTextBoxScrollBars.None;
		}
	}
}

namespace DevExpress.XtraRichEdit.API.Native
{
	/// <summary>A character position in the document.</summary>
	public class DocumentPosition : IComparable<DocumentPosition>
	{
		private readonly int _position;

		public DocumentPosition(int position) { _position = position; }

		public int ToInt() { return _position; }

		public int CompareTo(DocumentPosition other) { return _position.CompareTo(other._position); }

		public override bool Equals(object obj) { var p = obj as DocumentPosition; return p != null && p._position == _position; }
		public override int GetHashCode() { return _position; }
		public override string ToString() { return _position.ToString(); }

		public static bool operator <(DocumentPosition a, DocumentPosition b) { return a._position < b._position; }
		public static bool operator >(DocumentPosition a, DocumentPosition b) { return a._position > b._position; }
		public static bool operator <=(DocumentPosition a, DocumentPosition b) { return a._position <= b._position; }
		public static bool operator >=(DocumentPosition a, DocumentPosition b) { return a._position >= b._position; }
	}

	/// <summary>A run of characters.</summary>
	public class DocumentRange
	{
		/// <summary>
		/// Start and End are fixed numbers, so a kept range or hyperlink does not shift when text
		/// is inserted or deleted before it, unlike DevExpress ranges, which follow edits.
		/// </summary>
		public DocumentRange(int start, int length) { Start = new DocumentPosition(start); End = new DocumentPosition(start + length); Length = length; }
		public DocumentPosition Start { get; }
		public DocumentPosition End { get; }
		public int Length { get; }
	}

	public class Hyperlink
	{
		internal Hyperlink(DocumentRange range) { Range = range; }
		public DocumentRange Range { get; }
		public string ToolTip { get; set; }
	}

	public class Paragraph
	{
		internal Paragraph(DocumentRange range) { Range = range; }
		public DocumentRange Range { get; }
	}

	/// <summary>Character formatting opened by BeginUpdateCharacters.</summary>
	public class CharacterProperties
	{
		internal CharacterProperties(DocumentRange range) { Range = range; }
		internal DocumentRange Range { get; }
		public Color? ForeColor { get; set; }
		public Color? BackColor { get; set; }
		public bool? Bold { get; set; }
		public bool? Italic { get; set; }
	}

	public class SyntaxHighlightProperties
	{
		public Color? ForeColor { get; set; }
		public Color? BackColor { get; set; }
	}

	public class SyntaxHighlightToken
	{
		public SyntaxHighlightToken(int start, int length, SyntaxHighlightProperties properties) { Start = start; Length = length; Properties = properties; }
		public int Start { get; }
		public int Length { get; }
		public int End { get { return Start + Length; } }
		public SyntaxHighlightProperties Properties { get; }
	}

	/// <summary>The text of a rich edit control, edited by positions; keeps the hyperlinks made on it.</summary>
	public class Document
	{
		private readonly RichTextBox _box;
		private readonly List<Hyperlink> _hyperlinks = new List<Hyperlink>();
		private bool _editing;

		internal Document(RichTextBox box) { _box = box; }

		public string Text { get { return _box.Text; } set { _box.Text = value; } }

		public IList<Hyperlink> Hyperlinks { get { return _hyperlinks; } }

		public IList<Paragraph> Paragraphs
		{
			get
			{
				var result = new List<Paragraph>();
				int start = 0;
				foreach (var line in _box.Text.Split('\n')) { result.Add(new Paragraph(new DocumentRange(start, line.Length))); start += line.Length + 1; }
				return result;
			}
		}

		public DocumentPosition CaretPosition
		{
			get { return new DocumentPosition(_box.SelectionStart); }
			set { _box.Select(Math.Min(value.ToInt(), _box.TextLength), 0); }
		}

		public DocumentRange Selection
		{
			get { return new DocumentRange(_box.SelectionStart, _box.SelectionLength); }
			set { _box.Select(value.Start.ToInt(), value.Length); }
		}

		public DocumentRange Range { get { return new DocumentRange(0, _box.TextLength); } }

		public DocumentPosition CreatePosition(int start) { return new DocumentPosition(Math.Max(0, Math.Min(start, _box.TextLength))); }

		public DocumentRange CreateRange(DocumentPosition start, int length) { return new DocumentRange(start.ToInt(), length); }
		public DocumentRange CreateRange(int start, int length) { return new DocumentRange(start, length); }

		public DocumentRange InsertText(DocumentPosition position, string text)
		{
			text = text ?? string.Empty;
			_editing = true;
			try
			{
				bool readOnly = _box.ReadOnly;
				_box.ReadOnly = false;
				_box.Select(Math.Min(position.ToInt(), _box.TextLength), 0);
				_box.SelectedText = text;
				_box.ReadOnly = readOnly;
			}
			finally { _editing = false; }
			return new DocumentRange(position.ToInt(), text.Length);
		}

		/// <summary>Inserts the text of the HTML (tags dropped, entities decoded, &lt;br&gt; as line break).</summary>
		public DocumentRange InsertHtmlText(DocumentPosition position, string html)
		{
			// Only plain text reaches the document and the HTML's formatting, links and images are
			// lost, while DevExpress inserts the HTML with its formatting.
			string text = System.Text.RegularExpressions.Regex.Replace(html ?? string.Empty, @"<br\s*/?>", "\n", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
			text = System.Text.RegularExpressions.Regex.Replace(text, "<[^>]*>", string.Empty);
			return InsertText(position, System.Net.WebUtility.HtmlDecode(text));
		}

		/// <summary>Marks the range as a link (blue, underlined) and keeps it in Hyperlinks.</summary>
		public Hyperlink CreateHyperlink(DocumentRange range)
		{
			// Colour and underline are the only marks of the link; no hyperlink field with a
			// target is made as in DevExpress, and the Hyperlink carries no address.
			int start = _box.SelectionStart, length = _box.SelectionLength;
			_box.Select(range.Start.ToInt(), range.Length);
			_box.SelectionColor = Color.Blue;
			_box.SelectionFont = new Font(_box.SelectionFont ?? _box.Font, FontStyle.Underline);
			_box.Select(start, length);
			var link = new Hyperlink(range);
			_hyperlinks.Add(link);
			return link;
		}

		public CharacterProperties BeginUpdateCharacters(int start, int length) { return new CharacterProperties(new DocumentRange(start, length)); }
		public CharacterProperties BeginUpdateCharacters(DocumentRange range) { return new CharacterProperties(range); }

		/// <summary>
		/// Bold and Italic are ignored and only the two colours are applied, while DevExpress
		/// applies each property that was set.
		/// </summary>
		public void EndUpdateCharacters(CharacterProperties properties)
		{
			int start = _box.SelectionStart, length = _box.SelectionLength;
			_box.Select(properties.Range.Start.ToInt(), properties.Range.Length);
			if (properties.ForeColor.HasValue) _box.SelectionColor = properties.ForeColor.Value;
			if (properties.BackColor.HasValue) _box.SelectionBackColor = properties.BackColor.Value;
			_box.Select(start, length);
		}

		/// <summary>Colours each token's characters.</summary>
		public void ApplySyntaxHighlight(List<SyntaxHighlightToken> tokens)
		{
			int start = _box.SelectionStart, length = _box.SelectionLength;
			foreach (var token in tokens)
			{
				if (token.Start < 0 || token.End > _box.TextLength) continue;
				_box.Select(token.Start, token.Length);
				if (token.Properties?.ForeColor != null) _box.SelectionColor = token.Properties.ForeColor.Value;
				if (token.Properties?.BackColor != null) _box.SelectionBackColor = token.Properties.BackColor.Value;
			}
			_box.Select(start, length);
		}

		/// <summary>Links do not survive a text replaced from outside.</summary>
		internal void OnTextChanged() { if (!_editing && _box.TextLength == 0) _hyperlinks.Clear(); }
	}
}

namespace DevExpress.XtraRichEdit.Services
{
	/// <summary>Colours the editor's text.</summary>
	public interface ISyntaxHighlightService
	{
		void Execute();
		void ForceExecute();
	}
}

namespace DevExpress.Office.Utils
{
	/// <summary>Conversions between pixels and document units (1/300 inch).</summary>
	public static class Units
	{
		public static Point PixelsToDocuments(Point point, float dpiX, float dpiY)
		{
			return new Point((int)Math.Round(point.X * 300f / dpiX), (int)Math.Round(point.Y * 300f / dpiY));
		}
	}
}
