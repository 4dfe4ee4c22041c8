/*
 * An attribute editor made of a DevExpress TextEdit that fills the control and a clear button
 * docked on the right. Most settings (mask, maximum length, font, tab stop) pass straight through
 * to the inner editor. Value trims the text and wraps it in an AttributeValue. ChangeEditMode
 * switches the editor between editable and read-only. Text changes, invalid values and validation
 * from the inner editor are relayed to the control's own events, so subscribers never need to
 * reach into the inner TextEdit.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Interfaces;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Mask;
using TalbeVia.Repository;
using DevExpress.XtraEditors.Controls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Utils;


namespace TalbeVia.VisualControls
{
    [PropertyTab(typeof(System.Windows.Forms.Design.EventsTab), PropertyTabScope.Component)]
    [TypeConverter(typeof(ControlConverter))]
    [TalbeViaDisplayName("Текст")]
    [TalbeViaCategory("Редактирование атрибутов")]
    [TalbeViaDescription("Однострочный элемент для редактирования текстовых реквизитов")]
    [TalbeViaVisualControl("TextBox")]
    public class TalbeViaTextBoxAdvanced : TalbeViaBaseAttributeView, IDataBindableControl
    {
        private System.ComponentModel.Container components = null;
        private DevExpress.XtraEditors.SimpleButton btnClear;
        private DevExpress.XtraEditors.TextEdit textEdit;

        /// <summary>
        /// Starts true to match the DefaultValue(true) on BoundToData, so the designer writes the
        /// property only once it is switched off.
        /// </summary>
        private bool boundToData = true;

        public TalbeViaTextBoxAdvanced()
        {
            // Must run first: it creates textEdit and btnClear, and it sets MaxLength to 4000,
            // which every later line and property here relies on.
            InitializeComponent();
            Text = String.Empty;

            SpellCheckingEnabled = true;

            // The ClearButtonVisible setter is not called here, so the editor width is set
            // directly when the button starts hidden.
            if (!ClearButtonVisible)
                textEdit.Width = this.Width;
            
        }

        #region меняем некоторые методы для валидации при вводе значения 23-11-2015

        /// <summary>
        /// Raised from textEdit_TextChanged with the inner editor as sender. That includes changes
        /// made by the clear button and by the Value and TextLD setters.
        /// </summary>
        public event EventHandler MemoTextChanged;

        #endregion

        #region Properties
        /// <summary>
        /// Reads and writes the inner editor's mask settings; together with MaskEditValue it
        /// decides what input the editor accepts.
        /// </summary>
        [DisplayName("Маска ввода (MaskType)")]
        [Category("Основные свойства")]
        public MaskType MaskType
        {
            get
            {
                return textEdit.Properties.Mask.MaskType;
            }
            set
            {
                textEdit.Properties.Mask.MaskType = value;
            }
        }

        [DisplayName("Маска ввода (EditValue)")]
        [Category("Основные свойства")]
        public string MaskEditValue
        {
            get
            {
                return textEdit.Properties.Mask.EditMask;
            }
            set
            {
                textEdit.Properties.Mask.EditMask = value;
            }
        }

        /// <summary>
        /// A plain stored flag that the constructor sets to true.
        /// </summary>
        [DisplayName("Проверять орфографию")]
        [Category("Основные свойства")]
        public bool SpellCheckingEnabled
        {
            get;
            set;
        }


        /// <summary>
        /// Hidden from the property grid and from designer serialization, so the inner editor is
        /// reachable only from code.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public TextEdit TextEditControl
        {
            get
            {
                return textEdit;
            }
        }

        public override AttributeValue Value
        {
            get
            {
                // Surrounding spaces are trimmed before the length check, so they never count
                // against MaxLength.
                string s = textEdit.Text.Trim();
                // With MaxLength 5, the text "  abcdef " trims to "abcdef", length 6. That shows
                // an error naming the attribute and returns an empty value. Reading Value can
                // therefore pop up a message. A MaxLength of 0 skips the check.
                if ((MaxLength > 0) && (s.Length > MaxLength))
                {
                    ResourceMessageBox.ShowErrorExt(this, "errTextBoxLength", Attribute.Name);
                    return new AttributeValue();
                }

                // Text that is empty or only whitespace gives an empty AttributeValue, the same
                // result as the over-length case.
                if (s == String.Empty)
                {
                    return new AttributeValue();
                }

                return new AttributeValue(s);
            }
            set
            {
                textEdit.Text = value.ToString();
            }
        }

        /// <summary>
        /// The override exists only to carry the editor parameters, String and Text attributes.
        /// Getting and setting go to the base class unchanged. CanDisplayAttribute also accepts
        /// LONGTEXT.
        /// </summary>
        [AttributeEditorParameters(
            new [] { typeof(TalbeVia.Repository.Attribute) },
            new [] { DataTypes.String, DataTypes.Text },
            null,
            null)]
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
        /// The getter always returns the attribute view controller of the current
        /// ControllerFactory. The setter ignores its value, and the property is hidden from the
        /// designer.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override IAttributeControllerFactory ControllerType
        {
            get
            {
                return ControllerFactory.Current.AttributeViewController;
            }
            set
            {
            }
        }

        /// <summary>
        /// Passes through to the inner editor. The designer code sets it to 4000, and Value uses
        /// the same number for its length check.
        /// </summary>
        public int MaxLength
        {
            get
            {
                return textEdit.Properties.MaxLength;
            }
            set
            {
                textEdit.Properties.MaxLength = value;
            }
        }

        [Category("Основные свойства")]
        [DisplayName("Полосы прокрутки")]
        public ScrollBars ScrollBars { get; set; }

        [Category("Основные свойства")]
        [DisplayName("Набор строк")]
        public string[] Lines { get; set; }

        /// <summary>
        /// Unlike Value, this gives and takes the raw text with no trimming and no length check.
        /// </summary>
        [Category("Основные свойства")]
        [DisplayName("Текст")]
        public string TextLD
        {
            get
            {
                return textEdit.Text;
            }
            set
            {
                textEdit.Text = value;
            }
        }
        
        /// <summary>
        /// Перенос слов
        /// </summary>
        [Category("Основные свойства")]
        [DisplayName("Перенос слов")]
        [Obsolete]
        public bool WordWrap { get; set; }

        /// <summary>
        /// Showing the button narrows the editor to leave room for it plus one pixel. With the
        /// designer sizes, 172 - 23 - 1 gives 148. Hiding it gives the editor the full width.
        /// </summary>
        [Category("Основные свойства")]
        [DisplayName("Видимость кнопки очищения")]
        public bool ClearButtonVisible
        {
            get
            {
                return btnClear.Visible;
            }
            set
            {
                if (value)
                {
                    this.textEdit.Width = this.Width - this.btnClear.Width - 1;
                }
                else
                {
                    this.textEdit.Width = this.Width;
                }
                this.btnClear.Visible = value;
            }
        }

        /// <summary>
        /// Gets and sets only the inner editor's font, not the font of this container.
        /// </summary>
        [DisplayName("Шрифт")]
        public Font Font
        {
            get
            {
                return textEdit.Font;
            }
            set
            {
                textEdit.Font = value;
            }
        }

        /// <summary>
        /// The setter applies the value to the editor, the clear button and the container, so
        /// tabbing reaches or skips all three together. The getter reports the editor's value.
        /// </summary>
        [DefaultValue(true)]
        public new bool TabStop
        {
            get
            {
                return textEdit.TabStop;
            }
            set
            {
                textEdit.TabStop = value;
                btnClear.TabStop = value;
                base.TabStop = value;
            }
        }

        #endregion

        /// <summary>
        /// Outside edit mode the editor is read-only with a control-coloured background. The clear
        /// button is disabled too, so it cannot empty a read-only field.
        /// </summary>
        protected override void ChangeEditMode(bool edit)
        {
            textEdit.Properties.ReadOnly = !edit;
            textEdit.BackColor = edit ? SystemColors.Window : SystemColors.Control;
            btnClear.Enabled = edit;
        }

        /// <summary>
        /// Only simple data members qualify, and only when their type is String, Text or LONGTEXT.
        /// </summary>
        protected override bool CanDisplayAttribute(IDataMember attr)
        {
            ISimpleDataMember simpleAttr = attr as ISimpleDataMember;
            if (simpleAttr == null)
            {
                return false;
            }

            return (simpleAttr.Type == DataTypes.String) || (simpleAttr.Type == DataTypes.Text) || (simpleAttr.Type == DataTypes.LONGTEXT);
        }

        private void textEdit_KeyDown(object sender, KeyEventArgs e)
        {
        }

        private void textEdit_TextChanged(object sender, EventArgs e)
        {
            if (MemoTextChanged != null)
                MemoTextChanged(sender, e);
        }

        #region СВОИ события

        /// <summary>
        /// Backing field for CustomInputErrorMessage, filled by the lock-free add and remove below.
        /// </summary>
        private EventHandler<InvalidValueExceptionEventArgs> eventCustomInputErrorMessage;

        [Description("Позволяет задать текст для неверного значения редактора")]
        public event EventHandler<InvalidValueExceptionEventArgs> CustomInputErrorMessage
        {
            // Reads the current handler list and builds a new list with the handler added.
            // CompareExchange stores it only if the field still holds what was read. If another
            // thread changed the field in between, the loop retries from the value it found.
            add
            {
                EventHandler<InvalidValueExceptionEventArgs> prevHandler;
                EventHandler<InvalidValueExceptionEventArgs> currHandler = this.eventCustomInputErrorMessage;
                do
                {
                    prevHandler = currHandler;
                    EventHandler<InvalidValueExceptionEventArgs> newValue =
                        (EventHandler<InvalidValueExceptionEventArgs>)Delegate.Combine(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(ref this.eventCustomInputErrorMessage, newValue, prevHandler);
                }
                while (currHandler != prevHandler);
            }
            // Same retry loop as add, using Delegate.Remove. Removing a handler that is not in the
            // list leaves the list unchanged.
            remove
            {
                EventHandler<InvalidValueExceptionEventArgs> prevHandler;
                EventHandler<InvalidValueExceptionEventArgs> currHandler = this.eventCustomInputErrorMessage;
                do
                {
                    prevHandler = currHandler;
                    EventHandler<InvalidValueExceptionEventArgs> newValue =
                        (EventHandler<InvalidValueExceptionEventArgs>)Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(ref this.eventCustomInputErrorMessage, newValue, prevHandler);
                }
                while (currHandler != prevHandler);
            }
        }

        /// <summary>
        /// Subscribers receive the inner editor's own event args, so anything they change on them,
        /// such as the error text, reaches the editor.
        /// </summary>
        private void textEdit_InvalidValue(object sender, InvalidValueExceptionEventArgs e)
        {
            if (eventCustomInputErrorMessage != null)
            {
                this.eventCustomInputErrorMessage(sender, e);
            }
        }

        #endregion



        #region события валидации ввода значений в редактор

        /// <summary>
        /// Backing field for InputTextValidating, updated by the same compare-and-retry loops as
        /// CustomInputErrorMessage.
        /// </summary>
        private EventHandler<System.ComponentModel.CancelEventArgs> eventInputTextValidating;

        public event EventHandler<System.ComponentModel.CancelEventArgs> InputTextValidating
        {
            add
            {
                EventHandler<System.ComponentModel.CancelEventArgs> prevHandler;
                EventHandler<System.ComponentModel.CancelEventArgs> currHandler = this.eventInputTextValidating;
                do
                {
                    prevHandler = currHandler;
                    EventHandler<System.ComponentModel.CancelEventArgs> newValue =
                        (EventHandler<System.ComponentModel.CancelEventArgs>)Delegate.Combine(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(ref this.eventInputTextValidating, newValue, prevHandler);
                }
                while (currHandler != prevHandler);
            }
            remove
            {
                EventHandler<System.ComponentModel.CancelEventArgs> prevHandler;
                EventHandler<System.ComponentModel.CancelEventArgs> currHandler = this.eventInputTextValidating;
                do
                {
                    prevHandler = currHandler;
                    EventHandler<System.ComponentModel.CancelEventArgs> newValue =
                        (EventHandler<System.ComponentModel.CancelEventArgs>)Delegate.Remove(prevHandler, value);
                    currHandler = System.Threading.Interlocked.CompareExchange(ref this.eventInputTextValidating, newValue, prevHandler);
                }
                while (currHandler != prevHandler);
            }
        }

        /// <summary>
        /// The same CancelEventArgs is passed on, so a subscriber that sets Cancel cancels the
        /// inner editor's validation. Focus then stays in the editor.
        /// </summary>
        private void textEdit_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (eventInputTextValidating != null)
            {
                this.eventInputTextValidating(sender, e);
            }
        }

        #endregion

        /// <summary>
        /// Setting the text to empty raises TextChanged, so MemoTextChanged subscribers see the
        /// clear.
        /// </summary>
        private void btnClear_Click_1(object sender, EventArgs e)
        {
            textEdit.Text = string.Empty;
        }

        [Category("Основные свойства")]
        [DefaultValue(true)]
        [Description("Привязан ли элемент к данным")]
        public bool BoundToData
        {
            get
            {
                return boundToData;
            }

            set
            {
                boundToData = value;
            }
        }

        /// <summary>
        /// The container is disposed only when disposing is true, that is, on an explicit Dispose
        /// call; base disposal then releases the child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// textEdit is added before btnClear, so it sits at index 0. WinForms docks controls in
        /// reverse z-order, so the button takes the right edge first and the Fill editor gets the
        /// remaining space.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalbeViaTextBoxAdvanced));
            this.btnClear = new DevExpress.XtraEditors.SimpleButton();
            this.textEdit = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.textEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // btnClear
            // 
            this.btnClear.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnClear.Image = ((System.Drawing.Image)(resources.GetObject("btnClear.Image")));
            this.btnClear.Location = new System.Drawing.Point(149, 0);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(23, 20);
            this.btnClear.TabIndex = 1;
            this.btnClear.Text = "btnClear";
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click_1);
            // 
            // textEdit
            // 
            this.textEdit.Dock = System.Windows.Forms.DockStyle.Fill;
            this.textEdit.Location = new System.Drawing.Point(0, 0);
            this.textEdit.Name = "textEdit";
            this.textEdit.Size = new System.Drawing.Size(149, 20);
            this.textEdit.TabIndex = 0;
            this.textEdit.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.textEdit_InvalidValue);
            this.textEdit.TextChanged += new System.EventHandler(this.textEdit_TextChanged);
            this.textEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.textEdit_KeyDown);
            this.textEdit.Validating += new System.ComponentModel.CancelEventHandler(this.textEdit_Validating);
            // 
            // TalbeViaTextBoxAdvanced
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.textEdit);
            this.Controls.Add(this.btnClear);
            this.MaxLength = 4000;
            this.Name = "TalbeViaTextBoxAdvanced";
            this.Size = new System.Drawing.Size(172, 20);
            ((System.ComponentModel.ISupportInitialize)(this.textEdit.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
