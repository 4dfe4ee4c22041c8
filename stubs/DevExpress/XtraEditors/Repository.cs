// Stand-in for the DevExpress library: editor settings (repository items) shared by editors and grid/tree cells.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
	public enum ExportMode { Default, Value, DisplayText }

	/// <summary>Settings of an editor; changes are passed on to the editor that owns them.</summary>
	public class RepositoryItem : Component, ISupportInitialize
	{
		private bool _readOnly;
		private int _initCount;
		private bool _useParentBackground;

		public RepositoryItem()
		{
			Appearance.Changed += (s, e) => OnPropertiesChanged();
		}

		public event EventHandler EditValueChanged;
		public event ChangingEventHandler EditValueChanging;

		public BaseEdit OwnerEdit { get; private set; }
		public string Name { get; set; }
		public object Tag { get; set; }
		public bool ReadOnly { get { return _readOnly; } set { _readOnly = value; OnPropertiesChanged(); } }
		public bool AllowFocused { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool AutoWidth { get; set; }
		public AccessibleRole AccessibleRole { get; set; }
		public bool AutoHeight { get; set; } = true;
		/// <summary>The editor takes its parent's background colour.</summary>
		public bool UseParentBackground { get { return _useParentBackground; } set { _useParentBackground = value; OnPropertiesChanged(); } }
		public string NullText { get; set; } = string.Empty;
		public BorderStyles BorderStyle { get; set; }
		public ExportMode ExportMode { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public AppearanceObject AppearanceReadOnly { get; } = new AppearanceObject();
		public AppearanceObject AppearanceDisabled { get; } = new AppearanceObject();
		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public FormatInfo DisplayFormat { get; } = new FormatInfo();
		public FormatInfo EditFormat { get; } = new FormatInfo();

		public void BeginInit() { _initCount++; }
		public void EndInit() { if (--_initCount <= 0) { _initCount = 0; OnPropertiesChanged(); } }
		public void BeginUpdate() { BeginInit(); }
		public void EndUpdate() { EndInit(); }

		/// <summary>Text shown for a value.</summary>
		public virtual string GetDisplayText(object value)
		{
			if (value == null || value == DBNull.Value) return NullText;
			return DisplayFormat.GetDisplayText(value);
		}

		/// <summary>Makes a stand-alone editor with these settings (used by grid and tree cells).</summary>
		public virtual BaseEdit CreateEditor() { return new TextEdit(); }

		internal void SetOwner(BaseEdit owner) { OwnerEdit = owner; }

		internal void RaiseEditValueChanged(object sender) { EditValueChanged?.Invoke(sender, EventArgs.Empty); }

		internal bool RaiseEditValueChanging(object sender, ChangingEventArgs e)
		{
			EditValueChanging?.Invoke(sender, e);
			return !e.Cancel;
		}

		protected void OnPropertiesChanged()
		{
			if (_initCount == 0 && OwnerEdit != null) OwnerEdit.OnPropertiesChanged();
		}
	}

	/// <summary>Editor settings of a grid or tree; Add(name) makes the settings of the named editor.</summary>
	public class RepositoryItemCollection : System.Collections.Generic.List<RepositoryItem>
	{
		public RepositoryItem Add(string editorName)
		{
			string prefix = typeof(RepositoryItem).FullName;
			var type = typeof(RepositoryItem).Assembly.GetType(prefix + editorName)
				?? (editorName.EndsWith("Edit", StringComparison.Ordinal) ? typeof(RepositoryItem).Assembly.GetType(prefix + editorName.Substring(0, editorName.Length - 4)) : null);
			if (type == null) throw new ArgumentException("Unknown editor: " + editorName, nameof(editorName));
			var item = (RepositoryItem)Activator.CreateInstance(type);
			Add(item);
			return item;
		}
	}

	public class RepositoryItemTextEdit : RepositoryItem
	{
		private int _maxLength;

		public MaskProperties Mask { get; } = new MaskProperties();
		public int MaxLength { get { return _maxLength; } set { _maxLength = value; OnPropertiesChanged(); } }
		public bool ValidateOnEnterKey { get; set; }
		public DefaultBoolean AllowNullInput { get; set; }
		public bool HideSelection { get; set; } = true;

		public override BaseEdit CreateEditor() { return new TextEdit(); }
	}

	public class RepositoryItemButtonEdit : RepositoryItemTextEdit
	{
		private TextEditStyles _textEditStyle;

		public RepositoryItemButtonEdit()
		{
			Buttons.CollectionChanged += (s, e) => OnPropertiesChanged();
		}

		public event ButtonPressedEventHandler ButtonClick;
		public event ButtonPressedEventHandler ButtonPressed;

		public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
		public TextEditStyles TextEditStyle { get { return _textEditStyle; } set { _textEditStyle = value; OnPropertiesChanged(); } }
		public BorderStyles ButtonsStyle { get; set; }

		internal void RaiseButtonClick(object sender, EditorButton button)
		{
			var e = new ButtonPressedEventArgs(button);
			ButtonPressed?.Invoke(sender, e);
			ButtonClick?.Invoke(sender, e);
		}

		public override BaseEdit CreateEditor() { return new ButtonEdit(); }
	}

	public class RepositoryItemPopupBase : RepositoryItemButtonEdit
	{
		public event CloseUpEventHandler CloseUp;
		public event ClosedEventHandler Closed;

		public ShowDropDown ShowDropDown { get; set; }
		public PopupBorderStyles PopupBorderStyle { get; set; }

		internal void RaiseCloseUp(object sender, CloseUpEventArgs e) { CloseUp?.Invoke(sender, e); Closed?.Invoke(sender, new ClosedEventArgs(PopupCloseMode.Normal)); }
	}

	public class RepositoryItemComboBox : RepositoryItemPopupBase
	{
		public RepositoryItemComboBox()
		{
			Items.CollectionChanged += (s, e) => OnPropertiesChanged();
		}

		private ComboBoxItemCollection _items;

		public ComboBoxItemCollection Items { get { return _items ?? (_items = CreateItems()); } }
		public bool AutoComplete { get; set; } = true;
		public bool Sorted { get; set; }

		public event EventHandler SelectedValueChanged;
		public event EventHandler SelectedIndexChanged;

		internal void RaiseSelectedValueChanged(object sender) { SelectedIndexChanged?.Invoke(sender, EventArgs.Empty); SelectedValueChanged?.Invoke(sender, EventArgs.Empty); }

		protected virtual ComboBoxItemCollection CreateItems() { return new ComboBoxItemCollection(); }

		public override BaseEdit CreateEditor() { return new ComboBoxEdit(); }
	}

	public class RepositoryItemImageComboBox : RepositoryItemComboBox
	{
		public new ImageComboBoxItemCollection Items { get { return (ImageComboBoxItemCollection)base.Items; } }
		public object SmallImages { get; set; }
		public object LargeImages { get; set; }
		public DevExpress.Utils.HorzAlignment GlyphAlignment { get; set; }

		public override string GetDisplayText(object value)
		{
			var item = Items.GetItem(value);
			return item != null ? item.Description : base.GetDisplayText(value);
		}

		protected override ComboBoxItemCollection CreateItems() { return new ImageComboBoxItemCollection(); }

		public override BaseEdit CreateEditor() { return new ImageComboBoxEdit(); }
	}

	public class RepositoryItemCheckedComboBoxEdit : RepositoryItemPopupBase
	{
		public RepositoryItemCheckedComboBoxEdit()
		{
			Items.CollectionChanged += (s, e) => OnPropertiesChanged();
		}

		public CheckedListBoxItemCollection Items { get; } = new CheckedListBoxItemCollection();
		public char SeparatorChar { get; set; } = ',';
	}

	public class RepositoryItemDateEdit : RepositoryItemPopupBase
	{
		public RepositoryItemDateEdit() { DisplayFormat.FormatType = FormatType.DateTime; DisplayFormat.FormatString = "d"; }

		public RepositoryItemTimeEdit VistaTimeProperties { get; } = new RepositoryItemTimeEdit();
		public RepositoryItemTimeEdit CalendarTimeProperties { get; } = new RepositoryItemTimeEdit();
		public DateTime MinValue { get; set; } = DateTime.MinValue;
		public DateTime MaxValue { get; set; } = DateTime.MaxValue;

		public override BaseEdit CreateEditor() { return new DateEdit(); }
	}

	public class RepositoryItemTimeEdit : RepositoryItemButtonEdit
	{
	}

	public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
	{
		public decimal MinValue { get; set; }
		public decimal MaxValue { get; set; }
		public decimal Increment { get; set; } = 1;
		public bool IsFloatValue { get; set; } = true;

		public override BaseEdit CreateEditor() { return new SpinEdit(); }
	}

	public class RepositoryItemMemoEdit : RepositoryItemTextEdit
	{
		public ScrollBars ScrollBars { get; set; } = ScrollBars.Vertical;
		public int LinesCount { get; set; }
		public bool WordWrap { get; set; } = true;

		public override BaseEdit CreateEditor() { return new MemoEdit(); }
	}

	public class RepositoryItemCheckEdit : RepositoryItem
	{
		private string _caption = string.Empty;

		public event QueryCheckStateByValueEventHandler QueryCheckStateByValue;
		public event EventHandler CheckedChanged;
		public event EventHandler Click;

		internal void RaiseCheckedChanged(object sender) { CheckedChanged?.Invoke(sender, EventArgs.Empty); }
		internal void RaiseClick(object sender) { Click?.Invoke(sender, EventArgs.Empty); }

		public bool AllowGrayed { get; set; }
		public object ValueGrayed { get; set; }
		public System.Drawing.Image PictureGrayed { get; set; }

		public string Caption { get { return _caption; } set { _caption = value; OnPropertiesChanged(); } }
		public bool FullFocusRect { get; set; }
		public CheckStyles CheckStyle { get; set; }
		public object ValueChecked { get; set; } = true;
		public object ValueUnchecked { get; set; } = false;

		internal CheckState GetCheckState(object sender, object value)
		{
			var e = new QueryCheckStateByValueEventArgs(value);
			QueryCheckStateByValue?.Invoke(sender, e);
			if (e.Handled) return e.CheckState;
			if (AllowGrayed && Equals(value, ValueGrayed)) return CheckState.Indeterminate;
			return Equals(value, ValueChecked) ? CheckState.Checked : CheckState.Unchecked;
		}

		public override BaseEdit CreateEditor() { return new CheckEdit(); }
	}

	/// <summary>
	/// This item and the progress bar and picture items keep the base CreateEditor, so in this stub
	/// they produce a plain TextEdit, and the time and checked combo items produce a ButtonEdit.
	/// DevExpress creates the editor that matches the item type instead.
	/// </summary>
	public class RepositoryItemTrackBar : RepositoryItem
	{
		public int Minimum { get; set; }
		public int Maximum { get; set; } = 10;
	}

	public class RepositoryItemProgressBar : RepositoryItem
	{
		public int Minimum { get; set; }
		public int Maximum { get; set; } = 100;
		public int Step { get; set; } = 10;
	}

	public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit
	{
		public event OpenLinkEventHandler OpenLink;

		public Color LinkColor { get; set; } = Color.Blue;
		public Image Image { get; set; }
		public DevExpress.Utils.HorzAlignment ImageAlignment { get; set; }

		internal bool RaiseOpenLink(object sender, OpenLinkEventArgs e) { OpenLink?.Invoke(sender, e); return !e.Handled; }

		public override BaseEdit CreateEditor() { return new HyperLinkEdit(); }
	}

	public class RepositoryItemLookUpEdit : RepositoryItemPopupBase
	{
		public object DataSource { get; set; }
		public string DisplayMember { get; set; } = string.Empty;
		public string ValueMember { get; set; } = string.Empty;
		public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();

		public override BaseEdit CreateEditor() { return new LookUpEdit(); }
	}

	/// <summary>A column shown in the drop-down of a look-up editor.</summary>
	public class LookUpColumnInfo
	{
		public LookUpColumnInfo() { }
		public LookUpColumnInfo(string fieldName) { FieldName = fieldName; }
		public LookUpColumnInfo(string fieldName, string caption) { FieldName = fieldName; Caption = caption; }
		public string FieldName { get; set; }
		public string Caption { get; set; }
		public bool Visible { get; set; } = true;
	}

	public class LookUpColumnInfoCollection : System.Collections.Generic.List<LookUpColumnInfo>
	{
		public void AddRange(LookUpColumnInfo[] columns) { base.AddRange(columns); }
	}

	public class RepositoryItemPictureEdit : RepositoryItem
	{
		public PictureBoxSizeMode SizeMode { get; set; } = PictureBoxSizeMode.Zoom;
	}
}
