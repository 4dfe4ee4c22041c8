// Stand-in for the DevExpress library: editor buttons, item collections, enums and event arguments.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
	public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
	public enum ButtonPredefines { Glyph, Ellipsis, Combo, Delete, Plus, Minus, OK, Close, Search, Clear, DropDown }
	public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
	public enum ShowDropDown { SingleClick, DoubleClick, Never }
	public enum PopupBorderStyles { Default, NoBorder, Simple, Flat, Style3D }
	public enum ExceptionMode { Default, DisplayError, ThrowException, NoAction, Ignore }
	public enum CheckStyles { Standard, Radio, UserDefined }

	/// <summary>A button at the side of a button editor.</summary>
	public class EditorButton
	{
		public EditorButton() { }
		public EditorButton(ButtonPredefines kind) { Kind = kind; }
		/// <summary>
		/// The superTip argument is dropped in this stub, while DevExpress keeps it as the button's
		/// SuperTip.
		/// </summary>
		public EditorButton(ButtonPredefines kind, Image image, SuperToolTip superTip) { Kind = kind; Image = image; }
		/// <summary>
		/// The isLeft and imageAlignment arguments are ignored in this stub. The button keeps no
		/// side or alignment, while DevExpress places it on the left when isLeft is true.
		/// </summary>
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft, HorzAlignment imageAlignment, Image image)
		{
			Kind = kind; Caption = caption; Width = width; Enabled = enabled; Visible = visible; Image = image;
		}
		/// <summary>
		/// Of the arguments, isLeft, imageLocation, appearance, superTip and
		/// enableImageTransparency are ignored in this stub. DevExpress stores each of them on the
		/// button, so a left-side button or a tooltip given here has no effect.
		/// </summary>
		public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
			ImageLocation imageLocation, Image image, KeyShortcut shortcut, SerializableAppearanceObject appearance,
			string toolTip, object tag, SuperToolTip superTip, bool enableImageTransparency)
		{
			Kind = kind; Caption = caption; Width = width; Enabled = enabled; Visible = visible;
			Image = image; Shortcut = shortcut; ToolTip = toolTip; Tag = tag;
		}

		public ButtonPredefines Kind { get; set; }
		public string Caption { get; set; }
		public int Width { get; set; } = -1;
		public bool Enabled { get; set; } = true;
		public bool Visible { get; set; } = true;
		public Image Image { get; set; }
		public KeyShortcut Shortcut { get; set; }
		public string ToolTip { get; set; }
		public object Tag { get; set; }
		public int Index { get; internal set; }
	}

	public class EditorButtonCollection : CollectionBase
	{
		public event EventHandler CollectionChanged;

		public EditorButton this[int index] { get { return (EditorButton)List[index]; } }
		public int Add(EditorButton button) { return List.Add(button); }
		public void AddRange(EditorButton[] buttons) { foreach (var b in buttons) List.Add(b); }

		protected override void OnInsertComplete(int index, object value) { Renumber(); }
		protected override void OnRemoveComplete(int index, object value) { Renumber(); }
		protected override void OnClearComplete() { Renumber(); }

		private void Renumber()
		{
			for (int i = 0; i < Count; i++) this[i].Index = i;
			CollectionChanged?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>Items of a combo box; raises CollectionChanged.</summary>
	public class ComboBoxItemCollection : CollectionBase
	{
		private int _updating;

		public event EventHandler CollectionChanged;

		public object this[int index] { get { return List[index]; } set { List[index] = value; } }
		public int Add(object item) { return List.Add(item); }
		public void AddRange(ICollection items) { BeginUpdate(); foreach (var i in items) List.Add(i); EndUpdate(); }
		public void Insert(int index, object item) { List.Insert(index, item); }
		public void Remove(object item) { List.Remove(item); }
		public bool Contains(object item) { return List.Contains(item); }
		public int IndexOf(object item) { return List.IndexOf(item); }
		public void BeginUpdate() { _updating++; }
		public void EndUpdate() { if (--_updating <= 0) { _updating = 0; OnChanged(); } }

		protected override void OnInsertComplete(int index, object value) { OnChanged(); }
		protected override void OnRemoveComplete(int index, object value) { OnChanged(); }
		protected override void OnSetComplete(int index, object oldValue, object newValue) { OnChanged(); }
		protected override void OnClearComplete() { OnChanged(); }

		private void OnChanged() { if (_updating == 0) CollectionChanged?.Invoke(this, EventArgs.Empty); }
	}

	/// <summary>An item with a value, a description and an image index.</summary>
	public class ImageComboBoxItem
	{
		public ImageComboBoxItem() { }
		public ImageComboBoxItem(string description, object value, int imageIndex) { Description = description; Value = value; ImageIndex = imageIndex; }
		public ImageComboBoxItem(string description, object value) : this(description, value, -1) { }

		public string Description { get; set; }
		public object Value { get; set; }
		public int ImageIndex { get; set; } = -1;

		public override string ToString() { return Description ?? (Value == null ? string.Empty : Value.ToString()); }
	}

	public class ImageComboBoxItemCollection : ComboBoxItemCollection
	{
		public new ImageComboBoxItem this[int index] { get { return (ImageComboBoxItem)base[index]; } }
		public void AddRange(ImageComboBoxItem[] items) { base.AddRange(items); }

		public ImageComboBoxItem GetItem(object value)
		{
			foreach (ImageComboBoxItem item in this) if (Equals(item.Value, value)) return item;
			return null;
		}
	}

	/// <summary>An item of a checked list.</summary>
	public class CheckedListBoxItem
	{
		public CheckedListBoxItem() { }
		public CheckedListBoxItem(object value) { Value = value; }
		public CheckedListBoxItem(object value, string description) { Value = value; Description = description; }
		public CheckedListBoxItem(object value, bool isChecked) { Value = value; CheckState = isChecked ? System.Windows.Forms.CheckState.Checked : System.Windows.Forms.CheckState.Unchecked; }

		public object Value { get; set; }
		public string Description { get; set; }
		public System.Windows.Forms.CheckState CheckState { get; set; }
		public bool Enabled { get; set; } = true;

		public override string ToString() { return Description ?? (Value == null ? string.Empty : Value.ToString()); }
	}

	public class CheckedListBoxItemCollection : ComboBoxItemCollection
	{
		public new CheckedListBoxItem this[int index] { get { return (CheckedListBoxItem)base[index]; } }
		public int Add(object value, bool isChecked) { return Add(new CheckedListBoxItem(value, isChecked)); }
		public int Add(object value, string description) { return Add(new CheckedListBoxItem(value, description)); }
		public int Add(object value, string description, System.Windows.Forms.CheckState checkState, bool enabled) { return Add(new CheckedListBoxItem(value, description) { CheckState = checkState, Enabled = enabled }); }
	}

	public class ImageListBoxItem
	{
		public ImageListBoxItem() { }
		public ImageListBoxItem(object value, int imageIndex) { Value = value; ImageIndex = imageIndex; }
		public object Value { get; set; }
		public int ImageIndex { get; set; } = -1;
		public override string ToString() { return Value == null ? string.Empty : Value.ToString(); }
	}

	public class ImageListBoxItemCollection : ComboBoxItemCollection
	{
		public new ImageListBoxItem this[int index] { get { return (ImageListBoxItem)base[index]; } }
		public void AddRange(ImageListBoxItem[] items) { base.AddRange(items); }
		public int Add(object value, int imageIndex) { return Add(new ImageListBoxItem(value, imageIndex)); }
	}

	public class ChangingEventArgs : CancelEventArgs
	{
		/// <summary>
		/// The oldValue argument is discarded in this stub, so there is no OldValue to read, unlike
		/// the DevExpress ChangingEventArgs, which exposes both the old and the new value.
		/// </summary>
		public ChangingEventArgs(object oldValue, object newValue) { NewValue = newValue; }
		public object NewValue { get; set; }
	}
	public delegate void ChangingEventHandler(object sender, ChangingEventArgs e);

	public class ButtonPressedEventArgs : EventArgs
	{
		public ButtonPressedEventArgs(EditorButton button) { Button = button; }
		public EditorButton Button { get; }
	}
	public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

	public class InvalidValueExceptionEventArgs : EventArgs
	{
		public InvalidValueExceptionEventArgs(string errorText, object value) { ErrorText = errorText; Value = value; }
		public string ErrorText { get; set; }
		public object Value { get; }
		public ExceptionMode ExceptionMode { get; set; }
	}
	public delegate void InvalidValueExceptionEventHandler(object sender, InvalidValueExceptionEventArgs e);

	public class CloseUpEventArgs : EventArgs
	{
		public CloseUpEventArgs(object value, bool accept) { Value = value; AcceptValue = accept; }
		public object Value { get; set; }
		public bool AcceptValue { get; set; }
	}
	public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);

	public enum PopupCloseMode { Normal, Cancel, Immediate }
	public class ClosedEventArgs : EventArgs
	{
		public ClosedEventArgs(PopupCloseMode closeMode) { CloseMode = closeMode; }
		public PopupCloseMode CloseMode { get; }
	}
	public delegate void ClosedEventHandler(object sender, ClosedEventArgs e);

	public class OpenLinkEventArgs : EventArgs
	{
		public OpenLinkEventArgs(object editValue) { EditValue = editValue; }
		public object EditValue { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void OpenLinkEventHandler(object sender, OpenLinkEventArgs e);

	public class QueryCheckStateByValueEventArgs : EventArgs
	{
		public QueryCheckStateByValueEventArgs(object value) { Value = value; }
		public object Value { get; }
		public System.Windows.Forms.CheckState CheckState { get; set; }
		public bool Handled { get; set; }
	}
	public delegate void QueryCheckStateByValueEventHandler(object sender, QueryCheckStateByValueEventArgs e);
}
