using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using static TalbeVia.CommonConstants.InstructionConstants;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.SmartControls
{
    public class TaskPropGeneralTab : ProcessorView
    {
        private static ILog __log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        protected override string LoadMode
        {
            get
            {
                __log.Debug("Свойство LoadMode, get");
                return "AllAttributes";
            }
        }

        protected override BusinessObjects.Base.LoadSchema LoadSchema
        {
            get
            {
                var loadSchema = InstructionFolder.IsFolderOfClass(this.DisplayedObject, FolderClass.Common)
                                                    ? new BusinessObjects.Base.LoadSchema("INSTRUCTIONFOLDER",
                                                                                          CommonTypes.ServerTypes.
                                                                                              GroupAttributes.Default,
                                                                                          new string[]
                                                                                              {
                                                                                                  "SUBFOLDERS",
                                                                                                  "CreateDateTime",
                                                                                                  "Creator"
                                                                                              }, null, null, null)
                                                    : new BusinessObjects.Base.LoadSchema(CommonTypes.ServerTypes.
                                                                                              GroupAttributes.Default);
                return loadSchema;

            }
        }

        protected override Control DataControl
        {
            get
            {
                return this.pnlHolder;
            }
        }
        
        public TaskPropGeneralTab()
        {
            __log.Debug("Конструктор, вход");
            this.DisplayedObject = null;
            this.InitializeComponent();
            this.imgType.Image = GuiBase.TalbeViaResourceManager.Instance.GetImage("FormsGroup", "(32) ObjectType_Task", new System.Drawing.Size(32, 32));
            this.lblObjectType.Text = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblObjectType_Task");
            __log.Debug("Конструктор, выход");
        }

        protected override void DisplayData()
        {
            __log.Debug("Метод DisplayData, вход");
            var task = this.DisplayedObject as TalbeVia.BusinessObjects.Interfaces.IRuntimeTask;
            if (task == null)
                return;
            this.txtName.Text = task.Name ?? string.Empty;
            this.txtName.Properties.MaxLength = task.GetNameMaxLength();
            this.txtType.Text = task.Type == null ? string.Empty : task.Type.Name;
            this.txtState.Text = task.GetStateAsString() ?? string.Empty;
            this.txtContains.Text = string.Format(GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "txtTaskContainsFormat"),
                                            task.GetVersionsCount(), task.GetDocumentsCount(), task.GetInstructionsCount());

            this.txtEditedDate.Text = task.GetDateEditedAt().HasValue ? task.GetDateEditedAt().Value.ToString() : string.Empty;
            this.txtEditedBy.Text = task.GetEditedByAsString() ?? string.Empty;
            this.txtActivatedDate.Text = task.GetDateActivatedAt().HasValue ? task.GetDateActivatedAt().Value.ToString() : string.Empty;
            this.txtActivatedBy.Text = task.GetActivatedByAsString() ?? string.Empty;
            this.txtTakenOffDate.Text = task.GetDateTakenOffAt().HasValue ? task.GetDateTakenOffAt().ToString() : string.Empty;
            this.txtTakenOffBy.Text = task.GetTakenOffByAsString() ?? string.Empty;
            this.txtCreatedDate.Text = task.GetDateCreatedAt().HasValue ? task.GetDateCreatedAt().ToString() : string.Empty;
            this.txtCreatedBy.Text = task.GetCreatedByAsString() ?? string.Empty;
            var workflow = task.Workflow;

            this.txtWorkflow.Text = workflow != null ? workflow.Workflow != null ? workflow.Workflow.Attributes.GetString("Name") : string.Empty : string.Empty;
            ubUrl.InitializeByBusinessObject(task);
            this.txtIdentifier.Text = task.ID.ToString();
            this.txtComment.Text = task.Comment;

            this.txtComment.Properties.MaxLength = task.GetCommentMaxLength();

            GuiBase.SpellCheckerHelper.Instance.RegisterType(typeof(DevExpress.XtraEditors.MemoEdit), GuiBase.SpellCheckerHelper.SpellCheckerControlType.MemoEdit);
            this.spellCheckers = GuiBase.SpellCheckerHelper.Instance.InitSpellCheckingForControls(new System.Collections.Generic.List<System.Windows.Forms.Control>() { this.txtComment });
            if (this.spellCheckers != null && this.spellCheckers.Count > 0)
                this.spellCheckers.ForEach(p => this.ToDispose.Add(p));

            base.DisplayData();
            __log.Debug("Метод DisplayData, выход");
        }

        public override void BeginEdit()
        {
            var task = this.DisplayedObject as TalbeVia.BusinessObjects.Interfaces.IRuntimeTask;
            this.txtName.Properties.ReadOnly = !task.IsNameEditable();
            this.txtComment.Properties.ReadOnly = false;
            if (this.spellCheckers != null && this.spellCheckers.Count > 0)
                this.spellCheckers[0].Check(this.txtComment);
        }

        public override void EndEdit()
        {
            this.txtName.Properties.ReadOnly = true;
            this.txtComment.Properties.ReadOnly = true;
        }

        public override bool ValidateControl()
        {
            var name = this.txtName.Text.Trim();
            if (name == string.Empty)
            {
                GuiBase.ResourceMessageBox.Show(this, "errNoTaskName", "captionWarning", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                this.txtName.Focus();
                return false;
            }
            var task = this.DisplayedObject.Cast<BusinessObjects.Interfaces.IRuntimeTask>();
            HashSet<char> invalidChars = new HashSet<char>(task.GetNameRestrictedChars());
            if (name.Any(c => invalidChars.Contains(c)))
            {
                GuiBase.ResourceMessageBox.ShowErrorFormat(this, "msgIncorrectSymbolsInTaskNameFormat", String.Concat(invalidChars));
                this.txtName.Focus();
                return false;
            }
            return true;
        }

        public override void ApplyChanges()
        {
            var task = this.DisplayedObject.Cast<TalbeVia.BusinessObjects.Interfaces.IRuntimeTask>();
            task.Name = this.txtName.Text;
            task.Comment = this.txtComment.Text;
        }

        public override bool HasChanges()
        {
            var task = this.DisplayedObject.Cast<TalbeVia.BusinessObjects.Interfaces.IRuntimeTask>();
            return this.IsNameChanged(task) || this.IsCommentChanged(task);
        }

        private bool IsCommentChanged(TalbeVia.BusinessObjects.Interfaces.IRuntimeTask task)
        {
            return task.Comment != this.txtComment.Text.Trim();
        }

        private bool IsNameChanged(TalbeVia.BusinessObjects.Interfaces.IRuntimeTask task)
        {
            return task.Name != this.txtName.Text.Trim();
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.pnlComment = new System.Windows.Forms.Panel();
            this.lblCommentSeparator = new System.Windows.Forms.Label();
            this.lblComment = new System.Windows.Forms.Label();
            this.txtComment = new DevExpress.XtraEditors.MemoEdit();
            this.pnlIdentifier = new System.Windows.Forms.Panel();
            this.label6 = new System.Windows.Forms.Label();
            this.ubUrl = new TalbeVia.SmartControls.Url.UrlBox();
            this.lblUrl = new System.Windows.Forms.Label();
            this.lblIdentifier = new System.Windows.Forms.Label();
            this.txtIdentifier = new DevExpress.XtraEditors.TextEdit();
            this.pnlWorkflow = new System.Windows.Forms.Panel();
            this.lblWorkflow = new System.Windows.Forms.Label();
            this.txtWorkflow = new DevExpress.XtraEditors.TextEdit();
            this.lblWorkflowSeparator = new System.Windows.Forms.Label();
            this.pnlCreated = new System.Windows.Forms.Panel();
            this.lblCreatedBy = new System.Windows.Forms.Label();
            this.lblCreatedDate = new System.Windows.Forms.Label();
            this.txtCreatedBy = new DevExpress.XtraEditors.TextEdit();
            this.txtCreatedDate = new DevExpress.XtraEditors.TextEdit();
            this.lblCreatedSeparator = new System.Windows.Forms.Label();
            this.pnlUncontroled = new System.Windows.Forms.Panel();
            this.lblUncontroledBy = new System.Windows.Forms.Label();
            this.lblUncontroledDate = new System.Windows.Forms.Label();
            this.txtTakenOffBy = new DevExpress.XtraEditors.TextEdit();
            this.txtTakenOffDate = new DevExpress.XtraEditors.TextEdit();
            this.lblUncontroledSeparator = new System.Windows.Forms.Label();
            this.pnlActivated = new System.Windows.Forms.Panel();
            this.lblActivatedBy = new System.Windows.Forms.Label();
            this.txtActivatedBy = new DevExpress.XtraEditors.TextEdit();
            this.lblActivatedDate = new System.Windows.Forms.Label();
            this.txtActivatedDate = new DevExpress.XtraEditors.TextEdit();
            this.lblActivatedSeparator = new System.Windows.Forms.Label();
            this.pnlChanged = new System.Windows.Forms.Panel();
            this.lblChangedBy = new System.Windows.Forms.Label();
            this.txtEditedBy = new DevExpress.XtraEditors.TextEdit();
            this.lblChangedDate = new System.Windows.Forms.Label();
            this.txtEditedDate = new DevExpress.XtraEditors.TextEdit();
            this.lblChangedSeparator = new System.Windows.Forms.Label();
            this.pnlContains = new System.Windows.Forms.Panel();
            this.lblContains = new System.Windows.Forms.Label();
            this.txtContains = new DevExpress.XtraEditors.TextEdit();
            this.lblContainsSeparator = new System.Windows.Forms.Label();
            this.pnlState = new System.Windows.Forms.Panel();
            this.lblState = new System.Windows.Forms.Label();
            this.txtState = new DevExpress.XtraEditors.TextEdit();
            this.lblStateSeparator = new System.Windows.Forms.Label();
            this.pnlObjectType = new System.Windows.Forms.Panel();
            this.txtType = new DevExpress.XtraEditors.TextEdit();
            this.lblType = new System.Windows.Forms.Label();
            this.txtName = new DevExpress.XtraEditors.TextEdit();
            this.lblObjectType = new System.Windows.Forms.Label();
            this.imgType = new System.Windows.Forms.PictureBox();
            this.tlpTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.pnlHolder.SuspendLayout();
            this.pnlComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
            this.pnlIdentifier.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
            this.pnlWorkflow.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtWorkflow.Properties)).BeginInit();
            this.pnlCreated.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreatedBy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreatedDate.Properties)).BeginInit();
            this.pnlUncontroled.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtTakenOffBy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTakenOffDate.Properties)).BeginInit();
            this.pnlActivated.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtActivatedBy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtActivatedDate.Properties)).BeginInit();
            this.pnlChanged.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditedBy.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditedDate.Properties)).BeginInit();
            this.pnlContains.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtContains.Properties)).BeginInit();
            this.pnlState.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtState.Properties)).BeginInit();
            this.pnlObjectType.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).BeginInit();
            this.tlpTableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(480, 600);
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.tlpTableLayoutPanel);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Margin = new System.Windows.Forms.Padding(0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(480, 600);
            this.pnlHolder.TabIndex = 0;
            this.pnlHolder.Visible = false;
            // 
            // pnlComment
            // 
            this.pnlComment.Controls.Add(this.lblCommentSeparator);
            this.pnlComment.Controls.Add(this.lblComment);
            this.pnlComment.Controls.Add(this.txtComment);
            this.pnlComment.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlComment.Location = new System.Drawing.Point(0, 507);
            this.pnlComment.Margin = new System.Windows.Forms.Padding(0);
            this.pnlComment.Name = "pnlComment";
            this.pnlComment.Padding = new System.Windows.Forms.Padding(0, 0, 0, 10);
            this.pnlComment.Size = new System.Drawing.Size(480, 93);
            this.pnlComment.TabIndex = 9;
            // 
            // lblCommentSeparator
            // 
            this.lblCommentSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCommentSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCommentSeparator.Enabled = false;
            this.lblCommentSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblCommentSeparator.Name = "lblCommentSeparator";
            this.lblCommentSeparator.Size = new System.Drawing.Size(473, 2);
            this.lblCommentSeparator.TabIndex = 38;
            // 
            // lblComment
            // 
            this.lblComment.Location = new System.Drawing.Point(6, 10);
            this.lblComment.Name = "lblComment";
            this.lblComment.Size = new System.Drawing.Size(120, 18);
            this.lblComment.TabIndex = 0;
            this.lblComment.Text = "lblComment";
            // 
            // txtComment
            // 
            this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtComment.Location = new System.Drawing.Point(6, 31);
            this.txtComment.Margin = new System.Windows.Forms.Padding(0);
            this.txtComment.Name = "txtComment";
            this.txtComment.Properties.MaxLength = 4000;
            this.txtComment.Properties.ReadOnly = true;
            this.txtComment.Size = new System.Drawing.Size(461, 52);
            this.txtComment.TabIndex = 0;
            // 
            // pnlIdentifier
            // 
            this.pnlIdentifier.Controls.Add(this.label6);
            this.pnlIdentifier.Controls.Add(this.ubUrl);
            this.pnlIdentifier.Controls.Add(this.lblUrl);
            this.pnlIdentifier.Controls.Add(this.lblIdentifier);
            this.pnlIdentifier.Controls.Add(this.txtIdentifier);
            this.pnlIdentifier.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlIdentifier.Location = new System.Drawing.Point(3, 447);
            this.pnlIdentifier.Name = "pnlIdentifier";
            this.pnlIdentifier.Size = new System.Drawing.Size(474, 57);
            this.pnlIdentifier.TabIndex = 8;
            // 
            // label6
            // 
            this.label6.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.label6.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label6.Enabled = false;
            this.label6.Location = new System.Drawing.Point(4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(467, 2);
            this.label6.TabIndex = 65;
            // 
            // ubUrl
            // 
            this.ubUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ubUrl.Location = new System.Drawing.Point(129, 10);
            this.ubUrl.Name = "ubUrl";
            this.ubUrl.Size = new System.Drawing.Size(332, 18);
            this.ubUrl.TabIndex = 1;
            this.ubUrl.TabStop = false;
            // 
            // lblUrl
            // 
            this.lblUrl.Location = new System.Drawing.Point(3, 10);
            this.lblUrl.Name = "lblUrl";
            this.lblUrl.Size = new System.Drawing.Size(120, 18);
            this.lblUrl.TabIndex = 0;
            this.lblUrl.Text = "lblUrl";
            // 
            // lblIdentifier
            // 
            this.lblIdentifier.Location = new System.Drawing.Point(3, 35);
            this.lblIdentifier.Name = "lblIdentifier";
            this.lblIdentifier.Size = new System.Drawing.Size(120, 18);
            this.lblIdentifier.TabIndex = 2;
            this.lblIdentifier.Text = "lblIdentifier";
            // 
            // txtIdentifier
            // 
            this.txtIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtIdentifier.Location = new System.Drawing.Point(129, 35);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtIdentifier.Properties.ReadOnly = true;
            this.txtIdentifier.Size = new System.Drawing.Size(332, 18);
            this.txtIdentifier.TabIndex = 3;
            this.txtIdentifier.TabStop = false;
            // 
            // pnlWorkflow
            // 
            this.pnlWorkflow.Controls.Add(this.lblWorkflow);
            this.pnlWorkflow.Controls.Add(this.txtWorkflow);
            this.pnlWorkflow.Controls.Add(this.lblWorkflowSeparator);
            this.pnlWorkflow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlWorkflow.Location = new System.Drawing.Point(3, 409);
            this.pnlWorkflow.Name = "pnlWorkflow";
            this.pnlWorkflow.Size = new System.Drawing.Size(474, 32);
            this.pnlWorkflow.TabIndex = 7;
            // 
            // lblWorkflow
            // 
            this.lblWorkflow.Location = new System.Drawing.Point(4, 10);
            this.lblWorkflow.Name = "lblWorkflow";
            this.lblWorkflow.Size = new System.Drawing.Size(120, 18);
            this.lblWorkflow.TabIndex = 63;
            this.lblWorkflow.Text = "lblWorkflow";
            // 
            // txtWorkflow
            // 
            this.txtWorkflow.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtWorkflow.Location = new System.Drawing.Point(129, 10);
            this.txtWorkflow.Name = "txtWorkflow";
            this.txtWorkflow.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtWorkflow.Properties.ReadOnly = true;
            this.txtWorkflow.Size = new System.Drawing.Size(332, 18);
            this.txtWorkflow.TabIndex = 0;
            this.txtWorkflow.TabStop = false;
            // 
            // lblWorkflowSeparator
            // 
            this.lblWorkflowSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblWorkflowSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblWorkflowSeparator.Enabled = false;
            this.lblWorkflowSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblWorkflowSeparator.Name = "lblWorkflowSeparator";
            this.lblWorkflowSeparator.Size = new System.Drawing.Size(467, 2);
            this.lblWorkflowSeparator.TabIndex = 60;
            // 
            // pnlCreated
            // 
            this.pnlCreated.Controls.Add(this.lblCreatedBy);
            this.pnlCreated.Controls.Add(this.lblCreatedDate);
            this.pnlCreated.Controls.Add(this.txtCreatedBy);
            this.pnlCreated.Controls.Add(this.txtCreatedDate);
            this.pnlCreated.Controls.Add(this.lblCreatedSeparator);
            this.pnlCreated.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlCreated.Location = new System.Drawing.Point(3, 346);
            this.pnlCreated.Name = "pnlCreated";
            this.pnlCreated.Size = new System.Drawing.Size(474, 57);
            this.pnlCreated.TabIndex = 6;
            // 
            // lblCreatedBy
            // 
            this.lblCreatedBy.Location = new System.Drawing.Point(4, 35);
            this.lblCreatedBy.Name = "lblCreatedBy";
            this.lblCreatedBy.Size = new System.Drawing.Size(120, 18);
            this.lblCreatedBy.TabIndex = 59;
            this.lblCreatedBy.Text = "lblCreatedBy";
            // 
            // lblCreatedDate
            // 
            this.lblCreatedDate.Location = new System.Drawing.Point(4, 10);
            this.lblCreatedDate.Name = "lblCreatedDate";
            this.lblCreatedDate.Size = new System.Drawing.Size(120, 18);
            this.lblCreatedDate.TabIndex = 58;
            this.lblCreatedDate.Text = "lblCreatedDate";
            // 
            // txtCreatedBy
            // 
            this.txtCreatedBy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreatedBy.Location = new System.Drawing.Point(129, 35);
            this.txtCreatedBy.Name = "txtCreatedBy";
            this.txtCreatedBy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreatedBy.Properties.ReadOnly = true;
            this.txtCreatedBy.Size = new System.Drawing.Size(332, 18);
            this.txtCreatedBy.TabIndex = 1;
            this.txtCreatedBy.TabStop = false;
            // 
            // txtCreatedDate
            // 
            this.txtCreatedDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtCreatedDate.Location = new System.Drawing.Point(129, 10);
            this.txtCreatedDate.Name = "txtCreatedDate";
            this.txtCreatedDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtCreatedDate.Properties.ReadOnly = true;
            this.txtCreatedDate.Size = new System.Drawing.Size(332, 18);
            this.txtCreatedDate.TabIndex = 0;
            this.txtCreatedDate.TabStop = false;
            // 
            // lblCreatedSeparator
            // 
            this.lblCreatedSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCreatedSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblCreatedSeparator.Enabled = false;
            this.lblCreatedSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblCreatedSeparator.Name = "lblCreatedSeparator";
            this.lblCreatedSeparator.Size = new System.Drawing.Size(467, 2);
            this.lblCreatedSeparator.TabIndex = 55;
            // 
            // pnlUncontroled
            // 
            this.pnlUncontroled.Controls.Add(this.lblUncontroledBy);
            this.pnlUncontroled.Controls.Add(this.lblUncontroledDate);
            this.pnlUncontroled.Controls.Add(this.txtTakenOffBy);
            this.pnlUncontroled.Controls.Add(this.txtTakenOffDate);
            this.pnlUncontroled.Controls.Add(this.lblUncontroledSeparator);
            this.pnlUncontroled.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlUncontroled.Location = new System.Drawing.Point(3, 283);
            this.pnlUncontroled.Name = "pnlUncontroled";
            this.pnlUncontroled.Size = new System.Drawing.Size(474, 57);
            this.pnlUncontroled.TabIndex = 5;
            // 
            // lblUncontroledBy
            // 
            this.lblUncontroledBy.Location = new System.Drawing.Point(4, 35);
            this.lblUncontroledBy.Name = "lblUncontroledBy";
            this.lblUncontroledBy.Size = new System.Drawing.Size(120, 18);
            this.lblUncontroledBy.TabIndex = 54;
            this.lblUncontroledBy.Text = "lblUncontroledBy";
            // 
            // lblUncontroledDate
            // 
            this.lblUncontroledDate.Location = new System.Drawing.Point(4, 10);
            this.lblUncontroledDate.Name = "lblUncontroledDate";
            this.lblUncontroledDate.Size = new System.Drawing.Size(120, 18);
            this.lblUncontroledDate.TabIndex = 53;
            this.lblUncontroledDate.Text = "lblUncontroledDate";
            // 
            // txtTakenOffBy
            // 
            this.txtTakenOffBy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTakenOffBy.Location = new System.Drawing.Point(129, 35);
            this.txtTakenOffBy.Name = "txtUncontroledBy";
            this.txtTakenOffBy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtTakenOffBy.Properties.ReadOnly = true;
            this.txtTakenOffBy.Size = new System.Drawing.Size(332, 18);
            this.txtTakenOffBy.TabIndex = 52;
            this.txtTakenOffBy.TabStop = false;
            // 
            // txtTakenOffDate
            // 
            this.txtTakenOffDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTakenOffDate.Location = new System.Drawing.Point(129, 10);
            this.txtTakenOffDate.Name = "txtUncontroledDate";
            this.txtTakenOffDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtTakenOffDate.Properties.ReadOnly = true;
            this.txtTakenOffDate.Size = new System.Drawing.Size(332, 18);
            this.txtTakenOffDate.TabIndex = 51;
            this.txtTakenOffDate.TabStop = false;
            // 
            // lblUncontroledSeparator
            // 
            this.lblUncontroledSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblUncontroledSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblUncontroledSeparator.Enabled = false;
            this.lblUncontroledSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblUncontroledSeparator.Name = "lblUncontroledSeparator";
            this.lblUncontroledSeparator.Size = new System.Drawing.Size(467, 2);
            this.lblUncontroledSeparator.TabIndex = 50;
            // 
            // pnlActivated
            // 
            this.pnlActivated.Controls.Add(this.lblActivatedBy);
            this.pnlActivated.Controls.Add(this.txtActivatedBy);
            this.pnlActivated.Controls.Add(this.lblActivatedDate);
            this.pnlActivated.Controls.Add(this.txtActivatedDate);
            this.pnlActivated.Controls.Add(this.lblActivatedSeparator);
            this.pnlActivated.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlActivated.Location = new System.Drawing.Point(3, 220);
            this.pnlActivated.Name = "pnlActivated";
            this.pnlActivated.Size = new System.Drawing.Size(474, 57);
            this.pnlActivated.TabIndex = 4;
            // 
            // lblActivatedBy
            // 
            this.lblActivatedBy.Location = new System.Drawing.Point(4, 35);
            this.lblActivatedBy.Name = "lblActivatedBy";
            this.lblActivatedBy.Size = new System.Drawing.Size(120, 18);
            this.lblActivatedBy.TabIndex = 50;
            this.lblActivatedBy.Text = "lblActivatedBy";
            // 
            // txtActivatedBy
            // 
            this.txtActivatedBy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtActivatedBy.Location = new System.Drawing.Point(129, 35);
            this.txtActivatedBy.Name = "txtActivatedBy";
            this.txtActivatedBy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtActivatedBy.Properties.ReadOnly = true;
            this.txtActivatedBy.Size = new System.Drawing.Size(332, 18);
            this.txtActivatedBy.TabIndex = 1;
            this.txtActivatedBy.TabStop = false;
            // 
            // lblActivatedDate
            // 
            this.lblActivatedDate.Location = new System.Drawing.Point(4, 10);
            this.lblActivatedDate.Name = "lblActivatedDate";
            this.lblActivatedDate.Size = new System.Drawing.Size(120, 18);
            this.lblActivatedDate.TabIndex = 48;
            this.lblActivatedDate.Text = "lblActivatedDate";
            // 
            // txtActivatedDate
            // 
            this.txtActivatedDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtActivatedDate.Location = new System.Drawing.Point(129, 10);
            this.txtActivatedDate.Name = "txtActivatedDate";
            this.txtActivatedDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtActivatedDate.Properties.ReadOnly = true;
            this.txtActivatedDate.Size = new System.Drawing.Size(332, 18);
            this.txtActivatedDate.TabIndex = 0;
            this.txtActivatedDate.TabStop = false;
            // 
            // lblActivatedSeparator
            // 
            this.lblActivatedSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblActivatedSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblActivatedSeparator.Enabled = false;
            this.lblActivatedSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblActivatedSeparator.Name = "lblActivatedSeparator";
            this.lblActivatedSeparator.Size = new System.Drawing.Size(467, 2);
            this.lblActivatedSeparator.TabIndex = 45;
            // 
            // pnlChanged
            // 
            this.pnlChanged.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlChanged.Controls.Add(this.lblChangedBy);
            this.pnlChanged.Controls.Add(this.txtEditedBy);
            this.pnlChanged.Controls.Add(this.lblChangedDate);
            this.pnlChanged.Controls.Add(this.txtEditedDate);
            this.pnlChanged.Controls.Add(this.lblChangedSeparator);
            this.pnlChanged.Location = new System.Drawing.Point(3, 157);
            this.pnlChanged.Name = "pnlChanged";
            this.pnlChanged.Size = new System.Drawing.Size(474, 57);
            this.pnlChanged.TabIndex = 3;
            // 
            // lblChangedBy
            // 
            this.lblChangedBy.Location = new System.Drawing.Point(3, 35);
            this.lblChangedBy.Name = "lblChangedBy";
            this.lblChangedBy.Size = new System.Drawing.Size(120, 18);
            this.lblChangedBy.TabIndex = 45;
            this.lblChangedBy.Text = "lblChangedBy";
            // 
            // txtEditedBy
            // 
            this.txtEditedBy.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEditedBy.Location = new System.Drawing.Point(129, 35);
            this.txtEditedBy.Name = "txtChangedBy";
            this.txtEditedBy.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtEditedBy.Properties.ReadOnly = true;
            this.txtEditedBy.Size = new System.Drawing.Size(332, 18);
            this.txtEditedBy.TabIndex = 1;
            this.txtEditedBy.TabStop = false;
            // 
            // lblChangedDate
            // 
            this.lblChangedDate.Location = new System.Drawing.Point(3, 10);
            this.lblChangedDate.Name = "lblChangedDate";
            this.lblChangedDate.Size = new System.Drawing.Size(120, 18);
            this.lblChangedDate.TabIndex = 43;
            this.lblChangedDate.Text = "lblChangedDate";
            // 
            // txtEditedDate
            // 
            this.txtEditedDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtEditedDate.Location = new System.Drawing.Point(129, 10);
            this.txtEditedDate.Name = "txtChangedDate";
            this.txtEditedDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtEditedDate.Properties.ReadOnly = true;
            this.txtEditedDate.Size = new System.Drawing.Size(332, 18);
            this.txtEditedDate.TabIndex = 0;
            this.txtEditedDate.TabStop = false;
            // 
            // lblChangedSeparator
            // 
            this.lblChangedSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblChangedSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblChangedSeparator.Enabled = false;
            this.lblChangedSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblChangedSeparator.Name = "lblChangedSeparator";
            this.lblChangedSeparator.Size = new System.Drawing.Size(467, 2);
            this.lblChangedSeparator.TabIndex = 40;
            // 
            // pnlContains
            // 
            this.pnlContains.Controls.Add(this.lblContains);
            this.pnlContains.Controls.Add(this.txtContains);
            this.pnlContains.Controls.Add(this.lblContainsSeparator);
            this.pnlContains.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlContains.Location = new System.Drawing.Point(3, 119);
            this.pnlContains.Name = "pnlContains";
            this.pnlContains.Size = new System.Drawing.Size(474, 32);
            this.pnlContains.TabIndex = 2;
            // 
            // lblContains
            // 
            this.lblContains.Location = new System.Drawing.Point(3, 10);
            this.lblContains.Name = "lblContains";
            this.lblContains.Size = new System.Drawing.Size(120, 18);
            this.lblContains.TabIndex = 39;
            this.lblContains.Text = "lblContains";
            this.lblContains.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtContains
            // 
            this.txtContains.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtContains.Location = new System.Drawing.Point(129, 10);
            this.txtContains.Name = "txtContains";
            this.txtContains.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtContains.Properties.ReadOnly = true;
            this.txtContains.Size = new System.Drawing.Size(332, 18);
            this.txtContains.TabIndex = 0;
            this.txtContains.TabStop = false;
            // 
            // lblContainsSeparator
            // 
            this.lblContainsSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblContainsSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblContainsSeparator.Enabled = false;
            this.lblContainsSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblContainsSeparator.Name = "lblContainsSeparator";
            this.lblContainsSeparator.Size = new System.Drawing.Size(467, 2);
            this.lblContainsSeparator.TabIndex = 37;
            // 
            // pnlState
            // 
            this.pnlState.Controls.Add(this.lblState);
            this.pnlState.Controls.Add(this.txtState);
            this.pnlState.Controls.Add(this.lblStateSeparator);
            this.pnlState.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlState.Location = new System.Drawing.Point(3, 81);
            this.pnlState.Name = "pnlState";
            this.pnlState.Size = new System.Drawing.Size(474, 32);
            this.pnlState.TabIndex = 1;
            // 
            // lblState
            // 
            this.lblState.Location = new System.Drawing.Point(3, 10);
            this.lblState.Name = "lblState";
            this.lblState.Size = new System.Drawing.Size(120, 18);
            this.lblState.TabIndex = 36;
            this.lblState.Text = "lblState";
            this.lblState.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtState
            // 
            this.txtState.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtState.Location = new System.Drawing.Point(129, 10);
            this.txtState.Name = "txtState";
            this.txtState.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtState.Properties.ReadOnly = true;
            this.txtState.Size = new System.Drawing.Size(332, 18);
            this.txtState.TabIndex = 0;
            this.txtState.TabStop = false;
            // 
            // lblStateSeparator
            // 
            this.lblStateSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lblStateSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblStateSeparator.Enabled = false;
            this.lblStateSeparator.Location = new System.Drawing.Point(4, 0);
            this.lblStateSeparator.Name = "lblStateSeparator";
            this.lblStateSeparator.Size = new System.Drawing.Size(467, 2);
            this.lblStateSeparator.TabIndex = 16;
            // 
            // pnlObjectType
            // 
            this.pnlObjectType.Controls.Add(this.txtType);
            this.pnlObjectType.Controls.Add(this.lblType);
            this.pnlObjectType.Controls.Add(this.txtName);
            this.pnlObjectType.Controls.Add(this.lblObjectType);
            this.pnlObjectType.Controls.Add(this.imgType);
            this.pnlObjectType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlObjectType.Location = new System.Drawing.Point(3, 3);
            this.pnlObjectType.Name = "pnlObjectType";
            this.pnlObjectType.Size = new System.Drawing.Size(474, 72);
            this.pnlObjectType.TabIndex = 0;
            // 
            // txtType
            // 
            this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtType.Location = new System.Drawing.Point(129, 50);
            this.txtType.Name = "txtType";
            this.txtType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.txtType.Properties.ReadOnly = true;
            this.txtType.Size = new System.Drawing.Size(332, 18);
            this.txtType.TabIndex = 1;
            this.txtType.TabStop = false;
            // 
            // lblType
            // 
            this.lblType.Location = new System.Drawing.Point(3, 50);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(120, 18);
            this.lblType.TabIndex = 24;
            this.lblType.Text = "lblType";
            this.lblType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtName
            // 
            this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtName.Location = new System.Drawing.Point(38, 22);
            this.txtName.Name = "txtName";
            this.txtName.Properties.ReadOnly = true;
            this.txtName.Size = new System.Drawing.Size(423, 20);
            this.txtName.TabIndex = 0;
            // 
            // lblObjectType
            // 
            this.lblObjectType.AutoSize = true;
            this.lblObjectType.Location = new System.Drawing.Point(38, 6);
            this.lblObjectType.Name = "lblObjectType";
            this.lblObjectType.Size = new System.Drawing.Size(102, 13);
            this.lblObjectType.TabIndex = 22;
            this.lblObjectType.Text = "lblObjectType_Task";
            // 
            // imgType
            // 
            this.imgType.Location = new System.Drawing.Point(2, 8);
            this.imgType.Name = "imgType";
            this.imgType.Size = new System.Drawing.Size(32, 32);
            this.imgType.TabIndex = 21;
            this.imgType.TabStop = false;
            // 
            // tlpTableLayoutPanel
            // 
            this.tlpTableLayoutPanel.ColumnCount = 1;
            this.tlpTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTableLayoutPanel.Controls.Add(this.pnlContains, 0, 2);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlChanged, 0, 3);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlActivated, 0, 4);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlUncontroled, 0, 5);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlCreated, 0, 6);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlWorkflow, 0, 7);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlObjectType, 0, 0);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlIdentifier, 0, 8);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlComment, 0, 9);
            this.tlpTableLayoutPanel.Controls.Add(this.pnlState, 0, 1);
            this.tlpTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlpTableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.tlpTableLayoutPanel.Name = "tlpTableLayoutPanel";
            this.tlpTableLayoutPanel.RowCount = 10;
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tlpTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpTableLayoutPanel.Size = new System.Drawing.Size(480, 600);
            this.tlpTableLayoutPanel.TabIndex = 10;
            // 
            // TaskPropGeneralTab
            // 
            this.AutoSize = true;
            this.Controls.Add(this.pnlHolder);
            this.Name = "TaskPropGeneralTab";
            this.Size = new System.Drawing.Size(480, 600);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            this.pnlHolder.ResumeLayout(false);
            this.pnlComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
            this.pnlIdentifier.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
            this.pnlWorkflow.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtWorkflow.Properties)).EndInit();
            this.pnlCreated.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtCreatedBy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtCreatedDate.Properties)).EndInit();
            this.pnlUncontroled.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtTakenOffBy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtTakenOffDate.Properties)).EndInit();
            this.pnlActivated.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtActivatedBy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtActivatedDate.Properties)).EndInit();
            this.pnlChanged.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtEditedBy.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtEditedDate.Properties)).EndInit();
            this.pnlContains.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtContains.Properties)).EndInit();
            this.pnlState.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtState.Properties)).EndInit();
            this.pnlObjectType.ResumeLayout(false);
            this.pnlObjectType.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imgType)).EndInit();
            this.tlpTableLayoutPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if(disposing)
            {
                __log.Debug("Dispose");
                this.DisplayedObject = null;
                __log.Debug("Dispose, return");
            }
        }

        #endregion

        private System.Windows.Forms.Panel pnlHolder;
        private System.Windows.Forms.Label lblComment;
        private DevExpress.XtraEditors.MemoEdit txtComment;
        private System.Windows.Forms.Panel pnlComment;
        private System.Windows.Forms.Panel pnlIdentifier;
        private System.Windows.Forms.Label lblIdentifier;
        private DevExpress.XtraEditors.TextEdit txtIdentifier;
        private Url.UrlBox ubUrl;
        private System.Windows.Forms.Label lblUrl;
        private System.Windows.Forms.Panel pnlObjectType;
        private System.Windows.Forms.Panel pnlState;
        private System.Windows.Forms.Label lblState;
        private DevExpress.XtraEditors.TextEdit txtState;
        private System.Windows.Forms.Label lblStateSeparator;
        private DevExpress.XtraEditors.TextEdit txtType;
        private System.Windows.Forms.Label lblType;
        private DevExpress.XtraEditors.TextEdit txtName;
        private System.Windows.Forms.Label lblObjectType;
        private System.Windows.Forms.PictureBox imgType;
        private System.Windows.Forms.Panel pnlContains;
        private System.Windows.Forms.Label lblContainsSeparator;
        private System.Windows.Forms.Panel pnlChanged;
        private System.Windows.Forms.Label lblChangedBy;
        private DevExpress.XtraEditors.TextEdit txtEditedBy;
        private System.Windows.Forms.Label lblChangedDate;
        private DevExpress.XtraEditors.TextEdit txtEditedDate;
        private System.Windows.Forms.Label lblChangedSeparator;
        private System.Windows.Forms.Label lblContains;
        private DevExpress.XtraEditors.TextEdit txtContains;
        private System.Windows.Forms.Panel pnlActivated;
        private System.Windows.Forms.Label lblActivatedBy;
        private DevExpress.XtraEditors.TextEdit txtActivatedBy;
        private System.Windows.Forms.Label lblActivatedDate;
        private DevExpress.XtraEditors.TextEdit txtActivatedDate;
        private System.Windows.Forms.Label lblActivatedSeparator;
        private System.Windows.Forms.Label lblCommentSeparator;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel pnlWorkflow;
        private System.Windows.Forms.Label lblWorkflow;
        private DevExpress.XtraEditors.TextEdit txtWorkflow;
        private System.Windows.Forms.Label lblWorkflowSeparator;
        private System.Windows.Forms.Panel pnlCreated;
        private System.Windows.Forms.Label lblCreatedBy;
        private System.Windows.Forms.Label lblCreatedDate;
        private DevExpress.XtraEditors.TextEdit txtCreatedBy;
        private DevExpress.XtraEditors.TextEdit txtCreatedDate;
        private System.Windows.Forms.Label lblCreatedSeparator;
        private System.Windows.Forms.Panel pnlUncontroled;
        private System.Windows.Forms.Label lblUncontroledBy;
        private System.Windows.Forms.Label lblUncontroledDate;
        private DevExpress.XtraEditors.TextEdit txtTakenOffBy;
        private DevExpress.XtraEditors.TextEdit txtTakenOffDate;
        private System.Windows.Forms.Label lblUncontroledSeparator;
        private System.Windows.Forms.TableLayoutPanel tlpTableLayoutPanel;
    }
}
