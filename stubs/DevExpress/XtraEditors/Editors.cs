// Stand-in for the DevExpress library: the editors, each hosting the matching WinForms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>The text box inside a text editor.</summary>
	public class TextBoxMaskBox : TextBox
	{
	}

	/// <summary>Single-line text editor.</summary>
	public class TextEdit : BaseEdit
	{
		public TextEdit()
		{
			if (MaskBox == null) return;
			MaskBox.TextChanged += (s, e) => TakeValue(MaskBox.Text);
			MaskBox.MouseUp += (s, e) => { if (e.Button == MouseButtons.Right) ShowMenu(e.Location); };
			MaskBox.ContextMenuStrip = new ContextMenuStrip();
			MaskBox.ContextMenuStrip.Opening += (s, e) => e.Cancel = true;
		}

		/// <summary>Cut, copy, paste and select all.</summary>
		protected override DevExpress.Utils.Menu.DXPopupMenu Menu
		{
			get
			{
				var menu = new DevExpress.Utils.Menu.DXPopupMenu();
				bool editable = !Properties.ReadOnly && MaskBox != null && !MaskBox.ReadOnly;
				menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Cut", (s, e) => Cut()) { Enabled = editable && SelectionLength > 0 });
				menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Copy", (s, e) => Copy()) { Enabled = SelectionLength > 0 });
				menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Paste", (s, e) => Paste()) { Enabled = editable && Clipboard.ContainsText() });
				menu.Items.Add(new DevExpress.Utils.Menu.DXMenuItem("Select All", (s, e) => SelectAll()) { BeginGroup = true });
				return menu;
			}
		}

		public new RepositoryItemTextEdit Properties { get { return (RepositoryItemTextEdit)base.Properties; } }

		public TextBoxMaskBox MaskBox { get { return InnerControl as TextBoxMaskBox; } }

		public int SelectionStart { get { return MaskBox != null ? MaskBox.SelectionStart : 0; } set { if (MaskBox != null) MaskBox.SelectionStart = value; } }
		public int SelectionLength { get { return MaskBox != null ? MaskBox.SelectionLength : 0; } set { if (MaskBox != null) MaskBox.SelectionLength = value; } }

		public override void SelectAll() { MaskBox?.SelectAll(); }

		public void DeselectAll() { MaskBox?.DeselectAll(); }

		public void Select(int start, int length) { MaskBox?.Select(start, length); }

		public void ScrollToCaret() { MaskBox?.ScrollToCaret(); }

		public void Copy() { MaskBox?.Copy(); }
		public void Cut() { MaskBox?.Cut(); }
		public void Paste() { MaskBox?.Paste(); }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTextEdit(); }

		protected override Control CreateInnerControl() { return new TextBoxMaskBox { BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle }; }

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			var box = MaskBox;
			if (box == null) return;
			box.ReadOnly = Properties.ReadOnly;
			box.HideSelection = Properties.HideSelection;
			// A MaxLength of 0 or less falls back to the WinForms text box limit of 32767
			// characters here, while in DevExpress 0 means no limit.
			box.MaxLength = Properties.MaxLength > 0 ? Properties.MaxLength : 32767;
		}

		protected override void OnValidating(CancelEventArgs e)
		{
			base.OnValidating(e);
			if (!Properties.Mask.IsMatch(Text))
			{
				var args = new InvalidValueExceptionEventArgs("Invalid value", Text);
				RaiseInvalidValue(args);
				ErrorText = args.ErrorText;
				e.Cancel = args.ExceptionMode != ExceptionMode.NoAction && args.ExceptionMode != ExceptionMode.Ignore;
			}
		}
	}

	/// <summary>Multi-line text editor.</summary>
	public class MemoEdit : TextEdit
	{
		public new RepositoryItemMemoEdit Properties { get { return (RepositoryItemMemoEdit)base.Properties; } }

		public string[] Lines { get { return MaskBox.Lines; } set { MaskBox.Lines = value; } }

		/// <summary>
		/// This flag is only stored in this stub and changes nothing in how the memo is drawn.
		/// </summary>
		public bool UseOptimizedRendering { get; set; }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemMemoEdit(); }

		protected override Control CreateInnerControl() { return new TextBoxMaskBox { Multiline = true, AcceptsReturn = true, BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle }; }

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			MaskBox.ScrollBars = Properties.ScrollBars;
			MaskBox.WordWrap = Properties.WordWrap;
			MaskBox.HideSelection = Properties.HideSelection;
			if (Properties.LinesCount > 0) Height = Properties.LinesCount * Font.Height + 8;
		}
	}

	/// <summary>Text editor with buttons at its side; a click raises ButtonClick.</summary>
	public class ButtonEdit : TextEdit
	{
		private readonly FlowLayoutPanel _buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false, Padding = Padding.Empty, Margin = Padding.Empty };

		public ButtonEdit()
		{
			Controls.Add(_buttonPanel);
			_buttonPanel.SendToBack();
			if (ShowsDefaultButton) Properties.Buttons.Add(new EditorButton());
		}

		public event ButtonPressedEventHandler ButtonClick
		{
			add { Properties.ButtonClick += value; }
			remove { Properties.ButtonClick -= value; }
		}

		public event ButtonPressedEventHandler ButtonPressed
		{
			add { Properties.ButtonPressed += value; }
			remove { Properties.ButtonPressed -= value; }
		}

		public new RepositoryItemButtonEdit Properties { get { return (RepositoryItemButtonEdit)base.Properties; } }

		protected virtual bool ShowsDefaultButton { get { return true; } }

		/// <summary>False while the editor is read-only: its buttons are then not pressed.</summary>
		protected bool AllowButtonPress { get { return !Properties.ReadOnly && Enabled; } }

		public void PerformClick(EditorButton button) { Properties.RaiseButtonClick(this, button); }

		protected virtual void OnClickButton(DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs buttonInfo) { PerformClick(buttonInfo.Button); }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemButtonEdit(); }

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			InnerControl.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
			var box = InnerControl as TextBoxBase;
			if (box != null && Properties.TextEditStyle == TextEditStyles.DisableTextEditor) box.ReadOnly = true;
			_buttonPanel.Controls.Clear();
			foreach (EditorButton b in Properties.Buttons)
			{
				if (!b.Visible || IsBuiltInButton(b)) continue;
				var button = new Button { Text = ButtonText(b), Image = b.Image, Enabled = b.Enabled && !Properties.ReadOnly, Tag = b, Margin = Padding.Empty, Height = Height, Width = b.Width > 0 ? b.Width : 22, FlatStyle = FlatStyle.Flat };
				var editorButton = b;
				button.Click += (s, e) => { if (AllowButtonPress) OnClickButton(new DevExpress.XtraEditors.Drawing.EditorButtonObjectInfoArgs(editorButton)); };
				_buttonPanel.Controls.Add(button);
			}
		}

		/// <summary>Popup editors open their list with their own arrow.</summary>
		protected virtual bool IsBuiltInButton(EditorButton button) { return false; }

		private static string ButtonText(EditorButton b)
		{
			if (!string.IsNullOrEmpty(b.Caption) || b.Image != null) return b.Caption;
			switch (b.Kind)
			{
				case ButtonPredefines.Ellipsis: return "…";
				case ButtonPredefines.Delete: case ButtonPredefines.Close: case ButtonPredefines.Clear: return "×";
				case ButtonPredefines.Plus: return "+";
				case ButtonPredefines.Minus: return "-";
				case ButtonPredefines.OK: return "OK";
				case ButtonPredefines.Combo: case ButtonPredefines.DropDown: return "▾";
				default: return string.Empty;
			}
		}
	}

	/// <summary>Button editor with a drop-down.</summary>
	public class PopupBaseEdit : ButtonEdit
	{
		public new RepositoryItemPopupBase Properties { get { return (RepositoryItemPopupBase)base.Properties; } }

		public bool IsPopupOpen { get; protected set; }

		public event CloseUpEventHandler CloseUp
		{
			add { Properties.CloseUp += value; }
			remove { Properties.CloseUp -= value; }
		}

		public event ClosedEventHandler Closed
		{
			add { Properties.Closed += value; }
			remove { Properties.Closed -= value; }
		}

		/// <summary>
		/// Only the IsPopupOpen flag is set here; no popup window opens, unlike DevExpress, which
		/// shows the editor's drop-down. Subclasses add their own drop-down.
		/// </summary>
		public virtual void ShowPopup() { IsPopupOpen = true; }

		/// <summary>
		/// CloseUp is raised with AcceptValue true even when the popup is dismissed. DevExpress
		/// passes false when the popup is cancelled.
		/// </summary>
		public virtual void ClosePopup()
		{
			if (!IsPopupOpen) return;
			IsPopupOpen = false;
			Properties.RaiseCloseUp(this, new CloseUpEventArgs(EditValue, true));
		}

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPopupBase(); }

		protected override bool IsBuiltInButton(EditorButton button) { return button.Kind == ButtonPredefines.Combo || button.Kind == ButtonPredefines.DropDown; }
	}

	/// <summary>Editor with a drop-down list, hosting a ComboBox.</summary>
	public class ComboBoxEdit : PopupBaseEdit
	{
		public ComboBoxEdit()
		{
			var box = Box;
			box.SelectedIndexChanged += (s, e) => { TakeValue(box.SelectedItem); SelectedIndexChanged?.Invoke(this, e); SelectedValueChanged?.Invoke(this, e); Properties.RaiseSelectedValueChanged(this); };
			box.DrawItem += (s, e) =>
			{
				if (e.Index < 0) return;
				var args = new ListBoxDrawItemEventArgs(e.Graphics, Properties.Appearance, e.Bounds, box.Items[e.Index], e.Index, e.State);
				_drawItem?.Invoke(this, args);
				if (!args.Handled) { e.DrawBackground(); TextRenderer.DrawText(e.Graphics, box.GetItemText(box.Items[e.Index]), e.Font, e.Bounds, e.ForeColor, TextFormatFlags.Left | TextFormatFlags.VerticalCenter); }
			};
			box.TextChanged += (s, e) => { if (box.SelectedIndex < 0 && box.DropDownStyle == ComboBoxStyle.DropDown) TakeValue(box.Text); };
			box.DropDown += (s, e) => IsPopupOpen = true;
			box.DropDownClosed += (s, e) => ClosePopup();
		}

		public event EventHandler SelectedIndexChanged;
		public event EventHandler SelectedValueChanged;

		private ListBoxDrawItemEventHandler _drawItem;

		/// <summary>Lets the caller paint the items of the list.</summary>
		public event ListBoxDrawItemEventHandler DrawItem
		{
			add { _drawItem += value; Box.DrawMode = DrawMode.OwnerDrawFixed; }
			remove { _drawItem -= value; if (_drawItem == null) Box.DrawMode = DrawMode.Normal; }
		}

		public new RepositoryItemComboBox Properties { get { return (RepositoryItemComboBox)base.Properties; } }

		public int SelectedIndex { get { return Box.SelectedIndex; } set { Box.SelectedIndex = value; } }

		public object SelectedItem { get { return Box.SelectedItem; } set { Box.SelectedItem = value; } }

		public override void ShowPopup() { base.ShowPopup(); Box.DroppedDown = true; }

		public override void ClosePopup() { Box.DroppedDown = false; base.ClosePopup(); }

		protected ComboBox Box { get { return (ComboBox)InnerControl; } }

		protected override bool ShowsDefaultButton { get { return false; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemComboBox(); }

		protected override Control CreateInnerControl() { return new ComboBox { DropDownStyle = ComboBoxStyle.DropDown }; }

		protected override void ShowValue()
		{
			var box = Box;
			int index = EditValue == null ? -1 : box.Items.IndexOf(EditValue);
			if (index >= 0) box.SelectedIndex = index;
			else { box.SelectedIndex = -1; box.Text = Properties.GetDisplayText(EditValue); }
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			var box = Box;
			box.DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			box.Enabled = Enabled && !Properties.ReadOnly;
			box.BeginUpdate();
			box.Items.Clear();
			foreach (object item in Properties.Items) box.Items.Add(item);
			box.Sorted = Properties.Sorted;
			box.EndUpdate();
			ShowEditValue();
		}
	}

	/// <summary>Combo box whose items carry values; EditValue is the item's value.</summary>
	public class ImageComboBoxEdit : ComboBoxEdit
	{
		public new RepositoryItemImageComboBox Properties { get { return (RepositoryItemImageComboBox)base.Properties; } }

		public override object EditValue
		{
			get { return base.EditValue is ImageComboBoxItem ? ((ImageComboBoxItem)base.EditValue).Value : base.EditValue; }
			set { base.EditValue = Properties.Items.GetItem(value) ?? value; }
		}

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemImageComboBox(); }

		protected override Control CreateInnerControl() { return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }; }
	}

	/// <summary>Combo box with check boxes; EditValue is the checked values joined by the separator.</summary>
	public class CheckedComboBoxEdit : PopupBaseEdit
	{
		private readonly CheckedListBox _list = new CheckedListBox { CheckOnClick = true, Dock = DockStyle.Fill, BorderStyle = System.Windows.Forms.BorderStyle.None };
		private readonly ToolStripDropDown _popup = new ToolStripDropDown();

		public CheckedComboBoxEdit()
		{
			_popup.Items.Add(new ToolStripControlHost(_list) { AutoSize = false, Size = new Size(200, 150) });
			_popup.Closed += (s, e) => ClosePopup();
			_list.ItemCheck += (s, e) => BeginInvoke((Action)TakeChecked);
			InnerControl.Click += (s, e) => ShowPopup();
		}

		public new RepositoryItemCheckedComboBoxEdit Properties { get { return (RepositoryItemCheckedComboBoxEdit)base.Properties; } }

		public override void ShowPopup()
		{
			if (Properties.ReadOnly) return;
			base.ShowPopup();
			_list.Items.Clear();
			foreach (CheckedListBoxItem item in Properties.Items) _list.Items.Add(item, item.CheckState == CheckState.Checked);
			_popup.Show(this, new Point(0, Height));
		}

		public void SetEditValue(object value) { EditValue = value; }

		protected override bool ShowsDefaultButton { get { return false; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemCheckedComboBoxEdit(); }

		private void TakeChecked()
		{
			var values = new System.Collections.Generic.List<string>();
			for (int i = 0; i < _list.Items.Count; i++)
			{
				var item = (CheckedListBoxItem)_list.Items[i];
				item.CheckState = _list.GetItemChecked(i) ? CheckState.Checked : CheckState.Unchecked;
				if (item.CheckState == CheckState.Checked) values.Add(Convert.ToString(item.Value));
			}
			EditValue = string.Join(Properties.SeparatorChar + " ", values);
		}
	}

	/// <summary>Editor that picks a row of a data source; EditValue is the ValueMember of the row.</summary>
	public class LookUpEdit : PopupBaseEdit
	{
		public LookUpEdit()
		{
			var box = (ComboBox)InnerControl;
			box.SelectedIndexChanged += (s, e) => TakeValue(box.SelectedValue);
		}

		public new RepositoryItemLookUpEdit Properties { get { return (RepositoryItemLookUpEdit)base.Properties; } }

		/// <summary>The data source row of the selected value.</summary>
		public object GetSelectedDataRow() { return ((ComboBox)InnerControl).SelectedItem; }

		protected override bool ShowsDefaultButton { get { return false; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemLookUpEdit(); }

		protected override Control CreateInnerControl() { return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList }; }

		protected override void ShowValue()
		{
			var box = (ComboBox)InnerControl;
			if (box.DataSource != null && EditValue != null) box.SelectedValue = EditValue;
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			var box = (ComboBox)InnerControl;
			box.Enabled = Enabled && !Properties.ReadOnly;
			if (box.DataSource == Properties.DataSource) return;
			box.DisplayMember = Properties.DisplayMember;
			box.ValueMember = Properties.ValueMember;
			box.DataSource = Properties.DataSource;
			ShowEditValue();
		}
	}

	/// <summary>Date editor hosting a DateTimePicker; EditValue is a DateTime or null.</summary>
	public class DateEdit : PopupBaseEdit
	{
		public DateEdit()
		{
			((DateTimePicker)InnerControl).ValueChanged += (s, e) => ParseEditorValue();
		}

		protected override void ParseEditorValue()
		{
			var picker = (DateTimePicker)InnerControl;
			TakeValue(picker.Checked ? (object)picker.Value : null);
		}

		public new RepositoryItemDateEdit Properties { get { return (RepositoryItemDateEdit)base.Properties; } }

		public DateTime DateTime
		{
			get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; }
			set { EditValue = value; }
		}

		protected override bool ShowsDefaultButton { get { return false; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemDateEdit(); }

		protected override Control CreateInnerControl() { return new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false }; }

		protected override void ShowValue()
		{
			var picker = (DateTimePicker)InnerControl;
			if (EditValue is DateTime && (DateTime)EditValue >= DateTimePicker.MinimumDateTime && (DateTime)EditValue <= DateTimePicker.MaximumDateTime)
			{
				picker.Value = (DateTime)EditValue;
				picker.Checked = true;
			}
			else picker.Checked = false;
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			InnerControl.Enabled = Enabled && !Properties.ReadOnly;
			var picker = (DateTimePicker)InnerControl;
			// Only format strings longer than one character switch the picker to a custom format.
			// A one-letter standard format such as "D" is ignored in this stub and the date stays
			// in short form, while DevExpress applies it.
			if (!string.IsNullOrEmpty(Properties.DisplayFormat.FormatString) && Properties.DisplayFormat.FormatString.Length > 1)
			{
				picker.Format = DateTimePickerFormat.Custom;
				picker.CustomFormat = Properties.DisplayFormat.FormatString;
			}
		}
	}

	/// <summary>Time editor: a DateTimePicker showing the time.</summary>
	public class TimeEdit : BaseEdit
	{
		public TimeEdit()
		{
			var picker = (DateTimePicker)InnerControl;
			picker.ValueChanged += (s, e) => TakeValue(picker.Value);
		}

		public new RepositoryItemTimeEdit Properties { get { return (RepositoryItemTimeEdit)base.Properties; } }

		public DateTime Time { get { return EditValue is DateTime ? (DateTime)EditValue : DateTime.MinValue; } set { EditValue = value; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTimeEdit(); }

		protected override Control CreateInnerControl() { return new DateTimePicker { Format = DateTimePickerFormat.Time, ShowUpDown = true }; }

		protected override void ShowValue() { if (EditValue is DateTime) ((DateTimePicker)InnerControl).Value = (DateTime)EditValue; }
	}

	/// <summary>Number editor hosting a NumericUpDown; EditValue is a decimal.</summary>
	public class SpinEdit : BaseEdit
	{
		public SpinEdit()
		{
			var box = (NumericUpDown)InnerControl;
			box.ValueChanged += (s, e) => TakeValue(box.Value);
			EditValue = 0m;
		}

		public new RepositoryItemSpinEdit Properties { get { return (RepositoryItemSpinEdit)base.Properties; } }

		public decimal Value { get { return EditValue == null ? 0m : Convert.ToDecimal(EditValue); } set { EditValue = value; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemSpinEdit(); }

		protected override Control CreateInnerControl() { return new NumericUpDown { Minimum = decimal.MinValue, Maximum = decimal.MaxValue }; }

		protected override void ShowValue()
		{
			var box = (NumericUpDown)InnerControl;
			decimal value = EditValue == null || EditValue == DBNull.Value ? 0m : Convert.ToDecimal(EditValue);
			box.Value = Math.Max(box.Minimum, Math.Min(box.Maximum, value));
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			var box = (NumericUpDown)InnerControl;
			box.ReadOnly = Properties.ReadOnly;
			box.Increment = Properties.Increment;
			// Float values always show two decimal places in this stub whatever the display format
			// or mask, and whole numbers show none. DevExpress takes the shown precision from the
			// format settings instead.
			box.DecimalPlaces = Properties.IsFloatValue ? 2 : 0;
			bool limited = Properties.MinValue != 0 || Properties.MaxValue != 0;
			box.Minimum = limited ? Properties.MinValue : decimal.MinValue;
			box.Maximum = limited ? Properties.MaxValue : decimal.MaxValue;
		}
	}

	/// <summary>Check box editor; EditValue is ValueChecked or ValueUnchecked.</summary>
	public class CheckEdit : BaseEdit
	{
		public CheckEdit()
		{
			var box = (CheckBox)InnerControl;
			box.CheckedChanged += (s, e) => { TakeValue(box.CheckState == CheckState.Indeterminate && Properties.AllowGrayed ? Properties.ValueGrayed : box.Checked ? Properties.ValueChecked : Properties.ValueUnchecked); CheckedChanged?.Invoke(this, e); Properties.RaiseCheckedChanged(this); };
			box.Click += (s, e) => Properties.RaiseClick(this);
		}

		public event EventHandler CheckedChanged;

		public new RepositoryItemCheckEdit Properties { get { return (RepositoryItemCheckEdit)base.Properties; } }

		public bool Checked { get { return ((CheckBox)InnerControl).Checked; } set { ((CheckBox)InnerControl).Checked = value; } }

		public CheckState CheckState { get { return ((CheckBox)InnerControl).CheckState; } set { ((CheckBox)InnerControl).CheckState = value; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemCheckEdit(); }

		protected override Control CreateInnerControl() { return new CheckBox(); }

		protected override void ShowValue()
		{
			var box = (CheckBox)InnerControl;
			box.CheckState = EditValue is bool ? ((bool)EditValue ? CheckState.Checked : CheckState.Unchecked) : Properties.GetCheckState(this, EditValue);
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			InnerControl.Text = Properties.Caption;
			((CheckBox)InnerControl).ThreeState = Properties.AllowGrayed;
			InnerControl.AutoSize = Properties.AutoWidth;
			InnerControl.Enabled = Enabled && !Properties.ReadOnly;
		}
	}

	/// <summary>Text editor that shows its text as a link and opens it on click.</summary>
	public class HyperLinkEdit : ButtonEdit
	{
		public HyperLinkEdit()
		{
			InnerControl.Cursor = Cursors.Hand;
			InnerControl.Font = new Font(InnerControl.Font, FontStyle.Underline);
			InnerControl.Click += (s, e) => ShowBrowser();
		}

		public event OpenLinkEventHandler OpenLink
		{
			add { Properties.OpenLink += value; }
			remove { Properties.OpenLink -= value; }
		}

		public new RepositoryItemHyperLinkEdit Properties { get { return (RepositoryItemHyperLinkEdit)base.Properties; } }

		public void ShowBrowser()
		{
			var e = new OpenLinkEventArgs(EditValue);
			if (Properties.RaiseOpenLink(this, e) && e.EditValue != null) System.Diagnostics.Process.Start(e.EditValue.ToString());
		}

		protected override bool ShowsDefaultButton { get { return false; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemHyperLinkEdit(); }

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			InnerControl.ForeColor = Properties.LinkColor;
		}
	}

	/// <summary>Picture editor hosting a PictureBox; EditValue is an Image.</summary>
	public class PictureEdit : BaseEdit
	{
		public new RepositoryItemPictureEdit Properties { get { return (RepositoryItemPictureEdit)base.Properties; } }

		/// <summary>
		/// When EditValue holds a byte array, ShowValue still draws the picture, but this getter
		/// gives null in this stub. DevExpress returns the image loaded from those bytes.
		/// </summary>
		public Image Image { get { return EditValue as Image; } set { EditValue = value; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemPictureEdit(); }

		protected override Control CreateInnerControl() { return new PictureBox { SizeMode = PictureBoxSizeMode.Zoom }; }

		protected override void ShowValue()
		{
			var box = (PictureBox)InnerControl;
			var bytes = EditValue as byte[];
			if (bytes != null) { using (var ms = new System.IO.MemoryStream(bytes)) box.Image = Image.FromStream(ms); }
			else box.Image = EditValue as Image;
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			((PictureBox)InnerControl).SizeMode = Properties.SizeMode;
		}
	}

	/// <summary>Track bar; EditValue and Value are its position.</summary>
	public class TrackBarControl : BaseEdit
	{
		public TrackBarControl()
		{
			var bar = (TrackBar)InnerControl;
			bar.ValueChanged += (s, e) => TakeValue(bar.Value);
			EditValue = 0;
		}

		public new RepositoryItemTrackBar Properties { get { return (RepositoryItemTrackBar)base.Properties; } }

		public int Value { get { return ((TrackBar)InnerControl).Value; } set { EditValue = value; } }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemTrackBar(); }

		protected override Control CreateInnerControl() { return new TrackBar(); }

		protected override void ShowValue()
		{
			var bar = (TrackBar)InnerControl;
			int value = EditValue == null ? 0 : Convert.ToInt32(EditValue);
			bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, value));
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			var bar = (TrackBar)InnerControl;
			bar.Minimum = Properties.Minimum;
			bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
			bar.Enabled = Enabled && !Properties.ReadOnly;
		}
	}

	/// <summary>Progress bar; Position is its value.</summary>
	public class ProgressBarControl : BaseEdit
	{
		public new RepositoryItemProgressBar Properties { get { return (RepositoryItemProgressBar)base.Properties; } }

		public int Position { get { return EditValue == null ? 0 : Convert.ToInt32(EditValue); } set { EditValue = value; } }

		public void PerformStep() { Position = Math.Min(Properties.Maximum, Position + Properties.Step); }

		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemProgressBar(); }

		protected override Control CreateInnerControl() { return new ProgressBar(); }

		protected override void ShowValue()
		{
			var bar = (ProgressBar)InnerControl;
			bar.Value = Math.Max(bar.Minimum, Math.Min(bar.Maximum, Position));
		}

		protected internal override void OnPropertiesChanged()
		{
			base.OnPropertiesChanged();
			var bar = (ProgressBar)InnerControl;
			bar.Minimum = Properties.Minimum;
			bar.Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
			bar.Step = Properties.Step;
		}
	}

	/// <summary>Progress bar that runs without a position.</summary>
	public class MarqueeProgressBarControl : BaseEdit
	{
		protected override Control CreateInnerControl() { return new ProgressBar { Style = ProgressBarStyle.Marquee }; }
	}
}
