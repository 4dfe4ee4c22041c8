/*
 * A report tab for an instruction card. It lays out the report name, sender, receiver, action date
 * and an answer document group around the inherited panels. LoadData refreshes every input box
 * from the displayed instruction and fills defaults: the creator when the sender is empty, and the
 * current time when no date is set. It also decides whether the date stays editable and attaches
 * spell checking to the name box and the memo. Resizing and DisplayPanel keep the label column
 * aligned and keep the sender/receiver area beside or above the date panel. Dispose releases the
 * spell checkers that LoadData created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraSpellChecker;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonConstants;
using static TalbeVia.CommonConstants.InstructionConstants;
using TalbeVia.CommonResources;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.InstructionNavigateLayOutControls;
using TalbeVia.VisualControls.InstructionSimpleControls;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LDInstructionTabReport : LDInstructionTabBase
    {
        #region Components Desinger

        /// <summary>
        /// Disposed in Dispose only when it is non-null.
        /// </summary>
        private IContainer components = null;

        public LDDocumentGroup AnswerDocumentPageGroup;
        public LDPanelControl ldPanelControl5;
        public LDAdvancedInputBox lblReportName;
        public LDPanelControl ldPanelControl3;
        public LDPanelControl ldPanelControl4;
        public LDAdvancedInputBox lblReceiver;
        public LDAdvancedInputBox lblSender;
        protected LDAdvancedInputBox lblActionDate;

        #endregion


        #region Construct I

        /// <summary>
        /// Builds the child controls without handing an instruction to the base.
        /// </summary>
        public LDInstructionTabReport()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The base receives the instruction before the child controls are created.
        /// </summary>
        public LDInstructionTabReport(Instruction instruction)
            : base(instruction)
        {
            InitializeComponent();
        }

        #endregion

        #region localization functions



        /// <summary>
        /// Base controls are restored first, then this tab's document group and its four input
        /// boxes.
        /// </summary>
        public override void RestoreLocalizationControl()
        {
            base.RestoreLocalizationControl();
            AnswerDocumentPageGroup.RestoreLocalizationControl();
            lblReportName.RestoreLocalizationControl();
            lblReceiver.RestoreLocalizationControl();
            lblSender.RestoreLocalizationControl();
            lblActionDate.RestoreLocalizationControl();
        }
        
        #endregion

     

        #region ControlEvents

        public override void LoadData()
        {
            base.LoadData();

            // The receiver ID is converted from a GUID to a long before the assistant check. The
            // flag later decides, together with IsProjectReport, whether the date can be edited.
            bool isAssistant = displayedInstructionObject.IsSentToInitiator || ((IObjectManager)ObjectManager.Instance).CurrentUser.IsAssistantFor(GuidHelper.ConvertToLong(
                    displayedInstructionObject.ReceiverID));
            
            AnswerDocumentPageGroup.DocumentSelect.ResetRightControl();

            lblReportName.ResetRightControl();
            lblReceiver.ResetRightControl();
            lblSender.ResetRightControl();

            // If the sender has no text, the box switches to the creator attribute and is reset
            // again, so that attribute is shown instead.
            if(string.IsNullOrEmpty(lblSender.RightText))
            {
                lblSender.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.InstructionCreatorAttr;
                lblSender.ResetRightControl();
            }
            
            lblActionDate.ResetRightControl();
            // Convert.ToDateTime returns DateTime.MinValue for a null value, so an unset date is
            // replaced by the current time.
            DateTime dt = Convert.ToDateTime(lblActionDate.RightValue);
            if(dt == DateTime.MinValue)
            {
                lblActionDate.RightValue = DateTime.Now;
            }


            // The date stays an editable DateEdit only for an assistant on a project report. An
            // assistant on another report sees a read-only label with the date. A non-assistant on
            // a project report sees a blank read-only label.
            if (!isAssistant || !displayedInstructionObject.IsProjectReport)
            {
                lblActionDate.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
                if(displayedInstructionObject.IsProjectReport)
                {
                    lblActionDate.RightText = string.Empty;
                }
                lblActionDate.CurrentRightReadOnly = true;
            }
            InstructionDataProvider.SetDocumentPageGroupHeader();
            AnswerDocumentPageGroup.OnDocumentChanged(false);

            InstructionDataProvider.LoadCaption();
            
            // The custom edit types are registered before InitSpellCheckingForControls, so the
            // helper can handle the two controls passed to it.
            SpellCheckerHelper.Instance.RegisterType(typeof(LDTextEdit),
                SpellCheckerHelper.SpellCheckerControlType.TextEdit);
            SpellCheckerHelper.Instance.RegisterType(typeof(LDMemoEdit),
                SpellCheckerHelper.SpellCheckerControlType.MemoEdit);
            
            // The returned checkers are kept in spellCheckers, and Dispose disposes them.
            spellCheckers = SpellCheckerHelper.Instance.InitSpellCheckingForControls(new List<Control>()
                {
                    lblReportName.CurrentRight,
                    ldMemoEdit2.CurrentRight
                });

        }

        /// <summary>
        /// Validation is skipped when NeedValidate is false. If the document group fails, the
        /// method returns false before base validation runs.
        /// </summary>
        public override bool ValidateData()
        {
            if (!NeedValidate)
            {
                return true;
            }
            if (!AnswerDocumentPageGroup.ValidateData(true))
            {
                return false;
            }
            return base.ValidateData();
        }

        /// <summary>
        /// The sender/receiver panel gets whatever width the date panel leaves, for example 581 -
        /// 250 = 331. Until InstructionDataProvider exists, only that width and the memo size are
        /// adjusted.
        /// </summary>
        private void LDInstructionTabReport_SizeChanged(object sender, EventArgs e)
        {
            ldPanelControl4.Width = ldPanelControl3.Width - ldPanelControl5.Width;
            ldMemoEdit2.SetSize(true);

            if(InstructionDataProvider == null)
            {
                return;
            }

            LDAdvancedInputBox[] _arr;

            // Sender, receiver and report name share one caption column, and the date box is
            // aligned on its own.
            _arr = new LDAdvancedInputBox[] { lblSender, lblReceiver, lblReportName };
            this.setSpaceToLeftBoundEqual(_arr);

            int _width = ldPanelControl3.Width - ldPanelControl5.Width;

            ldPanelControl4.Width = _width;
            this.lblSender.SetSize(new Size(_width, lblSender.Height));
            this.lblReceiver.SetSize(new Size(_width, lblReceiver.Height));

            _arr = new LDAdvancedInputBox[] { lblActionDate };
            this.setSpaceToLeftBoundEqual(_arr);

            this.lblActionDate.SetSize(new Size(ldPanelControl5.Width, lblActionDate.Height));

        }

        /// <summary>
        /// Measures each visible box's caption with a temporary auto-sized bold Label and adds the
        /// left image width when an image type is set. The widest result becomes SpaceToLeftBound
        /// of every visible box. Example: captions of 60 and 72 px, the second with a 16 px image,
        /// give 88 for both. Returns that maximum, and changes nothing when it is 0 (no visible
        /// boxes).
        /// </summary>
        public int setSpaceToLeftBoundEqual(LDAdvancedInputBox[] aboxes)
        {
            Label criteriaLabel = new Label();
            criteriaLabel.AutoSize = true;
            Control control;
            int left;
            int maxLeftOfayboxes = 0;

            foreach (LDAdvancedInputBox lddialog in aboxes)
            {
                if (!lddialog.Visible) { continue; }
                control = lddialog.CurrentLeft;
                // Measuring in bold gives a width at least as wide as the bold rendering of the
                // same font.
                criteriaLabel.Font = new Font(control.Font, System.Drawing.FontStyle.Bold);
                criteriaLabel.Text = control.Text;
                left = criteriaLabel.PreferredSize.Width;

                if (lddialog.LeftImageType != LDAdvancedInputBox.enumImageControlType.None)
                {
                    left += lddialog.LeftImageControl.control.Size.Width;
                }

                if (left > maxLeftOfayboxes) maxLeftOfayboxes = left;

            }

            if (maxLeftOfayboxes > 0)
            {
                foreach (LDAdvancedInputBox lddialog in aboxes)
                {
                    if (!lddialog.Visible) { continue; }
                    lddialog.SpaceToLeftBound = maxLeftOfayboxes;
                }
            }
            return maxLeftOfayboxes;
        }

        /// <summary>
        /// Sender and receiver are made read-only only when they render as text boxes. All boxes
        /// and both memos are then reset.
        /// </summary>
        private void LDInstructionTabReport_Load(object sender, EventArgs e)
        {
            if (lblSender.RightControlType == LDAdvancedInputBox.enumRightControlType.TextBox)
            {
                (lblSender.CurrentRight as LDTextEdit).Properties.ReadOnly = true;
            }
            if (lblReceiver.RightControlType == LDAdvancedInputBox.enumRightControlType.TextBox)
            {
                (lblReceiver.CurrentRight as LDTextEdit).Properties.ReadOnly = true;
            }
            lblReceiver.ResetRightControl();
            lblSender.ResetRightControl();
            lblReportName.ResetRightControl();
            ldMemoEdit1.ResetRightControl();
            ldMemoEdit2.ResetRightControl();
        }

        /// <summary>
        /// Reacts only while the date box is a DateEdit. The picked date is copied into RightValue,
        /// and NoTextChanged is held true only during the reset that shows it.
        /// </summary>
        private void lblActionDate_LD_TextChanged(object sender, EventArgs e)
        {
            if (lblActionDate.RightControlType != LDAdvancedInputBox.enumRightControlType.DateEdit) return;
            LDDateEdit ctrl = ((LDAdvancedInputBox)sender).CurrentRight as LDDateEdit;
            if (ctrl != null)
            {
                lblActionDate.RightValue = ctrl.DateTime;
                lblActionDate.NoTextChanged = true;
                lblActionDate.ResetRightControl();
                lblActionDate.NoTextChanged = false;
            }
        }

        #endregion

        /// <summary>
        /// LabelPanel shows or hides the date panel. Sender and Receiver toggle their box and keep
        /// the date panel docked right while either box is visible. When both are hidden, it docks
        /// to the top at the date box's height.
        /// </summary>
        public override void DisplayPanel(TypePanelInstructionCard panel, bool visible)
        {

            base.DisplayPanel(panel, visible);


            switch (panel)
            {
                case TypePanelInstructionCard.LabelPanel:
                    ldPanelControl5.Visible = visible;
                    break;
                case TypePanelInstructionCard.Receiver:
                    lblReceiver.Visible = visible;
                    if (visible)
                        ldPanelControl5.Dock = DockStyle.Right;
                    else
                    {
                        if (lblSender.Visible)
                            ldPanelControl5.Dock = DockStyle.Right;
                        else
                        {
                            ldPanelControl5.Dock = DockStyle.Top;
                            ldPanelControl5.Height = lblActionDate.Height;
                        }

                    }
                    break;
                case TypePanelInstructionCard.Sender:
                    lblSender.Visible = visible;
                    if (visible)
                        ldPanelControl5.Dock = DockStyle.Right;
                    else
                    {
                        if (lblReceiver.Visible)
                            ldPanelControl5.Dock = DockStyle.Right;
                        else
                        {
                            ldPanelControl5.Dock = DockStyle.Top;
                            ldPanelControl5.Height = lblActionDate.Height;
                        }
                    }
                    break;
                  
                

                default:
                    break;

            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // Releases the spell checkers created in LoadData.
            if (disposing && spellCheckers != null)
            {
                spellCheckers.ForEach(p=> p.Dispose());
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The 250 px date panel is docked right inside ldPanelControl3. ldPanelControl4 fills the
        /// rest, with the sender docked to its top and the receiver to its bottom. The report name
        /// is docked below them in the inherited ldPanelControl1, and the answer document group
        /// fills btnComment.Panel1.
        /// </summary>
        private void InitializeComponent()
        {
            this.AnswerDocumentPageGroup = new TalbeVia.SmartControls.InstructionSmartControls.LDDocumentGroup();
            this.lblReportName = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            this.ldPanelControl3 = new LDPanelControl();
            this.ldPanelControl4 = new LDPanelControl();
            this.lblSender = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            this.lblReceiver = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            this.ldPanelControl5 = new LDPanelControl();
            this.lblActionDate = new TalbeVia.SmartControls.InstructionSmartControls.LDAdvancedInputBox();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            this.ldPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).BeginInit();
            this.ldPanelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).BeginInit();
            this.ReportPageGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).BeginInit();
            this.btnComment.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).BeginInit();
            this.ldPanelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).BeginInit();
            this.ldPanelControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl5)).BeginInit();
            this.ldPanelControl5.SuspendLayout();
            this.SuspendLayout();
            // 
            // ldPanelControl1
            // 
            this.ldPanelControl1.AutoSize = true;
            this.ldPanelControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl1.Controls.Add(this.ldPanelControl3);
            this.ldPanelControl1.Controls.Add(this.lblReportName);
            this.ldPanelControl1.Size = new System.Drawing.Size(581, 96);
            // 
            // ldPanelControl2
            // 
            this.ldPanelControl2.Location = new System.Drawing.Point(0, 96);
            this.ldPanelControl2.Size = new System.Drawing.Size(581, 413);
            // 
            // ReportPageGroup
            // 
            this.ReportPageGroup.Size = new System.Drawing.Size(581, 413);
            // 
            // btnComment
            // 
            // 
            // btnComment.Panel1
            // 
            this.btnComment.Panel1.Controls.Add(this.AnswerDocumentPageGroup);
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.ldMemoEdit1.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit1.Size = new System.Drawing.Size(577, 253);
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.ldMemoEdit2.Appearance.Options.UseBackColor = true;
            // 
            // AnswerDocumentPageGroup
            // 
            this.AnswerDocumentPageGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.AnswerDocumentPageGroup.FileListType = FilesTable.DisplayFilesType.Unset;
            this.AnswerDocumentPageGroup.Location = new System.Drawing.Point(0, 0);
            this.AnswerDocumentPageGroup.Name = "AnswerDocumentPageGroup";
            this.AnswerDocumentPageGroup.Size = new System.Drawing.Size(250, 130);
            this.AnswerDocumentPageGroup.TabIndex = 0;
            // 
            // lblReportName
            // 
            this.lblReportName.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblReportName.Appearance.Options.UseBackColor = true;
            this.lblReportName.AutoSearchEnabled = false;
            this.lblReportName.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionSubjectAttr;
            this.lblReportName.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblReportName.CurrentRightReadOnly = false;
            this.lblReportName.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblReportName.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblReportName.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReportName.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReportName.HyperLinkFunctionEnabled = false;
            this.lblReportName.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblReportName.LeftImageControlEnabled = true;
            this.lblReportName.LeftImageLocalizationName = "SymbolInformation";
            this.lblReportName.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblReportName.LocalizationName = "";
            this.lblReportName.Location = new System.Drawing.Point(0, 64);
            this.lblReportName.MaxLength = 0;
            this.lblReportName.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblReportName.Name = "lblReportName";
            this.lblReportName.NoTextChanged = false;
            this.lblReportName.ResourceName = "";
            this.lblReportName.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            this.lblReportName.RightText = "ldTextEdit1";
            this.lblReportName.RightValue = "ldTextEdit1";
            this.lblReportName.Size = new System.Drawing.Size(581, 32);
            this.lblReportName.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblReportName.SpaceToLeftBound = 88;
            this.lblReportName.SpaceToRightBound = 0;
            this.lblReportName.TabIndex = 0;
            this.lblReportName.ToolTip = "";
            this.lblReportName.ToolTipLeftImageControl = "";
            this.lblReportName.ToolTipRight = "";
            this.lblReportName.ToolTipTitleLeftImageControl = "";
            // 
            // ldPanelControl3
            // 
            this.ldPanelControl3.autoScroll = false;
            this.ldPanelControl3.AutoSize = true;
            this.ldPanelControl3.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl3.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl3.Controls.Add(this.ldPanelControl4);
            this.ldPanelControl3.Controls.Add(this.ldPanelControl5);
            this.ldPanelControl3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ldPanelControl3.Location = new System.Drawing.Point(0, 0);
            this.ldPanelControl3.Name = "ldPanelControl3";
            this.ldPanelControl3.Size = new System.Drawing.Size(581, 64);
            this.ldPanelControl3.TabIndex = 1;
            // 
            // ldPanelControl4
            // 
            this.ldPanelControl4.autoScroll = false;
            this.ldPanelControl4.AutoSize = true;
            this.ldPanelControl4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl4.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.ldPanelControl4.Controls.Add(this.lblSender);
            this.ldPanelControl4.Controls.Add(this.lblReceiver);
            this.ldPanelControl4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ldPanelControl4.Location = new System.Drawing.Point(0, 0);
            this.ldPanelControl4.MinimumSize = new System.Drawing.Size(150, 0);
            this.ldPanelControl4.Name = "ldPanelControl4";
            this.ldPanelControl4.Size = new System.Drawing.Size(361, 64);
            this.ldPanelControl4.TabIndex = 0;
            // 
            // lblSender
            // 
            this.lblSender.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblSender.Appearance.Options.UseBackColor = true;
            this.lblSender.AutoSearchEnabled = false;
            this.lblSender.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionInitiatorReportIDAttr;
            this.lblSender.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblSender.CurrentRightReadOnly = false;
            this.lblSender.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.InstructionInitiatorAttr;
            this.lblSender.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblSender.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblSender.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblSender.HyperLinkFunctionEnabled = true;
            this.lblSender.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblSender.LeftImageControlEnabled = true;
            this.lblSender.LeftImageLocalizationName = "SymbolInformation";
            this.lblSender.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblSender.LocalizationName = "";
            this.lblSender.Location = new System.Drawing.Point(0, 0);
            this.lblSender.MaxLength = 0;
            this.lblSender.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblSender.Name = "lblSender";
            this.lblSender.NoTextChanged = false;
            this.lblSender.ResourceName = "";
            this.lblSender.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            this.lblSender.RightText = "ldTextEdit1";
            this.lblSender.RightValue = "ldTextEdit1";
            this.lblSender.Size = new System.Drawing.Size(361, 32);
            this.lblSender.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblSender.SpaceToLeftBound = 100;
            this.lblSender.SpaceToRightBound = 150;
            this.lblSender.TabIndex = 0;
            this.lblSender.ToolTip = "";
            this.lblSender.ToolTipLeftImageControl = "";
            this.lblSender.ToolTipRight = "";
            this.lblSender.ToolTipTitleLeftImageControl = "";
            this.lblSender.UseAutoSearchAttributes = true;
            // 
            // lblReceiver
            // 
            this.lblReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblReceiver.Appearance.Options.UseBackColor = true;
            this.lblReceiver.AutoSearchEnabled = false;
            this.lblReceiver.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionReceiverReportIDAttr;
            this.lblReceiver.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblReceiver.CurrentRightReadOnly = false;
            this.lblReceiver.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.InstructionReceiverReportAttr;
            this.lblReceiver.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.lblReceiver.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReceiver.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblReceiver.HyperLinkFunctionEnabled = true;
            this.lblReceiver.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblReceiver.LeftImageControlEnabled = true;
            this.lblReceiver.LeftImageLocalizationName = "SymbolInformation";
            this.lblReceiver.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblReceiver.LocalizationName = "";
            this.lblReceiver.Location = new System.Drawing.Point(0, 32);
            this.lblReceiver.MaxLength = 0;
            this.lblReceiver.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblReceiver.Name = "lblReceiver";
            this.lblReceiver.NoTextChanged = false;
            this.lblReceiver.ResourceName = "";
            this.lblReceiver.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            this.lblReceiver.RightText = "ldTextEdit1";
            this.lblReceiver.RightValue = "ldTextEdit1";
            this.lblReceiver.Size = new System.Drawing.Size(361, 32);
            this.lblReceiver.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblReceiver.SpaceToLeftBound = 100;
            this.lblReceiver.SpaceToRightBound = 150;
            this.lblReceiver.TabIndex = 1;
            this.lblReceiver.ToolTip = "";
            this.lblReceiver.ToolTipLeftImageControl = "";
            this.lblReceiver.ToolTipRight = "";
            this.lblReceiver.ToolTipTitleLeftImageControl = "";
            this.lblReceiver.UseAutoSearchAttributes = true;
            // 
            // ldPanelControl5
            // 
            this.ldPanelControl5.autoScroll = false;
            this.ldPanelControl5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ldPanelControl5.Appearance.Options.UseBackColor = true;
            this.ldPanelControl5.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.ldPanelControl5.Controls.Add(this.lblActionDate);
            this.ldPanelControl5.Dock = System.Windows.Forms.DockStyle.Right;
            this.ldPanelControl5.Location = new System.Drawing.Point(371, 0);
            this.ldPanelControl5.MinimumSize = new System.Drawing.Size(250, 96);
            this.ldPanelControl5.Name = "ldPanelControl5";
            this.ldPanelControl5.Size = new System.Drawing.Size(250, 96);
            this.ldPanelControl5.TabIndex = 1;
            // 
            // lblActionDate
            // 
            this.lblActionDate.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblActionDate.Appearance.Options.UseBackColor = true;
            this.lblActionDate.AutoSearchEnabled = false;
            this.lblActionDate.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionExecutionDateAttr;
            this.lblActionDate.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
            this.lblActionDate.CurrentRightReadOnly = false;
            this.lblActionDate.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblActionDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblActionDate.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblActionDate.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblActionDate.HyperLinkFunctionEnabled = false;
            this.lblActionDate.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblActionDate.LeftImageControlEnabled = false;
            this.lblActionDate.LeftImageLocalizationName = "SymbolInformation";
            this.lblActionDate.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblActionDate.LocalizationName = "lblActionDate";
            this.lblActionDate.Location = new System.Drawing.Point(0, 0);
            this.lblActionDate.MaxLength = 0;
            this.lblActionDate.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblActionDate.Name = "lblActionDate";
            this.lblActionDate.NoTextChanged = false;
            this.lblActionDate.ResourceName = "lblActionDate";
            this.lblActionDate.RightControlType = LDAdvancedInputBox.enumRightControlType.DateEdit;
            this.lblActionDate.RightText = "";
            this.lblActionDate.RightValue = null;
            this.lblActionDate.Size = new System.Drawing.Size(246, 30);
            this.lblActionDate.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblActionDate.SpaceToLeftBound = 40;
            this.lblActionDate.SpaceToRightBound = 0;
            this.lblActionDate.TabIndex = 0;
            this.lblActionDate.ToolTip = "";
            this.lblActionDate.ToolTipLeftImageControl = "";
            this.lblActionDate.ToolTipRight = "";
            this.lblActionDate.ToolTipTitleLeftImageControl = "";
            this.lblActionDate.LD_TextChanged += new System.EventHandler(this.lblActionDate_LD_TextChanged);
            // 
            // LDInstructionTabReport
            // 
            this.Name = "LDInstructionTabReport";
            this.Load += new System.EventHandler(this.LDInstructionTabReport_Load);
            this.SizeChanged += new System.EventHandler(this.LDInstructionTabReport_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            this.ldPanelControl1.ResumeLayout(false);
            this.ldPanelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).EndInit();
            this.ldPanelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).EndInit();
            this.ReportPageGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).EndInit();
            this.btnComment.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).EndInit();
            this.ldPanelControl3.ResumeLayout(false);
            this.ldPanelControl3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).EndInit();
            this.ldPanelControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl5)).EndInit();
            this.ldPanelControl5.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

      

        #endregion
    }
}
