/*
 * A DevExpress user control that shows an instruction's text and its comments in two input boxes
 * placed inside nested split containers. It also validates both fields and keeps a per-user list
 * of visible panels in the user configuration. LoadData sets the captions, resets the editors, and
 * then LoadSettings reads that list from a section keyed by instruction type and state. It applies
 * the list through DisplayPanel, which updates both the in-memory list and the split layout. Every
 * text change in either editor runs its validation provider again. SaveSettings writes the list
 * back.
 */
using System;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.DXErrorProvider;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonConstants;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.InstructionNavigateLayOutControls;
using TalbeVia.VisualControls.InstructionSimpleControls;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using TypePanelInstructionCard = TalbeVia.CommonConstants.InstructionConstants.TypePanelInstructionCard;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LDInstructionTabBase : LDInstructionSimpleBase
    {
        private Size oldSize;
        /// <summary>
        /// Stays false until LoadData runs; while it is false, the Resize handler records nothing.
        /// </summary>
        private bool calcSplitterPosition;
        private IContainer components;
        protected LDPanelControl ldPanelControl1;
        protected LDPanelControl ldPanelControl2;
        /// <summary>
        /// Split container whose upper Panel1 holds the text editor and whose lower Panel2 holds
        /// btnComment; Panel2 is fixed with a minimum height of 130.
        /// </summary>
        public LDSplitContainerControl ReportPageGroup;
        /// <summary>
        /// Split container inside ReportPageGroup.Panel2 whose Panel2 holds the comment editor;
        /// DisplayPanel switches which of its panels are shown.
        /// </summary>
        public LDSplitContainerControl btnComment;
        public LDAdvancedInputBox ldMemoEdit1;
        public LDAdvancedInputBox ldMemoEdit2;
        /// <summary>
        /// Both providers are created on the components container, so Dispose releases them with
        /// it.
        /// </summary>
        private DXValidationProvider CommentFieldValidationProvider;
        private DXValidationProvider TextFieldValidationProvider;

        /// <summary>
        /// Данную переменную предполагается использовать для того чтобы узнать запущена панель карточки поручения в 
        /// режиме отображения "без заполнения полей поручения, но заполнения полей попадающих в систему".
        /// По умолчанию это значение устанновлено в false.
        /// </summary>
        protected bool DefaultValuesMode { get; private set; }
        
        #region .ctr

        /// <summary>
        /// Конструктор по умолчанию
        /// </summary>
        public LDInstructionTabBase()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор для поручения
        /// </summary>
        /// <param name="instruction">Поручение</param>
        public LDInstructionTabBase(Instruction instruction) : base(instruction)
        {
            // Only this constructor applies the limits below; the parameterless one keeps the
            // designer's MaxLength of 0.
            InitializeComponent();

            oldSize = new Size();
            
            ldMemoEdit1.CurrentRightBorderStyle = BorderStyles.Default;
            // These limits, 4000 for the text and 1024 for the comments, are the same numbers the
            // two validation rules put into their error messages.
            ldMemoEdit1.MaxLength = 4000;

            ldMemoEdit2.CurrentRightBorderStyle = BorderStyles.Default;
            ldMemoEdit2.MaxLength = 1024;

            ReportPageGroup.BorderStyle = BorderStyles.Default;

        }

        #endregion

        /// <summary>
        /// Восстановить локализацию формы
        /// </summary>
        public override void RestoreLocalizationControl()
        {
            base.RestoreLocalizationControl();
            // Captions are looked up in the "FormsGroup" resources by control Name, so renaming a
            // control in the designer changes its resource key.
            ReportPageGroup.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", ReportPageGroup.Name);
            btnComment.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", btnComment.Name);
        }

        #region Свойства визуального отображения

        /// <summary>
        /// Свойство отображения заголовка верхней панели
        /// </summary>
        public virtual bool VisibleHeaderReportPage
        {
            get
            {
                // Shows or hides the caption of the upper panel, which holds the text editor.
                return ReportPageGroup.Panel1.ShowCaption;
            }
            set
            {
                ReportPageGroup.Panel1.ShowCaption = value;
            }
        }

        #endregion

        /// <summary>
        /// Метод загрузки данных
        /// </summary>
        public override void LoadData()
        {
            base.LoadData();
            // Order matters: captions and editors are reset first, and only then is the saved
            // panel layout applied.
            RestoreLocalizationControl();
            ResetControls();
            
            // From here on, Resize events store the current size in oldSize.
            calcSplitterPosition = true;
            LoadSettings();
        }

        /// <summary>
        /// Метод для сброса состояния контролов
        /// </summary>
        public virtual void ResetControls()
        {
            ((LDAdvancedInputBox)GetMailTabPageControl("Text")).ResetRightControl();
            ((LDAdvancedInputBox)GetMailTabPageControl("Comments")).ResetRightControl();
        }

        /// <summary>
        ///Метод для получения PageControl-а на закладке пользовательского элемента данных поручений
        /// </summary>
        /// <returns></returns>
        public override object GetMailTabPageControl(string ControlNameConst)
        {
            // Subclasses that override this must still return an LDAdvancedInputBox for "Text" and
            // "Comments", because ResetControls casts the result; another type throws
            // InvalidCastException and null throws NullReferenceException.
            switch (ControlNameConst)
            {
                case "Text":
                    return ldMemoEdit1;
                case "Comments":
                    return ldMemoEdit2;
                default:
                    return null;
            }
        }

        #region Методы для работы с DXValidationProvider

        /// <summary>
        /// Метод проводит валидацию Comments
        /// </summary>
        /// <returns></returns>
        public bool DoCommentFieldValidate()
        {
            // The rule is attached to whatever inner control CurrentRight returns at the time of
            // the call, so an inner editor that has been replaced is still covered.
            Control CommentField = ldMemoEdit2.CurrentRight;

            CommentFieldValidationProvider.SetValidationRule(CommentField, commentFieldValidationRule);
            CommentFieldValidationProvider.SetIconAlignment(CommentField, ErrorIconAlignment.TopLeft);

            // Returns the provider's overall result for every control registered with it.
            return CommentFieldValidationProvider.Validate();
        }

        /// <summary>
        /// Метод проводит валидацию Text
        /// </summary>
        /// <returns></returns>
        public bool DoTextFieldValidate()
        {
            Control TextField = ldMemoEdit1.CurrentRight;

            TextFieldValidationProvider.SetValidationRule(TextField, textFieldValidationRule);
            TextFieldValidationProvider.SetIconAlignment(TextField, ErrorIconAlignment.TopLeft);

            return TextFieldValidationProvider.Validate();
        }


        /// <summary>
        /// Handles every edit of the comment box by calling BaseEnabled on the sender and then
        /// running the comment validation again.
        /// </summary>
        private void ldMemoEdit2_LD_TextChanged(object sender, EventArgs e)
        {
            LDAdvancedInputBox currentLDAdvancedInputBox = sender as LDAdvancedInputBox;
            currentLDAdvancedInputBox.BaseEnabled();
            DoCommentFieldValidate();
        }

        /// <summary>
        /// Handles every edit of the text box in the same way, using the text validation.
        /// </summary>
        private void ldMemoEdit1_LD_TextChanged(object sender, EventArgs e)
        {
            LDAdvancedInputBox currentLDAdvancedInputBox = sender as LDAdvancedInputBox;
            currentLDAdvancedInputBox.BaseEnabled();
            DoTextFieldValidate();
        }
		        
        #endregion

        #region Обработчики событий

        private void LDInstructionTabBase_Resize(object sender, EventArgs e)
        {
            if (calcSplitterPosition)
            {
                oldSize = new Size(Width, Height);
            }
        }

        #endregion
       
        /// <summary>
        /// Класс предназначен для проверки корректности заполнения Comments
        /// </summary>
        public class CommentFieldValidationRule : ValidationRule
        {
            int maxLength = 1024;

            public CommentFieldValidationRule() : base()
            {
                // The message is used as a format string, and maxLength fills its placeholder,
                // giving for example the limit 1024 in the shown text.
                string msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "InstractionMsgErrorCommentLengthIsTooMuch");
                ErrorText = string.Format(msg, maxLength);
                // A warning type marks the field without an error severity.
                ErrorType = ErrorType.Warning;
            }

            public override bool Validate(Control control, object value)
            {
                string tmpString = !String.IsNullOrEmpty(control.Text) ? control.Text : string.Empty;

                return true;
            }
        }

        /// <summary>
        /// Класс предназначен для проверки корректности заполнения Text
        /// </summary>
        public class TextFieldValidationRule : ValidationRule
        {
            int maxLength = 4000;

            public TextFieldValidationRule()
                : base()
            {
                // Same pattern as the comment rule, but the placeholder receives 4000.
                string msg = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "InstractionMsgErrorCommentLengthIsTooMuch");
                ErrorText = string.Format(msg, maxLength);
                ErrorType = ErrorType.Warning;
            }

            public override bool Validate(Control control, object value)
            {
                string tmpString = !String.IsNullOrEmpty(control.Text) ? control.Text : string.Empty;

                return true;
            }
        }

        /// <summary>
        /// Each control instance creates one rule of each kind and reuses it on every validation
        /// call.
        /// </summary>
        protected CommentFieldValidationRule commentFieldValidationRule = new CommentFieldValidationRule();
        protected TextFieldValidationRule textFieldValidationRule = new TextFieldValidationRule();       
        
        /// <summary>
        /// Switches the card into default-values mode: both editors are disabled and reset, and
        /// only the comment box's text-changed handler is detached, so edits to the comment no
        /// longer trigger its validation while the text box keeps its handler.
        /// </summary>
        protected virtual void DisableEventSetMenu(ILDMultipleAdvancedInputBox receiversControl)
        {
            DefaultValuesMode = true;
            
            ldMemoEdit1.Enabled = false;
            ldMemoEdit1.ResetRightControl();

            ldMemoEdit2.Enabled = false;
            ldMemoEdit2.ResetRightControl();

            ldMemoEdit2.LD_TextChanged -= ldMemoEdit2_LD_TextChanged;
        }
        

        #region Для работы с настройками панельки

        /// <summary>
        /// Holds the enum names of the visible panels in insertion order, with no duplicates; they
        /// are joined with ';' when saved.
        /// </summary>
        private List<string> visibileFieldList = new List<string>();

        /// <summary>
        /// Метод отображает/скрывает панель, если она есть
        /// </summary>
        /// <param name="panel">Панель</param>
        /// <param name="visible">True - отобразить, False - скрыть</param>
        public virtual void DisplayPanel(TypePanelInstructionCard panel, bool visible)
        {
            // The list is updated for every panel type, but only PrepareComment and Comments
            // change the layout here, so the other types affect only what gets saved.
            modifyVisibileFieldList(panel, visible);

            switch (panel)
            {
                case TypePanelInstructionCard.PrepareComment:
                    // Hiding PrepareComment leaves only Panel2, the comment editor, visible in
                    // btnComment.
                    if (visible)
                        btnComment.PanelVisibility = SplitPanelVisibility.Both;
                    else
                        btnComment.PanelVisibility = SplitPanelVisibility.Panel2;
                    break;
                case TypePanelInstructionCard.Comments:
                    // Hiding Comments leaves only Panel1 visible; a later call for either type
                    // with visible set to true restores both panels, so the order of calls decides
                    // the final layout.
                    if (visible)
                        btnComment.PanelVisibility = SplitPanelVisibility.Both;
                    else
                        btnComment.PanelVisibility = SplitPanelVisibility.Panel1;
                    break;
            }

        }

        /// <summary>
        /// Метод сохраняет настройки
        /// </summary>
        public void SaveSettings()
        {
            ConfigurationHelper config = ConfigurationHelper.UserConfig;
            string sectionName = GetSectionNameSettings();
            string settings = GetFieldsSettings();
            // An empty list is stored as the "AllFieldHidden" marker, so that LoadSettings can
            // tell "everything hidden" apart from "never saved", which it reads as null.
            if (String.IsNullOrEmpty(settings))
            {
                settings = "AllFieldHidden";
            }
            config.SetConfigurationString(sectionName, "VisibileFieldList", settings);
        }

        /// <summary>
        /// Метод загружает настройки
        /// </summary>
        private void LoadSettings()
        {
            ConfigurationHelper config = ConfigurationHelper.UserConfig;
            string sectionName = GetSectionNameSettings();

            visibileFieldList.Clear();
            // The null default is what signals that this card type and state have never been
            // saved.
            string block = config.GetConfigurationString(sectionName, "VisibileFieldList", null);

            // The marker becomes an empty string, so the list stays empty and firstOpened stays
            // false, which hides every panel.
            if ("AllFieldHidden".Equals(block))
            {
                block = string.Empty;
            }

            // On first opening, every panel below is shown and the result is saved at once; for
            // example, the list becomes "Comments;Text;PreviewComment;StatusComment;TemplateText".
            bool firstOpened = block == null;

            if (!String.IsNullOrEmpty(block))
            {
                // For example, a stored value of "Comments;Text" gives two entries, so only those
                // two panels are passed true below.
                visibileFieldList.AddRange(block.Split(';'));
            }
            
            TypePanelInstructionCard panelType = TypePanelInstructionCard.PrepareComment;

            panelType = TypePanelInstructionCard.Comments;
            // GetVisibilityField reads the list before DisplayPanel changes it, and each call
            // touches only its own entry, so the panel calls below do not affect one another.
            DisplayPanel(panelType, firstOpened || GetVisibilityField(panelType));

            panelType = TypePanelInstructionCard.Text;
            DisplayPanel(panelType, firstOpened || GetVisibilityField(panelType));

            panelType = TypePanelInstructionCard.PreviewComment;
            DisplayPanel(panelType, firstOpened || GetVisibilityField(panelType));

            panelType = TypePanelInstructionCard.StatusComment;
            DisplayPanel(panelType, firstOpened || GetVisibilityField(panelType));

            panelType = TypePanelInstructionCard.TemplateText;
            DisplayPanel(panelType, firstOpened || GetVisibilityField(panelType));

            if (firstOpened)
            {
                SaveSettings();
            }
        }

        /// <summary>
        /// Метод возвращает список отображаемых  вкладок/полей
        /// </summary>
        /// <returns></returns>
        protected virtual string GetFieldsSettings()
        {
            // Virtual, so subclasses can change what is persisted; SaveSettings still turns an
            // empty result into the marker.
            return string.Join(";", visibileFieldList.ToArray());
        }

        /// <summary>
        /// Метод добавляет или удаляет вкладку/поле из списка
        /// </summary>
        /// <param name="panel">Вкладка/поле</param>
        /// <param name="visible">True - добавить, False - удалить</param>
        private void modifyVisibileFieldList(TypePanelInstructionCard panel, bool visible)
        {
            if (visible)
            {
                // Checking before adding keeps the list free of duplicates, so the single Remove
                // below is enough to drop an entry.
                if (!visibileFieldList.Contains(panel.ToString()))
                {
                    visibileFieldList.Add(panel.ToString());
                }
            }
            else
            {
                if (visibileFieldList.Contains(panel.ToString()))
                {
                    visibileFieldList.Remove(panel.ToString());
                }
            }
        }

        /// <summary>
        /// Метод возвращает имя секции настроек
        /// </summary>
        /// <returns></returns>
        private string GetSectionNameSettings()
        {
            // Reads the instruction from InstructionDataProvider, not from
            // displayedInstructionObject.
            Instruction instr = InstructionDataProvider.DisplayedInstructionObject;
            int instructionTypeID = instr.Attributes.GetInt("InstructionTypeID");
            int state = instr.Attributes.GetInt("State");
            
            string SEP = "_";
            StringBuilder result = new StringBuilder("InstructionCardFields");
            result.Append(SEP);
            result.Append("InstructionTypeID");
            result.Append(SEP);
            result.Append(instructionTypeID);
            result.Append(SEP);
            result.Append("State");
            result.Append(SEP);
            // For example, type 3 and state 2 give
            // "InstructionCardFields_InstructionTypeID_3_State_2", so each combination of type and
            // state keeps its own layout.
            result.Append(state);

            return result.ToString();
        }

        /// <summary>
        /// Метод возвращает True, если вкладка/поле видимлое
        /// </summary>
        /// <param name="panel">Вкладка/поле</param>
        /// <returns>True - вкладка/поле видимое</returns>
        public bool GetVisibilityField(TypePanelInstructionCard panel)
        {
            // The comparison uses the enum's name, the same text that is stored in the
            // configuration.
            return visibileFieldList.Contains(panel.ToString());
        }

        #endregion

        public virtual void SetSize()
        {
        }

        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // components owns the two validation providers created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary> 
        /// Обязательный метод для поддержки конструктора - не изменяйте 
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ldPanelControl2 = new LDPanelControl();
            this.ReportPageGroup = new LDSplitContainerControl();
            this.ldMemoEdit1 = new LDAdvancedInputBox();
            this.btnComment = new LDSplitContainerControl();
            this.ldMemoEdit2 = new LDAdvancedInputBox();
            this.ldPanelControl1 = new LDPanelControl();
            this.CommentFieldValidationProvider = new DXValidationProvider(this.components);
            this.TextFieldValidationProvider = new DXValidationProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).BeginInit();
            this.ldPanelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).BeginInit();
            this.ReportPageGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).BeginInit();
            this.btnComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CommentFieldValidationProvider)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TextFieldValidationProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // ldPanelControl2
            // 
            this.ldPanelControl2.autoScroll = false;
            this.ldPanelControl2.BorderStyle = BorderStyles.Default;
            this.ldPanelControl2.Controls.Add(this.ReportPageGroup);
            this.ldPanelControl2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ldPanelControl2.Location = new System.Drawing.Point(0, 162);
            this.ldPanelControl2.Name = "ldPanelControl2";
            this.ldPanelControl2.Size = new System.Drawing.Size(581, 347);
            this.ldPanelControl2.TabIndex = 2;
            // 
            // ReportPageGroup
            // 
            this.ReportPageGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ReportPageGroup.FixedPanel = SplitFixedPanel.Panel2;
            this.ReportPageGroup.HeaderOfPanel = LDSplitContainerControl.enumMainHeaderOfPanel.Panel1;
            this.ReportPageGroup.Horizontal = false;
            this.ReportPageGroup.Location = new System.Drawing.Point(0, 0);
            this.ReportPageGroup.Name = "ReportPageGroup";
            this.ReportPageGroup.Panel1.BorderStyle = BorderStyles.NoBorder;
            this.ReportPageGroup.Panel1.Controls.Add(this.ldMemoEdit1);
            this.ReportPageGroup.Panel1.ShowCaption = true;
            this.ReportPageGroup.Panel1.Text = "localizable";
            this.ReportPageGroup.Panel2.Controls.Add(this.btnComment);
            this.ReportPageGroup.Panel2.MinSize = 130;
            this.ReportPageGroup.Panel2.Text = "Panel2";
            this.ReportPageGroup.Size = new System.Drawing.Size(581, 347);
            this.ReportPageGroup.SplitterPosition = 130;
            this.ReportPageGroup.TabIndex = 10;
            this.ReportPageGroup.Text = "localizable";
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Appearance.BackColor = System.Drawing.Color.FromArgb(247, 245, 241);
            this.ldMemoEdit1.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit1.AutoSearchEnabled = false;
            this.ldMemoEdit1.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionTextAttr;
            this.ldMemoEdit1.CurrentRightBorderStyle = BorderStyles.NoBorder;
            this.ldMemoEdit1.CurrentRightReadOnly = false;
            this.ldMemoEdit1.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            this.ldMemoEdit1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ldMemoEdit1.HAlignLeftImageControl = HorzAlignment.Near;
            this.ldMemoEdit1.HAlignLeftTextControl = HorzAlignment.Near;
            this.ldMemoEdit1.HyperLinkFunctionEnabled = false;
            this.ldMemoEdit1.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.ldMemoEdit1.LeftImageControlEnabled = true;
            this.ldMemoEdit1.LeftImageLocalizationName = "SymbolInformation";
            this.ldMemoEdit1.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.ldMemoEdit1.LocalizationName = "LDAdvancedInputBox";
            this.ldMemoEdit1.Location = new System.Drawing.Point(0, 0);
            this.ldMemoEdit1.MaxLength = 0;
            this.ldMemoEdit1.MinimumSize = new System.Drawing.Size(0, 26);
            this.ldMemoEdit1.Name = "ldMemoEdit1";
            this.ldMemoEdit1.NoTextChanged = false;
            this.ldMemoEdit1.ResourceName = "LDAdvancedInputBox";
            this.ldMemoEdit1.RightControlType = LDAdvancedInputBox.enumRightControlType.MemoEdit;
            this.ldMemoEdit1.RightText = "ldMemoEdit1";
            this.ldMemoEdit1.RightValue = "ldMemoEdit1";
            this.ldMemoEdit1.Size = new System.Drawing.Size(577, 187);
            this.ldMemoEdit1.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.ldMemoEdit1.SpaceToLeftBound = 0;
            this.ldMemoEdit1.SpaceToRightBound = 0;
            this.ldMemoEdit1.TabIndex = 0;
            this.ldMemoEdit1.ToolTip = "";
            this.ldMemoEdit1.ToolTipLeftImageControl = "";
            this.ldMemoEdit1.ToolTipRight = "";
            this.ldMemoEdit1.ToolTipTitleLeftImageControl = "";
            this.ldMemoEdit1.LD_TextChanged += new System.EventHandler(this.ldMemoEdit1_LD_TextChanged);
            // 
            // btnComment
            // 
            this.btnComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnComment.FixedPanel = SplitFixedPanel.Panel2;
            this.btnComment.HeaderOfPanel = LDSplitContainerControl.enumMainHeaderOfPanel.Panel2;
            this.btnComment.Location = new System.Drawing.Point(0, 0);
            this.btnComment.Name = "btnComment";
            this.btnComment.Panel1.Text = "Panel1";
            this.btnComment.Panel2.BorderStyle = BorderStyles.NoBorder;
            this.btnComment.Panel2.CaptionLocation = Locations.Right;
            this.btnComment.Panel2.Controls.Add(this.ldMemoEdit2);
            this.btnComment.Panel2.ShowCaption = true;
            this.btnComment.Panel2.Text = "localizable";
            this.btnComment.Size = new System.Drawing.Size(581, 130);
            this.btnComment.SplitterPosition = 325;
            this.btnComment.TabIndex = 0;
            this.btnComment.Text = "localizable";
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Appearance.BackColor = System.Drawing.Color.FromArgb(247, 245, 241);
            this.ldMemoEdit2.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit2.AutoSearchEnabled = false;
            this.ldMemoEdit2.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionCommentsAttr;
            this.ldMemoEdit2.CurrentRightBorderStyle = BorderStyles.NoBorder;
            this.ldMemoEdit2.CurrentRightReadOnly = false;
            this.ldMemoEdit2.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            this.ldMemoEdit2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ldMemoEdit2.HAlignLeftImageControl = HorzAlignment.Near;
            this.ldMemoEdit2.HAlignLeftTextControl = HorzAlignment.Near;
            this.ldMemoEdit2.HyperLinkFunctionEnabled = false;
            this.ldMemoEdit2.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.ldMemoEdit2.LeftImageControlEnabled = true;
            this.ldMemoEdit2.LeftImageLocalizationName = "SymbolInformation";
            this.ldMemoEdit2.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.ldMemoEdit2.LocalizationName = "LDAdvancedInputBox";
            this.ldMemoEdit2.Location = new System.Drawing.Point(0, 0);
            this.ldMemoEdit2.MaxLength = 0;
            this.ldMemoEdit2.MinimumSize = new System.Drawing.Size(0, 26);
            this.ldMemoEdit2.Name = "ldMemoEdit2";
            this.ldMemoEdit2.NoTextChanged = false;
            this.ldMemoEdit2.ResourceName = "LDAdvancedInputBox";
            this.ldMemoEdit2.RightControlType = LDAdvancedInputBox.enumRightControlType.MemoEdit;
            this.ldMemoEdit2.RightText = "ldMemoEdit2";
            this.ldMemoEdit2.RightValue = "ldMemoEdit2";
            this.ldMemoEdit2.Size = new System.Drawing.Size(321, 106);
            this.ldMemoEdit2.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.ldMemoEdit2.SpaceToLeftBound = 0;
            this.ldMemoEdit2.SpaceToRightBound = 0;
            this.ldMemoEdit2.TabIndex = 0;
            this.ldMemoEdit2.ToolTip = "";
            this.ldMemoEdit2.ToolTipLeftImageControl = "";
            this.ldMemoEdit2.ToolTipRight = "";
            this.ldMemoEdit2.ToolTipTitleLeftImageControl = "";
            this.ldMemoEdit2.LD_TextChanged += new System.EventHandler(this.ldMemoEdit2_LD_TextChanged);
            // 
            // ldPanelControl1
            // 
            this.ldPanelControl1.autoScroll = false;
            this.ldPanelControl1.BorderStyle = BorderStyles.Default;
            this.ldPanelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl1.Location = new System.Drawing.Point(0, 0);
            this.ldPanelControl1.Name = "ldPanelControl1";
            this.ldPanelControl1.Size = new System.Drawing.Size(581, 162);
            this.ldPanelControl1.TabIndex = 1;
            // 
            // LDInstructionTabBase
            // 
            this.Controls.Add(this.ldPanelControl2);
            this.Controls.Add(this.ldPanelControl1);
            this.Name = "LDInstructionTabBase";
            this.Size = new System.Drawing.Size(581, 509);
            this.Resize += new System.EventHandler(this.LDInstructionTabBase_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).EndInit();
            this.ldPanelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).EndInit();
            this.ReportPageGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).EndInit();
            this.btnComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CommentFieldValidationProvider)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TextFieldValidationProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
