using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace TalbeVia.SmartControls
{
	public partial class EDSInstructionTab
	{
		private IContainer components = null;

		private PanelControl pnlMain;
		private LabelControl lblInstructionType;
		private TextEdit txtType;
		private TextEdit txtOperation;
		private LabelControl lblOperation;
		private LabelControl lblOperationExecDate;
		private TextEdit txtExecDate;
		private SimpleButton btnPrint;
		private Panel panel2;
		private Panel panel1;
		private EDSDetails edsDetails;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.pnlMain = new DevExpress.XtraEditors.PanelControl();
			this.edsDetails = new TalbeVia.SmartControls.EDSDetails();
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnPrint = new DevExpress.XtraEditors.SimpleButton();
			this.panel2 = new System.Windows.Forms.Panel();
			this.lblInstructionType = new DevExpress.XtraEditors.LabelControl();
			this.lblOperation = new DevExpress.XtraEditors.LabelControl();
			this.txtExecDate = new DevExpress.XtraEditors.TextEdit();
			this.txtOperation = new DevExpress.XtraEditors.TextEdit();
			this.txtType = new DevExpress.XtraEditors.TextEdit();
			this.lblOperationExecDate = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.pnlMain)).BeginInit();
			this.pnlMain.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtExecDate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtOperation.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblNoElements
			// 
			this.lblNoElements.Size = new System.Drawing.Size(495, 545);
			// 
			// pnlMain
			// 
			this.pnlMain.Controls.Add(this.edsDetails);
			this.pnlMain.Controls.Add(this.panel1);
			this.pnlMain.Controls.Add(this.panel2);
			this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlMain.Location = new System.Drawing.Point(0, 0);
			this.pnlMain.Name = "pnlMain";
			this.pnlMain.Size = new System.Drawing.Size(495, 545);
			this.pnlMain.TabIndex = 1;
			// 
			// edsDetails
			// 
			this.edsDetails.Caption = "groupBoxEDSResult";
			this.edsDetails.DisplayedObject = null;
			this.edsDetails.Dock = System.Windows.Forms.DockStyle.Fill;
			this.edsDetails.Location = new System.Drawing.Point(2, 88);
			this.edsDetails.Margin = new System.Windows.Forms.Padding(0);
			this.edsDetails.Name = "edsDetails";
			this.edsDetails.ShowCaption = true;
			this.edsDetails.ShowDetails = true;
			this.edsDetails.Size = new System.Drawing.Size(491, 423);
			this.edsDetails.TabIndex = 54;
			this.edsDetails.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnPrint);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(2, 511);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(491, 32);
			this.panel1.TabIndex = 52;
			// 
			// btnPrint
			// 
			this.btnPrint.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnPrint.Location = new System.Drawing.Point(416, 3);
			this.btnPrint.Name = "btnPrint";
			this.btnPrint.Size = new System.Drawing.Size(72, 22);
			this.btnPrint.TabIndex = 51;
			this.btnPrint.Text = "btnPrint";
			this.btnPrint.Click += new System.EventHandler(this.btnPrint_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.lblInstructionType);
			this.panel2.Controls.Add(this.lblOperation);
			this.panel2.Controls.Add(this.txtExecDate);
			this.panel2.Controls.Add(this.txtOperation);
			this.panel2.Controls.Add(this.txtType);
			this.panel2.Controls.Add(this.lblOperationExecDate);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel2.Location = new System.Drawing.Point(2, 2);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(491, 86);
			this.panel2.TabIndex = 53;
			// 
			// lblInstructionType
			// 
			this.lblInstructionType.Location = new System.Drawing.Point(11, 10);
			this.lblInstructionType.Name = "lblInstructionType";
			this.lblInstructionType.Size = new System.Drawing.Size(86, 13);
			this.lblInstructionType.TabIndex = 47;
			this.lblInstructionType.Text = "lblInstructionType";
			// 
			// lblOperation
			// 
			this.lblOperation.Location = new System.Drawing.Point(11, 34);
			this.lblOperation.Name = "lblOperation";
			this.lblOperation.Size = new System.Drawing.Size(58, 13);
			this.lblOperation.TabIndex = 30;
			this.lblOperation.Text = "lblOperation";
			// 
			// txtExecDate
			// 
			this.txtExecDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtExecDate.Location = new System.Drawing.Point(173, 56);
			this.txtExecDate.Name = "txtExecDate";
			this.txtExecDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtExecDate.Properties.ReadOnly = true;
			this.txtExecDate.Size = new System.Drawing.Size(309, 18);
			this.txtExecDate.TabIndex = 49;
			// 
			// txtOperation
			// 
			this.txtOperation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtOperation.Location = new System.Drawing.Point(173, 32);
			this.txtOperation.Name = "txtOperation";
			this.txtOperation.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtOperation.Properties.ReadOnly = true;
			this.txtOperation.Size = new System.Drawing.Size(309, 18);
			this.txtOperation.TabIndex = 37;
			// 
			// txtType
			// 
			this.txtType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtType.Location = new System.Drawing.Point(173, 8);
			this.txtType.Name = "txtType";
			this.txtType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtType.Properties.ReadOnly = true;
			this.txtType.Size = new System.Drawing.Size(309, 18);
			this.txtType.TabIndex = 48;
			// 
			// lblOperationExecDate
			// 
			this.lblOperationExecDate.Location = new System.Drawing.Point(11, 58);
			this.lblOperationExecDate.Name = "lblOperationExecDate";
			this.lblOperationExecDate.Size = new System.Drawing.Size(104, 13);
			this.lblOperationExecDate.TabIndex = 47;
			this.lblOperationExecDate.Text = "lblOperationExecDate";
			// 
			// EDSInstructionTab
			// 
			this.Controls.Add(this.pnlMain);
			this.Name = "EDSInstructionTab";
			this.Size = new System.Drawing.Size(495, 545);
			this.Controls.SetChildIndex(this.lblNoElements, 0);
			this.Controls.SetChildIndex(this.pnlMain, 0);
			((System.ComponentModel.ISupportInitialize)(this.pnlMain)).EndInit();
			this.pnlMain.ResumeLayout(false);
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtExecDate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtOperation.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtType.Properties)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
