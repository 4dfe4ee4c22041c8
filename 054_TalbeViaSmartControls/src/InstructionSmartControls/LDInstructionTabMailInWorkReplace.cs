/*
 * Layers a further designer setup over the replace variant of the mail tab. It recolours the
 * fields, keeps lblReceiver as a button and shows btnInWork under the "lblWorker" resource. It
 * also hides ldPanelControl13 and resizes ldMemoEdit2 and DocumentBasisPageGroup.
 */
using System.ComponentModel;
using System.Windows.Forms;

using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes;
using TalbeVia.Security.Common;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
	public class LDInstructionTabMailInWorkReplace: LDInstructionTabMailReplace
	{
		private IContainer components;

		public LDInstructionTabMailInWorkReplace()
		{
			// The base constructor runs first, so these values replace any that the base class
			// set.
			InitializeComponent();
		}

		public LDInstructionTabMailInWorkReplace(Instruction instruction) 
            : base(instruction)
		{
            InitializeComponent();
		}

		/// <summary>
		///     Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region InitializeComponent

		/// <summary>
		///     Required method for Designer support - do not modify
		///     the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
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
			((System.ComponentModel.ISupportInitialize)(this.ldPanelControl11)).BeginInit();
			this.ldPanelControl11.SuspendLayout();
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
			// lblSubject
			// 
			this.lblSubject.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.lblSubject.Appearance.Options.UseBackColor = true;
			// 
			// lblInfo
			// 
			this.lblInfo.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.lblInfo.Appearance.Options.UseBackColor = true;
			// 
			// lblInitiator
			// 
			this.lblInitiator.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.lblInitiator.Appearance.Options.UseBackColor = true;
			// 
			// ldTask
			// 
			this.ldTask.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.ldTask.Appearance.Options.UseBackColor = true;
            // 
            // lblReportReceiver
            // 
            this.lblReportReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
            this.lblReportReceiver.Appearance.Options.UseBackColor = true;
			// 
			// lblExecAuditor
			// 
			this.lblExecAuditor.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.lblExecAuditor.Appearance.Options.UseBackColor = true;
			// 
			// lblControlType
			// 
			this.lblControlType.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.lblControlType.Appearance.Options.UseBackColor = true;
			// 
			// lblReceiver
			// 
			this.lblReceiver.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.lblReceiver.Appearance.Options.UseBackColor = true;
			this.lblReceiver.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Button;
			this.lblReceiver.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
			this.lblReceiver.LocalizationName = "btnReceiver";
			this.lblReceiver.ResourceName = "btnReceiver";
			// 
			// btnInWork
			// 
			this.btnInWork.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.btnInWork.Appearance.Options.UseBackColor = true;
			this.btnInWork.LocalizationName = "lblWorker";
			this.btnInWork.ResourceName = "lblWorker";
			this.btnInWork.Visible = true;
			// 
			// DocumentBasisPageGroup
			// 
			this.DocumentBasisPageGroup.Size = new System.Drawing.Size(210, 130);
			// 
			// ldMemoEdit1
			// 
			this.ldMemoEdit1.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.ldMemoEdit1.Appearance.Options.UseBackColor = true;
			// 
			// ldMemoEdit2
			// 
			this.ldMemoEdit2.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.ldMemoEdit2.Appearance.Options.UseBackColor = true;
            this.ldMemoEdit2.Size = new System.Drawing.Size(361, 106);
            // 
            // ldPanelControl13
            // 
            this.ldPanelControl13.Visible = false;
			// 
			// LDInstructionTabMailInWorkReplace
			// 
			this.Name = "LDInstructionTabMailInWorkReplace";
			((System.ComponentModel.ISupportInitialize)(this.ldPanelControl3)).EndInit();
			this.ldPanelControl3.ResumeLayout(false);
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
			((System.ComponentModel.ISupportInitialize)(this.ldPanelControl11)).EndInit();
			this.ldPanelControl11.ResumeLayout(false);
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
	}
}
