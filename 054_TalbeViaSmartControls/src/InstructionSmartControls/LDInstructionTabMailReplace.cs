/*
 * Mail tab variant whose receiver box is a searchable button bound to the instruction receiver ID.
 * After the base load, LoadData looks up the stored instruction by ID and uses three of its flags
 * to decide whether receivers may change. When they may not, it resets the displayed receivers to
 * the stored ones and locks the box.
 */
using System.ComponentModel;
using System.Windows.Forms;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Security.Common;
using TalbeVia.GuiBase;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
	public class LDInstructionTabMailReplace : LDInstructionTabMail
	{
		private IContainer components;

		public LDInstructionTabMailReplace()
		{
			InitializeComponent();
		}

		public LDInstructionTabMailReplace(Instruction instruction) 
            : base(instruction)
		{
            InitializeComponent();
		}


        #region LoadData

        /// <summary>
        ///     Загрузка данных контрола.
        /// </summary>
        public override void LoadData()
        {
            // Skips all data access while hosted in the designer.
            if (DesignMode)
            {
                return;
            }

            // The base loads first, and everything below overrides what it set for lblReceiver.
            base.LoadData();

            Instruction instructionObject = instructionDataProvider.DisplayedInstructionObject;

            // Flags and receivers are read from the object found by ID, not from the displayed
            // one.
            Instruction realInstruction = (Instruction)((IBusinessObjectFactory)SessionContext.CurrentContext.ObjectManager).FindBusinessObject(instructionObject.ID, "INSTRUCTION");

            //Если вариант подготовки распоряжения "отчет и замену получателей отдаю ответственному исполнителю", то руководитель на свое усмотрение может назначить или сменить ответственного
            bool enabled = !realInstruction.IsReportsToResponsExec || !realInstruction.IsResponsibleExecutor || !realInstruction.HaveCoExecutor;

            lblReceiver.CurrentRight.Enabled = enabled;
            lblReceiver.CurrentLeft.Enabled = enabled;
            lblReceiver.LeftControlType = enabled ? LDAdvancedInputBox.enumLeftControlType.Button : LDAdvancedInputBox.enumLeftControlType.Label;
            // The box is locked only when all three flags are true; flags true, true, false give
            // enabled = true. When locked, the displayed receiver list is reset from the found
            // instruction, the box shows its first receiver, and validation is turned off for it.
            if (!enabled)
            {
                instructionObject.ReceiverList.RestoreReceiverList(realInstruction.ReceiverList);

                lblReceiver.RightValue = realInstruction.ReceiverList.FirstReceiver.ID;
                lblReceiver.RightText = realInstruction.ReceiverList.FirstReceiver.Name;

                lblReceiver.NeedValidate = false;
            }

            // Shows the image only when the current user or a replacer is a receiver, and replaces
            // the designer's tooltip key with its resolved form string.
            lblReceiver.LeftImageControl.control.Visible = instructionDataProvider.DisplayedInstructionObject.CurrentUserOrReplacerIsReceiver;
            lblReceiver.ToolTipLeftImageControl = ResourceLoader.GetFormString("picRecieversListNoLimited");
            lblReceiver.ToolTipTitleLeftImageControl = string.Empty;
        }

        #endregion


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
            this.lblReceiver.AutoSearchEnabled = true;
            this.lblReceiver.BindingAttrName = LDAdvancedInputBox.enumAttributeName.InstructionReceiverIDAttr;
			this.lblReceiver.HAlignLeftImageControl = DevExpress.Utils.HorzAlignment.Far;
			this.lblReceiver.LeftControlType = LDAdvancedInputBox.enumLeftControlType.Button;
			this.lblReceiver.LeftImageLocalizationName = "(16) black-n-white-noRestrictions";
			this.lblReceiver.LeftImageType = LDAdvancedInputBox.enumImageControlType.None;
			this.lblReceiver.LocalizationName = "btnReceiver";
			this.lblReceiver.ResourceName = "btnReceiver";
			this.lblReceiver.ToolTipLeftImageControl = "picRecieversListNoLimited";
			this.lblReceiver.ToolTipTitleLeftImageControl = "";
			// 
			// btnInWork
			// 
			this.btnInWork.Appearance.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
			this.btnInWork.Appearance.Options.UseBackColor = true;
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
            // 
            // ldPanelControl13
            // 
            this.ldPanelControl13.Visible = false;
			// 
			// LDInstructionTabMailReplace
			// 
			this.Name = "LDInstructionTabMailReplace";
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
