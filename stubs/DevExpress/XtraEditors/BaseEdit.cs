// Stand-in for the DevExpress library: base controls and editors that host a WinForms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.LookAndFeel;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
	/// <summary>Root of the controls: carries look-and-feel and tool-tip settings.</summary>
	public class BaseControl : Control, ISupportInitialize
	{
		public BaseControl() { }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }

		public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
		public string ToolTip { get { return ToolTips.Get(this); } set { ToolTips.Set(this, value); } }
		public SuperToolTip SuperTip { get; set; }
		public IStyleController StyleController { get; set; }
		public string ToolTipTitle { get; set; }
		public ToolTipIconType ToolTipIconType { get; set; }
		public DefaultBoolean AllowHtmlTextInToolTip { get; set; }
		public bool ShowToolTips { get; set; } = true;

		/// <summary>The size that fits the control's text.</summary>
		public virtual Size CalcBestSize()
		{
			var text = TextRenderer.MeasureText(Text ?? string.Empty, Font);
			return new Size(text.Width + 8, Math.Max(text.Height + 6, 20));
		}
	}

	/// <summary>Something that gives editors shared appearance settings.</summary>
	public interface IStyleController
	{
	}

	/// <summary>Control with an appearance and a border style.</summary>
	public class BaseStyleControl : BaseControl
	{
		public BaseStyleControl()
		{
			Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); Invalidate(); };
		}

		public AppearanceObject Appearance { get; } = new AppearanceObject();
		public BorderStyles BorderStyle { get; set; }
	}

	/// <summary>Editor: holds EditValue, raises EditValueChanging/EditValueChanged and hosts one WinForms control that shows it.</summary>
	public class BaseEdit : BaseControl
	{
		private object _editValue;
		private bool _syncing;
		private readonly RepositoryItem _properties;

		public BaseEdit()
		{
			_properties = CreateRepositoryItem();
			_properties.SetOwner(this);
			InnerControl = CreateInnerControl();
			if (InnerControl != null)
			{
				InnerControl.Dock = DockStyle.Fill;
				Controls.Add(InnerControl);
				InnerControl.GotFocus += (s, e) => OnGotFocus(e);
				InnerControl.KeyDown += (s, e) => OnKeyDown(e);
				InnerControl.KeyUp += (s, e) => OnKeyUp(e);
				InnerControl.KeyPress += (s, e) => OnKeyPress(e);
				InnerControl.MouseDown += (s, e) => OnMouseDown(e);
				InnerControl.MouseUp += (s, e) => OnMouseUp(e);
				InnerControl.Click += (s, e) => OnClick(e);
				InnerControl.DoubleClick += (s, e) => OnDoubleClick(e);
			}
			Size = new Size(100, 20);
		}

		public event ChangingEventHandler EditValueChanging;
		public event EventHandler EditValueChanged;
		public event InvalidValueExceptionEventHandler InvalidValue;
		/// <summary>Raised when the user changes the value in the editor.</summary>
		public event EventHandler Modified;

		private DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo _viewInfo;

		public DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo ViewInfo { get { return _viewInfo ?? (_viewInfo = new DevExpress.XtraEditors.ViewInfo.BaseEditViewInfo(this)); } }

		/// <summary>The context menu of the editor; built each time it opens.</summary>
		protected virtual DevExpress.Utils.Menu.DXPopupMenu Menu { get { return new DevExpress.Utils.Menu.DXPopupMenu(); } }

		protected void ShowMenu(Point point) { Menu.Show(InnerControl ?? this, point); }

		/// <summary>The WinForms control that shows and edits the value.</summary>
		public Control InnerControl { get; private set; }

		public RepositoryItem Properties { get { return _properties; } }

		/// <summary>NoBorder removes the inner text box's border.</summary>
		public BorderStyles BorderStyle
		{
			get { return _properties.BorderStyle; }
			set { _properties.BorderStyle = value; var box = InnerControl as TextBoxBase; if (box != null) box.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; }
		}


		public bool IsModified { get; set; }

		public string ErrorText { get; set; }

		public virtual object EditValue
		{
			get { return _editValue; }
			set
			{
				if (Equals(_editValue, value)) return;
				var changing = new ChangingEventArgs(_editValue, value);
				EditValueChanging?.Invoke(this, changing);
				if (changing.Cancel) { ShowEditValue(); return; }
				_editValue = changing.NewValue;
				IsModified = true;
				ShowEditValue();
				OnEditValueChanged();
			}
		}

		public override string Text
		{
			get { return InnerControl != null ? InnerControl.Text : base.Text; }
			set { if (InnerControl != null) InnerControl.Text = value; else base.Text = value; }
		}

		protected virtual RepositoryItem CreateRepositoryItem() { return new RepositoryItem(); }

		protected virtual Control CreateInnerControl() { return null; }

		/// <summary>Takes the value entered in the inner control.</summary>
		protected virtual void ParseEditorValue() { }

		protected virtual void OnEditValueChanged()
		{
			EditValueChanged?.Invoke(this, EventArgs.Empty);
			_properties.RaiseEditValueChanged(this);
		}

		/// <summary>Puts EditValue into the inner control (changes made there meanwhile are not taken back).</summary>
		protected void ShowEditValue()
		{
			_syncing = true;
			try { ShowValue(); }
			finally { _syncing = false; }
		}

		/// <summary>Shows EditValue in the inner control.</summary>
		protected virtual void ShowValue()
		{
			if (InnerControl != null) InnerControl.Text = _properties.GetDisplayText(_editValue);
		}

		/// <summary>Takes a value the user entered in the inner control.</summary>
		protected void TakeValue(object value)
		{
			if (_syncing) return;
			var old = _editValue;
			EditValue = value;
			if (!Equals(old, _editValue)) Modified?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Applies changed properties (read-only, appearance) to the inner control.</summary>
		protected internal virtual void OnPropertiesChanged()
		{
			if (InnerControl == null) return;
			InnerControl.Enabled = Enabled;
			_properties.Appearance.ApplyTo(InnerControl);
			if (_properties.UseParentBackground && Parent != null) InnerControl.BackColor = Parent.BackColor;
		}

		public virtual void SelectAll() { }

		public virtual void Reset() { EditValue = null; }

		public bool DoValidate()
		{
			var args = new CancelEventArgs();
			OnValidating(args);
			if (args.Cancel) return false;
			OnValidated(EventArgs.Empty);
			return true;
		}

		protected void RaiseInvalidValue(InvalidValueExceptionEventArgs e) { InvalidValue?.Invoke(this, e); }
	}
}
