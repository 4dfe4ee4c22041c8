using System;
using System.Drawing;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
	public class LDInstructionTabReportComplete : LDInstructionTabReport
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Initializes a new instance of the LDInstructionTabReportComplete class
		/// </summary>
		public LDInstructionTabReportComplete()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Initializes a new instance of the LDInstructionTabReportComplete class
		/// </summary>
		/// <param name="instruction">Instruction object</param>
		public LDInstructionTabReportComplete(TalbeVia.BusinessObjects.Instruction instruction)
			: base(instruction)
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Restore localization of the controls and show the approval date as a label
		/// </summary>
		public override void RestoreLocalizationControl()
		{
			base.RestoreLocalizationControl();

			lblApprovedDate.RestoreLocalizationControl();
			this.DisplayDateEditAsLabel(lblApprovedDate.ldDateEdit1);
		}

		/// <summary>
		/// Load data into individual controls
		/// </summary>
		public override void LoadData()
		{
			base.LoadData();

			this.lblActionDate.Visible = true;

			if (this.displayedInstructionObject.IsApproved)
			{
				this.lblApprovedDate.Visible = true;

				DateTime? approveDateTime = this.displayedInstructionObject.GetReportAcceptDateTime();
				if (approveDateTime == DateTime.MinValue)
				{
					this.lblApprovedDate.RightValue = string.Empty;
				}
				else
				{
					this.lblApprovedDate.RightValue = approveDateTime;
				}
				this.lblApprovedDate.ResetRightControl();
			}
			else
			{
				this.lblApprovedDate.Visible = false;
			}
		}

		private void LDInstructionTabReportComplete_SizeChanged(object sender, EventArgs e)
		{
			this.lblApprovedDate.SpaceToLeftBound = this.lblActionDate.SpaceToLeftBound;
			this.lblApprovedDate.SetSize(new Size(this.ldPanelControl5.Width, this.lblApprovedDate.Height));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.lblApprovedDate = new LDAdvancedInputBox();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl5)).BeginInit();
            this.ldPanelControl5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).BeginInit();
            this.ldPanelControl3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).BeginInit();
            this.ldPanelControl4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).BeginInit();
            this.ldPanelControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).BeginInit();
            this.ldPanelControl2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).BeginInit();
            this.ReportPageGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).BeginInit();
            this.btnComment.SuspendLayout();
            this.SuspendLayout();
            // 
            // ldPanelControl5
            // 
            this.ldPanelControl5.Controls.Add(this.lblApprovedDate);
            this.ldPanelControl5.Size = new System.Drawing.Size(220, 52);
            this.ldPanelControl5.Controls.SetChildIndex(this.lblApprovedDate, 0);
            this.ldPanelControl5.Controls.SetChildIndex(this.lblActionDate, 0);
            // 
            // lblReportName
            // 
            this.lblReportName.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblReportName.Appearance.Options.UseBackColor = true;
            this.lblReportName.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblReportName.CurrentRightReadOnly = true;
            this.lblReportName.Location = new System.Drawing.Point(0, 52);
            this.lblReportName.RightControlType = LDAdvancedInputBox.enumRightControlType.Label;
            this.lblReportName.RightText = "";
            // 
            // ldPanelControl3
            // 
            this.ldPanelControl3.Size = new System.Drawing.Size(581, 52);
            // 
            // ldPanelControl4
            // 
            this.ldPanelControl4.Size = new System.Drawing.Size(361, 52);
            // 
            // lblReceiver
            // 
            this.lblReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblReceiver.Appearance.Options.UseBackColor = true;
            this.lblReceiver.Location = new System.Drawing.Point(0, 26);
            this.lblReceiver.RightText = "";
            this.lblReceiver.Size = new System.Drawing.Size(361, 26);
            // 
            // lblSender
            // 
            this.lblSender.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblSender.Appearance.Options.UseBackColor = true;
            this.lblSender.RightText = "";
            this.lblSender.Size = new System.Drawing.Size(361, 26);
            // 
            // lblActionDate
            // 
            this.lblActionDate.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblActionDate.Appearance.Options.UseBackColor = true;
            this.lblActionDate.Location = new System.Drawing.Point(0, 26);
            this.lblActionDate.Visible = false;
            // 
            // ldPanelControl1
            // 
            this.ldPanelControl1.Size = new System.Drawing.Size(581, 84);
            // 
            // ldPanelControl2
            // 
            this.ldPanelControl2.Location = new System.Drawing.Point(0, 84);
            this.ldPanelControl2.Size = new System.Drawing.Size(581, 425);
            // 
            // ReportPageGroup
            // 
            this.ReportPageGroup.Size = new System.Drawing.Size(581, 425);
            // 
            // ldMemoEdit1
            // 
            this.ldMemoEdit1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.ldMemoEdit1.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit1.CurrentRightReadOnly = true;
            this.ldMemoEdit1.RightText = "";
            this.ldMemoEdit1.Size = new System.Drawing.Size(577, 265);
            // 
            // ldMemoEdit2
            // 
            this.ldMemoEdit2.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.ldMemoEdit2.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit2.CurrentRightReadOnly = true;
            this.ldMemoEdit2.RightText = "";
            // 
            // lblApprovedDate
            // 
            this.lblApprovedDate.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblApprovedDate.Appearance.Options.UseBackColor = true;
            this.lblApprovedDate.AutoSearchEnabled = false;
            this.lblApprovedDate.BindingAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblApprovedDate.CurrentRightBorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.lblApprovedDate.CurrentRightReadOnly = true;
            this.lblApprovedDate.DisplayedAttrName = LDAdvancedInputBox.enumAttributeName.Unknown;
            this.lblApprovedDate.Dock = System.Windows.Forms.DockStyle.Top;
            this.lblApprovedDate.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblApprovedDate.HAlignLeftTextControl = DevExpress.Utils.HorzAlignment.Near;
            this.lblApprovedDate.HyperLinkFunctionEnabled = false;
            this.lblApprovedDate.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Label;
            this.lblApprovedDate.LeftImageControlEnabled = true;
            this.lblApprovedDate.LeftImageLocalizationName = "SymbolInformation";
            this.lblApprovedDate.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
            this.lblApprovedDate.LocalizationName = "lblApprovedDate";
            this.lblApprovedDate.Location = new System.Drawing.Point(0, 0);
            this.lblApprovedDate.MaxLength = 0;
            this.lblApprovedDate.MinimumSize = new System.Drawing.Size(0, 26);
            this.lblApprovedDate.Name = "lblApprovedDate";
            this.lblApprovedDate.NoTextChanged = false;
            this.lblApprovedDate.ResourceName = "lblApprovedDate";
            this.lblApprovedDate.RightControlType = LDAdvancedInputBox.enumRightControlType.TextBox;
            this.lblApprovedDate.RightText = "";
            this.lblApprovedDate.RightValue = null;
            this.lblApprovedDate.Size = new System.Drawing.Size(246, 30);
            this.lblApprovedDate.SizeImageAs = LDAdvancedInputBox.enumSizeImageAs.Left;
            this.lblApprovedDate.SpaceToLeftBound = 40;
            this.lblApprovedDate.SpaceToRightBound = 0;
            this.lblApprovedDate.TabIndex = 1;
            this.lblApprovedDate.ToolTip = "";
            this.lblApprovedDate.ToolTipLeftImageControl = "";
            this.lblApprovedDate.ToolTipRight = "";
            this.lblApprovedDate.ToolTipTitleLeftImageControl = "";
            // 
            // LDInstructionTabReportComplete
            // 
            this.Name = "LDInstructionTabReportComplete";
            this.SizeChanged += new System.EventHandler(this.LDInstructionTabReportComplete_SizeChanged);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl5)).EndInit();
            this.ldPanelControl5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).EndInit();
            this.ldPanelControl3.ResumeLayout(false);
            this.ldPanelControl3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl4)).EndInit();
            this.ldPanelControl4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl1)).EndInit();
            this.ldPanelControl1.ResumeLayout(false);
            this.ldPanelControl1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ldPanelControl2)).EndInit();
            this.ldPanelControl2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ReportPageGroup)).EndInit();
            this.ReportPageGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.btnComment)).EndInit();
            this.btnComment.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        private LDAdvancedInputBox lblApprovedDate;
	}
}
