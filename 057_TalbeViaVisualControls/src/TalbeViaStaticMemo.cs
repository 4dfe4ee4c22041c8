/*
 * Displays attribute text in a borderless, read-only DevExpress MemoEdit docked to fill the
 * control. Scroll bars, line array, word wrap, font, maximum length and tab stop are forwarded to
 * that editor. Reading Value checks the editor text against a positive MaxLength, shows an error
 * message and returns an empty AttributeValue when the limit is exceeded, and otherwise maps empty
 * text to an empty AttributeValue. Setting Value writes the value's string form into the editor.
 * ISimpleDataMember attributes of Date, String, Complex or Bool type are accepted, and every
 * edit-mode change keeps the editor read-only.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using TalbeVia.Client.Core;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Utils;
using DevExpress.XtraEditors;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Summary description for TalbeViaStaticMemo.
    /// </summary>
    [TalbeViaDescription("Элемент для просмотра текстовых реквизитов")]
    [TalbeViaVisualControl("MemoEdit")]
    [TalbeViaCategory("Простые элементы")]
    [TalbeViaDisplayName("Текст (memo)")]
    [TypeConverterAttribute(typeof(ControlConverter))]
    [System.ComponentModel.PropertyTab(typeof(System.Windows.Forms.Design.EventsTab), PropertyTabScope.Component)]
    public class TalbeViaStaticMemo : TalbeViaBaseAttributeView, GuiBase.Interfaces.IDataBindableControl
    {
        
        #region Контрол для редактирования текста

        private DevExpress.XtraEditors.MemoEdit memoEdit;
        private System.ComponentModel.Container components = null;
        #endregion

        /// <summary>
        /// Backing delegate for MemoTextChanged; it holds the combined handler list and is null
        /// when no handler is attached.
        /// </summary>
        private EventHandler EventMemoTextChanged;
        public event EventHandler MemoTextChanged
        {
            add
            {
                // The lock makes the read-combine-write of the delegate field atomic, so two
                // threads subscribing at once cannot lose a handler. Combining with a null field
                // yields just the new handler.
                lock (this)
                {
                    EventMemoTextChanged = (EventHandler)Delegate.Combine(EventMemoTextChanged, value);
                }
            }
            remove
            {
                lock (this)
                {
                    // Removing the last handler leaves the field null again.
                    EventMemoTextChanged = (EventHandler)Delegate.Remove(EventMemoTextChanged, value);
                }
            }
        }

        public TalbeViaStaticMemo()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Возвращает заполненный/отредактированный атрибут.
        /// </summary>
        public override AttributeValue Value
        {
            get
            {
                // The check runs only for a positive limit, so zero disables it. For example, with
                // MaxLength 10 and 12 characters of text, an error box names the attribute and an
                // empty value is returned. Attribute must therefore be set, and each read of Value
                // can show a dialog.
                if ((MaxLength > 0) && (memoEdit.Text.Length > MaxLength))
                {
                    GuiBase.ResourceMessageBox.ShowErrorExt(this, "errTextBoxLength", Attribute.Name);
                    return new AttributeValue();
                }
                // Empty text maps to a value-less AttributeValue instead of one holding an empty
                // string.
                if (memoEdit.Text != string.Empty) 
                    return new AttributeValue(memoEdit.Text);
                else 
                    return new AttributeValue();
            }
            set
            {
                // Value must be non-null because ToString is called on it.
                memoEdit.Text = value.ToString();
            }
        }

        [AttributeEditorParameters(new Type[] { typeof(TalbeVia.Repository.Attribute) }, new TalbeVia.Repository.DataTypes[] { TalbeVia.Repository.DataTypes.Date, TalbeVia.Repository.DataTypes.String })]
        public override IDataMember Attribute
        {
            get
            {
                return base.Attribute;
            }
            set
            {
                base.Attribute = value;
            }
        }

        /// <summary>
        /// Управляющий объект
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            get
            {
                // Always the current factory's AttributeViewController; assignments are discarded.
                return ControllerFactory.Current.AttributeViewController;
            }
            set
            {
            }
        }
        public int MaxLength
        {
            get
            {
                // Goes straight to the editor's MaxLength, which Value's getter uses as its limit.
                return memoEdit.Properties.MaxLength;
            }
            set
            {
                memoEdit.Properties.MaxLength = value;
            }
        }
        [Category("Основные свойства")]
        [DisplayName("Полосы прокрутки")]
        public ScrollBars ScrollBars
        {
            get
            {
                return this.memoEdit.Properties.ScrollBars;
            }

            set
            {
                this.memoEdit.Properties.ScrollBars = value;
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Набор строк")]
        public string[] Lines
        {
            get
            {
                // Passes through to the editor's Lines, so it reflects the same text as TextLD,
                // split into lines.
                return this.memoEdit.Lines;
            }
            set
            {
                this.memoEdit.Lines = value;
            }
        }

        [DisplayName("Текст")]
        [Category("Основные свойства")]
        public string TextLD
        {
            get
            {
                return this.memoEdit.Text;
            }
            set
            {
                this.memoEdit.Text = value;
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Перенос слов")]
        public bool WordWrap
        {
            get
            {
                return this.memoEdit.Properties.WordWrap;
            }

            set
            {
                this.memoEdit.Properties.WordWrap = value;
            }
        }

        [DisplayName("Шрифт")]
        public new Font Font
        {
            get
            {
                return this.memoEdit.Font;
            }
            set
            {
                this.memoEdit.Font = value;
            }
        }

        [DefaultValue(false)]
        public new bool TabStop
        {
            get
            {
                // Reads the editor's flag but sets both the editor and the base, so the control
                // and its inner memo stay in step.
                return this.memoEdit.TabStop;
            }
            set
            {
                this.memoEdit.TabStop = value;
                base.TabStop = value;
            }
        }

        [Browsable(false)]
        public override bool SendIfReadOnly
        {
            get
            {
                return base.SendIfReadOnly;
            }
            set
            {
                base.SendIfReadOnly = value;
            }
        }

        protected override bool CanDisplayAttribute(IDataMember attr)
        {
            // Accepts any ISimpleDataMember of Date, String, Complex or Bool type; everything
            // else, including null, is rejected.
            ISimpleDataMember sAttr = attr as ISimpleDataMember;
            if (sAttr == null)
                return false;
            return sAttr.Type == DataTypes.Date ||
                sAttr.Type == DataTypes.String ||
                sAttr.Type == DataTypes.Complex ||
                sAttr.Type == DataTypes.Bool;
        }

        protected override void ChangeEditMode(bool edit)
        {
            // The edit argument is ignored: entering or leaving edit mode always leaves the memo
            // read-only.
            memoEdit.Properties.ReadOnly = true;
        }

        /// <summary>
        /// Defaults to true; only stored and exposed through BoundToData within this class.
        /// </summary>
        bool boundToData = true;
        /// <summary>
        /// Управление привязкой к данным
        /// </summary>
        [Description("Привязан ли элемент к данным")]
        [Category("Основные свойства")]
        [DefaultValue(true)]
        public bool BoundToData
        {
            get { return boundToData; }
            set { boundToData = value; }
        }

        #region Поддержка к дизайнеру Visual studio

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.memoEdit = new DevExpress.XtraEditors.MemoEdit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // memoEdit
            // 
            this.memoEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.memoEdit.EditValue = "";
            this.memoEdit.Location = new System.Drawing.Point(0, 0);
            this.memoEdit.Name = "memoEdit";
            this.memoEdit.Properties.Appearance.Options.UseTextOptions = true;
            this.memoEdit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.memoEdit.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.memoEdit.Properties.ReadOnly = true;
            this.memoEdit.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.memoEdit.Size = new System.Drawing.Size(150, 22);
            this.memoEdit.TabIndex = 0;
            this.memoEdit.TabStop = false;
            // 
            // TalbeViaStaticMemo
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.memoEdit);
            this.Name = "TalbeViaStaticMemo";
            this.Size = new System.Drawing.Size(150, 22);
            this.TabStop = false;
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Disposes the components container only when it exists and disposal is explicit, then
        /// lets the base release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }        
        #endregion
        #endregion
    }

}
