/*
 * A WinForms control for editing text attribute values of type String, Text or Integer, wrapping a
 * single DevExpress MemoEdit that fills the control. Reading Value trims the editor text, checks
 * it against MaxLength and turns empty text into an empty AttributeValue. Writing Value puts the
 * value's string form into the editor. Most designer properties pass straight through to memoEdit
 * or its Properties, and the editor's TextChanged, InvalidValue and Validating events are relayed
 * as this control's own events. When MaskType is Numeric, extra key handlers restrict typing and
 * pasting to digits that fit within MaxLength.
 */
using System;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using TalbeVia.VisualControls.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Repository;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.VisualControls
{
  /// <summary>
  /// Контрол для редактирования текстовых реквизитов
  /// </summary>
  [TalbeViaVisualControlAttribute("TextBox")]
  [TalbeViaCategoryAttribute("Редактирование атрибутов")]
  [TalbeViaDescription("Элемент для редактирования текстовых реквизитов")]
  [TypeConverter(typeof(ControlConverter))]
  [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
  [TalbeViaDisplayNameAttribute("Текст")]
  public class TalbeViaTextBox : TalbeViaBaseAttributeView, IDataBindableControl
  {
    public TalbeViaTextBox()
    {
      // Must run before anything touches memoEdit; it creates the editor and sets MaxLength to
      // 4000.
      InitializeComponent();
      // Only stored here; nothing in this class reads it.
      SpellCheckingEnabled = true;
    }

    #region Свойства

    /// <summary>
    /// Тип используемого контроллера
    /// </summary>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public override IAttributeControllerFactory ControllerType
    {
      // The setter discards the value, so the controller always comes from the current factory's
      // AttributeViewController.
      get { return ControllerFactory.Current.AttributeViewController; }
      set { }
    }

    /// <summary>
    /// Значение атрибута
    /// </summary>
    public override AttributeValue Value
    {
      get
      {
        // Trimming happens before the length check, so surrounding spaces never count: with
        // MaxLength 5, "  abc  " becomes "abc" (length 3) and passes.
        string value=memoEdit.Text.Trim();
        
        // проверка длины строки

        if (MaxLength>0 && value.Length>MaxLength)
        {
          ResourceMessageBox.ShowErrorExt(this, "errTextBoxLength", Attribute.Name);
          return new AttributeValue();
        }
        else
        {
          if (value == string.Empty)
          {
            return new AttributeValue();
          }
          else
          {
            return new AttributeValue(value);
          }
        }
      }
      set
      {
        // Writes the value's string form without trimming; trimming and mapping empty text to an
        // empty value only happen when reading.
        memoEdit.Text = value.ToString();
      }
    }
    /// <summary>Контрол отображения атрибута</summary>
    /// <value>Контрол</value>
    [AttributeEditorParameters(new Type[] { typeof(TalbeVia.Repository.Attribute) }, new DataTypes[] { DataTypes.String, DataTypes.Integer, DataTypes.Text })]
    public override IDataMember Attribute
    {
      // Get and set only forward to the base; the override exists to carry the editor-parameters
      // attribute listing String, Integer and Text.
      get
      {
        return base.Attribute;
      }
      set
      {
        base.Attribute = value;
      }
    }

    /// <summary>Контрол отображения атрибута</summary>
    /// <value>Контрол</value>
    [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DevExpress.XtraEditors.MemoEdit MemoEditControl
    {
      get
      {
        // Exposes the inner editor for code access while keeping it out of the designer's
        // serialization.
        return memoEdit;
      }
    }

    /// <summary>
    /// Максимальная длина введенной строки в настройках формы
    /// </summary>
    /// <value></value>
    public int MaxLength
    {
      get
      {
        // This single limit is shared by the Value getter, the numeric key-press filter and the
        // paste check.
        return memoEdit.Properties.MaxLength;
      }
      set
      {
        memoEdit.Properties.MaxLength = value;
      }
    }
    /// <summary>
    /// Область прокрутки текста
    /// </summary>
    /// <value></value>
    [DisplayName("Полосы прокрутки")]
    [Category("Основные свойства")]    
    public ScrollBars ScrollBars
    {
      get
      {
          return memoEdit.Properties.ScrollBars;
      }
      set
      {
          memoEdit.Properties.ScrollBars = value;
      }
    }
    /// <summary>
    /// Массив строк, составляющих содержимое текстового поля
    /// </summary>
    /// <value></value>
    [DisplayName("Набор строк")]
    [Category("Основные свойства")]
    public string[] Lines
    {
      get
      {
        return memoEdit.Lines;
      }
      set
      {
        memoEdit.Lines = value;
      }
    }
    /// <summary>
    /// Текст, содержащийся в элементе управления
    /// </summary>
    [DisplayName("Текст")]
    [Category("Основные свойства")]
    public string TextLD
    {
      get
      {
        // Unlike Value, this returns the raw, untrimmed editor text.
        return memoEdit.Text;
      }
      set
      {
        memoEdit.Text = value;
      }
    }
    /// <summary>
    /// Значение, определяющее перенос текста в управлении на другую строку, если она становится слишком длинной
    /// </summary>
    [DisplayName("Перенос слов")]
    [Category("Основные свойства")]
    public bool WordWrap
    {
      get
      {
        return memoEdit.Properties.WordWrap;
      }
      set
      {
        memoEdit.Properties.WordWrap = value;
      }
    }

    /// <summary>
    /// Значение, определяющее проверять текст орфографию области документа.
    /// </summary>
    [DisplayName("Проверять орфографию"), Category("Основные свойства")]
    public bool SpellCheckingEnabled { get; set; }

    #region Mask properties

    /// <summary>
    /// Получает или задает тип маски, который определяет стиль ввода для элемента управления.
    /// </summary>
    [Category("Основные свойства")]
    [DisplayName("Маска ввода (MaskType)")]
    public DevExpress.XtraEditors.Mask.MaskType MaskType
    {
        get
        {
            return memoEdit.Properties.Mask.MaskType;
        }
        set
        {
            // Changing the mask type re-evaluates whether the numeric key handlers are attached.
            memoEdit.Properties.Mask.MaskType = value;
            UpdateSubscribeForNumericMode();
        }
    }

    

    /// <summary>
    /// Получает или задает выражения, которое используется для ввода информации в элемент управления.
    /// </summary>
    [DisplayName("Маска ввода (EditValue)")]
    [Category("Основные свойства")]
    public string MaskEditValue
    {
        get
        {
            return memoEdit.Properties.Mask.EditMask;
        }
        set
        {
            memoEdit.Properties.Mask.EditMask = value;
        }
    }
    #endregion

    #region Форматирование, Шрифт, и прочие параметры управления
    [DisplayName("Шрифт")]
    public Font Font
    {
        get
        {
            // Reads and writes the inner editor's font, not the container's.
            return memoEdit.Font;
        }
        set
        {
            memoEdit.Font = value;
        }
    }

    [DefaultValue(true)]
    public new bool TabStop
    {
        get
        {
            return memoEdit.TabStop;
        }
        set
        {
            // Sets both the editor and the container so that tabbing treats them consistently.
            memoEdit.TabStop = value;
            base.TabStop = value;
        }
    }

    #endregion
    #endregion

    #region Методы


    /// <summary>
    /// Выставить блокировку контрола от редактирования
    /// </summary>
    /// <param name="edit">Если true - устанавливает возможность редактирования, если false - запрещает редактирование</param>
    protected override void ChangeEditMode(bool edit)
    {
      // Edit mode maps inversely onto the editor's ReadOnly flag.
      memoEdit.Properties.ReadOnly = !edit;
    }

    /// <summary>
    /// Определяет, отображается ли атрибут в этом контроле
    /// </summary>
    /// <param name="attr">Атрибут</param>
    /// <returns>Признак отображения атрибута</returns>
    protected override bool CanDisplayAttribute(IDataMember attr)
    {
      ISimpleDataMember _attr = attr as ISimpleDataMember;
      // Members that are not simple data members can never be shown here.
      if (_attr == null)
      {
        return false;
      }
      // Accepts String, Text and Integer types; Text is compared twice.
      return (_attr.Type == DataTypes.String || _attr.Type == DataTypes.Text || _attr.Type == DataTypes.Text || _attr.Type == DataTypes.Integer);
    }

    #region Events

    private void memoEdit_KeyDown(object sender, KeyEventArgs e)
    {
    }

    #region Делегат и event MemoTextChanged

    /// <summary>
    /// Делегат, описывающий событие, которое наступает когда был изменен текст в элементе MemoEdit.
    /// </summary>
    public event EventHandler MemoTextChanged;

    private void memoEdit_TextChanged(object sender, EventArgs e)
    {
       if (MemoTextChanged != null)
       {
           // The relayed sender is memoEdit, not this control.
           MemoTextChanged(sender, e);
       }
    }

    #endregion

    #region CustomInputErrorMessage event

    /// <summary>
    /// Позволяет задать текст для неверного значения редактора.
    /// </summary>
    [Description("Позволяет задать текст для неверного значения редактора")]
    public event EventHandler<InvalidValueExceptionEventArgs> CustomInputErrorMessage;

    private void memoEdit_InvalidValue(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
    {
        if (CustomInputErrorMessage != null)
        {
            // Handlers receive the editor's own event args, so any changes they make to them take
            // effect in the editor.
            CustomInputErrorMessage(sender, e);
        }
    }

    #endregion

    #region InputTextValidating event

    public event EventHandler<CancelEventArgs> InputTextValidating;

    private void memoEdit_Validating(object sender, CancelEventArgs e)
    {
        if (InputTextValidating != null)
        {
            // The same CancelEventArgs object is passed on, so a handler that sets Cancel cancels
            // the editor's validation.
            InputTextValidating(sender, e);
        }
    }

    #endregion

    #region Methods for numeric mask type

    private void UpdateSubscribeForNumericMode()
    {
        // Detaching first stops repeated MaskType changes from attaching the handlers twice;
        // removing a handler that is not attached does nothing.
        memoEdit.KeyDown -= OnTextBoxKeyDown;
        memoEdit.KeyPress -= OnTextBoxKeyPress;

        if (MaskType == DevExpress.XtraEditors.Mask.MaskType.Numeric)
        {
            memoEdit.KeyDown += OnTextBoxKeyDown;
            memoEdit.KeyPress += OnTextBoxKeyPress;
        }
    }

    private void OnTextBoxKeyDown(object sender, KeyEventArgs e)
    {
        if (MaskType != DevExpress.XtraEditors.Mask.MaskType.Numeric) return;

        // Shift+Insert and Ctrl+V are the paste shortcuts; if the clipboard text is rejected, the
        // key press is suppressed and nothing is pasted.
        if ((e.Shift && e.KeyCode == Keys.Insert) || (e.Control && e.KeyCode == Keys.V))
            if (!PasteAllowed())
                e.SuppressKeyPress = true;
    }
    private void OnTextBoxKeyPress(object sender, KeyPressEventArgs e)
    {
        if (MaskType != DevExpress.XtraEditors.Mask.MaskType.Numeric) return;
       
        var key = e.KeyChar;

        // For a digit key: with MaxLength 4, text "1234" and no selection, the key is blocked, but
        // a selection lets the digit replace the selected text.
        if (System.Text.RegularExpressions.Regex.IsMatch(key.ToString(), @"\d")) // number key
        {
            // Если превышается максимальная длинна текста, то выставляем Handled = true. 
            // Также, если текст не был выделен полность, то выставляем Handled = true, чтобы запретить старый текст заменять новой цифрой.
            if (MaxLength > 0 && (memoEdit.Text.Length >= MaxLength) && (memoEdit.SelectionLength == 0))
                e.Handled = true;
        }
        else if (!System.Text.RegularExpressions.Regex.IsMatch(e.KeyChar.ToString(), @"[\b\cX\cC\cV]"))
        {
            // backspace, ctrl-x, ctrl-c, ctrl-v
            e.Handled = true;
        }

    }

    private bool PasteAllowed()
    {
        string text = Clipboard.GetText();

        // Clipboard text must be all digits, and the resulting length must fit. For example, with
        // MaxLength 6, text "1234", 2 characters selected and "567" on the clipboard, 3 + 4 - 2 =
        // 5 ≤ 6, so the paste is allowed. An empty clipboard never matches.
        if (System.Text.RegularExpressions.Regex.IsMatch(text, @"^\d+$") && (MaxLength <= 0 || text.Length + memoEdit.Text.Length - memoEdit.SelectionLength <= MaxLength))
            return true;

        return false;
    }

    #endregion
    #endregion


    #region Привязка свойств к из объектной модели

    /// <summary>Привязан ли элемент к данным</summary>
    [Description("Привязан ли элемент к данным"), Category("Основные свойства")]
    [DefaultValue(true)]
    public bool BoundToData
    {
      // Only stored here; the flag defaults to true.
      get { return this.boundToData; }
      set { this.boundToData = value; }
    }
    private bool boundToData = true;
    #endregion // Привязка свойств к из объектной модели


    #endregion

    #region Component Designer generated code

    private System.ComponentModel.IContainer components;
    private DevExpress.XtraEditors.MemoEdit memoEdit;

    /// <summary>
    /// BeginInit/EndInit batch the editor property changes; MaxLength is set only after memoEdit
    /// exists because the property writes into it.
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
      this.memoEdit.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
      this.memoEdit.Size = new System.Drawing.Size(150, 22);
      this.memoEdit.TabIndex = 0;
      this.memoEdit.KeyDown += new System.Windows.Forms.KeyEventHandler(this.memoEdit_KeyDown);
      this.memoEdit.TextChanged += new System.EventHandler(this.memoEdit_TextChanged);
      this.memoEdit.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.memoEdit_InvalidValue);
      this.memoEdit.Validating += new System.ComponentModel.CancelEventHandler(this.memoEdit_Validating);
      // 
      // TalbeViaTextBox
      // 
      this.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.Appearance.Options.UseBackColor = true;
      this.Controls.Add(this.memoEdit);
      this.MaxLength = 4000;
      this.Name = "TalbeViaTextBox";
      this.Size = new System.Drawing.Size(150, 22);
      ((System.ComponentModel.ISupportInitialize)(this.memoEdit.Properties)).EndInit();
      this.ResumeLayout(false);
    }

    protected override void Dispose(bool disposing)
    {
      // Disposes the components container if one exists, then lets the base dispose the rest,
      // including child controls such as memoEdit.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }
    #endregion
  }
}
