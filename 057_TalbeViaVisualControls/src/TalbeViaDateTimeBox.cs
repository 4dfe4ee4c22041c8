/*
 * Combines a date editor with an optional time editor into one attribute view for Date, Time and
 * DateTime attributes, and returns the pair as a single AttributeValue. Typed date text is not
 * parsed by the editor itself. CheckAndSaveCorrectDateValue checks it against dd.MM.yyyy in ru-RU
 * format and keeps the last text that passed in _lastCorrectValue. ValidateData restores that
 * value when a check fails. While typing, KeyPress pads a one-digit day or month with a leading
 * zero. UpdateProperties is the single place that applies edit or view mode: ReadOnly state,
 * button state and background colors, all of which SetBackColor reads back through _isEditable.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Drawing;
using System.Globalization;
using DevExpress.Skins;
using System.Drawing.Design;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.LookAndFeel;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Utils;
using TalbeVia.VisualControls.TypeConverters;
using TalbeVia.VisualControls.TypeEditors;
using TalbeVia.GuiBase.Interfaces;
using TalbeVia.Repository;

namespace TalbeVia.VisualControls
{
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    [TalbeViaCategory("Редактирование атрибутов"), TalbeViaDisplayName("Дата и время")]
    [TalbeViaVisualControl("DateTimeBox")]
    [TalbeViaDescription("Элемент для редактирования даты и времени")]
    [TypeConverter(typeof(ControlConverter))]
    public class TalbeViaDateTimeBox : TalbeViaBaseAttributeView, ILocalizableElement
    {
        private System.ComponentModel.Container components;
        /// <summary>
        /// Uses the nested type whose editor-side parsing does nothing, so typed text is
        /// interpreted only by this class's own checks.
        /// </summary>
        private TalbeViaDateTimeBox.DateEditWithoutParse dateEditDateEditor;
        private DevExpress.XtraEditors.TimeEdit timeEditTimeEditor;
        /// <summary>
        /// Last value that passed CheckAndSaveCorrectDateValue; null when the text was empty. It
        /// starts as null, so a failed first validation clears the editor.
        /// </summary>
        private DateTime? _lastCorrectValue;
        private bool showTimer;
        /// <summary>
        /// Cleared by SuspendValidation; while it is false, ValidateData accepts anything without
        /// checking.
        /// </summary>
        private bool _needValidate = true;
        /// <summary>
        /// Written only by UpdateProperties; SetBackColor and KeyPress read it to tell view mode
        /// from edit mode.
        /// </summary>
        private bool _isEditable = true;

        public TalbeViaDateTimeBox()
        {
            this.InitializeComponent();
            // Runs UpdateProperties through the setter, which hides the time editor and applies
            // colors; it must come after InitializeComponent because it touches both editors.
            ShowTime = false;
            // Called directly with this as sender so the initial height already matches the date
            // editor.
            this.TalbeViaDateTimeBox_Resize( this, null );
            dateEditDateEditor.EditValueChanged += OnSelectedValueChanged;
            timeEditTimeEditor.EditValueChanged += OnSelectedValueChanged;          
            // UserLookAndFeel.Default is a static object, so this subscription keeps the control
            // reachable until Dispose removes it.
            UserLookAndFeel.Default.StyleChanged += new EventHandler(Default_StyleChanged);
            timeEditTimeEditor.EnabledChanged += EnabledChanged;
            dateEditDateEditor.EnabledChanged += EnabledChanged;
            dateEditDateEditor.KeyDown += dateEditDateEditor_KeyDown;
        }
        protected override void Dispose( bool disposing )
        {
            if ( disposing ) {
                UserLookAndFeel.Default.StyleChanged -= new EventHandler(Default_StyleChanged);
                dateEditDateEditor.EditValueChanged -= OnSelectedValueChanged;
                timeEditTimeEditor.EditValueChanged -= OnSelectedValueChanged;                
                timeEditTimeEditor.EnabledChanged -= EnabledChanged;
                dateEditDateEditor.EnabledChanged -= EnabledChanged;
                dateEditDateEditor.KeyDown -= dateEditDateEditor_KeyDown;
                if ( components != null ) {
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Designer layout: the time editor is docked right at 70 pixels with mask "t", and the
        /// date editor fills the rest with a regular-expression mask and two glyph buttons; the
        /// second button clears the value in ButtonClick.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalbeViaDateTimeBox));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            this.timeEditTimeEditor = new DevExpress.XtraEditors.TimeEdit();
            this.dateEditDateEditor = new TalbeViaDateTimeBox.DateEditWithoutParse();
            ((System.ComponentModel.ISupportInitialize)(this.timeEditTimeEditor.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditDateEditor.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditDateEditor.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // timeEditTimeEditor
            // 
            this.timeEditTimeEditor.Dock = System.Windows.Forms.DockStyle.Right;
            this.timeEditTimeEditor.EditValue = null;
            this.timeEditTimeEditor.Location = new System.Drawing.Point(177, 0);
            this.timeEditTimeEditor.Name = "timeEditTimeEditor";
            this.timeEditTimeEditor.Properties.AutoHeight = false;
            this.timeEditTimeEditor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.timeEditTimeEditor.Properties.Mask.EditMask = "t";
            this.timeEditTimeEditor.Size = new System.Drawing.Size(70, 23);
            this.timeEditTimeEditor.TabIndex = 1;
            // 
            // dateEditDateEditor
            // 
            this.dateEditDateEditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dateEditDateEditor.EditValue = null;
            this.dateEditDateEditor.Location = new System.Drawing.Point(0, 0);
            this.dateEditDateEditor.Name = "dateEditDateEditor";
            this.dateEditDateEditor.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.True;
            this.dateEditDateEditor.Properties.Mask.EditMask = "\\d?{0,2}\\.\\d?{0,2}\\.\\d{0,4}";
            this.dateEditDateEditor.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.dateEditDateEditor.Properties.Mask.ShowPlaceHolders = false;
            this.dateEditDateEditor.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.dateEditDateEditor.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("dateEditDateEditor.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, "", null, null, true),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("dateEditDateEditor.Properties.Buttons1"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject2, "", null, null, true)});
            this.dateEditDateEditor.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.dateEditDateEditor.Size = new System.Drawing.Size(177, 22);
            this.dateEditDateEditor.TabIndex = 3;
            this.dateEditDateEditor.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.dateEditDateEditor_ButtonClick);
            this.dateEditDateEditor.Validating += new System.ComponentModel.CancelEventHandler(this.dateEditDateEditor_Validating);
            this.dateEditDateEditor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.dateEditDateEditor_KeyPress);
            this.dateEditDateEditor.TextChanged += new System.EventHandler(this.dateEditDateEditor_TextChanged);
            this.dateEditDateEditor.InvalidValue += new DevExpress.XtraEditors.Controls.InvalidValueExceptionEventHandler(this.dateEditDateEditor_InvalidValue);
            // 
            // TalbeViaDateTimeBox
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.dateEditDateEditor);
            this.Controls.Add(this.timeEditTimeEditor);
            this.Name = "TalbeViaDateTimeBox";
            this.Size = new System.Drawing.Size(247, 23);
            this.Resize += new System.EventHandler(this.TalbeViaDateTimeBox_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.timeEditTimeEditor.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditDateEditor.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dateEditDateEditor.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #region Обработчики событий
        /// <summary>
        /// Возникает при изменении выбранного значения
        /// </summary>
        public event EventHandler SelectedValueChanged;
        #endregion

        #region Обработчики событий контролов

        /// <summary>
        /// Shared by both editors; the sender tells which editor to recolor.
        /// </summary>
        private void EnabledChanged( object sender, EventArgs e )
        {
            Control editControl = sender as Control;
            if ( editControl != null )
                SetBackColor( editControl );
        }

        /// <summary>
        /// A skin change alters the skin colors, so both editors are recolored with the current
        /// mode kept.
        /// </summary>
        void Default_StyleChanged(object sender, EventArgs e)
        {
            SetBackColor(timeEditTimeEditor);
            SetBackColor(dateEditDateEditor);
        }


        #endregion

        #region Методы, свойства, события

        /// <summary>
        /// Тип редакируемого атрибута
        /// </summary>
        [AttributeEditorParameters(new Type[] { typeof(TalbeVia.Repository.Attribute) },
            new DataTypes[] { DataTypes.Date, DataTypes.DateTime, DataTypes.Time }, null, null)]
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

        [Browsable( false ), DesignerSerializationVisibilityAttribute( DesignerSerializationVisibility.Hidden )]        
        public override IAttributeControllerFactory ControllerType
        {
            // Always returns the current factory's attribute view controller; the setter ignores
            // the value.
            get { return ControllerFactory.Current.AttributeViewController; }
            set { }
        }

        [Category( "Основные свойства" ), DisplayName( "Показывать время" ), DefaultValue( false )]
        public bool ShowTime
        {
            get
            {
                return showTimer;
            }
            set
            {
                // Reapplies the current mode, read back from the date editor's ReadOnly flag, so
                // showing or hiding the time editor does not change editability.
                showTimer = value;
                UpdateProperties(!dateEditDateEditor.Properties.ReadOnly);
            }
        }

        public override AttributeValue Value
        {
            get
            {
                // An empty date gives an empty value even if the time editor holds a time.
                if ( dateEditDateEditor.EditValue == null )
                    return new AttributeValue( null, null );
                DateTime dt = dateEditDateEditor.DateTime;
                // The date part comes from the date editor and the time from the time editor, and
                // milliseconds are dropped: a date plus time 14:30:15 gives that day at 14:30:15.
                // Without ShowTime, the date editor's DateTime is used as it is.
                if ( ShowTime )
                    dt = new DateTime( dt.Year, dt.Month, dt.Day, timeEditTimeEditor.Time.Hour, timeEditTimeEditor.Time.Minute, timeEditTimeEditor.Time.Second );
                return new AttributeValue( dt, dt );
            }
            set
            {
                // A non-DateTime value, or DateTime.MinValue, counts as empty; the time editor is
                // cleared only when it is shown.
                if ( !( value.DisplayableValue is DateTime ) || (DateTime)value.DisplayableValue == DateTime.MinValue ) {
                    dateEditDateEditor.EditValue = null;
                    if ( ShowTime )
                        timeEditTimeEditor.EditValue = null;
                    return;
                }
                DateTime date = ( DateTime )value.DisplayableValue;
                SetValueForDateEdit( date );
                if ( ShowTime ) {
                    timeEditTimeEditor.Time = date;
                }
            }
        }

        [Category( "Основные свойства" ), DisplayName( "Дата" )]
        public DateTime DateTime
        {
            get
            {
                return dateEditDateEditor.DateTime;
            }
            set
            {
                SetValueForDateEdit( value );
            }
        }

        [DefaultValue( false )]
        [DisplayName( "Контроль ввода даты, не позднее текущей" ),
        Description( "Устанавливает максимальное значение даты ввода не позднее текущей" )]
        public bool SelectedDateControl
        {
            get
            {
                // A MaxValue of DateTime.MinValue means no upper limit, so any other value means
                // the limit is on.
                return dateEditDateEditor.Properties.MaxValue != DateTime.MinValue;
            }
            set
            {
                // Captures the moment of setting; the limit does not advance later while the
                // control stays open.
                if ( value )
                    dateEditDateEditor.Properties.MaxValue = DateTime.Now;
                else
                    dateEditDateEditor.Properties.MaxValue = DateTime.MinValue;
            }
        }

        [Category( "Основные свойства" ), DisplayName( "Время" )]
        [TypeConverter(typeof(TimeConverter))]
        [Editor(typeof(EmptyDateTimeEditor), typeof(UITypeEditor))]
        public DateTime Time
        {
            get
            {
                return timeEditTimeEditor.Time;
            }
            set
            {
                timeEditTimeEditor.Time = value;
            }
        }

        [Category( "Основные свойства" ), DisplayName( "Маска ввода (MaskType)" )]
        public DevExpress.XtraEditors.Mask.MaskType MaskType
        {
            get
            {
                // Applies to the time editor's mask only; the date editor's mask is fixed in
                // InitializeComponent.
                return timeEditTimeEditor.Properties.Mask.MaskType;
            }
            set
            {
                timeEditTimeEditor.Properties.Mask.MaskType = value;
            }
        }

        [Category( "Основные свойства" ), DisplayName( "Маска ввода (EditValue)" )]
        public string MaskEditValue
        {
            get
            {
                return timeEditTimeEditor.Properties.Mask.EditMask;
            }
            set
            {
                timeEditTimeEditor.Properties.Mask.EditMask = value;
            }
        }

        /// <summary>
        /// Устанавливает отображаемый шрифт
        /// </summary>
        [DisplayName( "Шрифт" )]
        public new Font Font
        {
            get
            {
                // Reads from the date editor but writes to both editors, so both keep the same
                // font.
                return dateEditDateEditor.Font;
            }
            set
            {
                timeEditTimeEditor.Font = value;
                this.dateEditDateEditor.Font = value;
            }
        }

        [DefaultValue( true )]
        public bool TabStop
        {
            get
            {
                return dateEditDateEditor.TabStop;
            }
            set
            {
                // Set on both the inner editor and the control, so tab order ignores the pair as a
                // whole.
                dateEditDateEditor.TabStop = value;
                base.TabStop = value;
            }
        }

        [DisplayName( "Текст" ), Category( "Основные свойства" )]
        public string TextLD
        {
            get
            {
                return dateEditDateEditor.Text;
            }
            set
            {
                // Surrounding spaces are stripped; null is passed through.
                dateEditDateEditor.Text = value != null ? value.Trim() : null;
            }
        }

        #endregion

        #region Методы, которые должны быть переопределены

        protected override void ChangeEditMode( bool edit )
        {
            // Edit-mode changes from the base class all go through UpdateProperties.
            UpdateProperties( edit );
        }

        protected override bool CanDisplayAttribute( IDataMember attr )
        {
            IAttribute attribute = attr as IAttribute;
            if ( attribute == null )
                return false;
            // Only IAttribute instances of the three date and time types are accepted; any other
            // data member is rejected.
            return attribute.Type == DataTypes.Date || attribute.Type == DataTypes.Time || attribute.Type == DataTypes.DateTime;
        }

        #region Методы помошники

        private void SetBackColor( Control currentControl )
        {
            // Priority: a disabled editor takes the control color before the read-only check; only
            // an enabled, editable editor gets the window color.
            if (!currentControl.Enabled)
            {
                currentControl.BackColor = WinFormsUtils.GetSkinColor(CommonColors.Control);
                return;
            }
            if ( !_isEditable ) {       
                currentControl.BackColor = WinFormsUtils.GetSkinColor( CommonColors.ReadOnly );
                return;
            }
            currentControl.BackColor = WinFormsUtils.GetSkinColor( CommonColors.Window );
        }

        /// <summary>
        /// Обновляет параметры отображения компонентов, свойств ReadOnly и цвета фона в режиме редактирования и просмотра
        /// </summary>
        /// <param name="isEditable">Устанавливает, в каком режиме компонент отображается: true - редактирование</param>
        private void UpdateProperties( bool isEditable )
        {
            timeEditTimeEditor.Visible = ShowTime;
            dateEditDateEditor.Visible = true;
            // Must be stored before the SetBackColor calls below, which read it.
            _isEditable = isEditable;
            timeEditTimeEditor.Properties.ReadOnly = dateEditDateEditor.Properties.ReadOnly = !isEditable;
            SetBackColor( timeEditTimeEditor );
            SetBackColor( dateEditDateEditor );
            // Buttons are disabled in view mode so the clear button cannot empty a read-only
            // value.
            foreach ( EditorButton editorButton in timeEditTimeEditor.Properties.Buttons )
                editorButton.Enabled = isEditable;
            foreach ( EditorButton editorButton in dateEditDateEditor.Properties.Buttons )
                editorButton.Enabled = isEditable;
        }

        #endregion
        
        #endregion

        #region Методы для проверки правильности ввода даты

        public override bool ValidateData()
        {
            // A disabled editor or suspended validation passes without any check or message.
            if( !dateEditDateEditor.Enabled || !_needValidate )
            {
                return true;
            }

            // The second pattern is unanchored and its dots are unescaped, so any separator
            // qualifies; text 5.3 followed by a four-digit year becomes 05.03 with the same year
            // before the strict check.
            if( !Regex.IsMatch( dateEditDateEditor.Text, @"\d\d\.\d\d\.\d\d\d\d") && Regex.IsMatch( dateEditDateEditor.Text, @"\d+.\d+.\d\d\d\d"))
            {
                dateEditDateEditor.Text = FixDayAndMonthFormat(dateEditDateEditor.Text);
            }

            bool isDateCorrect = CheckAndSaveCorrectDateValue();
            if( !isDateCorrect )
            {
                // On failure the error is shown, the last accepted value is put back and focus
                // returns to the date editor; the false result also cancels Validating.
                ResourceMessageBox.ShowError( this, "msgErrorDateInField" );

                SetValueForDateEdit( _lastCorrectValue );
                dateEditDateEditor.Focus();
            }

            return isDateCorrect;
        }

        private void SetValueForDateEdit(DateTime? val)
        {
            // Assigning EditValue can raise EditValueChanged and therefore SelectedValueChanged.
            dateEditDateEditor.EditValue = val;
        }

        public override void SuspendValidation()
        {
            _needValidate = false;
        }

        public override void ResumeValidation()
        {
            _needValidate = true;
        }

        #region Обработчик событий контролов

        private void dateEditDateEditor_InvalidValue(object sender, DevExpress.XtraEditors.Controls.InvalidValueExceptionEventArgs e)
        {
            // Suppresses the editor's own invalid-value handling, so ValidateData is the only
            // place that reports an error.
            e.ExceptionMode = DevExpress.XtraEditors.Controls.ExceptionMode.NoAction;
        }

        private void dateEditDateEditor_TextChanged( object sender, EventArgs e )
        {
            // Each edit that forms a valid date updates _lastCorrectValue, so it tracks the latest
            // valid text and not only validated text.
            CheckAndSaveCorrectDateValue();
        }

        private void dateEditDateEditor_Validating( object sender, CancelEventArgs e )
        {
            // Keeps focus in the editor while the date is invalid.
            e.Cancel = !ValidateData();
        }

        #endregion

        #region Вспомогательные методы

        private bool CheckAndSaveCorrectDateValue()
        {
            DateTime val = new DateTime();
            string[] formats = new string[] { @"dd\.MM\.yyyy" };
            string text = dateEditDateEditor.Text.Trim();
            // Valid when empty, or when the text contains two digits, dot, two digits, dot, four
            // digits, parses exactly with ru-RU and is later than 1900-01-01. A nonexistent day
            // fails the exact parse, and 01.01.1900 itself fails the comparison.
            bool res = string.IsNullOrEmpty( text ) || Regex.IsMatch( text, @"\d\d\.\d\d\.\d\d\d\d") && DateTime.TryParseExact( text, formats, new CultureInfo( "ru-RU" ).DateTimeFormat, DateTimeStyles.None, out val ) && val > new DateTime(1900, 1, 1);
            if( res )
                _lastCorrectValue = string.IsNullOrEmpty( text ) ? null : ( DateTime? )val;
            return res;
        }

        /// <summary>
        /// Returns text that already starts with two digits and a dot unchanged. A single digit
        /// gets a leading zero, turning 5.03 into 05.03; anything else gets 01 in front, turning
        /// .03 into 01.03.
        /// </summary>
        private string FixDayFormat( string text )
        {
            if( !Regex.IsMatch( text, @"^\d\d\..*" ) )
            {
                if( Regex.IsMatch( text, @"^\d\..*" ) )
                    return "0" + text;
                return "01" + text;
            }
            return text;
        }

        private string FixDayAndMonthFormat( string text )
        {
            // The day is fixed first so the month always starts at index 3 when inserting.
            string dayFixedText = FixDayFormat(text);

            if ( !Regex.IsMatch( dayFixedText, @"^\d\d\.\d\d\..*" ) )
            {
                if ( Regex.IsMatch( dayFixedText, @"^\d\d\.\d\..*" ) )
                    return dayFixedText.Insert(3, "0");
                // A one-digit month gets a zero at index 3; an empty or other month gets 01, so
                // 05..yyyy becomes 05.01.yyyy.
                return dayFixedText.Insert(3, "01");
            }
            return dayFixedText;
        }

        #endregion


        #endregion



        #region Обработчик нажатий на клавиши

        private void dateEditDateEditor_KeyPress( object sender, KeyPressEventArgs e )
        {
            // Modified keys, Backspace and view mode are left to the editor without padding.
            if( ModifierKeys != 0 || e.KeyChar == (char)Keys.Back || !_isEditable )
                return;
            string editText = dateEditDateEditor.Text.Trim();
            if (editText != dateEditDateEditor.Text)
            {
                // Trimming moves text, so the caret is kept and clamped to the new length.
                int selStart = dateEditDateEditor.SelectionStart;
                dateEditDateEditor.Text = editText;
                dateEditDateEditor.SelectionStart = (selStart > editText.Length) ? editText.Length : selStart;
            }
            int delimiter = editText.IndexOf('.');
            // Nothing is padded until the first dot has been typed.
            if( delimiter < 0 )
                return;
            // With the caret just after the first dot, the day is padded and the caret put after
            // "dd.", where the next typed character lands.
            if( dateEditDateEditor.SelectionStart == delimiter + 1 )
            {
                dateEditDateEditor.Text = FixDayFormat( editText );
                dateEditDateEditor.SelectionStart = 3;
            }
            string t = dateEditDateEditor.Text.Substring( 0, dateEditDateEditor.SelectionStart );
            // Once the text up to the caret ends in a second dot, both day and month are padded
            // and the caret is put after "dd.MM.". This uses the trimmed text from before the day
            // fix, which FixDayAndMonthFormat repeats.
            if( Regex.IsMatch( t, @"^\d*\.\d*\.$" ) )
            {
                dateEditDateEditor.Text = FixDayAndMonthFormat( editText );
                dateEditDateEditor.SelectionStart = 6;
            }

        }

        private void dateEditDateEditor_KeyDown( object sender, KeyEventArgs args )
        {
            // Passes the inner editor's key presses on to this control's KeyDown subscribers.
            OnKeyDown(args);
        }

        #endregion

        #region isize

        public string ResourceName
        {
            // The nested editor always returns null here.
            get { return dateEditDateEditor.ResourceName; }
        }

        #endregion

        /// <summary>
        /// The control's height is pinned to the date editor's height; the sender is cast, so it
        /// must be this control.
        /// </summary>
        private void TalbeViaDateTimeBox_Resize( object sender, EventArgs e )
        {
            ((TalbeViaDateTimeBox)sender).Height = dateEditDateEditor.Height;
        }

        /// <summary>
        /// Empty ParseEditorValue override: the editor never converts typed text on its own, and
        /// all parsing is left to the outer control's checks.
        /// </summary>
        public class DateEditWithoutParse : DevExpress.XtraEditors.DateEdit, ILocalizableElement
        {
            protected override void ParseEditorValue()
            {
            }

            public string ResourceName
            {
                get { return null; }
            }
        }



        private void dateEditDateEditor_ButtonClick( object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e )
        {
            // With fewer than two buttons there is no clear button to match.
            if ( dateEditDateEditor.Properties.Buttons.Count < 2 )
                return;
            if ( dateEditDateEditor.Properties.Buttons[ 1 ] == e.Button )
                this.dateEditDateEditor.EditValue = null;
        }

        private void OnSelectedValueChanged(object sender, EventArgs e)
        {
            // Re-raised with the inner editor as sender, not this control.
            if (SelectedValueChanged != null)
                SelectedValueChanged(sender, e);
        }
    }


}
