/*
 * Shows the executors of a runtime task in a layout-hosted executors control and writes the user's
 * edits back to that task. Initialize stores the task, creates a user auto-search filter and
 * subscribes to Load. On Load, LoadData fills the executors control from the task's executor
 * vocabulary names. Later, HasChanges, ValidateData and ApplyChanges read from that control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.SmartControls.InstructionSmartControls;
using TalbeVia.SmartControls.InstructionSmartControls.InstructionSettings;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.VisualControls.InstructionNavigateLayOutControls;
using log4net;
using System.Reflection;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraLayout;
using DevExpress.XtraTab;

namespace TalbeVia.SmartControls.TasksSmartControls
{
    public class LDTaskTab : DevExpress.XtraEditors.XtraUserControl
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        public InstructionSettingsProvider.DefModes CurrentDefMode;
        private IRuntimeTask _displayedTask;
        private BasicUserAutoSearchFilter _basicUserAutoSearchFilter;

        private IContainer components;
        public ExecutorsControl lblExecuters;
        public LDAdvancedInputBox lblText;
        public LDExecutionDateEdit ldExecutionDateEdit1;
        private LDLayOutControl layoutControl;
        private LayoutControlGroup layoutControlGroup;
        private EmptySpaceItem emptySpaceItem1;
        private LayoutControlItem lciExecutors;

        public bool NeedValidate { get; set; }

        public LDTaskTab()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this before the control loads, because the Load handler reads _displayedTask and
        /// the filter. Each call adds the handler again, so two calls make LoadData run twice on
        /// load.
        /// </summary>
        public void Initialize(IRuntimeTask task)
        {
            _basicUserAutoSearchFilter = new BasicUserAutoSearchFilter(VocabulariesLists.Instance);
            _displayedTask = task;
            InitAutoSearchAndRecognition();
         
            Load += LDTaskTab_Load;
        }

        void LDTaskTab_Load(object sender, EventArgs e)
        {
            LoadData();
        }

        private void InitAutoSearchAndRecognition()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        public void LoadData()
        {
            lblExecuters.InitControl(_displayedTask,
                _displayedTask.ExecuterVocabulariesNames().ToList(), _basicUserAutoSearchFilter);

        }

        /// <summary>
        /// A task whose state is New or Changed counts as changed without asking the executors
        /// control. Otherwise the control's own change tracking decides.
        /// </summary>
        public Boolean HasChanges()
        {
            if (_displayedTask.State == ObjectState.New || _displayedTask.State == ObjectState.Changed)
                return true;

            if (lblExecuters.HasChanges()) return true;
            return false;
        }

        public bool ValidateData()
        {

            return lblExecuters.Validate();
        }
        public bool DataValidated
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// The task must implement IExecutorsContainer, or the cast throws InvalidCastException.
        /// The result is true whenever the update call returns.
        /// </summary>
        public bool ApplyChanges()
        {
            ((IExecutorsContainer)_displayedTask).UpdateExecutorsBySubjectInfo(lblExecuters.GetRecognizedBoxes());
            return true;
        }

        /// <summary>
        /// In the 611x300 root group, the executors item takes the top 54 pixels and the empty
        /// space item fills the remaining 246.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(LDTaskTab));
            this.layoutControl = new LDLayOutControl();
            this.lblExecuters = new ExecutorsControl();
            this.layoutControlGroup = new LayoutControlGroup();
            this.emptySpaceItem1 = new EmptySpaceItem();
            this.lciExecutors = new LayoutControlItem();
            this.lblText = new LDAdvancedInputBox();
            this.ldExecutionDateEdit1 = new LDExecutionDateEdit();
            ((ISupportInitialize)(this.layoutControl)).BeginInit();
            this.layoutControl.SuspendLayout();
            ((ISupportInitialize)(this.layoutControlGroup)).BeginInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).BeginInit();
            ((ISupportInitialize)(this.lciExecutors)).BeginInit();
            this.SuspendLayout();
            // 
            // layoutControl
            // 
            this.layoutControl.Controls.Add(this.lblExecuters);
            this.layoutControl.Dock = DockStyle.Fill;
            this.layoutControl.ForeColor = Color.Transparent;
            this.layoutControl.Location = new Point(0, 0);
            this.layoutControl.Name = "layoutControl";
            this.layoutControl.OptionsCustomizationForm.DesignTimeCustomizationFormPositionAndSize = new Rectangle(627, 201, 250, 350);
            this.layoutControl.Root = this.layoutControlGroup;
            this.layoutControl.Size = new Size(611, 300);
            this.layoutControl.TabIndex = 40;
            this.layoutControl.Text = "ldLayOutControl1";
            // 
            // lblExecuters
            // 
            this.lblExecuters.AutoSearchEntityNames = ((List<string>)(resources.GetObject("lblExecuters.AutoSearchEntityNames")));
            this.lblExecuters.BackColor = Color.Transparent;
            this.lblExecuters.DisplayedObject = null;
            this.lblExecuters.ForeColor = Color.Transparent;
            this.lblExecuters.Location = new Point(2, 2);
            this.lblExecuters.MinimumSize = new Size(0, 50);
            this.lblExecuters.Name = "lblExecuters";
            this.lblExecuters.NeedValidate = true;
            this.lblExecuters.RightText = "";
            this.lblExecuters.Size = new Size(607, 50);
            this.lblExecuters.TabIndex = 5;
            // 
            // layoutControlGroup
            // 
            this.layoutControlGroup.CustomizationFormText = "Root";
            this.layoutControlGroup.EnableIndentsWithoutBorders = DefaultBoolean.True;
            this.layoutControlGroup.GroupBordersVisible = false;
            this.layoutControlGroup.Items.AddRange(new BaseLayoutItem[] {
            this.emptySpaceItem1,
            this.lciExecutors});
            this.layoutControlGroup.Location = new Point(0, 0);
            this.layoutControlGroup.Name = "Root";
            this.layoutControlGroup.Padding = new DevExpress.XtraLayout.Utils.Padding(0, 0, 0, 0);
            this.layoutControlGroup.Size = new Size(611, 300);
            this.layoutControlGroup.Text = "Root";
            this.layoutControlGroup.TextVisible = false;
            // 
            // emptySpaceItem1
            // 
            this.emptySpaceItem1.AllowHotTrack = false;
            this.emptySpaceItem1.CustomizationFormText = "emptySpaceItem1";
            this.emptySpaceItem1.Location = new Point(0, 54);
            this.emptySpaceItem1.Name = "emptySpaceItem1";
            this.emptySpaceItem1.Size = new Size(611, 246);
            this.emptySpaceItem1.Text = "emptySpaceItem1";
            this.emptySpaceItem1.TextSize = new Size(0, 0);
            // 
            // lciExecutors
            // 
            this.lciExecutors.Control = this.lblExecuters;
            this.lciExecutors.CustomizationFormText = "lciExecutors";
            this.lciExecutors.Location = new Point(0, 0);
            this.lciExecutors.Name = "lciExecutors";
            this.lciExecutors.Size = new Size(611, 54);
            this.lciExecutors.Text = "lciExecutors";
            this.lciExecutors.TextSize = new Size(0, 0);
            this.lciExecutors.TextToControlDistance = 0;
            this.lciExecutors.TextVisible = false;
            // 
            // lblText
            // 
            this.lblText.Appearance.BackColor = Color.FromArgb(235, 236, 239);
            this.lblText.Appearance.Options.UseBackColor = true;
            this.lblText.AutoSearchEnabled = false;
            this.lblText.AutoSearchEngine = null;
            this.lblText.AutoSearchEntityNames = ((List<string>)(resources.GetObject("lblText.AutoSearchEntityNames")));
            this.lblText.AutoSearchFilter = null;
            this.lblText.BindingAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblText.CurrentRightBorderStyle = BorderStyles.Default;
            this.lblText.CurrentRightReadOnly = false;
            this.lblText.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.InstructionReceiverAttr;
            this.lblText.HAlignLeftImageControl = HorzAlignment.Near;
            this.lblText.HAlignLeftTextControl = HorzAlignment.Near;
            this.lblText.HyperLinkFunctionEnabled = false;
            this.lblText.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Button;
            this.lblText.LeftImageControlEnabled = true;
            this.lblText.LeftImageLocalizationName = "SymbolInformation";
            this.lblText.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblText.LocalizationName = "btnInfo";
            this.lblText.Location = new Point(0, 1);
            this.lblText.MaxLength = 0;
            this.lblText.MinimumSize = new Size(0, 26);
            this.lblText.Name = "lblText";
            this.lblText.NeedValidate = true;
            this.lblText.NoTextChanged = false;
            this.lblText.ResourceName = "btnInfo";
            this.lblText.RightControlType = LDAdvancedInputBox.enumRightControlType.MemoEdit;
            this.lblText.RightText = "";
            this.lblText.RightValue = null;
            this.lblText.Size = new Size(577, 31);
            this.lblText.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblText.SpaceToLeftBound = 180;
            this.lblText.SpaceToRightBound = 0;
            this.lblText.TabIndex = 30;
            this.lblText.ToolTip = "";
            this.lblText.ToolTipLeftImageControl = "";
            this.lblText.ToolTipRight = "";
            this.lblText.ToolTipTitleLeftImageControl = "";
            // 
            // ldExecutionDateEdit1
            // 
            this.ldExecutionDateEdit1.AutoSize = true;
            this.ldExecutionDateEdit1.Dock = DockStyle.Top;
            this.ldExecutionDateEdit1.ExecutionTimeVisible = true;
            this.ldExecutionDateEdit1.Location = new Point(398, 0);
            this.ldExecutionDateEdit1.MinimumSize = new Size(240, 0);
            this.ldExecutionDateEdit1.Name = "ldExecutionDateEdit1";
            this.ldExecutionDateEdit1.NeedValidate = true;
            this.ldExecutionDateEdit1.ReadOnly = false;
            this.ldExecutionDateEdit1.Size = new Size(240, 96);
            this.ldExecutionDateEdit1.TabIndex = 1;
            // 
            // LDTaskTab
            // 
            this.Appearance.BackColor = Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.Controls.Add(this.layoutControl);
            this.Name = "LDTaskTab";
            this.Size = new Size(611, 300);
            ((ISupportInitialize)(this.layoutControl)).EndInit();
            this.layoutControl.ResumeLayout(false);
            ((ISupportInitialize)(this.layoutControlGroup)).EndInit();
            ((ISupportInitialize)(this.emptySpaceItem1)).EndInit();
            ((ISupportInitialize)(this.lciExecutors)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
