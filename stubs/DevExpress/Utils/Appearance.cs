// Stand-in for the DevExpress library: appearance settings that controls carry and apply to themselves.
using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.Utils
{
	public enum DefaultBoolean { True, False, Default }
	public enum HorzAlignment { Default, Near, Center, Far }
	public enum VertAlignment { Default, Top, Center, Bottom }
	public enum WordWrap { Default, Wrap, NoWrap }
	public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
	public enum FormatType { None, Numeric, DateTime, Custom }
	public enum Locations { Default, Left, Top, Right, Bottom }

	/// <summary>Which of the appearance values are in force.</summary>
	public class AppearanceOptions
	{
		public bool UseBackColor { get; set; }
		public bool UseForeColor { get; set; }
		public bool UseFont { get; set; }
		public bool UseBorderColor { get; set; }
		public bool UseTextOptions { get; set; }
		public bool UseImage { get; set; }
	}

	/// <summary>Text alignment and wrapping.</summary>
	public class TextOptions
	{
		public HorzAlignment HAlignment { get; set; }
		public VertAlignment VAlignment { get; set; }
		public WordWrap WordWrap { get; set; }
		public Trimming Trimming { get; set; }

		public ContentAlignment ToContentAlignment()
		{
			int h = HAlignment == HorzAlignment.Center ? 1 : HAlignment == HorzAlignment.Far ? 2 : 0;
			int v = VAlignment == VertAlignment.Center || VAlignment == VertAlignment.Default ? 1 : VAlignment == VertAlignment.Bottom ? 2 : 0;
			return (ContentAlignment)(1 << (v * 4 + h));
		}
	}

	/// <summary>Colours, font and text options of a painted element; raises Changed when one is set.</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public class AppearanceObject
	{
		private Color _backColor, _backColor2, _foreColor, _borderColor;
		private Font _font;
		private Image _image;

		public event EventHandler Changed;

		public AppearanceOptions Options { get; } = new AppearanceOptions();
		public TextOptions TextOptions { get; } = new TextOptions();
		public Color BackColor { get { return _backColor; } set { _backColor = value; Options.UseBackColor = true; OnChanged(); } }
		public Color BackColor2 { get { return _backColor2; } set { _backColor2 = value; OnChanged(); } }
		public Color ForeColor { get { return _foreColor; } set { _foreColor = value; Options.UseForeColor = true; OnChanged(); } }
		public Color BorderColor { get { return _borderColor; } set { _borderColor = value; Options.UseBorderColor = true; OnChanged(); } }
		public Font Font { get { return _font; } set { _font = value; Options.UseFont = value != null; OnChanged(); } }
		public Image Image { get { return _image; } set { _image = value; Options.UseImage = value != null; OnChanged(); } }
		public ContentAlignment ImageAlign { get; set; } = ContentAlignment.MiddleLeft;

		/// <summary>
		/// Only the colours, font and image are copied here, and Options, TextOptions and
		/// ImageAlign keep their old values. The DevExpress Assign copies those too.
		/// </summary>
		public void Assign(AppearanceObject source)
		{
			_backColor = source._backColor; _backColor2 = source._backColor2; _foreColor = source._foreColor;
			_borderColor = source._borderColor; _font = source._font; _image = source._image;
			OnChanged();
		}


		/// <summary>Copies the values in force onto a control.</summary>
		public void ApplyTo(System.Windows.Forms.Control control)
		{
			// A see-through background shows the parent's one (plain WinForms edits refuse transparent colours).
			Color back = _backColor.A < 255 && control.Parent != null ? control.Parent.BackColor : _backColor;
			if (Options.UseBackColor && !back.IsEmpty && back.A == 255) control.BackColor = back;
			if (Options.UseForeColor && !_foreColor.IsEmpty) control.ForeColor = _foreColor;
			if (Options.UseFont && _font != null) control.Font = _font;
		}

		protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }
	}

	public class SerializableAppearanceObject : AppearanceObject
	{
	}

	/// <summary>Format of a displayed value.</summary>
	public class FormatInfo
	{
		public FormatType FormatType { get; set; }
		public string FormatString { get; set; } = string.Empty;

		/// <summary>
		/// FormatType is not read here, so a non-empty FormatString is applied to any IFormattable
		/// value. In DevExpress, FormatType.None leaves the value unformatted.
		/// </summary>
		public string GetDisplayText(object value)
		{
			if (value == null) return string.Empty;
			var formattable = value as IFormattable;
			return formattable != null && !string.IsNullOrEmpty(FormatString) ? formattable.ToString(FormatString, null) : value.ToString();
		}
	}
}
