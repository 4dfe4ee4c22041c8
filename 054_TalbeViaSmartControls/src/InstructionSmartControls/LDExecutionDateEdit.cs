/*
 * Edits an instruction's execution schedule, made up of a start date, an interval count, an
 * interval type and an execution (end) date, and keeps the four boxes consistent with each other.
 * SetupInitialValues fills them from the displayed instruction and from settings, in a fixed
 * order. After that, the text-changed handlers either recompute the end date from the start date
 * and interval through Instruction.CalcExecDate, or recompute the interval from both dates through
 * CalcExecInterval, always with the cached calendar. Two fields carry state between handlers: the
 * time of day stamped onto computed end dates, and whether the end date box was empty.
 * Programmatic writes to a box raise its NoTextChanged flag only while ResetRightControl runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.Core.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls.InstructionSimpleControls;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDExecutionDateEdit : LDUserControl
    {
        #region Constants

        /// <summary>
        /// Regex mask for the interval editor: it accepts empty text or a positive integer without
        /// a leading zero, so "15" is allowed while "0" and "015" are not. The designer's MaxLength
        /// of 4 caps the input at 9999.
        /// </summary>
        public const string NumberEditMask = @"(^$|[1-9][0-9]*)";
        /// <summary>
        /// Accepts H:MM or HH:MM with minutes 00 to 59. The hour part allows values up to 29, so
        /// TimeSpan.TryParse in ParseDefaultExecTime makes the final decision.
        /// </summary>
        private const string DefExecTimePattern = @"[0-2]?[0-9]:[0-5][0-9]";

        #endregion

        private static readonly log4net.ILog _log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Private fields

        /// <summary>
        /// Кэшированный календарь.
        /// </summary>
        private CalendarHelper _calendarHelper;
        /// <summary>
        /// Set from the ExecutionDate attribute in SetupExecTime, set to true when the end date box
        /// is cleared, and set to false once a date is written. While it is true, the next date
        /// typed into the box gets _execDayTime applied instead of keeping its own time.
        /// </summary>
        private bool _execDateBoxWasEmpty = false;
        /// <summary>
        /// Time of day that ApplyExecDayTime adds to computed end dates. TimeSpan.MinValue means no
        /// time is known, and in that case the start date's time is used instead.
        /// </summary>
        private TimeSpan _execDayTime = TimeSpan.MinValue;

        #endregion

        #region Constructors

        /// <summary>
        /// InitializeComponent creates the four boxes. In the designer the constructor stops there,
        /// before it touches runtime singletons or attaches handlers.
        /// </summary>
        public LDExecutionDateEdit()
        {
            // Обработчики событий инициализации можно зарегистрировать
            // в конструкторе.
            InitializeComponent();

            if (LicenseManager.UsageMode == LicenseUsageMode.Designtime)
            {
                return;
            }

            // Cached once and passed to every CalcExecDate and CalcExecInterval call in this
            // control.
            _calendarHelper = Calendar.Instance;

            // The interval type combo is made non-focusable, but only when its right editor really
            // is a ComboBoxEdit.
            ComboBoxEdit execTimeTypeEditor = LdExecTimeType.CurrentRight as ComboBoxEdit;
            if (execTimeTypeEditor != null)
            {
                execTimeTypeEditor.Properties.AllowFocused = false;
            }

            // Applies NumberEditMask as a regex mask, so the interval box only accepts digits that
            // form a positive number.
            TextEdit execTimeEditor = LdExecutionTime.CurrentRight as TextEdit;
            if (execTimeEditor != null)
            {
                execTimeEditor.Properties.Mask.MaskType = MaskType.RegEx;
                execTimeEditor.Properties.Mask.EditMask = NumberEditMask;
            }

            // Handlers are attached last and only at runtime; Dispose detaches the same five
            // handlers.
            SubscribeEvents();
        }


        #endregion

        /// <summary>
        /// Four handlers keep the dates and interval in step with each other, and the fifth
        /// range-checks the interval before it is accepted.
        /// </summary>
        private void SubscribeEvents()
        {
            LdExecTimeType.LD_TextChanged += LdExecTimeTypeOnLdTextChanged;
            LdExecDate.LD_TextChanged += LdExecDateOnLdTextChanged;
            LdExecutionTime.LD_TextChanged += LdExecutionTimeOnLdTextChanged;
            LdStartDate.LD_TextChanged += LdStartDateOnLdTextChanged;
            LdExecutionTime.LD_Validating += LdExecutionTimeOnLdValidating;
        }

        private void UnsubscribeEvents()
        {
            LdExecTimeType.LD_TextChanged -= LdExecTimeTypeOnLdTextChanged;
            LdExecDate.LD_TextChanged -= LdExecDateOnLdTextChanged;
            LdExecutionTime.LD_TextChanged -= LdExecutionTimeOnLdTextChanged;
            LdStartDate.LD_TextChanged -= LdStartDateOnLdTextChanged;
            LdExecutionTime.LD_Validating -= LdExecutionTimeOnLdValidating;
        }

        /// <summary>
        /// The designer container is disposed only when it exists, and handlers are detached only
        /// during a managed dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                UnsubscribeEvents();
            }
            base.Dispose(disposing);
        }

        #region Public properties

        /// <summary>
        /// Shows or hides the panel that holds both the interval box and the interval type box.
        /// Setting it reloads all four boxes.
        /// </summary>
        public bool ExecutionTimeVisible
        {
            get
            {
                return ldPanelControl2.Visible;
            }
            set
            {
                ldPanelControl2.Visible = value;
                ResetControls();
            }
        }

        /// <summary>
        /// The getter returns true only when all four editors are read-only.
        /// </summary>
        public bool ReadOnly
        {
            get
            {
                return LdStartDate.CurrentRightReadOnly && LdExecDate.CurrentRightReadOnly && LdExecTimeType.CurrentRightReadOnly && LdExecutionTime.CurrentRightReadOnly;
            }
            set
            {
                LdStartDate.CurrentRightReadOnly = value;
                LdExecDate.CurrentRightReadOnly = value;
                LdExecTimeType.CurrentRightReadOnly = value;
                LdExecutionTime.CurrentRightReadOnly = value;
                // All four editors lose their border whatever the value is; only the combo's own
                // border, button style, popup border and drop-down button follow the value, so a
                // read-only combo looks like plain text.
                LdExecTimeType.CurrentRightBorderStyle = BorderStyles.NoBorder;
                LdExecutionTime.CurrentRightBorderStyle = BorderStyles.NoBorder;
                LdStartDate.CurrentRightBorderStyle = BorderStyles.NoBorder;
                LdExecDate.CurrentRightBorderStyle = BorderStyles.NoBorder;
                LdExecTimeType.ldComboBoxEdit1.Properties.BorderStyle = value ? BorderStyles.NoBorder : BorderStyles.Default;
                LdExecTimeType.ldComboBoxEdit1.Properties.ButtonsStyle = value ? BorderStyles.NoBorder : BorderStyles.Default;
                LdExecTimeType.ldComboBoxEdit1.Properties.PopupBorderStyle = value ? DevExpress.XtraEditors.Controls.PopupBorderStyles.NoBorder : DevExpress.XtraEditors.Controls.PopupBorderStyles.Default;
                LdExecTimeType.ldComboBoxEdit1.Properties.Buttons[0].Visible = !value;
            }
        }

        #endregion

        #region Public methods

        #region Setup methods

        /// <summary>
        /// Order matters here. SetupExecTime must run first so that the day time and the empty flag
        /// are known before any date is computed. The start date and interval type are loaded
        /// before the interval, because filling the default interval reads both of them.
        /// ldExecDate_Setup runs last so it can clamp the end date once everything else has been
        /// written.
        /// </summary>
        public void SetupInitialValues()
        {
            SetupExecTime();
            ldStartDate_Setup();
            ldExecTimeType_Setup();
            LdExecDate.ResetRightControl();
            ldExecutionTime_Setup();
            ldExecDate_Setup();
        }

        private void ldStartDate_Setup()
        {
            LdStartDate.ResetRightControl();
        }

        /// <summary>
        /// Raises the end date to the start date when both are set and the end date is earlier. For
        /// example, start 10 Mar 09:00 and end 5 Mar give an end date of 10 Mar 09:00. A value of
        /// MinValue, or an editor that is not an LDDateEdit, skips the check.
        /// </summary>
        private void ldExecDate_Setup()
        {
            LDDateEdit startDateEditor = LdStartDate.CurrentRight as LDDateEdit;
            LDDateEdit execDateEditor = LdExecDate.CurrentRight as LDDateEdit;

            DateTime startDate = startDateEditor != null ? startDateEditor.DateTime : DateTime.MinValue;
            DateTime execDate = execDateEditor != null ? execDateEditor.DateTime : DateTime.MinValue;

            if (execDate != DateTime.MinValue && startDate != DateTime.MinValue && execDate < startDate)
            {
                LdExecDate.RightValue = startDate;
                LdExecDate.ResetRightControl();
            }
        }

        /// <summary>
        /// Заполняет текстовые поля и компонент с округлением периодом исполнения по умолчанию для текущего типа документа.
        /// </summary>
        private void ldExecutionTime_FillDefaultInterval()
        {
            // With no data provider there is no instruction, so the boxes are left as they are.
            var dataProvider = InstructionDataProvider;
            if (dataProvider == null)
            {
                return;
            }

            Instruction instruction = dataProvider.DisplayedInstructionObject;

            // Looks up the instruction's type in the INSTRUCTIONTYPES vocabulary by its
            // InstructionTypeID.
            IRuntimeObjectList typeList = VocabulariesLists.Instance["INSTRUCTIONTYPES"];
            IBusinessObject instructionType = typeList[instruction.InstructionTypeID];

            if (instructionType != null)
            {
                // Loads the custom Interval attribute only when the type object does not already
                // hold it.
                if (!instructionType.Attributes.Contains("Interval"))
                {
                    instructionType.LoadGeneric(GroupAttributes.Custom,
                        new[] { "Interval" });
                }

                object intervalValue =
                    instructionType.Attributes["Interval"];

                // A type without an Interval value leaves both the interval box and the end date
                // untouched.
                if (intervalValue != null)
                {
                    int intervalValueAsInt = instructionType.Attributes.GetInt("Interval");

                    LdExecutionTime.RightValue = intervalValueAsInt;
                    LdExecutionTime.ResetRightControl();

                    // The start date comes from the start box. When that box is empty, the current
                    // time is used if ExecFromCurrentDate is set; otherwise the start stays
                    // MinValue and no end date is computed.
                    bool execFromCurrentDate = Options.GetBool("ExecFromCurrentDate");
                    DateTime startDate = DateTime.MinValue;

                    if (LdStartDate.RightValue != null)
                    {
                        startDate = (DateTime)LdStartDate.RightValue;
                    }
                    else if(execFromCurrentDate)
                    {
                        startDate = DateTime.Now;
                    }


                    if(startDate != DateTime.MinValue)
                    {
                        bool isCalendarDays = LdExecTimeType.RightValue.Equals(ExecIntervalType.CalendarDates);
                        DateTime? calculatedDate = instruction.CalcExecDate(isCalendarDays, false, startDate,
                            intervalValueAsInt, _calendarHelper);

                        if (calculatedDate.HasValue)
                        {
                            // The computed date gets the stored time of day, and the box is then
                            // no longer treated as empty.
                            LdExecDate.RightValue = ApplyExecDayTime(calculatedDate.Value);
                            LdExecDate.ResetRightControl();
                            _execDateBoxWasEmpty = false;
                        }
                    }
                }
            }
            else
            {
                // Reached only when the vocabulary has no entry for the instruction's type ID.
                _log.WarnFormat("Не удалось найти тип сообщения: ID={0}", instruction.InstructionTypeID);
            }
        }


        /// <summary>
        /// Reads ExecIntervalType through the attribute GUID kept in mainPageControl.Tag; a null
        /// raw value is passed to the builder as Int32.MinValue. When the builder reports -1, or
        /// ExecFromCurrentDate is set, the type is replaced from NotCountFreeDays (true gives
        /// CalendarDates, false gives WeekdaysOnly) and written back to the instruction.
        /// ExecFromCurrentDate also disables the box.
        /// </summary>
        private void ldExecTimeType_Setup()
        {
            if (InstructionDataProvider != null)
            {
                Instruction instruction = InstructionDataProvider.DisplayedInstructionObject;
                Guid execIntervalTypeAttrGuid = (Guid)InstructionDataProvider.mainPageControl.Tag;

                bool execFromCurrentDate = Options.GetBool("ExecFromCurrentDate");

                object execIntervalTypeRaw = instructionDataProvider.DisplayedInstructionObject.GetAttrbuteValue(execIntervalTypeAttrGuid, "ExecIntervalType");
                var builder = new ExecIntervalTypeBuilder(execIntervalTypeRaw == null ? Int32.MinValue : (int)Convert.ChangeType(execIntervalTypeRaw,typeof(int)));

                if (((int)builder.ExecIntervalType == -1) || execFromCurrentDate)
                {
                    bool notCountFreeDays = Options.GetBool("NotCountFreeDays");
                    builder.ExecIntervalType =  (notCountFreeDays)
                        ? ExecIntervalType.CalendarDates
                        : ExecIntervalType.WeekdaysOnly;
                    instruction.SetAttributeValue(execIntervalTypeAttrGuid, "ExecIntervalType", builder.ExecIntervalTypeId);
                }

                if (execFromCurrentDate)
                    LdExecTimeType.Enabled = false;
            }

            LdExecTimeType.ResetRightControl();
        }

        /// <summary>
        /// Decides whether the interval box gets the type's default interval, which only happens
        /// when a StartDate is set or ExecFromCurrentDate is on. For example, a new draft with no
        /// ExecInterval, an empty setting, no copy or forward and no ExecutionDate gets the
        /// default.
        /// </summary>
        private void ldExecutionTime_Setup()
        {
            if (InstructionDataProvider != null)
            {
                Instruction instruction = InstructionDataProvider.DisplayedInstructionObject;

                bool execFromCurrentDate = Options.GetBool("ExecFromCurrentDate");

                DefaultValueStruct defValSettings = GetDefaultValueSettings(LdExecDate.Name);

                // A copied instruction is treated the same way as a forwarded one.
                bool forwardMode = instruction.Copied || instruction.IsForward;

                // For a copy or forward whose setting is "undefined", ExecInterval is added with a
                // null value so that no stored interval is shown.
                if (forwardMode && defValSettings.Text == "undefined")
                {
                    instruction.Attributes.Add("ExecInterval", null);
                }

                if (instruction.Attributes.GetDateTime("StartDate") != DateTime.MinValue
                    || execFromCurrentDate)
                {
                    // By default the interval is filled only for a new draft that has no
                    // ExecInterval yet.
                    bool fillDefaultInterval = (instruction.Attributes["ExecInterval"] == null &&
                                                instruction.MessageState == MailState.Proj &&
                                                instruction.State == ObjectState.New);
                    // The "defExecTime" setting forces the default for a copy or forward, and any
                    // other non-empty setting turns it off.
                    if (defValSettings.Text == "defExecTime")
                    {
                        if (forwardMode)
                        {
                            fillDefaultInterval = true;
                        }
                    }

                    if (defValSettings.Text != "defExecTime" && !string.IsNullOrEmpty(defValSettings.Text))
                    {
                        fillDefaultInterval = false;
                    }

                    Guid execIntervalTypeAttrGuid = (Guid)InstructionDataProvider.mainPageControl.Tag;

                    // When an ExecutionDate exists, the interval is recomputed from ExecutionBegin
                    // and ExecutionEnd instead. Success stores ExecInterval and skips the default.
                    // An end before the begin, or fixed dates combined with ExecFromCurrentDate,
                    // also skips the default. A null result from CalcExecInterval leaves the
                    // decision unchanged.
                    if (instruction.Attributes["ExecutionDate"] != null 
                        && defValSettings.Text != "undefined" 
                        && !forwardMode)
                    {
                        object execIntervalTypeRaw = instruction.GetAttrbuteValue(execIntervalTypeAttrGuid, "ExecIntervalType");
                        var builder = new ExecIntervalTypeBuilder(execIntervalTypeRaw == null ? Int32.MinValue : (int)Convert.ChangeType(execIntervalTypeRaw, typeof(int)));
                        if (!builder.FixedDatesSpecified || !execFromCurrentDate)
                        {
                            if (instruction.ExecutionEnd >= instruction.ExecutionBegin)
                            {
                                int? execInterval = instruction.CalcExecInterval(builder.ExecIntervalType == ExecIntervalType.CalendarDates,
                                                                                 false, instruction.ExecutionBegin,
                                                                                 instruction.ExecutionEnd, _calendarHelper);
                                if (execInterval != null)
                                {
                                    instruction.Attributes.Add("ExecInterval",
                                                           execInterval.Value);
                                    fillDefaultInterval = false;
                                }
                            }   
                            else
                            {
                                fillDefaultInterval = false;
                            }
                        } 
                        else
                        {
                            fillDefaultInterval = false;
                        }
                    }

                    if (fillDefaultInterval)
                    {
                        ldExecutionTime_FillDefaultInterval();
                    }
                }
            }

            LdExecutionTime.ResetRightControl();

            // A zero interval is shown as empty text, which matches the mask's refusal of 0.
            if (LdExecutionTime.RightText == "0")
                LdExecutionTime.RightText = String.Empty;
        }

        #endregion

        /// <summary>
        /// Reloads the four boxes, starting with the start date.
        /// </summary>
        public void ResetControls()
        {
            LdStartDate.ResetRightControl();
            LdExecutionTime.ResetRightControl();
            LdExecDate.ResetRightControl();
            LdExecTimeType.ResetRightControl();
        }

        /// <summary>
        /// Passes the refresh on to each of the four boxes.
        /// </summary>
        public void RefreshInputChange()
        {
            LdStartDate.RefreshInputChange();
            LdExecutionTime.RefreshInputChange();
            LdExecDate.RefreshInputChange();
            LdExecTimeType.RefreshInputChange();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Takes the time of day from the existing ExecutionDate, for example 15 Mar 17:30 gives
        /// 17:30. It falls back to the DefaultExecTime option when there is no date or the
        /// instruction is a copy. It also records whether ExecutionDate was null.
        /// </summary>
        private void SetupExecTime()
        {
            if (InstructionDataProvider == null)
            {
                return;
            }

            Instruction instruction = InstructionDataProvider.DisplayedInstructionObject;
            DateTime execDate = instruction.Attributes.GetDateTime("ExecutionDate");

            if (execDate == DateTime.MinValue || instruction.Copied)
            {
                _execDayTime = GetDefaultExecTime();
            }
            else
            {
                _execDayTime = execDate.TimeOfDay;
            }

            _execDateBoxWasEmpty = instruction.Attributes["ExecutionDate"] == null;
        }

        /// <summary>
        /// Reads the DefaultExecTime option and trims it before parsing.
        /// </summary>
        private TimeSpan GetDefaultExecTime()
        {
            string defExecTimeStr = TalbeVia.BusinessObjects.Options.GetValue("DefaultExecTime");
            return ParseDefaultExecTime(defExecTimeStr.Trim());
        }

        /// <summary>
        /// Keeps only the date part, so the result's time is midnight.
        /// </summary>
        private DateTime EraseDayTime(DateTime date)
        {
            return new DateTime(date.Year, date.Month, date.Day);
        }

        /// <summary>
        /// Returns MinValue unless the whole string matches DefExecTimePattern; in that case the
        /// result comes from TimeSpan.TryParse.
        /// </summary>
        private TimeSpan ParseDefaultExecTime(string time)
        {
            TimeSpan result = TimeSpan.MinValue;

            var m = Regex.Match(time, DefExecTimePattern);
            // The pattern is not anchored, so an equal length is what proves the match covers the
            // whole string. For example, "9:30pm" matches only "9:30", whose length 4 differs from
            // 6, so it is rejected; "09:30" gives 9 h 30 min.
            if (m.Success && m.Length == time.Length)
            {
                TimeSpan.TryParse(time, out result);
            }

            return result;
        }

        /// <summary>
        /// Replaces the time of day of a computed date. For example, 20 Mar 00:00 with a stored
        /// 18:00 gives 20 Mar 18:00.
        /// </summary>
        private DateTime ApplyExecDayTime(DateTime time)
        {
            // When no time is stored, the start date's time is copied instead. If the start box is
            // also empty, the date is returned unchanged.
            if (_execDayTime == TimeSpan.MinValue)
            {
                LDDateEdit dateEditor = LdStartDate.CurrentRight as LDDateEdit;
                if (dateEditor != null && dateEditor.DateTime != DateTime.MinValue)
                {
                    time = EraseDayTime(time);
                    time = time.Add(dateEditor.DateTime.TimeOfDay);
                    return time;
                }
                return time;
            }

            time = EraseDayTime(time);
            time = time.Add(_execDayTime);
            return time;
        }

        /// <summary>
        /// Возвращает настройки по умолчанию.
        /// </summary>
        /// <param name="element">Название редактора.</param>
        private DefaultValueStruct GetDefaultValueSettings(string element)
        {
            if (InstructionDataProvider == null)
            {
                return new DefaultValueStruct(Guid.Empty, String.Empty);
            }

            Instruction instruction = InstructionDataProvider.DisplayedInstructionObject;

            string nodeName = "";
            if (instruction.IsNotification)
            {
                if (instruction.Copied)
                {
                    nodeName = "newNotificationCopy";
                }
                else
                {
                    nodeName = instruction.IsForward ? "newNotificationForward" : "newNotification";
                }
            }
            else
            {
                if (instruction.Copied)
                {
                    nodeName = "newInstructionCopy";
                }
                else
                {
                    nodeName = instruction.IsForward ? "newInstructionForward" : "newInstruction";
                }  
            }

            // Takes the first settings entry for this instruction type and editor name.
            return InstructionDataProvider.SettingsProvider.GetInstructionSettingsValues(nodeName,
                                                                                        instruction.InstructionTypeID.ToString(), element, true).First();
        }

        /// <summary>
        /// Returns true at once when validation is switched off. Otherwise it stops at the first
        /// child that fails, selects the text of a failing input box and reports false.
        /// </summary>
        public override bool ValidateData()
        {
            if (!NeedValidate)
                return true;
            IList<LDUserControl> ldControls = LDUserControls;
            foreach (var ldCtrl in ldControls)
            {
                if (!ldCtrl.ValidateData())
                {
                    if (ldCtrl is LDAdvancedInputBox)
                    {
                        ((LDAdvancedInputBox)ldCtrl).RightCtlSelectText();
                    }
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when no child reports unvalidated data, which includes the case of no children at
        /// all.
        /// </summary>
        public override bool DataValidated
        {
            get
            {
                var res = LDUserControls.Where(x => !x.DataValidated);
                return res.Count() == 0;
            }
        }

        #endregion

        /// <summary>
        /// After each box restores its localization, the type box drops its left spacing and is
        /// sized to the width left over after the interval box.
        /// </summary>
        public override void RestoreLocalizationControl()
        {
            LdExecutionTime.RestoreLocalizationControl();
            LdExecDate.RestoreLocalizationControl();
            LdStartDate.RestoreLocalizationControl();
            LdExecTimeType.RestoreLocalizationControl();
            LdExecTimeType.SpaceToLeftBound = 0;
            LdExecTimeType.Size = new System.Drawing.Size(Width - LdExecutionTime.Width, Height);
            LdExecTimeType.SetSize(true);
        }

        #region Event handlers

        /// <summary>
        /// Recomputes the end date from start date plus interval whenever the interval type
        /// changes. It does nothing when either box is empty or the interval is not positive; the
        /// mask only lets digits through to Convert.ToInt32.
        /// </summary>
        private void LdExecTimeTypeOnLdTextChanged(object sender, EventArgs eventArgs)
        {
            LdExecTimeType.BaseEnabled();
            // 1. Пересчитать и обновить срок исполнения, если изменили тип периода исполнения
            if (String.IsNullOrEmpty(LdExecutionTime.RightText) || String.IsNullOrEmpty(LdStartDate.RightText))
                return;
            int execTimeInterval = Convert.ToInt32(LdExecutionTime.RightText);
            if (execTimeInterval <= 0)
                return;

            Instruction instr = InstructionDataProvider.DisplayedInstructionObject;

            if (instr == null)
            {
                return;
            }

            DateTime startDate = (DateTime)LdStartDate.RightValue;
            // Reads the type from the combo's SelectedValue, because RightValue may not yet
            // reflect the new choice when this handler runs.
            bool isCalendarDays = (ExecIntervalType) (LdExecTimeType.CurrentRight as TalbeVia.VisualControls.InstructionSimpleControls.LDComboBoxEdit).SelectedValue == ExecIntervalType.CalendarDates;
            DateTime newExecDate = instr.CalcExecDate(isCalendarDays, false, startDate, execTimeInterval, _calendarHelper).Value;

            // The stored time of day is applied before the date is written back, with
            // NoTextChanged raised only during the reset.
            newExecDate = ApplyExecDayTime(newExecDate);
            LdExecDate.RightValue = newExecDate;
            LdExecDate.NoTextChanged = true;
            LdExecDate.ResetRightControl();
            LdExecDate.NoTextChanged = false;
        }

        /// <summary>
        /// Keeps the interval in step when the end date is edited. Clearing the end date marks the
        /// box empty and clears the interval.
        /// </summary>
        private void LdExecDateOnLdTextChanged(object sender, EventArgs eventArgs)
        {
            LdExecDate.BaseEnabled();
            // Обновить длительность исполнения по дате окончания
            Instruction instr = InstructionDataProvider.DisplayedInstructionObject;

            if (instr == null)
            {
                return;
            }

            bool isCalendarDays = LdExecTimeType.RightValue.Equals(ExecIntervalType.CalendarDates);

            LDDateEdit execDateEditor = LdExecDate.CurrentRight as LDDateEdit;
            if (execDateEditor != null && execDateEditor.DateTime != DateTime.MinValue)
            {
                // When the box was empty, the stored time is kept, or the default time is used if
                // none is stored. Otherwise the time the user entered becomes the new stored time.
                _execDayTime = _execDateBoxWasEmpty && _execDayTime == TimeSpan.MinValue ? GetDefaultExecTime() :
                    _execDateBoxWasEmpty ? _execDayTime : execDateEditor.DateTime.TimeOfDay;

                // A freshly picked date gets the stored time. For example, picking 20 Mar with
                // 18:00 stored becomes 20 Mar 18:00, and the change is validated and flagged as
                // data changed.
                if (_execDateBoxWasEmpty)
                {
                    DateTime actual = ApplyExecDayTime(execDateEditor.DateTime);
                    LdExecDate.RightValue = actual;
                    LdExecDate.NoTextChanged = true;
                    LdExecDate.ResetRightControl();
                    LdExecDate.NoTextChanged = false;
                    execDateEditor.DoValidate();
                    instructionDataProvider.SetDataChanged();
                }

                _execDateBoxWasEmpty = false;

                LDDateEdit startDateEditor = LdStartDate.CurrentRight as LDDateEdit;
                if (startDateEditor != null && startDateEditor.DateTime != DateTime.MinValue)
                {
                    // Необходимо обновить длительность исполнения, дата окончания отредактирована
                    if (execDateEditor.DateTime > startDateEditor.DateTime)
                    {
                        bool execFromCurrentDate = Options.GetBool("ExecFromCurrentDate");
                        if (LdExecutionTime.RightText.Length > 0 || !execFromCurrentDate)
                        {
                            int? execInterval = instr.CalcExecInterval(isCalendarDays, false, startDateEditor.DateTime,
                                execDateEditor.DateTime, _calendarHelper);
                            if (execInterval != null && execInterval.Value != 0)
                            {
                                LdExecutionTime.RightValue = execInterval.Value;
                            }
                            else
                            {
                                LdExecutionTime.RightValue = null;
                            }
                        }
                    }
                    else
                    {
                        // An end date on or before the start clears the interval and snaps the end
                        // date back to the start date with the stored time.
                        LdExecutionTime.RightValue = null;
                        LdExecDate.RightValue = ApplyExecDayTime(startDateEditor.DateTime);
                        LdExecDate.NoTextChanged = true;
                        LdExecDate.ResetRightControl();
                        LdExecDate.NoTextChanged = false;
                    }
                    // Reloads the interval box from its new value, with NoTextChanged raised only
                    // during the reset.
                    LdExecutionTime.NoTextChanged = true;
                    LdExecutionTime.ResetRightControl();
                    LdExecutionTime.NoTextChanged = false;
                }
            }
            else
            {
                _execDateBoxWasEmpty = true;
                LdExecutionTime.RightValue = null;
                LdExecutionTime.ResetRightControl();
            }
        }

        /// <summary>
        /// Recomputes the end date from the typed interval. Unparsable text becomes 0, which leaves
        /// the end date alone, and nothing happens unless the editor validates.
        /// </summary>
        private void LdExecutionTimeOnLdTextChanged(object sender, EventArgs eventArgs)
        {
            LdExecutionTime.BaseEnabled();
            // Обновить дату окончания можно по длительности исполнения
            IInstructionFormDataProvider dataProvider = InstructionDataProvider;
            if (dataProvider == null)
            {
                return;
            }
            Instruction instr = dataProvider.DisplayedInstructionObject;

            int execTimeInterval = 0;
            Int32.TryParse(LdExecutionTime.RightText, out execTimeInterval);
            bool isCalendarDays = LdExecTimeType.RightValue.Equals(ExecIntervalType.CalendarDates);

            if (((TextEdit)LdExecutionTime.CurrentRight).DoValidate())
            {
                LDDateEdit startDateEditor = LdStartDate.CurrentRight as LDDateEdit;
                if (startDateEditor != null && startDateEditor.DateTime != DateTime.MinValue && execTimeInterval > 0)
                {
                    // Requires the interval to be fewer than the whole days from the start date to
                    // DateTime.MaxValue before CalcExecDate is called.
                    if (execTimeInterval < DateTime.MaxValue.Subtract(startDateEditor.DateTime).Days)
                    {
                        DateTime? execDate = instr.CalcExecDate(isCalendarDays, false, startDateEditor.DateTime,
                            execTimeInterval, _calendarHelper);

                        if (execDate.HasValue)
                        {
                            execDate = ApplyExecDayTime(execDate.Value);
                            _execDateBoxWasEmpty = false;
                        }

                        // Flags data as changed when the end date goes from empty to set; the date
                        // is written even when CalcExecDate returned null.
                        if (LdExecDate.RightValue == null)
                            instructionDataProvider.SetDataChanged();
                        
                        LdExecDate.RightValue = execDate;
                        LdExecDate.NoTextChanged = true;
                        LdExecDate.ResetRightControl();
                        LdExecDate.NoTextChanged = false;
                    }
                }
            }
        }

        /// <summary>
        /// Moves the end date when the start date changes, and returns early while the interval
        /// type is unset.
        /// </summary>
        private void LdStartDateOnLdTextChanged(object sender, EventArgs eventArgs)
        {
            LdStartDate.BaseEnabled();
            // Обновить дату окончания по дате начала
            IInstructionFormDataProvider dataProvider = InstructionDataProvider;
            if (dataProvider == null)
            {
                return;
            }
            if (LdExecTimeType.RightValue == null)
                return;

            Instruction instr = dataProvider.DisplayedInstructionObject;

            int execTimeInterval = 0;
            Int32.TryParse(LdExecutionTime.RightText, out execTimeInterval);
            bool isCalendarDays = LdExecTimeType.RightValue.Equals(ExecIntervalType.CalendarDates);

            LDDateEdit startDateEditor = LdStartDate.CurrentRight as LDDateEdit;
            if (startDateEditor != null && startDateEditor.DateTime != DateTime.MinValue)
            {
                DateTime? execDate = null;

                // With a positive interval, the end date is start plus interval with the stored
                // time applied.
                if (execTimeInterval > 0)
                {
                    execDate = instr.CalcExecDate(isCalendarDays, false, startDateEditor.DateTime, execTimeInterval,
                        _calendarHelper);

                    if (execDate.HasValue)
                    {
                        execDate = ApplyExecDayTime(execDate.Value);
                        _execDateBoxWasEmpty = false;
                    }
                }
                else
                {
                    // Without an interval, the end date moves only when it is earlier than the new
                    // start, and then it takes the start date and time unchanged. Otherwise
                    // execDate stays null and the end box is not touched.
                    LDDateEdit execDateEditor = LdExecDate.CurrentRight as LDDateEdit;
                    if (execDateEditor != null && execDateEditor.DateTime != DateTime.MinValue)
                    {
                        if (startDateEditor.DateTime > execDateEditor.DateTime)
                        {
                            execDate = startDateEditor.DateTime;
                        }
                    }
                }

                if (execDate.HasValue)
                {
                    LdExecDate.RightValue = execDate;
                    LdExecDate.NoTextChanged = true;
                    LdExecDate.ResetRightControl();
                    LdExecDate.NoTextChanged = false;
                }

                // Any set start date marks the data as changed, even when the end date was left
                // alone.
                instructionDataProvider.SetDataChanged();
            }
        }

        /// <summary>
        /// Empty text passes. Text that is not an integer, or falls outside 1 to 9999, gets an
        /// error text, cancels the edit and marks the data obsolete.
        /// </summary>
        private void LdExecutionTimeOnLdValidating(object sender, CancelEventArgs args)
        {
            int execTimeValue = 0;
            if (!String.IsNullOrEmpty(LdExecutionTime.RightText))
            {
                if (!int.TryParse(LdExecutionTime.RightText, out execTimeValue))
                {
                    (LdExecutionTime.CurrentRight as TextEdit).ErrorText = "Ожидается положительное целое число";
                    args.Cancel = true;
                    InstructionDataProvider.SetDataObsolete();
                    return;
                }
                if (execTimeValue < 1 || execTimeValue > 9999)
                {
                    (LdExecutionTime.CurrentRight as TextEdit).ErrorText =
                        "Ожидается целое число в диапазоне от 1 до 9999";
                    InstructionDataProvider.SetDataObsolete();
                    args.Cancel = true;
                    return;
                }
            }

            LDDateEdit startDateEditor = LdStartDate.CurrentRight as LDDateEdit;
            if (startDateEditor != null && execTimeValue > 0)
            {
                // Also rejects intervals that would pass DateTime.MaxValue. For example, a start
                // of 1 Jan 9999 leaves 364 whole days, so an interval of 400 is refused.
                if (execTimeValue > DateTime.MaxValue.Subtract(startDateEditor.DateTime).Days)
                {
                    (LdExecutionTime.CurrentRight as TextEdit).ErrorText = "Дата больше " +
                                                                           (DateTime.MaxValue.ToShortDateString());
                    InstructionDataProvider.SetDataObsolete();
                    args.Cancel = true;
                    return;
                }
            }

            args.Cancel = false;
        }

        #endregion
    }
}
