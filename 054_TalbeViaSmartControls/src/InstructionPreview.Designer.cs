#region

using System;
using System.Windows.Forms;

#endregion

namespace TalbeVia.SmartControls
{
    partial class InstructionPreview
    {
        private DevExpress.XtraEditors.PanelControl pnlAttributes;
        private DevExpress.XtraEditors.PanelControl pnlQuickActions;
        private DevExpress.XtraEditors.SimpleButton btnInstrQuickApprove;
        private DevExpress.XtraEditors.SimpleButton btnInstrQuickDecline;
        private DevExpress.XtraEditors.LabelControl lblInstructionType1;
        private DevExpress.XtraEditors.PanelControl pnlInstructionLabel;
        private DevExpress.XtraEditors.PanelControl pnlDocumentAndFiles;
        private FilesList filesList;
        private System.Windows.Forms.ListView listViewDocument;
        private System.Windows.Forms.ListView listViewNotes;
        private DevExpress.XtraEditors.PanelControl pnlAttributesCol2;
        private DevExpress.XtraEditors.LabelControl lblValueExecutionDate;
        private DevExpress.XtraEditors.LabelControl lblValueStartDate;
        private DevExpress.XtraEditors.LabelControl lblValueState;
        private DevExpress.XtraEditors.LabelControl lblValueInitiator;
        private DevExpress.XtraEditors.LabelControl lblValueReportReceiver;
        private DevExpress.XtraEditors.LabelControl lblValueCreator;
        private DevExpress.XtraEditors.LabelControl lblValueReceiver;
        private DevExpress.XtraEditors.PanelControl pnlAttributesCol1;
        private DevExpress.XtraEditors.LabelControl lblExecutionDate;
        private DevExpress.XtraEditors.LabelControl lblPropStartDate;
        private DevExpress.XtraEditors.LabelControl lblState;
        private DevExpress.XtraEditors.LabelControl lblInitiator;
        private DevExpress.XtraEditors.LabelControl lblReportReceiver;
        private DevExpress.XtraEditors.LabelControl lblSender;
        private DevExpress.XtraEditors.LabelControl lblReceiver;
        private DevExpress.XtraEditors.PanelControl pnlAttributesCol3;
        private DevExpress.XtraEditors.PanelControl pnlAttributesCol4;
        private DevExpress.XtraEditors.LabelControl lblValueStopType;
        private DevExpress.XtraEditors.LabelControl lblValueCreationDate;
        private DevExpress.XtraEditors.LabelControl lblValueControl;
        private DevExpress.XtraEditors.LabelControl lblStopType;
        private DevExpress.XtraEditors.LabelControl lblControl;
        private FilesPreview filesPreview1;
        private DevExpress.XtraEditors.LabelControl lblValueControlInterpr;
        private DevExpress.XtraEditors.LabelControl lblControlInterpr;
        private DevExpress.XtraEditors.LabelControl lblCreationDate;
        private DevExpress.XtraEditors.LabelControl lblActionDate;
        private DevExpress.XtraEditors.LabelControl lblValueActionDate;
        private DevExpress.XtraEditors.CheckButton btnNotes;

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlAttributes = new DevExpress.XtraEditors.PanelControl();
            this.pnlAttributesCol4 = new DevExpress.XtraEditors.PanelControl();
            this.lblValueControlInterpr = new DevExpress.XtraEditors.LabelControl();
            this.lblValueControl = new DevExpress.XtraEditors.LabelControl();
            this.lblValueCreationDate = new DevExpress.XtraEditors.LabelControl();
            this.lblValueStopType = new DevExpress.XtraEditors.LabelControl();
            this.lblValueActionDate = new DevExpress.XtraEditors.LabelControl();
            this.pnlAttributesCol3 = new DevExpress.XtraEditors.PanelControl();
            this.lblControlInterpr = new DevExpress.XtraEditors.LabelControl();
            this.lblControl = new DevExpress.XtraEditors.LabelControl();
            this.lblCreationDate = new DevExpress.XtraEditors.LabelControl();
            this.lblStopType = new DevExpress.XtraEditors.LabelControl();
            this.lblActionDate = new DevExpress.XtraEditors.LabelControl();
            this.pnlAttributesCol1 = new DevExpress.XtraEditors.PanelControl();
            this.lblExecutionDate = new DevExpress.XtraEditors.LabelControl();
            this.lblPropStartDate = new DevExpress.XtraEditors.LabelControl();
            this.lblState = new DevExpress.XtraEditors.LabelControl();
            this.lblInitiator = new DevExpress.XtraEditors.LabelControl();
            this.lblReportReceiver = new DevExpress.XtraEditors.LabelControl();
            this.lblSender = new DevExpress.XtraEditors.LabelControl();
            this.lblReceiver = new DevExpress.XtraEditors.LabelControl();
            this.pnlAttributesCol2 = new DevExpress.XtraEditors.PanelControl();
            this.lblValueExecutionDate = new DevExpress.XtraEditors.LabelControl();
            this.lblValueStartDate = new DevExpress.XtraEditors.LabelControl();
            this.lblValueState = new DevExpress.XtraEditors.LabelControl();
            this.lblValueInitiator = new DevExpress.XtraEditors.LabelControl();
            this.lblValueReportReceiver = new DevExpress.XtraEditors.LabelControl();
            this.lblValueCreator = new DevExpress.XtraEditors.LabelControl();
            this.lblValueReceiver = new DevExpress.XtraEditors.LabelControl();
            this.pnlQuickActions = new DevExpress.XtraEditors.PanelControl();
            this.btnInstrQuickApprove = new DevExpress.XtraEditors.SimpleButton();
            this.btnInstrQuickDecline = new DevExpress.XtraEditors.SimpleButton();
            this.lblInstructionType1 = new DevExpress.XtraEditors.LabelControl();
            this.pnlDocumentAndFiles = new DevExpress.XtraEditors.PanelControl();
            this.filesList = new FilesList();
            this.listViewDocument = new System.Windows.Forms.ListView();
            this.pnlInstructionLabel = new DevExpress.XtraEditors.PanelControl();
            this.listViewNotes = new System.Windows.Forms.ListView();
            this.filesPreview1 = new TalbeVia.SmartControls.FilesPreview();
            this.btnNotes = new DevExpress.XtraEditors.CheckButton();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAnnotation)).BeginInit();
            this.pnlAnnotation.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlFilesAndButtons)).BeginInit();
            this.pnlFilesAndButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlButtons)).BeginInit();
            this.pnlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlVerticalBorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributes)).BeginInit();
            this.pnlAttributes.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol4)).BeginInit();
            this.pnlAttributesCol4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol3)).BeginInit();
            this.pnlAttributesCol3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol1)).BeginInit();
            this.pnlAttributesCol1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol2)).BeginInit();
            this.pnlAttributesCol2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlQuickActions)).BeginInit();
            this.pnlQuickActions.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlDocumentAndFiles)).BeginInit();
            this.pnlDocumentAndFiles.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlInstructionLabel)).BeginInit();
            this.pnlInstructionLabel.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlAnnotation
            // 
            this.pnlAnnotation.Location = new System.Drawing.Point(0, 294);
            this.pnlAnnotation.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlAnnotation.Size = new System.Drawing.Size(847, 133);
            this.pnlAnnotation.TabIndex = 121;
            // 
            // pnlFilesAndButtons
            // 
            this.pnlFilesAndButtons.Controls.Add(this.listViewNotes);
            this.pnlFilesAndButtons.Controls.Add(this.pnlDocumentAndFiles);
            this.pnlFilesAndButtons.Location = new System.Drawing.Point(0, 217);
            this.pnlFilesAndButtons.Size = new System.Drawing.Size(847, 77);
            this.pnlFilesAndButtons.Controls.SetChildIndex(this.pnlButtons, 0);
            this.pnlFilesAndButtons.Controls.SetChildIndex(this.pnlVerticalBorder, 0);
            this.pnlFilesAndButtons.Controls.SetChildIndex(this.pnlDocumentAndFiles, 0);
            this.pnlFilesAndButtons.Controls.SetChildIndex(this.listViewNotes, 0);
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnNotes);
            this.pnlButtons.Size = new System.Drawing.Size(106, 73);
            this.pnlButtons.Controls.SetChildIndex(this.btnBusinessObject, 0);
            this.pnlButtons.Controls.SetChildIndex(this.btnNotes, 0);
            // 
            // btnBusinessObject
            // 
            this.btnBusinessObject.Appearance.BorderColor = System.Drawing.Color.Transparent;
            this.btnBusinessObject.Appearance.Options.UseBorderColor = true;
            this.btnBusinessObject.Click += new System.EventHandler(this.btnBusinessObject_Click);
            // 
            // rtxtAnnotation
            // 
            this.rtxtAnnotation.Appearance.Text.Font = new System.Drawing.Font("Calibri", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.rtxtAnnotation.Appearance.Text.Options.UseFont = true;
            this.rtxtAnnotation.Appearance.Text.Options.UseTextOptions = true;
            this.rtxtAnnotation.Appearance.Text.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Near;
            this.rtxtAnnotation.Appearance.Text.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.rtxtAnnotation.Options.HorizontalScrollbar.Visibility = DevExpress.XtraRichEdit.RichEditScrollbarVisibility.Hidden;
            this.rtxtAnnotation.Size = new System.Drawing.Size(847, 133);
            this.rtxtAnnotation.TabIndex = 120;
            this.rtxtAnnotation.Views.SimpleView.Padding = new System.Windows.Forms.Padding(15, 20, 15, 15);
            // 
            // pnlVerticalBorder
            // 
            this.pnlVerticalBorder.Size = new System.Drawing.Size(2, 73);
            // 
            // lblNoElements
            // 
            this.lblNoElements.Location = new System.Drawing.Point(0, 217);
            this.lblNoElements.Size = new System.Drawing.Size(847, 210);
            // 
            // pnlAttributes
            // 
            this.pnlAttributes.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.pnlAttributes.Appearance.Options.UseForeColor = true;
            this.pnlAttributes.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlAttributes.Controls.Add(this.pnlAttributesCol4);
            this.pnlAttributes.Controls.Add(this.pnlAttributesCol3);
            this.pnlAttributes.Controls.Add(this.pnlAttributesCol1);
            this.pnlAttributes.Controls.Add(this.pnlAttributesCol2);
            this.pnlAttributes.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAttributes.Location = new System.Drawing.Point(0, 82);
            this.pnlAttributes.Name = "pnlAttributes";
            this.pnlAttributes.Size = new System.Drawing.Size(847, 135);
            this.pnlAttributes.TabIndex = 120;
            // 
            // pnlAttributesCol4
            // 
            this.pnlAttributesCol4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlAttributesCol4.Controls.Add(this.lblValueControlInterpr);
            this.pnlAttributesCol4.Controls.Add(this.lblValueControl);
            this.pnlAttributesCol4.Controls.Add(this.lblValueCreationDate);
            this.pnlAttributesCol4.Controls.Add(this.lblValueStopType);
            this.pnlAttributesCol4.Controls.Add(this.lblValueActionDate);
            this.pnlAttributesCol4.Location = new System.Drawing.Point(636, 2);
            this.pnlAttributesCol4.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlAttributesCol4.Name = "pnlAttributesCol4";
            this.pnlAttributesCol4.Size = new System.Drawing.Size(200, 126);
            this.pnlAttributesCol4.TabIndex = 174;
            // 
            // lblValueControlInterpr
            // 
            this.lblValueControlInterpr.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueControlInterpr.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueControlInterpr.Location = new System.Drawing.Point(0, 68);
            this.lblValueControlInterpr.Name = "lblValueControlInterpr";
            this.lblValueControlInterpr.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueControlInterpr.Size = new System.Drawing.Size(100, 17);
            this.lblValueControlInterpr.TabIndex = 153;
            this.lblValueControlInterpr.Text = "lblValueControlInterpr";
            // 
            // lblValueControl
            // 
            this.lblValueControl.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueControl.Location = new System.Drawing.Point(0, 51);
            this.lblValueControl.Name = "lblValueControl";
            this.lblValueControl.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueControl.Size = new System.Drawing.Size(70, 17);
            this.lblValueControl.TabIndex = 149;
            this.lblValueControl.Text = "lblValueControl";
            this.lblValueControl.Visible = false;
            // 
            // lblValueCreationDate
            // 
            this.lblValueCreationDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueCreationDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueCreationDate.Location = new System.Drawing.Point(0, 34);
            this.lblValueCreationDate.Name = "lblValueCreationDate";
            this.lblValueCreationDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueCreationDate.Size = new System.Drawing.Size(99, 17);
            this.lblValueCreationDate.TabIndex = 152;
            this.lblValueCreationDate.Text = "lblValueCreationDate";
            // 
            // lblValueStopType
            // 
            this.lblValueStopType.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueStopType.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueStopType.Location = new System.Drawing.Point(0, 17);
            this.lblValueStopType.Name = "lblValueStopType";
            this.lblValueStopType.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueStopType.Size = new System.Drawing.Size(83, 17);
            this.lblValueStopType.TabIndex = 151;
            this.lblValueStopType.Text = "lblValueStopType";
            // 
            // lblValueActionDate
            // 
            this.lblValueActionDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueActionDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueActionDate.Location = new System.Drawing.Point(0, 0);
            this.lblValueActionDate.Name = "lblValueActionDate";
            this.lblValueActionDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueActionDate.Size = new System.Drawing.Size(90, 17);
            this.lblValueActionDate.TabIndex = 154;
            this.lblValueActionDate.Text = "lblValueActionDate";
            // 
            // pnlAttributesCol3
            // 
            this.pnlAttributesCol3.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlAttributesCol3.Controls.Add(this.lblControlInterpr);
            this.pnlAttributesCol3.Controls.Add(this.lblControl);
            this.pnlAttributesCol3.Controls.Add(this.lblCreationDate);
            this.pnlAttributesCol3.Controls.Add(this.lblStopType);
            this.pnlAttributesCol3.Controls.Add(this.lblActionDate);
            this.pnlAttributesCol3.Location = new System.Drawing.Point(430, 2);
            this.pnlAttributesCol3.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlAttributesCol3.Name = "pnlAttributesCol3";
            this.pnlAttributesCol3.Size = new System.Drawing.Size(200, 126);
            this.pnlAttributesCol3.TabIndex = 173;
            // 
            // lblControlInterpr
            // 
            this.lblControlInterpr.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblControlInterpr.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblControlInterpr.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblControlInterpr.Location = new System.Drawing.Point(0, 68);
            this.lblControlInterpr.Name = "lblControlInterpr";
            this.lblControlInterpr.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblControlInterpr.Size = new System.Drawing.Size(73, 17);
            this.lblControlInterpr.TabIndex = 165;
            this.lblControlInterpr.Text = "lblControlInterpr";
            // 
            // lblControl
            // 
            this.lblControl.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblControl.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblControl.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblControl.Location = new System.Drawing.Point(0, 51);
            this.lblControl.Name = "lblControl";
            this.lblControl.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblControl.Size = new System.Drawing.Size(43, 17);
            this.lblControl.TabIndex = 162;
            this.lblControl.Text = "lblControl";
            this.lblControl.Visible = false;
            // 
            // lblCreationDate
            // 
            this.lblCreationDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblCreationDate.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblCreationDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblCreationDate.Location = new System.Drawing.Point(0, 34);
            this.lblCreationDate.Name = "lblCreationDate";
            this.lblCreationDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblCreationDate.Size = new System.Drawing.Size(72, 17);
            this.lblCreationDate.TabIndex = 161;
            this.lblCreationDate.Text = "lblCreationDate";
            // 
            // lblStopType
            // 
            this.lblStopType.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblStopType.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblStopType.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblStopType.Location = new System.Drawing.Point(0, 17);
            this.lblStopType.Name = "lblStopType";
            this.lblStopType.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblStopType.Size = new System.Drawing.Size(56, 17);
            this.lblStopType.TabIndex = 163;
            this.lblStopType.Text = "lblStopType";
            // 
            // lblActionDate
            // 
            this.lblActionDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblActionDate.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblActionDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblActionDate.Location = new System.Drawing.Point(0, 0);
            this.lblActionDate.Name = "lblActionDate";
            this.lblActionDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblActionDate.Size = new System.Drawing.Size(63, 17);
            this.lblActionDate.TabIndex = 166;
            this.lblActionDate.Text = "lblActionDate";
            // 
            // pnlAttributesCol1
            // 
            this.pnlAttributesCol1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlAttributesCol1.Controls.Add(this.lblExecutionDate);
            this.pnlAttributesCol1.Controls.Add(this.lblPropStartDate);
            this.pnlAttributesCol1.Controls.Add(this.lblState);
            this.pnlAttributesCol1.Controls.Add(this.lblInitiator);
            this.pnlAttributesCol1.Controls.Add(this.lblReportReceiver);
            this.pnlAttributesCol1.Controls.Add(this.lblSender);
            this.pnlAttributesCol1.Controls.Add(this.lblReceiver);
            this.pnlAttributesCol1.Location = new System.Drawing.Point(7, 2);
            this.pnlAttributesCol1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.pnlAttributesCol1.Name = "pnlAttributesCol1";
            this.pnlAttributesCol1.Size = new System.Drawing.Size(160, 126);
            this.pnlAttributesCol1.TabIndex = 172;
            // 
            // lblExecutionDate
            // 
            this.lblExecutionDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblExecutionDate.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblExecutionDate.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblExecutionDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblExecutionDate.Location = new System.Drawing.Point(0, 102);
            this.lblExecutionDate.Name = "lblExecutionDate";
            this.lblExecutionDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblExecutionDate.Size = new System.Drawing.Size(80, 17);
            this.lblExecutionDate.TabIndex = 178;
            this.lblExecutionDate.Text = "lblExecutionDate";
            // 
            // lblPropStartDate
            // 
            this.lblPropStartDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblPropStartDate.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblPropStartDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblPropStartDate.Location = new System.Drawing.Point(0, 85);
            this.lblPropStartDate.Name = "lblPropStartDate";
            this.lblPropStartDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblPropStartDate.Size = new System.Drawing.Size(77, 17);
            this.lblPropStartDate.TabIndex = 177;
            this.lblPropStartDate.Text = "lblPropStartDate";
            // 
            // lblState
            // 
            this.lblState.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblState.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblState.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblState.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblState.Location = new System.Drawing.Point(0, 68);
            this.lblState.Name = "lblState";
            this.lblState.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblState.Size = new System.Drawing.Size(35, 17);
            this.lblState.TabIndex = 176;
            this.lblState.Text = "lblState";
            // 
            // lblInitiator
            // 
            this.lblInitiator.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblInitiator.Appearance.ForeColor = System.Drawing.Color.Gray;
            this.lblInitiator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblInitiator.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblInitiator.Location = new System.Drawing.Point(0, 51);
            this.lblInitiator.Name = "lblInitiator";
            this.lblInitiator.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblInitiator.Size = new System.Drawing.Size(44, 17);
            this.lblInitiator.TabIndex = 175;
            this.lblInitiator.Text = "lblInitiator";
            // 
            // lblReportReceiver
            // 
            this.lblReportReceiver.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblReportReceiver.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblReportReceiver.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblReportReceiver.Location = new System.Drawing.Point(0, 34);
            this.lblReportReceiver.Name = "lblReportReceiver";
            this.lblReportReceiver.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblReportReceiver.Size = new System.Drawing.Size(85, 17);
            this.lblReportReceiver.TabIndex = 174;
            this.lblReportReceiver.Text = "lblReportReceiver";
            // 
            // lblSender
            // 
            this.lblSender.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblSender.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblSender.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblSender.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSender.Location = new System.Drawing.Point(0, 17);
            this.lblSender.Name = "lblSender";
            this.lblSender.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblSender.Size = new System.Drawing.Size(44, 17);
            this.lblSender.TabIndex = 173;
            this.lblSender.Text = "lblSender";
            // 
            // lblReceiver
            // 
            this.lblReceiver.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblReceiver.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.lblReceiver.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.lblReceiver.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblReceiver.Location = new System.Drawing.Point(0, 0);
            this.lblReceiver.Name = "lblReceiver";
            this.lblReceiver.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblReceiver.Size = new System.Drawing.Size(53, 17);
            this.lblReceiver.TabIndex = 172;
            this.lblReceiver.Text = "lblReceiver";
            // 
            // pnlAttributesCol2
            // 
            this.pnlAttributesCol2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlAttributesCol2.Controls.Add(this.lblValueExecutionDate);
            this.pnlAttributesCol2.Controls.Add(this.lblValueStartDate);
            this.pnlAttributesCol2.Controls.Add(this.lblValueState);
            this.pnlAttributesCol2.Controls.Add(this.lblValueInitiator);
            this.pnlAttributesCol2.Controls.Add(this.lblValueReportReceiver);
            this.pnlAttributesCol2.Controls.Add(this.lblValueCreator);
            this.pnlAttributesCol2.Controls.Add(this.lblValueReceiver);
            this.pnlAttributesCol2.Location = new System.Drawing.Point(173, 2);
            this.pnlAttributesCol2.Name = "pnlAttributesCol2";
            this.pnlAttributesCol2.Size = new System.Drawing.Size(198, 126);
            this.pnlAttributesCol2.TabIndex = 170;
            // 
            // lblValueExecutionDate
            // 
            this.lblValueExecutionDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueExecutionDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueExecutionDate.Location = new System.Drawing.Point(0, 102);
            this.lblValueExecutionDate.Name = "lblValueExecutionDate";
            this.lblValueExecutionDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueExecutionDate.Size = new System.Drawing.Size(107, 17);
            this.lblValueExecutionDate.TabIndex = 179;
            this.lblValueExecutionDate.Text = "lblValueExecutionDate";
            // 
            // lblValueStartDate
            // 
            this.lblValueStartDate.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueStartDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueStartDate.Location = new System.Drawing.Point(0, 85);
            this.lblValueStartDate.Name = "lblValueStartDate";
            this.lblValueStartDate.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueStartDate.Size = new System.Drawing.Size(82, 17);
            this.lblValueStartDate.TabIndex = 178;
            this.lblValueStartDate.Text = "lblValueStartDate";
            // 
            // lblValueState
            // 
            this.lblValueState.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueState.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueState.Location = new System.Drawing.Point(0, 68);
            this.lblValueState.Name = "lblValueState";
            this.lblValueState.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueState.Size = new System.Drawing.Size(62, 17);
            this.lblValueState.TabIndex = 177;
            this.lblValueState.Text = "lblValueState";
            // 
            // lblValueInitiator
            // 
            this.lblValueInitiator.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueInitiator.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueInitiator.Location = new System.Drawing.Point(0, 51);
            this.lblValueInitiator.Name = "lblValueInitiator";
            this.lblValueInitiator.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueInitiator.Size = new System.Drawing.Size(71, 17);
            this.lblValueInitiator.TabIndex = 176;
            this.lblValueInitiator.Text = "lblValueInitiator";
            // 
            // lblValueReportReceiver
            // 
            this.lblValueReportReceiver.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueReportReceiver.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueReportReceiver.Location = new System.Drawing.Point(0, 34);
            this.lblValueReportReceiver.Name = "lblValueReportReceiver";
            this.lblValueReportReceiver.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueReportReceiver.Size = new System.Drawing.Size(112, 17);
            this.lblValueReportReceiver.TabIndex = 175;
            this.lblValueReportReceiver.Text = "lblValueReportReceiver";
            // 
            // lblValueCreator
            // 
            this.lblValueCreator.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueCreator.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueCreator.Location = new System.Drawing.Point(0, 17);
            this.lblValueCreator.Name = "lblValueCreator";
            this.lblValueCreator.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueCreator.Size = new System.Drawing.Size(71, 17);
            this.lblValueCreator.TabIndex = 174;
            this.lblValueCreator.Text = "lblValueCreator";
            // 
            // lblValueReceiver
            // 
            this.lblValueReceiver.Appearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.lblValueReceiver.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblValueReceiver.Location = new System.Drawing.Point(0, 0);
            this.lblValueReceiver.Name = "lblValueReceiver";
            this.lblValueReceiver.Padding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            this.lblValueReceiver.Size = new System.Drawing.Size(80, 17);
            this.lblValueReceiver.TabIndex = 173;
            this.lblValueReceiver.Text = "lblValueReceiver";
            // 
            // pnlQuickActions
            // 
            this.pnlQuickActions.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.pnlQuickActions.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.pnlQuickActions.Appearance.Options.UseBackColor = true;
            this.pnlQuickActions.Appearance.Options.UseForeColor = true;
            this.pnlQuickActions.Controls.Add(this.btnInstrQuickApprove);
            this.pnlQuickActions.Controls.Add(this.btnInstrQuickDecline);
            this.pnlQuickActions.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlQuickActions.Location = new System.Drawing.Point(0, 0);
            this.pnlQuickActions.Name = "pnlQuickActions";
            this.pnlQuickActions.Padding = new System.Windows.Forms.Padding(6);
            this.pnlQuickActions.Size = new System.Drawing.Size(847, 41);
            this.pnlQuickActions.TabIndex = 120;
            // 
            // btnInstrQuickApprove
            // 
            this.btnInstrQuickApprove.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnInstrQuickApprove.Location = new System.Drawing.Point(8, 8);
            this.btnInstrQuickApprove.Name = "btnInstrQuickApprove";
            this.btnInstrQuickApprove.Size = new System.Drawing.Size(75, 25);
            this.btnInstrQuickApprove.TabIndex = 0;
            this.btnInstrQuickApprove.Text = "btnInstrQuickApprove";
            this.btnInstrQuickApprove.Click += new System.EventHandler(this.btnInstrQuickApprove_Click);
            // 
            // btnInstrQuickDecline
            // 
            this.btnInstrQuickDecline.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnInstrQuickDecline.Location = new System.Drawing.Point(764, 8);
            this.btnInstrQuickDecline.Name = "btnInstrQuickDecline";
            this.btnInstrQuickDecline.Size = new System.Drawing.Size(75, 25);
            this.btnInstrQuickDecline.TabIndex = 1;
            this.btnInstrQuickDecline.Text = "btnInstrQuickDecline";
            this.btnInstrQuickDecline.Click += new System.EventHandler(this.btnInstrQuickDecline_Click);
            // 
            // lblInstructionType1
            // 
            this.lblInstructionType1.Appearance.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblInstructionType1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.lblInstructionType1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblInstructionType1.Location = new System.Drawing.Point(0, 0);
            this.lblInstructionType1.Name = "lblInstructionType1";
            this.lblInstructionType1.Padding = new System.Windows.Forms.Padding(10, 10, 0, 0);
            this.lblInstructionType1.Size = new System.Drawing.Size(847, 41);
            this.lblInstructionType1.TabIndex = 182;
            this.lblInstructionType1.Text = "lblInstructionType1";
            // 
            // pnlDocumentAndFiles
            // 
            this.pnlDocumentAndFiles.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlDocumentAndFiles.Controls.Add(this.filesList);
            this.pnlDocumentAndFiles.Controls.Add(this.listViewDocument);
            this.pnlDocumentAndFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlDocumentAndFiles.Location = new System.Drawing.Point(110, 2);
            this.pnlDocumentAndFiles.Name = "pnlDocumentAndFiles";
            this.pnlDocumentAndFiles.Padding = new System.Windows.Forms.Padding(5);
            this.pnlDocumentAndFiles.Size = new System.Drawing.Size(735, 73);
            this.pnlDocumentAndFiles.TabIndex = 158;
            // 
            // filesList
            // 
            this.filesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesList.Location = new System.Drawing.Point(5, 33);
            this.filesList.Name = "filesList";
            this.filesList.Size = new System.Drawing.Size(725, 35);
            this.filesList.TabIndex = 156;
            // 
            // listViewDocument
            // 
            this.listViewDocument.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
            this.listViewDocument.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewDocument.Dock = System.Windows.Forms.DockStyle.Top;
            this.listViewDocument.FullRowSelect = true;
            this.listViewDocument.GridLines = true;
            this.listViewDocument.LabelWrap = false;
            this.listViewDocument.Location = new System.Drawing.Point(5, 5);
            this.listViewDocument.MultiSelect = false;
            this.listViewDocument.Name = "listViewDocument";
            this.listViewDocument.Scrollable = false;
            this.listViewDocument.Size = new System.Drawing.Size(725, 28);
            this.listViewDocument.TabIndex = 157;
            this.listViewDocument.UseCompatibleStateImageBehavior = false;
            this.listViewDocument.View = System.Windows.Forms.View.SmallIcon;
            // 
            // pnlInstructionLabel
            // 
            this.pnlInstructionLabel.Appearance.ForeColor = System.Drawing.SystemColors.ControlDark;
            this.pnlInstructionLabel.Appearance.Options.UseForeColor = true;
            this.pnlInstructionLabel.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlInstructionLabel.Controls.Add(this.lblInstructionType1);
            this.pnlInstructionLabel.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlInstructionLabel.Location = new System.Drawing.Point(0, 41);
            this.pnlInstructionLabel.Name = "pnlInstructionLabel";
            this.pnlInstructionLabel.Size = new System.Drawing.Size(847, 41);
            this.pnlInstructionLabel.TabIndex = 120;
            // 
            // listViewNotes
            // 
            this.listViewNotes.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
            this.listViewNotes.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listViewNotes.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewNotes.FullRowSelect = true;
            this.listViewNotes.GridLines = true;
            this.listViewNotes.HideSelection = false;
            this.listViewNotes.LabelWrap = false;
            this.listViewNotes.Location = new System.Drawing.Point(110, 2);
            this.listViewNotes.MultiSelect = false;
            this.listViewNotes.Name = "listViewNotes";
            this.listViewNotes.Size = new System.Drawing.Size(735, 73);
            this.listViewNotes.TabIndex = 157;
            this.listViewNotes.UseCompatibleStateImageBehavior = false;
            this.listViewNotes.View = System.Windows.Forms.View.List;
            // 
            // filesPreview1
            // 
            this.filesPreview1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.filesPreview1.Location = new System.Drawing.Point(0, 217);
            this.filesPreview1.Margin = new System.Windows.Forms.Padding(4);
            this.filesPreview1.Name = "filesPreview1";
            this.filesPreview1.Size = new System.Drawing.Size(847, 210);
            this.filesPreview1.TabIndex = 183;
            // 
            // btnNotes
            // 
            this.btnNotes.Appearance.BorderColor = System.Drawing.SystemColors.Window;
            this.btnNotes.Appearance.Options.UseBorderColor = true;
            this.btnNotes.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
            this.btnNotes.GroupIndex = 0;
            this.btnNotes.Location = new System.Drawing.Point(5, 34);
            this.btnNotes.Name = "btnNotes";
            this.btnNotes.Size = new System.Drawing.Size(96, 23);
            this.btnNotes.TabIndex = 4;
            this.btnNotes.TabStop = false;
            this.btnNotes.Text = "btnNotes";
            this.btnNotes.Visible = false;
            this.btnNotes.Click += new System.EventHandler(this.btnNotes_Click);
            // 
            // InstructionPreview
            // 
            this.AutoScroll = false;
            this.AutoScrollMinSize = new System.Drawing.Size(564, 426);
            this.BackColor = System.Drawing.SystemColors.Window;
            this.Controls.Add(this.filesPreview1);
            this.Controls.Add(this.pnlAttributes);
            this.Controls.Add(this.pnlInstructionLabel);
            this.Controls.Add(this.pnlQuickActions);
            this.Name = "InstructionPreview";
            this.Size = new System.Drawing.Size(847, 427);
            this.Controls.SetChildIndex(this.pnlQuickActions, 0);
            this.Controls.SetChildIndex(this.pnlInstructionLabel, 0);
            this.Controls.SetChildIndex(this.pnlAttributes, 0);
            this.Controls.SetChildIndex(this.filesPreview1, 0);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlFilesAndButtons, 0);
            this.Controls.SetChildIndex(this.pnlAnnotation, 0);
            ((System.ComponentModel.ISupportInitialize)(this.pnlAnnotation)).EndInit();
            this.pnlAnnotation.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlFilesAndButtons)).EndInit();
            this.pnlFilesAndButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlButtons)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlVerticalBorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributes)).EndInit();
            this.pnlAttributes.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol4)).EndInit();
            this.pnlAttributesCol4.ResumeLayout(false);
            this.pnlAttributesCol4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol3)).EndInit();
            this.pnlAttributesCol3.ResumeLayout(false);
            this.pnlAttributesCol3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol1)).EndInit();
            this.pnlAttributesCol1.ResumeLayout(false);
            this.pnlAttributesCol1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlAttributesCol2)).EndInit();
            this.pnlAttributesCol2.ResumeLayout(false);
            this.pnlAttributesCol2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlQuickActions)).EndInit();
            this.pnlQuickActions.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlDocumentAndFiles)).EndInit();
            this.pnlDocumentAndFiles.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlInstructionLabel)).EndInit();
            this.pnlInstructionLabel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                filesList.FileGotFocus -= filesList_FileGotFocus;
                filesList.FileLostFocus -= filesList_FileLostFocus;
                filesList.ItemSelectionChanged -= filesList_ItemSelectionChanged;
            }
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= Default_StyleChanged;
            base.Dispose(disposing);
        }
    }
}
