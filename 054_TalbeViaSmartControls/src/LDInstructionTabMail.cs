/*
 * Drives one tab of an instruction card that edits a message-style instruction: subject, linked
 * task, receivers, initiator, report receiver, execution auditor, control priority, execution
 * dates and basis documents. The constructor builds the layout and, when given an instruction,
 * runs the auditor toggle once. Initialize then attaches vocabulary auto-search engines to the
 * user and task fields, plus a receivers-limit indicator that follows the receivers manager's
 * Updated event; Dispose undoes both through ReleaseAll. LoadData refills every field from the
 * displayed instruction, rebuilds the priority combo and attaches spell checking. When the tab
 * edits default values instead, DisableEventSetMenu turns the fields into read-only boxes whose
 * context menus write a choice key into the box's Tag and its text into RightText, and the
 * SizeChanged handler and DisplayPanel keep the labels and columns aligned.
 */
namespace TalbeVia.SmartControls
{
	using System;
	using System.Collections.Generic;
    using System.Data;
	using System.Drawing;
    using System.Linq;
    using System.Reflection;
	using System.Windows.Forms;
    using DevExpress.Utils;
    using DevExpress.XtraEditors;
    using DevExpress.XtraEditors.Repository;
    using DevExpress.XtraSpellChecker;

    using log4net;

    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.AutoSearch;
	using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
    using TalbeVia.BusinessObjects.RuleEngine.Values;
    using TalbeVia.BusinessObjects.Utils;
    using TalbeVia.Client.Core.Utils;
    using TalbeVia.CommonConstants;
	using static TalbeVia.CommonConstants.InstructionConstants;
    using TalbeVia.CommonTypes.Utils;
    using TalbeVia.CommonTypes.Utils.InstructionCard;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using TalbeVia.GuiBase;
    using TalbeVia.SmartControls.AutoSearch;
    using TalbeVia.SmartControls.InstructionSmartControls;
	using TalbeVia.SmartControls.InstructionSmartControls.InstructionSettings;
    using TalbeVia.SmartControls.Interfaces;
    using TalbeVia.VisualControls.InstructionSimpleControls;
    using TalbeVia.VisualControls;

    /// <summary>
	/// Summary description for LDInstructionTabMail.
	/// </summary>
	public class LDInstructionTabMail : LDInstructionTabBase
	{
        /// <summary>
        /// Read whenever a menu is built and whenever the system-settings item is clicked, so a
        /// menu built before this changes keeps the item set of the old mode.
        /// </summary>
        public InstructionSettingsProvider.DefModes CurrentDefMode;

        /// <summary>
        /// Accepts every id from every vocabulary, so task auto-search is not narrowed;
        /// ReleaseCache has nothing to release because no cache is kept.
        /// </summary>
        public class TaskFilter : IAutoSearchFilter
        {
            public BusinessObjects.Interfaces.FilterResult Validate(string vocabularyListName, long id)
            {
                return BusinessObjects.Interfaces.FilterResult.Accept;
            }

            public void ReleaseCache()
            {
            }
        }

        /// <summary>
        /// Priority codes behind the control-type combo and the INSTRUCTIONPRIORITY attribute. They
        /// pass through GuidHelper.GetGuid wherever a Guid value is needed. ResetControls treats
        /// any stored value other than PriorityNormal as under control.
        /// </summary>
        private const int PriorityNormal = 2;
        private const int PriorityUnderControl = 4;

        private CalendarHelper calendarHelper;
        /// <summary>
        /// Engines are created only when InitAutoSearchAndRecognition gets past its design-mode and
        /// AutoSearchEngine.Enabled check; otherwise they stay null, which ReleaseAll tests for.
        /// </summary>
        private AutoSearchEngine _ldTaskEngine;
        private AutoSearchEngine _lblReceiverEngine;
        private AutoSearchEngine _lblInitiatorEngine;
        private AutoSearchEngine _lblReportReceiverEngine;
        private AutoSearchEngine _lblExecAuditorEngine;
        /// <summary>
        /// One adapter and one popup container per auto-search field; each adapter is pointed at
        /// its field's right-hand editor before the engine is built.
        /// </summary>
        private readonly TextEditSearchAdapter _ldTaskSearchAdapter = new TextEditSearchAdapter();
        private readonly TextEditSearchAdapter _lblReceiverSearchAdapter = new TextEditSearchAdapter();
        private readonly TextEditSearchAdapter _lblInitiatorSearchAdapter = new TextEditSearchAdapter();
        private readonly TextEditSearchAdapter _lblReportReceiverSearchAdapter = new TextEditSearchAdapter();
        private readonly TextEditSearchAdapter _lblExecAuditorSearchAdapter = new TextEditSearchAdapter();
        
        private readonly IPopupContainer _ldTaskPopupContainer = new PopupContainer();
        private readonly IPopupContainer _lblReceiverPopupContainer = new PopupContainer();
        private readonly IPopupContainer _lblInitiatorPopupContainer = new PopupContainer();
        private readonly IPopupContainer _lblReportReceiverPopupContainer = new PopupContainer();
        private readonly IPopupContainer _lblExecAuditorPopupContainer = new PopupContainer();

        /// <summary>
        /// In design-time usage mode this stays null, so the designer never touches
        /// VocabulariesLists.Instance. At run time one instance is shared by the initiator, report
        /// receiver and exec auditor fields and by their engines.
        /// </summary>
        private readonly BasicUserAutoSearchFilter _basicUserAutoSearchFilter =
            System.ComponentModel.LicenseManager.UsageMode == System.ComponentModel.LicenseUsageMode.Designtime
                ? null
                : new BasicUserAutoSearchFilter(VocabulariesLists.Instance);

        /// <summary>
        /// Created only by InitializeReceiversIndicator; it remains null when there is no data
        /// provider or receivers manager. The SizeChanged handler reads its width when the in-work
        /// box is visible.
        /// </summary>
        private ReceiversLimitIndicator _receiversLimitIndicator;

        /// <summary>
        /// Lets the first ldExecutionDateEdit_Fill call set initial values, while every later call
        /// only resets the controls.
        /// </summary>
        private bool _executionDateValuesInitialized;

        private static ILog _log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region user menu
        /// <summary>
        /// Keyed by control object and holding the latest user menu built for each control; the
        /// text-click handlers look menus up here to show them.
        /// </summary>
        private Dictionary<Object, ContextMenu> _userMenuCollection = new Dictionary<object, ContextMenu>();
        #endregion

        #region Controls
        private System.ComponentModel.IContainer components;
        public LDAdvancedInputBox lblSubject;
        public LDAdvancedInputBox lblInfo;
        public LDAdvancedInputBox lblInitiator;
        public LDAdvancedInputBox lblReportReceiver;
        public LDAdvancedInputBox lblExecAuditor;
        public LDAdvancedInputBox lblControlType;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl3;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl4;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl8;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl7;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl6;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl9;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl10;
        public LDAdvancedInputBox lblReceiver;
        public LDAdvancedInputBox btnInWork;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl11;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl12;
        public LDDocumentGroup DocumentBasisPageGroup;
        public TalbeVia.SmartControls.InstructionSmartControls.LDExecutionDateEdit ldExecutionDateEdit1;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl13;
        public LDAdvancedInputBox lblCreateDateTime;
        public TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl ldPanelControl5;
        public LDAdvancedInputBox lblSender;
        public LDAdvancedInputBox ldTask;
        #endregion

        #region Constructors
        /// <summary>
        /// Parameterless form used by the designer; no instruction is attached and the auditor
        /// toggle is not run.
        /// </summary>
        public LDInstructionTabMail()
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		public LDInstructionTabMail(Instruction instruction) : base(instruction)
		{
			//This call is required by the Windows.Forms Designer.
			InitializeComponent();
            // Outside default-values mode, a null sender makes the handler flip lblControlType and
            // the auditor field's enabled state, then return before it writes INSTRUCTIONPRIORITY
            // or marks data changed.
            if (instruction != null)
            {
                lblExecAuditor_LD_LeftImageClick(null, null);
            }
        }
        #endregion

        /// <summary>
        /// Auto-search runs first because it also sets the receivers filter; the indicator then
        /// subscribes to the same receivers manager.
        /// </summary>
        public override void Initialize()
        {
            InitAutoSearchAndRecognition();
            InitializeReceiversIndicator();
        }

        private void InitializeReceiversIndicator()
        {
            // Without a provider or receivers manager the indicator is never created and no
            // Updated handler is attached.
            if (InstructionDataProvider == null || displayedInstructionObject.ReceiversManager == null)
                return;

            var rm = displayedInstructionObject.ReceiversManager;
            // This subscription is removed in ReleaseAll, so the manager does not keep calling
            // into a disposed tab.
            rm.Updated += OnReceiversListUpdated;

            // The indicator sits at the right edge of the receiver row panel, 20 px wide and as
            // tall as lblReceiver. It takes no tab stop.
            _receiversLimitIndicator = new ReceiversLimitIndicator();
            ldPanelControl10.Controls.Add(_receiversLimitIndicator);
            _receiversLimitIndicator.Dock = DockStyle.Right;
            _receiversLimitIndicator.Name = "receiversLimitIndicator";
            _receiversLimitIndicator.TabStop = false;
            _receiversLimitIndicator.Size = new Size(20, lblReceiver.Size.Height);
            _receiversLimitIndicator.SetImagePosition(0, 6);

            SetupReceiversIndicator();
        }

        /// <summary>
        /// Called once at start-up and again on every Updated event, so the icon always reflects
        /// the manager's current LimitType.
        /// </summary>
        private void SetupReceiversIndicator()
        {
            var rm = displayedInstructionObject.ReceiversManager;
            // Partial separation shows the partly-denied indicator, full separation the all-denied
            // one, and no limit leaves it without an image.
            var indicatorState = (rm.LimitType == ReceiversLimitType.PartlyLimited)
                ? ReceiversLimitIndicator.IndicatorState.DeniedPartly
                : (rm.LimitType == ReceiversLimitType.FullLimited)
                    ? ReceiversLimitIndicator.IndicatorState.AllDenied
                    : ReceiversLimitIndicator.IndicatorState.Undefined;
            _receiversLimitIndicator.SetState(indicatorState);
        }

