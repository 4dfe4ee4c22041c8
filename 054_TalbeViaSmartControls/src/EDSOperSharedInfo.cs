/*
 * Shows one operation in a read-only panel: its name, user, start time, signature-check result and
 * signing key ID. InitializeComponent builds the layout, with a result label and box on top and
 * labelled editors in a group box below. After construction, callers pass an Operation to
 * DisplayInfo, which fills the editors from the operation's attributes, its signature check and
 * its signature info. A later call overwrites every field except the details memo, which is
 * written only when the check result matches none of the listed cases.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects;


namespace TalbeVia.SmartControls
{
	public class EDSOperSharedInfo : DevExpress.XtraEditors.XtraUserControl
	{
		private System.Windows.Forms.Label lblEDSResult;
		private System.Windows.Forms.GroupBox groupBoxEDSResult;
		private System.Windows.Forms.Panel pnlTop;
		private DevExpress.XtraEditors.TextEdit  txtEDSResult;		

		private System.Windows.Forms.Label lblOperation;		
		private System.Windows.Forms.Label lblOperDate;		
		private System.Windows.Forms.Label lblUser;		
		private System.Windows.Forms.Label lblKeyID;
		private System.Windows.Forms.Label lblDetails;		
		private DevExpress.XtraEditors.MemoEdit memEditDetails;
		private System.Windows.Forms.Button buttonDetails;
		private DevExpress.XtraEditors.TextEdit textEditOperation;
		private DevExpress.XtraEditors.TextEdit  textEditUser;
		private DevExpress.XtraEditors.TextEdit textEditKey;
		private DevExpress.XtraEditors.DateEdit dateEditOperDate;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		

		/// <summary>
		/// The editors and labels exist only after InitializeComponent runs, so DisplayInfo must
		/// not be called before construction finishes.
		/// </summary>
		public EDSOperSharedInfo()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The child editors sit in the control tree under pnlTop, so the base Control disposal
			// releases them along with this control.
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblEDSResult = new System.Windows.Forms.Label();
			this.groupBoxEDSResult = new System.Windows.Forms.GroupBox();
			this.dateEditOperDate = new DevExpress.XtraEditors.DateEdit();
			this.textEditKey = new DevExpress.XtraEditors.TextEdit();
			this.textEditUser = new DevExpress.XtraEditors.TextEdit();
			this.textEditOperation = new DevExpress.XtraEditors.TextEdit();
			this.buttonDetails = new System.Windows.Forms.Button();
			this.memEditDetails = new DevExpress.XtraEditors.MemoEdit();
			this.lblDetails = new System.Windows.Forms.Label();
			this.lblKeyID = new System.Windows.Forms.Label();
			this.lblUser = new System.Windows.Forms.Label();
			this.lblOperDate = new System.Windows.Forms.Label();
			this.lblOperation = new System.Windows.Forms.Label();
			this.pnlTop = new System.Windows.Forms.Panel();
			this.txtEDSResult = new DevExpress.XtraEditors.TextEdit();
			this.groupBoxEDSResult.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dateEditOperDate.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditKey.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditUser.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditOperation.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.memEditDetails.Properties)).BeginInit();
			this.pnlTop.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtEDSResult.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblEDSResult
			// 
			this.lblEDSResult.AutoSize = true;
			this.lblEDSResult.Location = new System.Drawing.Point(8, 8);
			this.lblEDSResult.Name = "lblEDSResult";
			this.lblEDSResult.Size = new System.Drawing.Size(84, 18);
			this.lblEDSResult.TabIndex = 28;
			this.lblEDSResult.Text = "lblEDSResult";
			// 
			// groupBoxEDSResult
			// 
			this.groupBoxEDSResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.groupBoxEDSResult.Controls.Add(this.dateEditOperDate);
			this.groupBoxEDSResult.Controls.Add(this.textEditKey);
			this.groupBoxEDSResult.Controls.Add(this.textEditUser);
			this.groupBoxEDSResult.Controls.Add(this.textEditOperation);
			this.groupBoxEDSResult.Controls.Add(this.buttonDetails);
			this.groupBoxEDSResult.Controls.Add(this.memEditDetails);
			this.groupBoxEDSResult.Controls.Add(this.lblDetails);
			this.groupBoxEDSResult.Controls.Add(this.lblKeyID);
			this.groupBoxEDSResult.Controls.Add(this.lblUser);
			this.groupBoxEDSResult.Controls.Add(this.lblOperDate);
			this.groupBoxEDSResult.Controls.Add(this.lblOperation);
			this.groupBoxEDSResult.Location = new System.Drawing.Point(8, 40);
			this.groupBoxEDSResult.Name = "groupBoxEDSResult";
			this.groupBoxEDSResult.Size = new System.Drawing.Size(416, 216);
			this.groupBoxEDSResult.TabIndex = 31;
			this.groupBoxEDSResult.TabStop = false;
			this.groupBoxEDSResult.Text = "groupBoxEDSResult";
			// 
			// dateEditOperDate
			// 
			this.dateEditOperDate.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.dateEditOperDate.EditValue = new System.DateTime(2005, 6, 30, 0, 0, 0, 0);
			this.dateEditOperDate.Location = new System.Drawing.Point(160, 53);
			this.dateEditOperDate.Name = "dateEditOperDate";
			this.dateEditOperDate.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.dateEditOperDate.Properties.Appearance.Options.UseBackColor = true;
			this.dateEditOperDate.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.dateEditOperDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																															 new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, false, true, false, DevExpress.Utils.HorzAlignment.Center, null)});
			this.dateEditOperDate.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.dateEditOperDate.Properties.ReadOnly = true;			
			this.dateEditOperDate.Properties.ShowDropDown = DevExpress.XtraEditors.Controls.ShowDropDown.Never;
			this.dateEditOperDate.Size = new System.Drawing.Size(248, 24);
			this.dateEditOperDate.TabIndex = 40;
			// 
			// textEditKey
			// 
			this.textEditKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textEditKey.Location = new System.Drawing.Point(160, 111);
			this.textEditKey.Name = "textEditKey";
			this.textEditKey.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.textEditKey.Properties.Appearance.Options.UseBackColor = true;
			this.textEditKey.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.textEditKey.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.textEditKey.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.textEditKey.Properties.ReadOnly = true;
			this.textEditKey.Size = new System.Drawing.Size(248, 24);
			this.textEditKey.TabIndex = 39;
			// 
			// textEditUser
			// 
			this.textEditUser.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textEditUser.Location = new System.Drawing.Point(160, 80);
			this.textEditUser.Name = "textEditUser";
			this.textEditUser.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.textEditUser.Properties.Appearance.Options.UseBackColor = true;
			this.textEditUser.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.textEditUser.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.textEditUser.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.textEditUser.Properties.ReadOnly = true;						
			this.textEditUser.Size = new System.Drawing.Size(168, 24);
			this.textEditUser.TabIndex = 38;
			// 
			// textEditOperation
			// 
			this.textEditOperation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.textEditOperation.Location = new System.Drawing.Point(160, 24);
			this.textEditOperation.Name = "textEditOperation";
			this.textEditOperation.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.textEditOperation.Properties.Appearance.Options.UseBackColor = true;
			this.textEditOperation.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.textEditOperation.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.textEditOperation.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.textEditOperation.Properties.ReadOnly = true;
			this.textEditOperation.Size = new System.Drawing.Size(248, 24);
			this.textEditOperation.TabIndex = 37;
			// 
			// buttonDetails
			// 
			this.buttonDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDetails.Location = new System.Drawing.Point(336, 80);
			this.buttonDetails.Name = "buttonDetails";
			this.buttonDetails.Size = new System.Drawing.Size(72, 22);
			this.buttonDetails.TabIndex = 36;
			this.buttonDetails.Text = "buttonDetails";
			// 
			// memEditDetails
			// 
			this.memEditDetails.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.memEditDetails.EditValue = "";
			this.memEditDetails.Location = new System.Drawing.Point(8, 168);
			this.memEditDetails.Name = "memEditDetails";
			this.memEditDetails.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.memEditDetails.Properties.Appearance.Options.UseBackColor = true;
			this.memEditDetails.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
			this.memEditDetails.Properties.ReadOnly = true;
			this.memEditDetails.Size = new System.Drawing.Size(400, 37);
			this.memEditDetails.TabIndex = 35;
			// 
			// lblDetails
			// 
			this.lblDetails.AutoSize = true;
			this.lblDetails.Location = new System.Drawing.Point(8, 144);
			this.lblDetails.Name = "lblDetails";
			this.lblDetails.Size = new System.Drawing.Size(59, 18);
			this.lblDetails.TabIndex = 34;
			this.lblDetails.Text = "lblDetails";
			// 
			// lblKeyID
			// 
			this.lblKeyID.AutoSize = true;
			this.lblKeyID.Location = new System.Drawing.Point(8, 111);
			this.lblKeyID.Name = "lblKeyID";
			this.lblKeyID.Size = new System.Drawing.Size(55, 18);
			this.lblKeyID.TabIndex = 33;
			this.lblKeyID.Text = "lblKeyID";
			// 
			// lblUser
			// 
			this.lblUser.AutoSize = true;
			this.lblUser.Location = new System.Drawing.Point(8, 82);
			this.lblUser.Name = "lblUser";
			this.lblUser.Size = new System.Drawing.Size(47, 18);
			this.lblUser.TabIndex = 32;
			this.lblUser.Text = "lblUser";
			// 
			// lblOperDate
			// 
			this.lblOperDate.AutoSize = true;
			this.lblOperDate.Location = new System.Drawing.Point(8, 53);
			this.lblOperDate.Name = "lblOperDate";
			this.lblOperDate.Size = new System.Drawing.Size(76, 18);
			this.lblOperDate.TabIndex = 31;
			this.lblOperDate.Text = "lblOperDate";
			// 
			// lblOperation
			// 
			this.lblOperation.AutoSize = true;
			this.lblOperation.Location = new System.Drawing.Point(8, 24);
			this.lblOperation.Name = "lblOperation";
			this.lblOperation.Size = new System.Drawing.Size(77, 18);
			this.lblOperation.TabIndex = 30;
			this.lblOperation.Text = "lblOperation";
			// 
			// pnlTop
			// 
			this.pnlTop.Controls.Add(this.lblEDSResult);
			this.pnlTop.Controls.Add(this.groupBoxEDSResult);
			this.pnlTop.Controls.Add(this.txtEDSResult);
			this.pnlTop.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlTop.Location = new System.Drawing.Point(0, 0);
			this.pnlTop.Name = "pnlTop";
			this.pnlTop.Size = new System.Drawing.Size(432, 264);
			this.pnlTop.TabIndex = 35;
			// 
			// txtEDSResult
			// 
			this.txtEDSResult.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.txtEDSResult.Location = new System.Drawing.Point(176, 8);
			this.txtEDSResult.Name = "txtEDSResult";
			this.txtEDSResult.Properties.Appearance.BackColor = System.Drawing.SystemColors.Control;
			this.txtEDSResult.Properties.Appearance.Options.UseBackColor = true;
			this.txtEDSResult.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
			this.txtEDSResult.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
			this.txtEDSResult.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
			this.txtEDSResult.Properties.ReadOnly = true;
			this.txtEDSResult.Size = new System.Drawing.Size(248, 24);
			this.txtEDSResult.TabIndex = 33;
			// 
			// EDSOperSharedInfo
			// 
			this.Controls.Add(this.pnlTop);
			this.Name = "EDSOperSharedInfo";			
			this.Size = new System.Drawing.Size(432, 264);
			this.groupBoxEDSResult.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.dateEditOperDate.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditKey.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditUser.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.textEditOperation.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.memEditDetails.Properties)).EndInit();
			this.pnlTop.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.txtEDSResult.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// The operation must not be null, because its Attributes are read at once; the three
		/// attribute names are looked up as written and shown as returned.
		/// </summary>
		public void DisplayInfo( TalbeVia.BusinessObjects.Operation operation )
		{
			this.textEditOperation.Text = operation.Attributes.GetString("Name");
			this.textEditUser.Text = operation.Attributes.GetString("PhysicalUser");
			this.dateEditOperDate.EditValue = operation.Attributes.GetDateTime("StartDateTime");
			
			// Each result picks a text from the "FormsGroup" resources; OtherError and any
			// unlisted value get the same default text.
			switch( operation.CheckSignature() )
			{
				case TalbeVia.Security.Client.Interfaces.SignCheckResult.Success:
					this.txtEDSResult.Text = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","SSOk");
					break;
				case TalbeVia.Security.Client.Interfaces.SignCheckResult.SignInvalid:	
					this.txtEDSResult.Text = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","SSWrongSignature");
					break;
				case TalbeVia.Security.Client.Interfaces.SignCheckResult.NoSign:	
					this.txtEDSResult.Text = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","txtNoSignature");
					break;
				case TalbeVia.Security.Client.Interfaces.SignCheckResult.NotSignedByServer:
					this.txtEDSResult.Text = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","txtNotSignedByServer");
					break;
				case TalbeVia.Security.Client.Interfaces.SignCheckResult.OtherError:
					this.txtEDSResult.Text = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","SS_RES_DEFAULT");
					break;
				// Only this branch writes to the details memo, so after any listed result the memo
				// keeps whatever an earlier call left in it.
				default:
					this.txtEDSResult.Text = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","SS_RES_DEFAULT");
					this.memEditDetails.Text = TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","SS_RES_DEFAULT");
					break;
			}
			
			// The key text is read inside the using block because the sign info is disposed on
			// exit; a null result clears the key box.
			using( TalbeVia.Security.Client.SignInfo signInfo = operation.GetSignatureInfo() )
			{
				if( signInfo != null )
				{
					this.textEditKey.Text = signInfo.KeyID;
				}
				else
				{
					this.textEditKey.Text = string.Empty;
				}
			}

		}

	}
}