        /// <summary>
        /// Entity names and filters are set on the controls unconditionally, while the engines that
        /// use them are built only at run time with auto-search enabled. Add and AddRange append to
        /// the lists the designer loaded from resources.
        /// </summary>
        private void InitAutoSearchAndRecognition()
            {
            //recieverscontrol is set in base
            lblReceiver.AutoSearchEntityNames.AddRange(displayedInstructionObject.ReceiverVocabulariesNames());
            // The receivers manager itself serves as the filter for receiver lookups, but only
            // when a data provider exists.
            lblReceiver.AutoSearchFilter = InstructionDataProvider == null
                ? null
                : displayedInstructionObject.ReceiversManager;

            lblInitiator.AutoSearchEntityNames.Add("USER");
            lblInitiator.AutoSearchFilter = _basicUserAutoSearchFilter;

            // ldTask gets a fresh list, replacing the one loaded from resources, and shares one
            // TaskFilter instance with its engine.
            ldTask.AutoSearchEntityNames = new List<string>() { "TASK" };
            var taskFilter = new TaskFilter();
            ldTask.AutoSearchFilter = taskFilter;

            lblReportReceiver.AutoSearchEntityNames.Add("USER");
            lblReportReceiver.AutoSearchFilter = _basicUserAutoSearchFilter;
            
            lblExecAuditor.AutoSearchEntityNames.Add("USER");
            lblExecAuditor.AutoSearchFilter = _basicUserAutoSearchFilter;

            // Leaving here keeps every engine null; the controls keep their entity names and
            // filters but have no engine.
            if (WinFormsUtils.DesignModeRight || !AutoSearchEngine.Enabled)
                return;

            // Each adapter watches the field's current right-hand editor, so the engine reads and
            // writes that editor's text.
            _ldTaskSearchAdapter.SearchingControl = ldTask.CurrentRight;
            _ldTaskSearchAdapter.UseAutoSearchAttributes = lblReceiver.UseAutoSearchAttributes;
            _ldTaskEngine = new VocabularyAutoSearch(ldTask.AutoSearchEntityNames, _ldTaskSearchAdapter, _ldTaskPopupContainer, taskFilter);
            ldTask.AutoSearchEngine = _ldTaskEngine;

            _lblReceiverSearchAdapter.SearchingControl = lblReceiver.CurrentRight;
            _lblReceiverSearchAdapter.UseAutoSearchAttributes = lblReceiver.UseAutoSearchAttributes;
            // Searches the receiver vocabularies taken from the instruction, filtered by the
            // receivers manager when a provider exists.
            _lblReceiverEngine = new VocabularyAutoSearch(lblReceiver.AutoSearchEntityNames, _lblReceiverSearchAdapter, _lblReceiverPopupContainer, InstructionDataProvider == null ? null : displayedInstructionObject.ReceiversManager);
            lblReceiver.AutoSearchEngine = _lblReceiverEngine;

            _lblInitiatorSearchAdapter.SearchingControl = lblInitiator.CurrentRight;
            _lblInitiatorSearchAdapter.UseAutoSearchAttributes = lblInitiator.UseAutoSearchAttributes;
            // The three user fields each get their own engine over the USER vocabulary, all with
            // the same shared filter.
            _lblInitiatorEngine = new VocabularyAutoSearch(new[] { "USER" }, _lblInitiatorSearchAdapter, _lblInitiatorPopupContainer, _basicUserAutoSearchFilter);
            lblInitiator.AutoSearchEngine = _lblInitiatorEngine;

            _lblReportReceiverSearchAdapter.SearchingControl = lblReportReceiver.CurrentRight;
            _lblReportReceiverSearchAdapter.UseAutoSearchAttributes = lblReportReceiver.UseAutoSearchAttributes;
            _lblReportReceiverEngine = new VocabularyAutoSearch(new[] { "USER" }, _lblReportReceiverSearchAdapter, _lblReportReceiverPopupContainer, _basicUserAutoSearchFilter);
            lblReportReceiver.AutoSearchEngine = _lblReportReceiverEngine;
            
            _lblExecAuditorSearchAdapter.SearchingControl = lblExecAuditor.CurrentRight;
            _lblExecAuditorSearchAdapter.UseAutoSearchAttributes = lblExecAuditor.UseAutoSearchAttributes;
            _lblExecAuditorEngine = new VocabularyAutoSearch(new[] { "USER" }, _lblExecAuditorSearchAdapter, _lblExecAuditorPopupContainer, _basicUserAutoSearchFilter);
            lblExecAuditor.AutoSearchEngine = _lblExecAuditorEngine;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        
		protected override void Dispose( bool disposing )
        {
            // Designer components go first, then the engines and receivers subscription, then the
            // spell checkers created in LoadData, and the base class last.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                ReleaseAll();
            }
            if (disposing && spellCheckers != null)
            {
                foreach (var checker in spellCheckers)
                    checker.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Undoes Initialize. It detaches the Updated handler if a receivers manager is still
        /// present and disposes the receiver, initiator, report receiver and exec auditor engines
        /// that were created.
        /// </summary>
        private void ReleaseAll()
        {
            if (displayedInstructionObject != null)
            {
                var rm = displayedInstructionObject.ReceiversManager;
                if (rm != null)
                    rm.Updated -= OnReceiversListUpdated;
            }

            if (_lblExecAuditorEngine != null)
            {
                _lblExecAuditorEngine.Dispose();
            }

            if (_lblInitiatorEngine != null)
            {
                _lblInitiatorEngine.Dispose();
            }

            if (_lblReceiverEngine != null)
            {
                _lblReceiverEngine.Dispose();
            }

            if (_lblReportReceiverEngine != null)
            {
                _lblReportReceiverEngine.Dispose();
            }
        }

        /// <summary>
        /// Must run after the base load so the instruction data is current before the fields reset
        /// from it.
        /// </summary>
        public override void LoadData()
        {
            base.LoadData();
            ResetControls();
            // The popup source is rebuilt before the combo resets, so the reset can map the stored
            // value onto the new entries.
            lblControlType_Fill();
            lblControlType.ResetRightControl();
            // A "-" left in the text after the reset is the raw no-control marker, so it is
            // replaced with the same display text that lblControlType_Fill gives "-" rows.
            if (lblControlType.RightText == "-")
            {
                lblControlType.RightText = "нет";
            }
            // AllowFocused is turned off on the combo so it cannot take keyboard focus.
            ComboBoxEdit controlTypeCombo = lblControlType.CurrentRight as ComboBoxEdit;
            if (controlTypeCombo != null)
            {
                controlTypeCombo.Properties.AllowFocused = false;
            }
            // Date fields are set up on the first load and only reset on later loads.
            ldExecutionDateEdit_Fill();
            DocumentBasisPageGroup.DocumentSelect.ResetRightControl();
            InstructionDataProvider.SetDocumentPageGroupHeader();
            DocumentBasisPageGroup.OnDocumentChanged(false);
            InstructionDataProvider.LoadCaption();
            // The take-in-work image on the receiver row is shown only when the instruction allows
            // taking it into work; its tooltips come from form resources.
            lblReceiver.LeftImageControl.control.Visible = displayedInstructionObject.IsTakeInWorkEnabled;
            lblReceiver.ToolTipLeftImageControl = ResourceLoader.GetFormString("takeInWorkToolTip");
            lblReceiver.ToolTipTitleLeftImageControl = ResourceLoader.GetFormString("takeInWorkToolTipTitle");
            // Spell checking covers the right editors of ldMemoEdit2 and lblSubject; the returned
            // checkers are stored so Dispose can dispose them.
            SpellCheckerHelper.Instance.RegisterType(typeof(LDMemoEdit), SpellCheckerHelper.SpellCheckerControlType.MemoEdit);
            SpellCheckerHelper.Instance.RegisterType(typeof(LDTextEdit), SpellCheckerHelper.SpellCheckerControlType.TextEdit);
            spellCheckers = SpellCheckerHelper.Instance.InitSpellCheckingForControls(new List<Control> { ldMemoEdit2.CurrentRight, lblSubject.CurrentRight });
        }

        /// <summary>
        /// The flag ensures SetupInitialValues runs once per tab; every later call resets the date
        /// controls instead.
        /// </summary>
        private void ldExecutionDateEdit_Fill()
        {
            if (!_executionDateValuesInitialized)
            {
                ldExecutionDateEdit1.SetupInitialValues();
                _executionDateValuesInitialized = true;
            }
            else
            {
                ldExecutionDateEdit1.ResetControls();
            }
        }

        /// <summary>
        /// Builds the combo entries from the INSTRUCTIONPRIORITY vocabulary's Control column. "-"
        /// maps to the no-control text with GetGuid(2), and "+" maps to the under-control text with
        /// GetGuid(4). Any other value gives empty text with Guid.Empty. The first row for each
        /// text wins, so rows "-", "+", "-", null yield three entries: no-control, under-control
        /// and an empty entry.
        /// </summary>
        private void lblControlType_Fill()
        {
            DataTable priorities = VocabulariesLists.Instance["INSTRUCTIONPRIORITY"]._GetContent();
            LDComboBoxEdit.PopupSource popupSource = new LDComboBoxEdit.PopupSource();
            foreach (DataRow row in priorities.Rows)
            {
                // A DBNull or non-string cell becomes an empty string and falls into the
                // empty-text entry.
                string control = row["Control"] as string ?? string.Empty;
                string text = string.Empty;
                Guid value = Guid.Empty;
                switch (control)
                {
                    case "-":
                        text = "нет";
                        value = GuidHelper.GetGuid(PriorityNormal);
                        break;
                    case "+":
                        text = "на контроле";
                        value = GuidHelper.GetGuid(PriorityUnderControl);
                        break;
                }
                // Duplicate display texts are skipped because the popup source is keyed by text.
                if (!popupSource.ContainsKey(text))
                {
                    popupSource.Add(text, value);
                }
            }
            // Replaces any earlier popup source, so repeated loads do not accumulate entries.
            lblControlType.ldComboBoxEdit1.popupSource = popupSource;
        }

        /// <summary>
        /// Raised by the receivers manager whenever its list changes; it refreshes the limit icon.
        /// </summary>
        private void OnReceiversListUpdated(object sender, EventArgs e)
        {
            SetupReceiversIndicator();
        }

        #region Designer generated code
/// <summary>
/// Required method for Designer support - do not modify
/// the contents of this method with the code editor.
/// </summary>
private void InitializeComponent()
{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LDInstructionTabMail));
            this.DocumentBasisPageGroup = new LDDocumentGroup();
            this.lblSubject = new LDAdvancedInputBox();
            this.lblInfo = new LDAdvancedInputBox();
            this.ldPanelControl11 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.ldPanelControl12 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.ldPanelControl3 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.ldPanelControl4 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.ldPanelControl8 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.lblExecAuditor = new LDAdvancedInputBox();
            this.lblControlType = new LDAdvancedInputBox();
            this.ldPanelControl7 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.lblReportReceiver = new LDAdvancedInputBox();
            this.ldPanelControl6 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.lblInitiator = new LDAdvancedInputBox();
            this.ldExecutionDateEdit1 = new TalbeVia.SmartControls.InstructionSmartControls.LDExecutionDateEdit();
            this.ldPanelControl9 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.ldPanelControl10 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.lblReceiver = new LDAdvancedInputBox();
            this.btnInWork = new LDAdvancedInputBox();
            this.ldPanelControl13 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.ldPanelControl5 = new TalbeVia.VisualControls.InstructionNavigateLayOutControls.LDPanelControl();
            this.lblSender = new LDAdvancedInputBox();
            this.lblCreateDateTime = new LDAdvancedInputBox();
            this.ldTask = new LDAdvancedInputBox();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            this.ldPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).BeginInit();
            this.ldPanelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).BeginInit();
            this.ReportPageGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).BeginInit();
            this.btnComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl11)).BeginInit();
            this.ldPanelControl11.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl12)).BeginInit();
            this.ldPanelControl12.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).BeginInit();
            this.ldPanelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).BeginInit();
            this.ldPanelControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl8)).BeginInit();
            this.ldPanelControl8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl7)).BeginInit();
            this.ldPanelControl7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl6)).BeginInit();
            this.ldPanelControl6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl9)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl10)).BeginInit();
            this.ldPanelControl10.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl13)).BeginInit();
            this.ldPanelControl13.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl5)).BeginInit();
            this.ldPanelControl5.SuspendLayout();
            this.ldExecutionDateEdit1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ldTask
            // 
            this.ldTask.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.ldTask.Appearance.Options.UseBackColor = true;
            this.ldTask.AutoSearchEnabled = false;
            this.ldTask.AutoSearchEngine = null;
            this.ldTask.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("ldTask.AutoSearchEntityNames")));
            this.ldTask.AutoSearchFilter = null;
            this.ldTask.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionTaskIDAttr;
            this.ldTask.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.ldTask.CurrentRightReadOnly = false;
            this.ldTask.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionTaskAttr;
            this.ldTask.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldTask.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.ldTask.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.ldTask.HyperLinkFunctionEnabled = true;
            this.ldTask.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.ldTask.LocalizationName = "ldTask";
            this.ldTask.Location = new System.Drawing.Point(0, 26);
            this.ldTask.MaxLength = 0;
            this.ldTask.MinimumSize = new System.Drawing.Size(0, 26);
            this.ldTask.Name = "ldTask";
            this.ldTask.NeedValidate = true;
            this.ldTask.NoTextChanged = false;
            this.ldTask.ResourceName = "ldTask";
            this.ldTask.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.HyperLinkEdit;
            this.ldTask.RightText = "";
            this.ldTask.RightValue = null;
            this.ldTask.Size = new System.Drawing.Size(611, 26);
            this.ldTask.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.ldTask.SpaceToLeftBound = 125;
            this.ldTask.SpaceToRightBound = 0;
            this.ldTask.TabIndex = 2;
            this.ldTask.ToolTip = "";
            this.ldTask.ToolTipLeftImageControl = "TaskToolTipLeftImage";
            this.ldTask.ToolTipRight = "";
            this.ldTask.ToolTipTitleLeftImageControl = "";
            this.ldTask.UseAutoSearchAttributes = true;
            this.ldTask.LD_LeftClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.ldTask.LD_ButtonClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.ldTask.LD_Click += new System.EventHandler(this.ldTask_LD_Click);
            this.ldTask.LD_TextChanged += new System.EventHandler(this.lblInitiator_LD_TextChanged);
            // 
            // ldPanelControl1
            // 
            this.ldPanelControl1.AutoSize = true;
            this.ldPanelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
            this.ldPanelControl1.Controls.Add(this.ldPanelControl3);
            this.ldPanelControl1.Controls.Add(this.ldPanelControl11);
            this.ldPanelControl1.Controls.Add(this.ldPanelControl9);
            this.ldPanelControl1.Controls.Add(this.ldPanelControl10);
            this.ldPanelControl1.Controls.Add(this.ldPanelControl13);
            this.ldPanelControl1.Size = new System.Drawing.Size(611, 201);
            // 
            // ldPanelControl2
            // 
            this.ldPanelControl2.Controls.Add(this.ldTask);
            this.ldPanelControl2.Controls.Add(this.lblSubject);
            this.ldPanelControl2.Location = new System.Drawing.Point(0, 167);
            this.ldPanelControl2.Size = new System.Drawing.Size(611, 342);
            this.ldPanelControl2.Controls.SetChildIndex(this.ldTask, 0);
            this.ldPanelControl2.Controls.SetChildIndex(this.lblSubject, 0);
            this.ldPanelControl2.Controls.SetChildIndex(this.ReportPageGroup, 0);
            // 
            // ReportPageGroup
            // 
            this.ReportPageGroup.Location = new System.Drawing.Point(0, 26);
            // 
            // ReportPageGroup.Panel1
            // 
            this.ReportPageGroup.Panel1.ShowCaption = false;
            this.ReportPageGroup.Size = new System.Drawing.Size(611, 282);
            // 
            // btnComment.Panel1
            // 
            this.btnComment.Panel1.Controls.Add(this.DocumentBasisPageGroup);
            this.btnComment.Size = new System.Drawing.Size(611, 130);
            this.btnComment.SplitterPosition = 365;
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.ldMemoEdit1.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit1.Size = new System.Drawing.Size(607, 143);
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.ldMemoEdit2.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit2.Size = new System.Drawing.Size(361, 107);
            // 
            // DocumentBasisPageGroup
            // 
            this.DocumentBasisPageGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.DocumentBasisPageGroup.FileListType = FilesTable.DisplayFilesType.Unset;
            this.DocumentBasisPageGroup.Location = new System.Drawing.Point(0, 0);
            this.DocumentBasisPageGroup.Name = "DocumentBasisPageGroup";
            this.DocumentBasisPageGroup.Size = new System.Drawing.Size(241, 130);
            this.DocumentBasisPageGroup.TabIndex = 0;
            // 
            // lblSubject
            // 
            this.lblSubject.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblSubject.Appearance.Options.UseBackColor = true;
            this.lblSubject.AutoSearchEnabled = false;
            this.lblSubject.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblSubject.AutoSearchEntityNames")));
            this.lblSubject.AutoSearchFilter = null;
            this.lblSubject.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionSubjectAttr;
            this.lblSubject.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblSubject.CurrentRightReadOnly = false;
            this.lblSubject.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblSubject.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSubject.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblSubject.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblSubject.HyperLinkFunctionEnabled = false;
            this.lblSubject.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblSubject.LeftImageControlEnabled = true;
            this.lblSubject.LeftImageLocalizationName = "SymbolInformation";
            this.lblSubject.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.lblSubject.LocalizationName = "";
            this.lblSubject.Location = new System.Drawing.Point(0, 0);
            this.lblSubject.MaxLength = 0;
            this.lblSubject.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.NoTextChanged = false;
            this.lblSubject.ResourceName = "";
            this.lblSubject.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.TextBox;
            this.lblSubject.RightText = "ldTextEdit1";
            this.lblSubject.RightValue = null;
            this.lblSubject.Size = new System.Drawing.Size(611, 26);
            this.lblSubject.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblSubject.SpaceToLeftBound = 125;
            this.lblSubject.SpaceToRightBound = 0;
            this.lblSubject.TabIndex = 5;
            this.lblSubject.ToolTip = "";
            this.lblSubject.ToolTipLeftImageControl = "";
            this.lblSubject.ToolTipRight = "";
            this.lblSubject.ToolTipTitleLeftImageControl = "";
            // 
            // lblInfo
            // 
            this.lblInfo.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblInfo.Appearance.Options.UseBackColor = true;
            this.lblInfo.AutoSearchEnabled = false;
            this.lblInfo.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblInfo.AutoSearchEntityNames")));
            this.lblInfo.AutoSearchFilter = null;
            this.lblInfo.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblInfo.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblInfo.CurrentRightReadOnly = false;
            this.lblInfo.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionReceiverAttr;
            this.lblInfo.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblInfo.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblInfo.HyperLinkFunctionEnabled = false;
            this.lblInfo.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Button;
            this.lblInfo.LeftImageControlEnabled = true;
            this.lblInfo.LeftImageLocalizationName = "SymbolInformation";
            this.lblInfo.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.lblInfo.LocalizationName = "btnInfo";
            this.lblInfo.Location = new System.Drawing.Point(0, 1);
            this.lblInfo.MaxLength = 0;
            this.lblInfo.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.NoTextChanged = false;
            this.lblInfo.ResourceName = "btnInfo";
            this.lblInfo.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.MemoEdit;
            this.lblInfo.RightText = "!!!";
            this.lblInfo.RightValue = null;
            this.lblInfo.Size = new System.Drawing.Size(577, 31);
            this.lblInfo.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblInfo.SpaceToLeftBound = 125;
            this.lblInfo.SpaceToRightBound = 0;
            this.lblInfo.TabIndex = 3;
            this.lblInfo.ToolTip = "";
            this.lblInfo.ToolTipLeftImageControl = "";
            this.lblInfo.ToolTipRight = "";
            this.lblInfo.ToolTipTitleLeftImageControl = "";
            this.lblInfo.Visible = false;
            this.lblInfo.Paint += new System.Windows.Forms.PaintEventHandler(this.lblInfo_Paint);
            // 
            // ldPanelControl11
            // 
            this.ldPanelControl11.autoScroll = false;
            this.ldPanelControl11.AutoSize = true;
            this.ldPanelControl11.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl11.Controls.Add(this.lblInfo);
            this.ldPanelControl11.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl11.Location = new System.Drawing.Point(2, 66);
            this.ldPanelControl11.Name = "ldPanelControl11";
            this.ldPanelControl11.Size = new System.Drawing.Size(607, 35);
            this.ldPanelControl11.TabIndex = 2;
            // 
            // ldPanelControl3
            // 
            this.ldPanelControl3.autoScroll = false;
            this.ldPanelControl3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl3.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl3.Controls.Add(this.ldPanelControl4);
            this.ldPanelControl3.Controls.Add(this.ldPanelControl12);
            this.ldPanelControl3.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl3.Location = new System.Drawing.Point(2, 101);
            this.ldPanelControl3.Name = "ldPanelControl3";
            this.ldPanelControl3.Size = new System.Drawing.Size(607, 96);
            this.ldPanelControl3.TabIndex = 3;
            // 
            // ldPanelControl4
            // 
            this.ldPanelControl4.autoScroll = false;
            this.ldPanelControl4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl4.Controls.Add(this.ldPanelControl8);
            this.ldPanelControl4.Controls.Add(this.ldPanelControl7);
            this.ldPanelControl4.Controls.Add(this.ldPanelControl6);
            this.ldPanelControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ldPanelControl4.Location = new System.Drawing.Point(0, 0);
            this.ldPanelControl4.Name = "ldPanelControl4";
            this.ldPanelControl4.Size = new System.Drawing.Size(398, 96);
            this.ldPanelControl4.TabIndex = 0;
            // 
            // ldPanelControl8
            // 
            this.ldPanelControl8.autoScroll = false;
            this.ldPanelControl8.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl8.Controls.Add(this.lblExecAuditor);
            this.ldPanelControl8.Controls.Add(this.lblControlType);
            this.ldPanelControl8.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl8.Location = new System.Drawing.Point(0, 64);
            this.ldPanelControl8.Name = "ldPanelControl8";
            this.ldPanelControl8.Size = new System.Drawing.Size(398, 32);
            this.ldPanelControl8.TabIndex = 30;
            // 
            // lblExecAuditor
            // 
            this.lblExecAuditor.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblExecAuditor.Appearance.Options.UseBackColor = true;
            this.lblExecAuditor.AutoSearchEnabled = false;
            this.lblExecAuditor.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblExecAuditor.AutoSearchEntityNames")));
            this.lblExecAuditor.AutoSearchFilter = null;
            this.lblExecAuditor.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionExecAuditorIDAttr;
            this.lblExecAuditor.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblExecAuditor.CurrentRightReadOnly = false;
            this.lblExecAuditor.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionExecAuditorAttr;
            this.lblExecAuditor.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblExecAuditor.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblExecAuditor.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblExecAuditor.HyperLinkFunctionEnabled = true;
            this.lblExecAuditor.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Button;
            this.lblExecAuditor.LeftImageControlEnabled = true;
            this.lblExecAuditor.LeftImageLocalizationName = "text:К";
            this.lblExecAuditor.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.Button;
            this.lblExecAuditor.LocalizationName = "btnExecAuditor";
            this.lblExecAuditor.Location = new System.Drawing.Point(0, 0);
            this.lblExecAuditor.MaxLength = 0;
            this.lblExecAuditor.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblExecAuditor.Name = "lblExecAuditor";
            this.lblExecAuditor.NoTextChanged = false;
            this.lblExecAuditor.ResourceName = "btnExecAuditor";
            this.lblExecAuditor.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.TextBox;
            this.lblExecAuditor.RightText = "ldTextEdit1";
            this.lblExecAuditor.RightValue = null;
            this.lblExecAuditor.Size = new System.Drawing.Size(398, 32);
            this.lblExecAuditor.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblExecAuditor.SpaceToLeftBound = 125;
            this.lblExecAuditor.SpaceToRightBound = 0;
            this.lblExecAuditor.TabIndex = 2;
            this.lblExecAuditor.ToolTip = "";
            this.lblExecAuditor.ToolTipLeftImageControl = "AuditorToolTipLeftImage";
            this.lblExecAuditor.ToolTipRight = "";
            this.lblExecAuditor.ToolTipTitleLeftImageControl = "";
            this.lblExecAuditor.UseAutoSearchAttributes = true;
            this.lblExecAuditor.LD_LeftClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblExecAuditor.LD_LeftImageClick += new System.EventHandler(this.lblExecAuditor_LD_LeftImageClick);
            this.lblExecAuditor.LD_ButtonClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblExecAuditor.LD_TextChanged += new System.EventHandler(this.lblInitiator_LD_TextChanged);
            // 
            // lblControlType
            // 
            this.lblControlType.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblControlType.Appearance.Options.UseBackColor = true;
            this.lblControlType.AutoSearchEnabled = false;
            this.lblControlType.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblControlType.AutoSearchEntityNames")));
            this.lblControlType.AutoSearchFilter = null;
            this.lblControlType.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionPriority;
            this.lblControlType.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblControlType.CurrentRightReadOnly = false;
            this.lblControlType.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblControlType.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblControlType.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblControlType.HyperLinkFunctionEnabled = false;
            this.lblControlType.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblControlType.LeftImageControlEnabled = true;
            this.lblControlType.LeftImageLocalizationName = "SymbolInformation";
            this.lblControlType.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.lblControlType.LocalizationName = "";
            this.lblControlType.Location = new System.Drawing.Point(341, 0);
            this.lblControlType.MaxLength = 0;
            this.lblControlType.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblControlType.Name = "lblControlType";
            this.lblControlType.NoTextChanged = false;
            this.lblControlType.ResourceName = "";
            this.lblControlType.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.ComboBoxEdit;
            this.lblControlType.RightText = "ldTextEdit1";
            this.lblControlType.RightValue = "ldTextEdit1";
            this.lblControlType.Size = new System.Drawing.Size(39, 29);
            this.lblControlType.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblControlType.SpaceToLeftBound = 80;
            this.lblControlType.SpaceToRightBound = 2;
            this.lblControlType.TabIndex = 3;
            this.lblControlType.ToolTip = "";
            this.lblControlType.ToolTipLeftImageControl = "";
            this.lblControlType.ToolTipRight = "";
            this.lblControlType.ToolTipTitleLeftImageControl = "";
            this.lblControlType.Visible = false;
            this.lblControlType.LD_TextChanged += new System.EventHandler(this.lblControlType_LD_TextChanged);
            // 
            // ldPanelControl7
            // 
            this.ldPanelControl7.autoScroll = false;
            this.ldPanelControl7.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl7.Controls.Add(this.lblReportReceiver);
            this.ldPanelControl7.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl7.Location = new System.Drawing.Point(0, 32);
            this.ldPanelControl7.Name = "ldPanelControl7";
            this.ldPanelControl7.Size = new System.Drawing.Size(398, 32);
            this.ldPanelControl7.TabIndex = 20;
            // 
            // lblReportReceiver
            // 
            this.lblReportReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblReportReceiver.Appearance.Options.UseBackColor = true;
            this.lblReportReceiver.AutoSearchEnabled = false;
            this.lblReportReceiver.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblReportReceiver.AutoSearchEntityNames")));
            this.lblReportReceiver.AutoSearchFilter = null;
            this.lblReportReceiver.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionReportReceiverIDAttr;
            this.lblReportReceiver.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblReportReceiver.CurrentRightReadOnly = false;
            this.lblReportReceiver.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionReportReceiverAttr;
            this.lblReportReceiver.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblReportReceiver.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReportReceiver.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReportReceiver.HyperLinkFunctionEnabled = true;
            this.lblReportReceiver.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Button;
            this.lblReportReceiver.LeftImageControlEnabled = true;
            this.lblReportReceiver.LeftImageLocalizationName = "SymbolInformation";
            this.lblReportReceiver.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.lblReportReceiver.LocalizationName = "btnReportReceiver";
            this.lblReportReceiver.Location = new System.Drawing.Point(0, 0);
            this.lblReportReceiver.MaxLength = 0;
            this.lblReportReceiver.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblReportReceiver.Name = "lblReportReceiver";
            this.lblReportReceiver.NoTextChanged = false;
            this.lblReportReceiver.ResourceName = "btnReportReceiver";
            this.lblReportReceiver.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.TextBox;
            this.lblReportReceiver.RightText = "ldTextEdit1";
            this.lblReportReceiver.RightValue = null;
            this.lblReportReceiver.Size = new System.Drawing.Size(398, 32);
            this.lblReportReceiver.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblReportReceiver.SpaceToLeftBound = 125;
            this.lblReportReceiver.SpaceToRightBound = 0;
            this.lblReportReceiver.TabIndex = 1;
            this.lblReportReceiver.ToolTip = "";
            this.lblReportReceiver.ToolTipLeftImageControl = "";
            this.lblReportReceiver.ToolTipRight = "";
            this.lblReportReceiver.ToolTipTitleLeftImageControl = "";
            this.lblReportReceiver.LD_LeftClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblReportReceiver.LD_ButtonClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblReportReceiver.LD_TextChanged += new System.EventHandler(this.lblInitiator_LD_TextChanged);
            this.lblReportReceiver.UseAutoSearchAttributes = true;
            // 
            // ldPanelControl6
            // 
            this.ldPanelControl6.autoScroll = false;
            this.ldPanelControl6.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl6.Controls.Add(this.lblInitiator);
            this.ldPanelControl6.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl6.Location = new System.Drawing.Point(0, 0);
            this.ldPanelControl6.Name = "ldPanelControl6";
            this.ldPanelControl6.Size = new System.Drawing.Size(398, 32);
            this.ldPanelControl6.TabIndex = 10;
            // 
            // lblInitiator
            // 
            this.lblInitiator.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblInitiator.Appearance.Options.UseBackColor = true;
            this.lblInitiator.AutoSearchEnabled = false;
            this.lblInitiator.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblInitiator.AutoSearchEntityNames")));
            this.lblInitiator.AutoSearchFilter = null;
            this.lblInitiator.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionInitiatorIDAttr;
            this.lblInitiator.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblInitiator.CurrentRightReadOnly = false;
            this.lblInitiator.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionInitiatorAttr;
            this.lblInitiator.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInitiator.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblInitiator.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblInitiator.HyperLinkFunctionEnabled = true;
            this.lblInitiator.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Button;
            this.lblInitiator.LeftImageControlEnabled = true;
            this.lblInitiator.LeftImageLocalizationName = "SymbolInformation";
            this.lblInitiator.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.lblInitiator.LocalizationName = "btnInitiator";
            this.lblInitiator.Location = new System.Drawing.Point(0, 0);
            this.lblInitiator.MaxLength = 0;
            this.lblInitiator.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblInitiator.Name = "lblInitiator";
            this.lblInitiator.NoTextChanged = false;
            this.lblInitiator.ResourceName = "btnInitiator";
            this.lblInitiator.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.TextBox;
            this.lblInitiator.RightText = "ldTextEdit1";
            this.lblInitiator.RightValue = null;
            this.lblInitiator.Size = new System.Drawing.Size(398, 32);
            this.lblInitiator.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblInitiator.SpaceToLeftBound = 125;
            this.lblInitiator.SpaceToRightBound = 0;
            this.lblInitiator.TabIndex = 0;
            this.lblInitiator.ToolTip = "";
            this.lblInitiator.ToolTipLeftImageControl = "";
            this.lblInitiator.ToolTipRight = "";
            this.lblInitiator.ToolTipTitleLeftImageControl = "";
            this.lblInitiator.LD_LeftClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblInitiator.LD_ButtonClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblInitiator.LD_TextChanged += new System.EventHandler(this.lblInitiator_LD_TextChanged);
            this.lblInitiator.LD_Validating += new System.ComponentModel.CancelEventHandler(this.lblInitiator_LD_Validating);
            this.lblInitiator.UseAutoSearchAttributes = true;
            // 
            // ldExecutionDateEdit1
            // 
            this.ldExecutionDateEdit1.AutoSize = true;
            this.ldExecutionDateEdit1.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldExecutionDateEdit1.Location = new System.Drawing.Point(398, 0);
            this.ldExecutionDateEdit1.MinimumSize = new System.Drawing.Size(240, 0);
            this.ldExecutionDateEdit1.Name = "ldExecutionDateEdit1";
            this.ldExecutionDateEdit1.Size = new System.Drawing.Size(240, 96);
            this.ldExecutionDateEdit1.TabIndex = 1;
            // 
            // ldPanelControl9
            // 
            this.ldPanelControl9.autoScroll = false;
            this.ldPanelControl9.AutoSize = true;
            this.ldPanelControl9.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl9.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl9.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl9.Location = new System.Drawing.Point(2, 66);
            this.ldPanelControl9.Name = "ldPanelControl9";
            this.ldPanelControl9.Size = new System.Drawing.Size(607, 0);
            this.ldPanelControl9.TabIndex = 4;
            // 
            // ldPanelControl10
            // 
            this.ldPanelControl10.autoScroll = false;
            this.ldPanelControl10.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl10.Controls.Add(this.lblReceiver);
            this.ldPanelControl10.Controls.Add(this.btnInWork);
            this.ldPanelControl10.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl10.Location = new System.Drawing.Point(2, 34);
            this.ldPanelControl10.Name = "ldPanelControl10";
            this.ldPanelControl10.Size = new System.Drawing.Size(607, 32);
            this.ldPanelControl10.TabIndex = 2;
            // 
            // ldPanelControl12
            // 
            this.ldPanelControl12.autoScroll = false;
            this.ldPanelControl12.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl12.Controls.Add(this.ldExecutionDateEdit1);
            this.ldPanelControl12.Dock = System.Windows.Forms.DockStyle.Right;
            this.ldPanelControl12.Location = new System.Drawing.Point(398, 0);
            this.ldPanelControl12.MinimumSize = new System.Drawing.Size(240, 0);
            this.ldPanelControl12.Name = "ldPanelControl12";
            this.ldPanelControl12.Size = new System.Drawing.Size(240, 96);
            this.ldPanelControl12.TabIndex = 2;
            // 
            // lblReceiver
            // 
            this.lblReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblReceiver.Appearance.Options.UseBackColor = true;
            this.lblReceiver.AutoSearchEnabled = false;
            this.lblReceiver.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblReceiver.AutoSearchEntityNames")));
            this.lblReceiver.AutoSearchFilter = null;
            this.lblReceiver.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblReceiver.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblReceiver.CurrentRightReadOnly = false;
            this.lblReceiver.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionReceiverNameAttr;
            this.lblReceiver.Dock = System.Windows.Forms.DockStyle.Left;
            this.lblReceiver.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReceiver.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReceiver.HyperLinkFunctionEnabled = true;
            this.lblReceiver.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblReceiver.LeftImageControlEnabled = true;
            this.lblReceiver.LeftImageLocalizationName = "(16) tools";
            this.lblReceiver.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.Button;
            this.lblReceiver.LocalizationName = "";
            this.lblReceiver.Location = new System.Drawing.Point(0, 0);
            this.lblReceiver.MaxLength = 0;
            this.lblReceiver.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblReceiver.Name = "lblReceiver";
            this.lblReceiver.NoTextChanged = false;
            this.lblReceiver.ResourceName = "";
            this.lblReceiver.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.TextBox;
            this.lblReceiver.RightText = "";
            this.lblReceiver.RightValue = null;
            this.lblReceiver.Size = new System.Drawing.Size(344, 32);
            this.lblReceiver.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblReceiver.SpaceToLeftBound = 125;
            this.lblReceiver.SpaceToRightBound = 0;
            this.lblReceiver.TabIndex = 0;
            this.lblReceiver.ToolTip = "";
            this.lblReceiver.ToolTipLeftImageControl = "takeInWorkToolTip";
            this.lblReceiver.ToolTipRight = "";
            this.lblReceiver.ToolTipTitleLeftImageControl = "takeInWorkToolTipTitle";
            this.lblReceiver.LD_LeftClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblReceiver.LD_LeftImageClick += new System.EventHandler(this.lblReceiver_LD_LeftImageClick);
            this.lblReceiver.LD_ButtonClick += new System.EventHandler(this.lblInitiator_LD_ButtonClick);
            this.lblReceiver.LD_TextChanged += new System.EventHandler(this.lblReceiver_LD_TextChanged);
            this.lblReceiver.UseAutoSearchAttributes = true;
            // 
            // btnInWork
            // 
            this.btnInWork.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.btnInWork.Appearance.Options.UseBackColor = true;
            this.btnInWork.AutoSearchEnabled = false;
            this.btnInWork.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("btnInWork.AutoSearchEntityNames")));
            this.btnInWork.AutoSearchFilter = null;
            this.btnInWork.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionWorkerIDAttr;
            this.btnInWork.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.btnInWork.CurrentRightReadOnly = true;
            this.btnInWork.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionWorkerAttr;
            this.btnInWork.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnInWork.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.btnInWork.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.btnInWork.HyperLinkFunctionEnabled = true;
            this.btnInWork.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.btnInWork.LeftImageControlEnabled = true;
            this.btnInWork.LeftImageLocalizationName = "SymbolInformation";
            this.btnInWork.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.btnInWork.LocalizationName = "";
            this.btnInWork.Location = new System.Drawing.Point(344, 0);
            this.btnInWork.MaxLength = 0;
            this.btnInWork.MinimumSize = new System.Drawing.Size(0, 26);
            this.btnInWork.Name = "btnInWork";
            this.btnInWork.NoTextChanged = false;
            this.btnInWork.ResourceName = "";
            this.btnInWork.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.TextBox;
            this.btnInWork.RightText = "";
            this.btnInWork.RightValue = "";
            this.btnInWork.Size = new System.Drawing.Size(263, 32);
            this.btnInWork.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.btnInWork.SpaceToLeftBound = 100;
            this.btnInWork.SpaceToRightBound = 10;
            this.btnInWork.TabIndex = 1;
            this.btnInWork.ToolTip = "";
            this.btnInWork.ToolTipLeftImageControl = "";
            this.btnInWork.ToolTipRight = "";
            this.btnInWork.ToolTipTitleLeftImageControl = "";
            this.btnInWork.Visible = false;
            this.btnInWork.LD_Click += new System.EventHandler(this.btnInWork_LD_Click);
            this.btnInWork.UseAutoSearchAttributes = true;
            // 
            // ldPanelControl13
            // 
            this.ldPanelControl13.autoScroll = false;
            this.ldPanelControl13.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl13.Controls.Add(this.ldPanelControl5);
            this.ldPanelControl13.Controls.Add(this.lblCreateDateTime);
            this.ldPanelControl13.Dock = System.Windows.Forms.DockStyle.Top;
            this.ldPanelControl13.Location = new System.Drawing.Point(2, 2);
            this.ldPanelControl13.Name = "ldPanelControl13";
            this.ldPanelControl13.Size = new System.Drawing.Size(607, 32);
            this.ldPanelControl13.TabIndex = 33;
            // 
            // ldPanelControl5
            // 
            this.ldPanelControl5.autoScroll = false;
            this.ldPanelControl5.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl5.Controls.Add(this.lblSender);
            this.ldPanelControl5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ldPanelControl5.Location = new System.Drawing.Point(0, 0);
            this.ldPanelControl5.Name = "ldPanelControl5";
            this.ldPanelControl5.Size = new System.Drawing.Size(367, 32);
            this.ldPanelControl5.TabIndex = 32;
            // 
            // lblSender
            // 
            this.lblSender.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblSender.Appearance.Options.UseBackColor = true;
            this.lblSender.AutoSearchEnabled = false;
            this.lblSender.AutoSearchEngine = null;
            this.lblSender.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblSender.AutoSearchEntityNames")));
            this.lblSender.AutoSearchFilter = null;
            this.lblSender.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionCreatorAttr;
            this.lblSender.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblSender.CurrentRightReadOnly = true;
            this.lblSender.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionCreatorAttr;
            this.lblSender.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblSender.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblSender.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblSender.HyperLinkFunctionEnabled = true;
            this.lblSender.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblSender.LeftImageControlEnabled = false;
            this.lblSender.LeftImageLocalizationName = "text:К";
            this.lblSender.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.lblSender.LocalizationName = "lblSender";
            this.lblSender.Location = new System.Drawing.Point(0, 0);
            this.lblSender.MaxLength = 0;
            this.lblSender.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblSender.Name = "lblSender";
            this.lblSender.NeedValidate = true;
            this.lblSender.NoTextChanged = false;
            this.lblSender.ResourceName = "lblSender";
            this.lblSender.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.Label;
            this.lblSender.RightText = "ldTextEdit1";
            this.lblSender.RightValue = "ldTextEdit1";
            this.lblSender.Size = new System.Drawing.Size(367, 32);
            this.lblSender.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblSender.SpaceToLeftBound = 125;
            this.lblSender.SpaceToRightBound = 0;
            this.lblSender.TabIndex = 0;
            this.lblSender.ToolTip = "";
            this.lblSender.ToolTipLeftImageControl = "AuditorToolTipLeftImage";
            this.lblSender.ToolTipRight = "";
            this.lblSender.ToolTipTitleLeftImageControl = "";
            this.lblSender.UseAutoSearchAttributes = true;
            // 
            // lblCreateDateTime
            // 
            this.lblCreateDateTime.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(235)))), ((int)(((byte)(236)))), ((int)(((byte)(239)))));
            this.lblCreateDateTime.Appearance.Options.UseBackColor = true;
            this.lblCreateDateTime.AutoSearchEnabled = false;
            this.lblCreateDateTime.AutoSearchEngine = null;
            this.lblCreateDateTime.AutoSearchEntityNames = ((System.Collections.Generic.List<string>)(resources.GetObject("lblCreateDateTime.AutoSearchEntityNames")));
            this.lblCreateDateTime.AutoSearchFilter = null;
            this.lblCreateDateTime.BindingAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionCreateDateTimeAttr;
            this.lblCreateDateTime.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblCreateDateTime.CurrentRightReadOnly = true;
            this.lblCreateDateTime.DisplayedAttrName = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumAttributeName.InstructionCreateDateTimeAttr;
            this.lblCreateDateTime.Dock = System.Windows.Forms.DockStyle.Right;
            this.lblCreateDateTime.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblCreateDateTime.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblCreateDateTime.HyperLinkFunctionEnabled = true;
            this.lblCreateDateTime.LeftControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblCreateDateTime.LeftImageControlEnabled = false;
            this.lblCreateDateTime.LeftImageLocalizationName = "text:К";
            this.lblCreateDateTime.LeftImageType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumImageControlType.None;
            this.lblCreateDateTime.LocalizationName = "lblCreationDate";
            this.lblCreateDateTime.Location = new System.Drawing.Point(367, 0);
            this.lblCreateDateTime.MaxLength = 0;
            this.lblCreateDateTime.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblCreateDateTime.Name = "lblCreateDateTime";
            this.lblCreateDateTime.NeedValidate = true;
            this.lblCreateDateTime.NoTextChanged = false;
            this.lblCreateDateTime.ResourceName = "lblCreationDate";
            this.lblCreateDateTime.RightControlType = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumRightControlType.Label;
            this.lblCreateDateTime.RightText = "ldTextEdit1";
            this.lblCreateDateTime.RightValue = "ldTextEdit1";
            this.lblCreateDateTime.Size = new System.Drawing.Size(240, 32);
            this.lblCreateDateTime.SizeImageAs = TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblCreateDateTime.SpaceToLeftBound = 125;
            this.lblCreateDateTime.SpaceToRightBound = 0;
            this.lblCreateDateTime.TabIndex = 0;
            this.lblCreateDateTime.ToolTip = "";
            this.lblCreateDateTime.ToolTipLeftImageControl = "AuditorToolTipLeftImage";
            this.lblCreateDateTime.ToolTipRight = "";
            this.lblCreateDateTime.ToolTipTitleLeftImageControl = "";
            this.lblCreateDateTime.UseAutoSearchAttributes = true;
            // 
            // LDInstructionTabMail
            // 
            this.Name = "LDInstructionTabMail";
            this.Size = new System.Drawing.Size(611, 509);
            this.VisibleHeaderReportPage = false;
            this.SizeChanged += new System.EventHandler(this.LDInstructionTabMail_SizeChanged);

            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            this.ldPanelControl1.ResumeLayout(false);
            this.ldPanelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).EndInit();
            this.ldPanelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).EndInit();
            this.ReportPageGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).EndInit();
            this.btnComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl11)).EndInit();
            this.ldPanelControl11.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl12)).EndInit();
            this.ldPanelControl12.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).EndInit();
            this.ldPanelControl3.ResumeLayout(false);
            this.ldPanelControl3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).EndInit();
            this.ldPanelControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl8)).EndInit();
            this.ldPanelControl8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl7)).EndInit();
            this.ldPanelControl7.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl6)).EndInit();
            this.ldPanelControl6.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl9)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl10)).EndInit();
            this.ldPanelControl10.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl13)).EndInit();
            this.ldPanelControl13.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl5)).EndInit();
            this.ldPanelControl5.ResumeLayout(false);
            this.ldExecutionDateEdit1.ResumeLayout(false);
            this.ResumeLayout(true);
            this.PerformLayout();
}
        #endregion

        #region Event handlers
        private void lblInitiator_LD_Validating(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        /// <summary>
        /// Shared by the left and button clicks of every user field and ldTask. In default-values
        /// mode it opens the choose-user dialog with the box itself as sender; otherwise the box's
        /// own provider shows its user selection dialog. The sender must be an LDAdvancedInputBox.
        /// </summary>
        private void lblInitiator_LD_ButtonClick(object sender, System.EventArgs e)
        {
            if (DefaultValuesMode)
            {
                itemUser_Click(sender, e);
                return;
            }
            LDAdvancedInputBox lc = (LDAdvancedInputBox)sender;
            lc.InstructionDataProvider.UserSelectionDialog(lc);
        }

        /// <summary>
        /// Shared text-changed handler: clearing the text resets RightValue to Guid.Empty, so no
        /// stale id remains behind an empty field.
        /// </summary>
        private void lblInitiator_LD_TextChanged(object sender, System.EventArgs e)
        {
            LDAdvancedInputBox ldControl = (LDAdvancedInputBox)sender;
            if (ldControl == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(ldControl.RightText))
            {
                ldControl.RightValue = Guid.Empty;
            }
        }

        /// <summary>
        /// Toggles whether the instruction is under control. In default-values mode the state comes
        /// from lblControlType.Tag: a Tag of GetGuid(2) is not under control, so the auditor
        /// becomes selectable, Tag becomes GetGuid(4) and the text becomes "+". Clicking again
        /// reverses this.
        /// </summary>
        private void lblExecAuditor_LD_LeftImageClick(object sender, EventArgs e)
        {
            if (DefaultValuesMode)
            {
                bool underControl = GuidHelper.GetGuid(lblControlType.Tag) == GuidHelper.GetGuid(PriorityUnderControl);
                bool show = !underControl;
                UpdateExecAuditorControl(show);
                lblControlType.Tag = GuidHelper.GetGuid(show ? PriorityUnderControl : PriorityNormal);
                lblControlType.RightText = show ? "+" : "-";
                return;
            }
            // Otherwise the state comes from lblControlType.Enabled, which ResetControls sets true
            // only for a normal priority. Enabled therefore means this click switches to under
            // control.
            var visible = lblControlType.Enabled;
            lblControlType.Enabled = !visible;
            lblExecAuditor.CurrentRight.Enabled = visible;
            lblExecAuditor.CurrentLeft.Enabled = visible;
            lblExecAuditor.LeftControlType = visible ? LDAdvancedInputBox.enumLeftControlType.Label : LDAdvancedInputBox.enumLeftControlType.Button;
            // Leaving control clears the chosen auditor's value and text.
            if (!visible)
            {
                lblExecAuditor.RightValue = null;
                lblExecAuditor.RightText = "";
            }
            // The constructor passes a null sender so only the control states flip; nothing is
            // written to the instruction.
            if (sender == null)
            {
                return;
            }
            var ldControl = (LDAdvancedInputBox) sender;
            // A null main page Tag falls back to Guid.Empty as the attribute key.
            var mainPageControlKey = (Guid?)instructionDataProvider.mainPageControl.Tag ?? Guid.Empty;
            // Stores priority 4 when switching to under control and 2 when leaving it, then flags
            // the form as changed.
            ldControl.InstructionDataProvider.DisplayedInstructionObject.SetAttributeValue(mainPageControlKey, "INSTRUCTIONPRIORITY", visible ? GuidHelper.GetGuid(PriorityUnderControl) : GuidHelper.GetGuid(PriorityNormal));
            ldControl.InstructionDataProvider.SetDataChanged();
        }

        /// <summary>
        /// Besides resetting RightValue, an emptied receiver field also clears the instruction's
        /// ReceiverList, so the stored receivers follow the text.
        /// </summary>
        private void lblReceiver_LD_TextChanged(object sender, System.EventArgs e)
        {
            LDAdvancedInputBox ldControl = (LDAdvancedInputBox)sender;
            if (ldControl == null) return;
            if (String.IsNullOrEmpty(ldControl.RightText))
            {
                ldControl.RightValue = System.Guid.Empty;

                LDAdvancedInputBox control = (LDAdvancedInputBox)sender;
                Instruction instrObj = control.InstructionDataProvider.DisplayedInstructionObject;
                if (instrObj.ReceiverList.Count > 0)
                {
                    instrObj.ReceiverList.Clear(); ;
                }
            }
        }

        /// <summary>
        /// Takes the instruction into work; a positive result from InstructionTakeForWork means it
        /// succeeded, and zero or less does nothing.
        /// </summary>
        private void lblReceiver_LD_LeftImageClick(object sender, EventArgs e)
        {
            LDAdvancedInputBox ldControl = (LDAdvancedInputBox)sender;
            IInstructionFormDataProvider rdp = ldControl.InstructionDataProvider;
            Instruction instrObj = rdp.DisplayedInstructionObject;
            int instructionTakeForWork = instrObj.InstructionTakeForWork();
            if (instructionTakeForWork > 0)
            {
				// Refreshes the grid rows for the affected ids before the card is reopened.
				rdp.WindowManagerRef.RefreshGridAfterChange("INSTRUCTION", instrObj.GetRefreshIds());

                // Stores the current form size and location on the instruction, so the reopened
                // card keeps the same geometry.
                Form instructionForm = FindForm();
                Point formLocation = instructionForm.Location;
                Size formSize = instructionForm.Size;
                instrObj.InstructionFormSize = formSize;
                instrObj.InstructionFormLocation = formLocation;

				WindowManagerEx.ReopenCard(rdp.WindowManagerRef, instrObj);
            }
        }

        /// <summary>
        /// Switches the auditor field between selectable and fixed to undefined. Its text editor
        /// stays read-only either way, so a value can only come from the menu.
        /// </summary>
        public void UpdateExecAuditorControl(bool underControl)
        {
            lblExecAuditor.SetReadOnly(!underControl);
            lblExecAuditor.CurrentRightReadOnly = true;

            if (underControl)
            {
                // CreateUserMenu resets the control's Tag to an empty string, so the chosen value
                // key is saved and restored around it.
                object tag = lblExecAuditor.Tag;
                lblExecAuditor.SetContextMenu(CreateUserMenu(lblExecAuditor), false, true);
                lblExecAuditor.Tag = tag;
            } else
            {
                // Not under control: the menu offers only undefined, and the field shows the
                // undefined text with Guid.Empty and Tag "undefined".
                lblExecAuditor.SetContextMenu(CreateUserMenuUndefined(lblExecAuditor), false, true);
                lblExecAuditor.RightValue = Guid.Empty;
                lblExecAuditor.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined");
                lblExecAuditor.Tag = "undefined";

                // Dropping the dictionary entry means lblExecAuditor_LD_TextControlClick finds no
                // menu and shows nothing when the text is clicked.
                RemoveUserMenuForControl(lblExecAuditor);
            }
        }

        private void lblControlType_LD_TextChanged(object sender, EventArgs e)
        {
            LDAdvancedInputBox lc = sender as LDAdvancedInputBox;
            // Cancel suppresses exactly one change: the flag is cleared and this change is
            // ignored.
            if (lc.Cancel)
            {
                lc.Cancel = false;
            }
            else
            {
                // Empty text clears the value. Otherwise the value is the combo's SelectedValue,
                // which is the Guid taken from the popup source.
                if (string.IsNullOrEmpty(lc.RightText))
                {
                    lc.RightValue = null;
                }
                else
                {
                    string text;
                    text = lc.RightText;
                    LDComboBoxEdit combo = lc.CurrentRight as LDComboBoxEdit;
                    if (combo is LDComboBoxEdit)
                    {
                        lc.RightValue = combo.SelectedValue;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the properties of the user stored in the box's binding attribute, read with a
        /// Guid.Empty key. The value must be a boxed Guid or the unboxing cast throws.
        /// </summary>
        protected void btnInWork_LD_Click(object sender, System.EventArgs e)
        {
            LDAdvancedInputBox ldControl = (LDAdvancedInputBox)sender;
            string bindingAttrNameStr = ldControl.GetAttrConst(ldControl.BindingAttrName);
            Guid bindingGuidValue = (Guid)ldControl.InstructionDataProvider.DisplayedInstructionObject.GetAttrbuteValue(Guid.Empty, bindingAttrNameStr);
            IBusinessObject user = ObjectManager.Instance.GetBusinessObject(bindingGuidValue, "USER");
            ldControl.InstructionDataProvider.WindowManagerRef.OpenProperties(user);
        }

	    /// <summary>
	    /// Opens the linked task's card when there is one. Any failure is logged and shown to the
	    /// user instead of escaping the click.
	    /// </summary>
	    private void ldTask_LD_Click(object sender, EventArgs e)
	    {
		    try
		    {
				if (displayedInstructionObject != null)
				{
					Instruction instr = displayedInstructionObject;
					if (instr.Task != null)
					{
						InstructionDataProvider.WindowManagerRef.OpenCard(instr.Task);
					}
				}
			}
		    catch (Exception ex) 
		    {
			    _log.Error("ldTask_LD_Click: ", ex);
			    ResourceMessageBox.ShowError(this, ex.Message);
			}
	    }
        #endregion

        public override bool ValidateData()
        {
            // A tab that does not need validation always passes.
            if (!NeedValidate)
                return true;
            IList<LDUserControl> usercontrols = LDUserControls;
            // Stops at the first failing control. The document group is validated with true, and a
            // failing input box selects its text so the user sees which field failed.
            foreach (LDUserControl ldUserControl in usercontrols)
                if (ldUserControl == DocumentBasisPageGroup)
                {
                    if (!DocumentBasisPageGroup.ValidateData(true))
                        return false;
                }
                else
                    if (!ldUserControl.ValidateData())
                    {
                        if (ldUserControl is LDAdvancedInputBox) ((LDAdvancedInputBox)ldUserControl).RightCtlSelectText();
                        return false;
                    }
            return true;
        }

        public override bool DataValidated
        {
            get
            {
                // True only when no child control reports DataValidated false; an empty list also
                // counts as validated.
                var q = from x in LDUserControls where (x.DataValidated == false) select x;
                return (q.Count() == 0);
            }
        }

        /// <summary>
        /// Turns the tab into a default-values editor. Content fields are disabled or hidden, and
        /// each value field becomes a read-only text box that shows a menu of choice keys when
        /// clicked.
        /// </summary>
        protected override void DisableEventSetMenu(ILDMultipleAdvancedInputBox receiversControl)
        {
            base.DisableEventSetMenu(receiversControl);

            //lblInfo
            lblInfo.Enabled = false;
            lblSubject.Enabled = false;
            lblSubject.ResetRightControl();
            lblReceiver.Visible = false;
            btnInWork.Visible = false;

            DocumentBasisPageGroup.Enabled = false;
            DocumentBasisPageGroup.ResetText();
            lblControlType.ResetRightControl();
            btnComment.Enabled = false;
            //receieverscontrol
            receiversControl.ContextMenu = CreateUserMenu(receiversControl);
            // The receivers control gets a user menu first; its own DisableEventSetMenu then
            // applies the same treatment inside it.
            receiversControl.DisableEventSetMenu();

            //lblInitiator
            lblInitiator.SetContextMenu(CreateUserMenu(lblInitiator), false, true);
            // Each user field is rebuilt as a read-only text box. Both the text-control click and
            // a plain mouse click route to one handler, which shows the menu only for mouse
            // events.
            lblInitiator.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            lblInitiator.SetReadOnly(true);
            lblInitiator.ResetRightControl();
            lblInitiator.LD_TextControlClick += lblInitiator_LD_TextControlClick;
            lblInitiator.MouseClick += lblInitiator_LD_TextControlClick;
            
            //lblReportReceiver
            lblReportReceiver.SetContextMenu(CreateUserMenu(lblReportReceiver), false, true);
            lblReportReceiver.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            lblReportReceiver.SetReadOnly(true);
            lblReportReceiver.ResetRightControl();
            lblReportReceiver.LD_TextControlClick += lblReportReceiver_LD_TextControlClick;
            lblReportReceiver.MouseClick += lblReportReceiver_LD_TextControlClick;
            
            //lblExecAuditor
            lblExecAuditor.SetContextMenu(CreateUserMenu(lblExecAuditor), false, true);
            lblExecAuditor.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            // The left image stays enabled so the under-control toggle keeps working in this mode.
            lblExecAuditor.LeftImageControlEnabled = true;
            lblExecAuditor.SetReadOnly(true);
            lblExecAuditor.ResetRightControl();
            lblExecAuditor.LD_TextControlClick += lblExecAuditor_LD_TextControlClick;
            lblExecAuditor.MouseClick += lblExecAuditor_LD_TextControlClick;

            //lblStartDate
            LDAdvancedInputBox ldControl = ldExecutionDateEdit1.LdStartDate;
            // Start date gets a date menu without the default-execution-time item; exec date gets
            // one with it, and execution time gets a duration menu.
            ldControl.SetContextMenu(CreateDateTimeMenu(ldControl, false));
            ldControl.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            ldControl.ResetRightControl();
            ldControl.SetReadOnly(true);
            ldControl.LD_TextControlClick += lblStartDate_LD_TextControlClick;
            ldControl.MouseClick += lblStartDate_LD_TextControlClick;
            //lblExecDate
            ldControl = ldExecutionDateEdit1.LdExecDate;
            ldControl.SetContextMenu(CreateDateTimeMenu(ldControl, true));
            ldControl.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            ldControl.ResetRightControl();
            ldControl.SetReadOnly(true);
            ldControl.LD_TextControlClick += lblExecDate_LD_TextControlClick;
            ldControl.MouseClick += lblExecDate_LD_TextControlClick;
            //lblExecutionTime
            ldControl = ldExecutionDateEdit1.LdExecutionTime;
            ldControl.SetContextMenu(CreateDurationMenu(ldControl));
            ldControl.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            ldControl.ResetRightControl();
            ldControl.SetReadOnly(true);
            ldControl.LD_TextControlClick += lblExecutionTime_LD_TextControlClick;
            ldControl.MouseClick += lblExecutionTime_LD_TextControlClick;
            //lblExecTimeType
            ldControl = ldExecutionDateEdit1.LdExecTimeType;
            // The time-type part is disabled and shown as a plain label, so it has no menu.
            ldControl.Enabled = false;
            ldControl.ResetRightControl();
            ldControl.RightControlType =  LDAdvancedInputBox.enumRightControlType.Label;
        }

        /// <summary>
        /// Rebuilds the same menus without touching read-only state or handlers; execution time is
        /// left out. Building them resets each control's Tag to an empty string or ";", so any
        /// choice keys already set are cleared.
        /// </summary>
        public void AddContextMenu(ILDMultipleAdvancedInputBox receiversControl)
        {
            receiversControl.ContextMenu = CreateUserMenu(receiversControl);
            receiversControl.DisableEventSetMenu();

            lblInitiator.SetContextMenu(CreateUserMenu(lblInitiator), false, true);
            lblReportReceiver.SetContextMenu(CreateUserMenu(lblReportReceiver), false, true);

            //lblStartDate
            LDAdvancedInputBox ldControl = ldExecutionDateEdit1.LdStartDate;
            ldControl.SetContextMenu(CreateDateTimeMenu(ldControl, false));
            //lblExecDate
            ldControl = ldExecutionDateEdit1.LdExecDate;
            ldControl.SetContextMenu(CreateDateTimeMenu(ldControl, true));
            lblExecAuditor.SetContextMenu(CreateUserMenu(lblExecAuditor), false, true);
        }

		#region Event TextControlClick
        /// <summary>
        /// The user-field handlers show the dictionary menu at the click point relative to their
        /// own field. Nothing is shown for non-mouse events or when no menu is registered.
        /// </summary>
        private void lblInitiator_LD_TextControlClick(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            ContextMenu c = GetUserMenuForControl(sender);
            if (me!=null && c!=null)
                c.Show(lblInitiator, me.Location);
        }

        private void lblReportReceiver_LD_TextControlClick(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            ContextMenu c = GetUserMenuForControl(sender);
            if (me != null && c != null)
                c.Show(lblReportReceiver, me.Location);
        }

        /// <summary>
        /// The date handlers use the control's ContextMenu property instead of the dictionary,
        /// because CreateDateTimeMenu and CreateDurationMenu do not register their menus there.
        /// </summary>
        private void lblStartDate_LD_TextControlClick(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            LDAdvancedInputBox ldControl = ldExecutionDateEdit1.LdStartDate;
            if (me != null && ldControl.ContextMenu != null)
                ldControl.ContextMenu.Show(ldControl, me.Location);
        }

        private void lblExecDate_LD_TextControlClick(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            LDAdvancedInputBox ldControl = ldExecutionDateEdit1.LdExecDate;
            if (me != null && ldControl.ContextMenu != null)
                ldControl.ContextMenu.Show(ldControl, me.Location);
        }

        private void lblExecutionTime_LD_TextControlClick(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            LDAdvancedInputBox ldControl = ldExecutionDateEdit1.LdExecutionTime;
            if (me != null && ldControl.ContextMenu != null)
                ldControl.ContextMenu.Show(ldControl, me.Location);
        }

        private void lblExecAuditor_LD_TextControlClick(object sender, EventArgs e)
        {
            MouseEventArgs me = e as MouseEventArgs;
            ContextMenu c = GetUserMenuForControl(sender);
            if (me != null && c != null)
                c.Show(lblExecAuditor, me.Location);
        }
		#endregion

		#region Context menus
		/// <summary>
		/// Builds the user-value menu. In Copy mode it holds only undefined, last value, a
		/// separator and system settings. Other modes add current user and select value after
		/// undefined, and Forward mode adds original message for every control except the receivers
		/// control.
		/// </summary>
		protected ContextMenu CreateUserMenu(ILDAdvancedInputBox control)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined"));
            item.Tag = "undefined";
            item.Click += item_Click;
            menu.MenuItems.Add(item);

		    if (CurrentDefMode != InstructionSettingsProvider.DefModes.Copy)
		    {
                item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "currentUser"));
                item.Tag = "currentUser";
                item.Click += item_Click;
                menu.MenuItems.Add(item);

			    item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "selectValue"));
			    item.Tag = "selectValue";
                // A multi-value box opens its own selection; a single box uses the choose-user
                // dialog in itemUser_Click.
                if (control is ILDMultipleAdvancedInputBox)
                    item.Click += delegate(object s, EventArgs e)
                    {
                        ((ILDMultipleAdvancedInputBox)(control)).SelectValues();
                    };
                else
                    item.Click += itemUser_Click;
			    menu.MenuItems.Add(item);
            }
			
            item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "lastValue"));
			item.Tag = "lastValue";
			item.Click += item_Click;
			menu.MenuItems.Add(item);

            item = new MenuItem("-");
            menu.MenuItems.Add(item);

            item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "systemSettings"));
            item.Tag = "systemSettings";
            item.Click += itemSystem_Click;
            menu.MenuItems.Add(item);

            // The receivers control is recognised by its Name, the same way the click handlers
            // identify controls.
            if (CurrentDefMode == InstructionSettingsProvider.DefModes.Forward && control.Name != InstructionDataProvider.RecieversControl.Name)
            {
                item = new MenuItem("-");
                menu.MenuItems.Add(item);

                item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "originalMessage"));
                item.Tag = "originalMessage";
                item.Click += item_Click;
                menu.MenuItems.Add(item);
            }
            // The menu is registered so the text-click handlers can find it. menu.Tag points back
            // to the control, because each item handler locates its target through
            // menuItem.Parent.Tag.
            SetUserMenuForControl(control, menu);

            menu.Tag = control;
            // Clears any earlier choice key on the control.
            control.Tag = "";
            return menu;
		}

        /// <summary>
        /// A menu whose only choice is undefined, used while the auditor field is not under
        /// control; it is registered in the dictionary like a full user menu.
        /// </summary>
        protected ContextMenu CreateUserMenuUndefined(TalbeVia.SmartControls.Interfaces.ILDAdvancedInputBox control)
        {
            ContextMenu menu = new ContextMenu();
            MenuItem item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined"));
            item.Tag = "undefined";
            item.Click += item_Click;
            menu.MenuItems.Add(item);

            SetUserMenuForControl(control, menu);

            menu.Tag = control;
            control.Tag = "";
            return menu;
        }

        /// <summary>
        /// Overwrites an existing entry, so the dictionary always holds the latest menu for a
        /// control.
        /// </summary>
        void SetUserMenuForControl(object control, ContextMenu menu)
        {
            if (_userMenuCollection.ContainsKey(control)) 
                _userMenuCollection[control] = menu;
            else
                _userMenuCollection.Add(control, menu);
        }

        /// <summary>
        /// Returns null when the control has no registered menu.
        /// </summary>
        ContextMenu GetUserMenuForControl(object control)
        {
            ContextMenu menu = null;
            _userMenuCollection.TryGetValue(control, out menu);
            return menu;
        }

        void RemoveUserMenuForControl(object control)
        {
            _userMenuCollection.Remove(control);
        }

	    /// <summary>
	    /// Duration menu: undefined, last value and system settings, plus original message in
	    /// Forward mode. It is not registered in the dictionary and is reached through the
	    /// control's ContextMenu instead.
	    /// </summary>
	    protected ContextMenu CreateDurationMenu(LDUserControl control)
		{
            ContextMenu menu = new ContextMenu();
			MenuItem item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined"));
			item.Tag = "undefined";
			item.Click += item_Click;
			menu.MenuItems.Add(item);

            item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "lastValue"));
			item.Tag = "lastValue";
			item.Click += item_Click;
			menu.MenuItems.Add(item);

            item = new MenuItem("-");
            menu.MenuItems.Add(item);

            item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "systemSettings"));
            item.Tag = "systemSettings";
            item.Click += itemSystem_Click;
            menu.MenuItems.Add(item);

		    if (CurrentDefMode == InstructionSettingsProvider.DefModes.Forward)
		    {
                item = new MenuItem("-");
                menu.MenuItems.Add(item);

                item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "originalMessage"));
                item.Tag = "originalMessage";
                item.Click += item_Click;
                menu.MenuItems.Add(item);
            }

			menu.Tag = control;
			control.Tag = "";
			return menu;
		}

		/// <summary>
		/// Fixed three-item menu with tags Yes, No and LastValue; every item goes through
		/// item_Click.
		/// </summary>
		protected ContextMenu CreateYesNoMenu(LDUserControl control)
		{
			ContextMenu menu = new ContextMenu();
			MenuItem item = new MenuItem("Да");
			item.Tag = "Yes";
			item.Click += item_Click;
			menu.MenuItems.Add(item);
			item = new MenuItem("Нет");
			item.Tag = "No";
			item.Click += item_Click;
			menu.MenuItems.Add(item);
			item = new MenuItem("Последнее использованное значение");
			item.Tag = "LastValue";
			item.Click += item_Click;
			menu.MenuItems.Add(item);
			menu.Tag = control;
			control.Tag = "";
			return menu;
		}

		/// <summary>
		/// Date menu: undefined, current date (omitted in Copy mode), last value, default execution
		/// time when defExecTime is true, and system settings. Forward mode adds original message.
		/// </summary>
		protected ContextMenu CreateDateTimeMenu(LDUserControl control, bool defExecTime)
		{
            ContextMenu menu = new ContextMenu();
            MenuItem item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined"));
            item.Tag = "undefined";
            item.Click += item_Click;
            menu.MenuItems.Add(item);

            if (CurrentDefMode != InstructionSettingsProvider.DefModes.Copy)
            {
                item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "currentDate"));
                item.Tag = "currentDate";
                item.Click += item_Click;
                menu.MenuItems.Add(item);
            }

			item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "lastValue"));
			item.Tag = "lastValue";
			item.Click += item_Click;
			menu.MenuItems.Add(item);

		    if (defExecTime)
			{
				item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "defExecTime"));
				item.Tag = "defExecTime";
				item.Click += item_Click;
				menu.MenuItems.Add(item);
			}
            item = new MenuItem("-");
            menu.MenuItems.Add(item);

            item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "systemSettings"));
            item.Tag = "systemSettings";
            item.Click += itemSystem_Click;
            menu.MenuItems.Add(item);

            if (CurrentDefMode == InstructionSettingsProvider.DefModes.Forward)
            {
                item = new MenuItem("-");
                menu.MenuItems.Add(item);

                item = new MenuItem(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "originalMessage"));
                item.Tag = "originalMessage";
                item.Click += item_Click;
                menu.MenuItems.Add(item);
            }

			menu.Tag = control;
			// Tag ";" sets up the "date;time" form with both parts empty, the layout that
			// itemDate_Click and itemTime_Click split on.
			control.Tag = ";";
			return menu;
		}

		/// <summary>
		/// Writes the chosen item into the control the menu belongs to. A multi-value box receives
		/// the text and key through SetValue; a single box takes the key as Tag and the text as
		/// RightText. Menus whose Tag is neither kind are ignored.
		/// </summary>
		private void item_Click(object sender, System.EventArgs e)
		{
			MenuItem menuItem = sender as MenuItem;
			if (menuItem == null)
			{
				return;
			}
		    var multipleAdvancedInputBox = menuItem.Parent.Tag as ILDMultipleAdvancedInputBox;
            if (multipleAdvancedInputBox != null)
            {
                multipleAdvancedInputBox.SetValue(menuItem.Text, menuItem.Tag.ToString());
            }
            else
            {
                var advancedInputBox = menuItem.Parent.Tag as ILDAdvancedInputBox;
                if (advancedInputBox != null)
                {
                    var ac = advancedInputBox;
                    ac.Tag = menuItem.Tag;
                    ac.RightText = menuItem.Text;
                }
            }
		}

		/// <summary>
		/// Called from a menu item, where the target is found through the menu's Tag, or from a
		/// button click with the box itself as sender. Any other sender is ignored.
		/// </summary>
		private void itemUser_Click(object sender, System.EventArgs e)
		{
			ILDAdvancedInputBox ac = null;
            if (sender is MenuItem)
            {
                MenuItem menuItem = sender as MenuItem;
                ac = menuItem.Parent.Tag as ILDAdvancedInputBox;
            }
            else if (sender is ILDAdvancedInputBox)
                ac = (ILDAdvancedInputBox)sender;

            if (ac==null)
				return;

			// The dialog caption defaults to a generic one and is replaced with the one matching
			// the target control's Name.
			string caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInstrChooseValue");
			if (ac.Name == lblInitiator.Name)
			{
				caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInstrChooseInitiator");
			}
			else if (ac.Name == lblReportReceiver.Name)
			{
				caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInstrChooseReportReceiver");
			}
			else if (ac.Name == lblExecAuditor.Name)
			{
				caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInstrChooseExecAuditor");
			}
            else if (ac.Name == InstructionDataProvider.RecieversControl.Name)
			{
                caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionInstrChooseReceivers");
			}
            
			// The wait cursor covers the dialog call. A null result means nothing was chosen, and
			// the field keeps its value.
			Cursor = System.Windows.Forms.Cursors.WaitCursor;
            var subj = InstructionDataProvider.WindowManagerRef.OpenInstructionUserDialog(null, caption,
                                                                                          "Users", null);

            Cursor = System.Windows.Forms.Cursors.Default;
            if (subj == null)
            {
                return;
            }

		    // The user's ID goes into Tag and the name into the text, unlike the menu keys other
		    // items store.
		    ac.Tag = subj.ID;
			ac.RightText = subj.Name;
        }

		/// <summary>
		/// Replaces the date part of a "date;time" Tag. For example, Tag "lastValue;defExecTime"
		/// plus an item tagged currentDate gives "currentDate;defExecTime", and the text is both
		/// localized names joined by a space.
		/// </summary>
		private void itemDate_Click(object sender, System.EventArgs e)
		{
			MenuItem menuItem = sender as MenuItem;
			if (menuItem == null)
				return;
			ILDAdvancedInputBox ac = menuItem.Parent.Tag as ILDAdvancedInputBox;
			if (ac == null)
				return;

			object tag = ac.Tag;
			string value;
			if (tag != null)
			{
				string[] tags = tag.ToString().Split(new char[] { ';' });
				tags[0] = menuItem.Tag.ToString();
				// A Tag without ";" keeps only the new date, so "x" becomes "currentDate;" and the
				// text shows just that date name.
				if (tags.Length > 1)
				{
					tag = tags[0] + ";" + tags[1];
					value = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", tags[0]) + " " + GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", tags[1]);
				}
				else
				{
					tag = tags[0] + ";";
					value = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", tags[0]);
				}
			}
			else
			{
				// With no Tag yet, the item key becomes the date part followed by ";".
				tag = string.Format("{0};", menuItem.Tag);
				value = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", menuItem.Tag.ToString());
			}

			ac.Tag = tag;
			ac.RightText = value;
		}

		/// <summary>
		/// Replaces the time part of a "date;time" Tag. For example, "currentDate;" plus an item
		/// tagged defExecTime gives "currentDate;defExecTime", and the text is both localized names
		/// joined by a space.
		/// </summary>
		private void itemTime_Click(object sender, System.EventArgs e)
		{
			MenuItem menuItem = sender as MenuItem;
			if (menuItem == null)
				return;
			ILDAdvancedInputBox ac = menuItem.Parent.Tag as ILDAdvancedInputBox;
			if (ac == null)
				return;

			object tag = ac.Tag;
			string value;
			if (tag != null)
			{
				string[] tags = tag.ToString().Split(new char[] { ';' });
				if (tags.Length > 1)
				{
					tags[1] = menuItem.Tag.ToString();
					tag = string.Format("{0};{1}", tags[0], tags[1]);
					value = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", tags[0]) + " " + GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", tags[1]);
				}
				else
				{
					// A Tag without ";" is replaced by ";" followed by the item key, and the text
					// shows only the item's name.
					string t = menuItem.Tag.ToString();
					tag = string.Format(";{0}", menuItem.Tag);
					value = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", t);
				}
			}
			else
			{
				// With no Tag, the item key followed by ";" is stored.
				tag = string.Format("{0};", menuItem.Tag);
				value = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", menuItem.Tag.ToString());
			}
			ac.Tag = tag;
			ac.RightText = value;
		}

		/// <summary>
		/// Resets a field to what the system applies by default in the current mode. A multi-value
		/// box always becomes undefined.
		/// </summary>
		private void itemSystem_Click(object sender, System.EventArgs e)
		{
			MenuItem menuItem = sender as MenuItem;
			if (menuItem == null)
				return;
			ILDMultipleAdvancedInputBox mlc = (menuItem.Parent.Tag as ILDAdvancedInputBox) as ILDMultipleAdvancedInputBox;
			if (mlc != null)
			{
				mlc.SetValue(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined"), "undefined");
				return;
			}
			ILDAdvancedInputBox ac = menuItem.Parent.Tag as ILDAdvancedInputBox;
			if (ac == null)
				return;
			// New mode picks a default per field: current user for initiator and report receiver,
			// current date for start date, default execution time for exec date, undefined for
			// auditor and receivers, and system settings for execution time. Any other field is
			// left unchanged.
			switch (CurrentDefMode)
			{
				case InstructionSettingsProvider.DefModes.New:
					if (ac.Name == lblInitiator.Name || ac.Name == lblReportReceiver.Name)
					{
						ac.Tag = "currentUser";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "currentUser");
					}
					else if (ac.Name == ldExecutionDateEdit1.LdStartDate.Name)
					{
						ac.Tag = "currentDate";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "currentDate");
					}
					else if (ac.Name == ldExecutionDateEdit1.LdExecDate.Name)
					{
						ac.Tag = "defExecTime";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "defExecTime");
					}
					else if (ac.Name == lblExecAuditor.Name || ac.Name == InstructionDataProvider.RecieversControl.Name)
					{
						ac.Tag = "undefined";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined");
					}
					else if (ac.Name == ldExecutionDateEdit1.LdExecutionTime.Name)
					{
						ac.Tag = "systemSettings";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "systemSettings");
					}
					break;

				// Copy mode sends every field to its last value.
				case InstructionSettingsProvider.DefModes.Copy:
					ac.Tag = "lastValue";
					ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "lastValue");
					break;

				// Forward mode makes receivers undefined and the report receiver the current user;
				// every other field takes the original message's value.
				case InstructionSettingsProvider.DefModes.Forward:
					if (ac.Name == InstructionDataProvider.RecieversControl.Name)
					{
						ac.Tag = "undefined";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "undefined");
					}
					else if (ac.Name == lblReportReceiver.Name)
					{
						ac.Tag = "currentUser";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "currentUser");
					}
					else
					{
						ac.Tag = "originalMessage";
						ac.RightText = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "originalMessage");
					}
					break;
			}
		}
		#endregion

		#region Size changed handlers
		/// <summary>
		/// Lays out the tab on every resize. Left captions are aligned first, then each row is
		/// sized to fill the space left of the execution-date block.
		/// </summary>
		protected virtual void LDInstructionTabMail_SizeChanged(object sender, System.EventArgs e)
        {
			// Without a data provider the controls are not bound yet, so layout is skipped.
			if (InstructionDataProvider == null)
				return;

			LDAdvancedInputBox[] aboxes = new LDAdvancedInputBox[] { lblInitiator, lblReportReceiver, lblExecAuditor,
																	lblInfo, lblSubject, lblReceiver, lblSender, ldTask};
			setSpaceToLeftBoundEqual(aboxes);

		    // Left column width is the panel width minus the date block minus a 5 px gap; for
		    // example, 607 − 240 − 5 = 362.
		    int panelWidth1 = ldPanelControl3.Width - ldExecutionDateEdit1.Width - 5;
			ldPanelControl4.Width = panelWidth1;

			lblSender.SetSize(new Size(panelWidth1, lblSender.Height));
			lblInitiator.SetSize(new Size(panelWidth1, lblInitiator.Height));
			lblReportReceiver.SetSize(new Size(panelWidth1, lblReportReceiver.Height));
            // The auditor row gives up lblInitiator.SpaceToRightBound pixels, and lblControlType
            // takes exactly that width beside it.
            lblExecAuditor.SetSize(new Size(panelWidth1 - lblInitiator.SpaceToRightBound, lblExecAuditor.Height));
			lblControlType.Size = new Size(lblInitiator.SpaceToRightBound, lblControlType.Height);
            // ldTask narrows from its own current width by lblInfo's X offset, while lblInfo fills
            // the rest of panel 3 from its offset.
            ldTask.Size = new Size(ldTask.Width - lblInfo.Location.X, ldTask.Height);
            lblInfo.SetSize(new Size(ldPanelControl3.Width - lblInfo.Location.X, lblInfo.Height));
            // The receiver row leaves room for the date block. When the in-work box shows, it gets
            // the date block's width minus the limit indicator.
            if (lblReceiver.Visible)
            {
                if (btnInWork.Visible)
                {
                    btnInWork.SetSize(new Size(ldExecutionDateEdit1.Width - _receiversLimitIndicator.Width, btnInWork.Height));
                    lblReceiver.SetSize(new Size(ldPanelControl10.Width - ldExecutionDateEdit1.Width, lblReceiver.Height));
                }
                else
                {
                    lblReceiver.SetSize(new Size(ldPanelControl10.Width - ldExecutionDateEdit1.Width, lblReceiver.Height));
                }
            }
			// Starts from the value just equalized above, adds lblInfo's offset and 2 px for
			// borders, and copies the result to ldTask. For example, 110 equalized width with
			// offset 0 gives 112 for both.
			lblSubject.SpaceToLeftBound += lblInfo.Location.X;
			lblSubject.SpaceToLeftBound += 1; // borders
			lblSubject.SpaceToLeftBound += 1;
			lblSubject.SetSize();
			ldTask.SpaceToLeftBound = lblSubject.SpaceToLeftBound;
			ldTask.SetSize();
        }

		/// <summary>
		/// Single-column layout variant: panel 3 is one row high, the initiator spans the full
		/// panel width aligned with lblInfo, and the receiver row sits 3 px from the top at the
		/// initiator's width.
		/// </summary>
		protected void LDInstructionTabMessage_SizeChanged(object sender, System.EventArgs e)
		{
			if (InstructionDataProvider == null)
				return;

			LDAdvancedInputBox[] aboxes = new LDAdvancedInputBox[] { lblInitiator, lblInfo, lblSubject, lblReceiver};
			setSpaceToLeftBoundEqual(aboxes);

            ldPanelControl3.Height = lblInitiator.Height;
            int panelWidth1 = ldPanelControl3.Width;
            ldPanelControl4.Width = panelWidth1;
            lblInitiator.SetSize(new Size(panelWidth1, lblInitiator.Height));
            lblInitiator.Location = new System.Drawing.Point(lblInfo.Location.X, lblInitiator.Location.Y);
            lblInfo.SetSize(new Size(ldPanelControl11.Width - lblInfo.Location.X, lblInfo.Height));
            if (lblReceiver.Visible)
            {
                lblReceiver.Location = new System.Drawing.Point(lblInfo.Location.X, 3);
                lblReceiver.SetSize(new Size(lblInitiator.Width, lblReceiver.Height));
            }
			lblSubject.SpaceToLeftBound += lblInfo.Location.X;
			lblSubject.SetSize();
			ldTask.SpaceToLeftBound = lblSubject.SpaceToLeftBound;
			ldTask.SetSize();

        }

        /// <summary>
        /// Measures each visible box's left caption in bold through a temporary auto-size label,
        /// adds the left image's width when the box has an image, and applies the largest total to
        /// every visible box. For example, captions of 80 and 95 px, the second with a 16 px image,
        /// give 111. It returns 0 and changes nothing when no visible box measures wider than zero.
        /// </summary>
        public int setSpaceToLeftBoundEqual(LDAdvancedInputBox[] aboxes)
        {
            var boxes = new List<LDAdvancedInputBox>( aboxes );
            int spaceToLeftBoundEqual = 0;

			Label labelForMeasurement = new Label();
            labelForMeasurement.AutoSize = true;
            foreach (LDAdvancedInputBox box in boxes)
			{
                if (box.Visible)
                { 
                    Control c = box.CurrentLeft;
                    labelForMeasurement.Font = new Font(c.Font, FontStyle.Bold);
                    labelForMeasurement.Text = c.Text;
                    int newSBLTB = labelForMeasurement.PreferredSize.Width;
                    if (box.LeftImageType != LDAdvancedInputBox.enumImageControlType.None) 
						newSBLTB += box.LeftImageControl.control.Size.Width;
                    if (newSBLTB > spaceToLeftBoundEqual) 
						spaceToLeftBoundEqual = newSBLTB;
                }
			}

			if (spaceToLeftBoundEqual > 0)
				foreach (LDAdvancedInputBox box in boxes)
                    if (box.Visible)
					    box.SpaceToLeftBound=spaceToLeftBoundEqual;

			return spaceToLeftBoundEqual;
        }
        #endregion

        /// <summary>
        /// Raises SizeChanged without a real size change, so the designer-wired layout handler runs
        /// again.
        /// </summary>
        public override void SetSize()
		{
			this.OnSizeChanged(new System.EventArgs());
		}

        /// <summary>
        /// Shows or hides one row group, then re-docks the execution-date block and recomputes the
        /// height of panel 3.
        /// </summary>
        public override void DisplayPanel(TypePanelInstructionCard panel, bool visible)
        {
            base.DisplayPanel(panel, visible);
            switch (panel)
			{
				case TypePanelInstructionCard.ExecControllerData:
					ldPanelControl8.Visible=visible;
					break;

				case TypePanelInstructionCard.ExecutionDate:
                    // Undocking before hiding keeps a hidden date block from holding its docked
                    // space.
                    DockStyle ds = ldExecutionDateEdit1.Dock;
                    if (!visible && ds != DockStyle.None)
                    {
                        ldExecutionDateEdit1.Dock = DockStyle.None;
                    }
					ldExecutionDateEdit1.Visible = visible;
					
					break;

				case TypePanelInstructionCard.ReportReceiver:
					ldPanelControl7.Visible=visible;
					break;
			
				case TypePanelInstructionCard.ReportResult:
					ldPanelControl6.Visible=visible;
					break;

				case TypePanelInstructionCard.None:
					break;

				case TypePanelInstructionCard.InstructionSysContent:
					break;

				default:
					break;
			}
            // With any left-column row visible, the date block docks right beside them; with none,
            // it docks to the top across the full width.
            if (ldPanelControl6.Visible || ldPanelControl7.Visible || ldPanelControl8.Visible)
            {
                if (ldExecutionDateEdit1.Dock != DockStyle.Right && ldExecutionDateEdit1.Visible)
                {
                    ldExecutionDateEdit1.Dock = DockStyle.Right;
                }

            }
			else
            {
                if (ldExecutionDateEdit1.Visible)
                {
                    ldExecutionDateEdit1.Dock = DockStyle.Top;
                }
                
            }
            // A visible date block fixes the height at three rows (3 × 32 = 96 with designer
            // sizes); otherwise the height is the sum of the visible rows, for example 32 when
            // only the report receiver row shows.
            if (ldExecutionDateEdit1.Visible)
            {
                ldPanelControl3.Height = 3 * ldPanelControl6.Height;
            }
            else
            {
                ldPanelControl3.Height = (ldPanelControl6.Visible ? ldPanelControl6.Height : 0) + 
                    (ldPanelControl7.Visible ? ldPanelControl7.Height : 0) +
                    (ldPanelControl8.Visible ? ldPanelControl8.Height : 0);
            }
        }

		/// <summary>
		/// Reapplies localized captions to the base and to each named child control, including the
		/// execution-date block.
		/// </summary>
		public override void RestoreLocalizationControl()
		{
			base.RestoreLocalizationControl();
			DocumentBasisPageGroup.RestoreLocalizationControl();
			lblSubject.RestoreLocalizationControl();
            lblReceiver.RestoreLocalizationControl();
            ldTask.RestoreLocalizationControl();
			lblInfo.RestoreLocalizationControl();
			lblInitiator.RestoreLocalizationControl();
			lblReportReceiver.RestoreLocalizationControl();
			ldExecutionDateEdit1.RestoreLocalizationControl();
			lblExecAuditor.RestoreLocalizationControl();
            lblControlType.RestoreLocalizationControl();
			btnInWork.RestoreLocalizationControl();
		}

		/// <summary>
		/// Resets every field from the instruction, then derives the under-control state from
		/// INSTRUCTIONPRIORITY. A stored 4, or any value other than 2, disables lblControlType and
		/// enables the auditor with a Label on its left. A stored 2 does the reverse and leaves a
		/// Button.
		/// </summary>
		public override void ResetControls()
		{
			base.ResetControls();
			lblSubject.ResetRightControl();
            ldTask.ResetRightControl();
			lblReceiver.ResetRightControl();
			lblInitiator.ResetRightControl();
			lblReportReceiver.ResetRightControl();
			lblExecAuditor.ResetRightControl();
		    lblControlType.ResetRightControl();
		    // A null main page Tag falls back to Guid.Empty as the attribute key, the same as in
		    // the toggle handler.
		    var mainPageControlKey = (Guid?) instructionDataProvider.mainPageControl.Tag ?? Guid.Empty;
            bool underControl = instructionDataProvider.DisplayedInstructionObject.GetAttributeLong(mainPageControlKey, "INSTRUCTIONPRIORITY") != PriorityNormal;
            lblControlType.Enabled = !underControl;
            lblExecAuditor.CurrentRight.Enabled = underControl;
            lblExecAuditor.CurrentLeft.Enabled = underControl;
            lblExecAuditor.LeftControlType = underControl
                ? LDAdvancedInputBox.enumLeftControlType.Label
                : LDAdvancedInputBox.enumLeftControlType.Button;

			btnInWork.ResetRightControl();
            lblSender.ResetRightControl();
			lblCreateDateTime.ResetRightControl();
		}

        private void lblInfo_Paint(object sender, PaintEventArgs e)
        {
        }
	}
}
