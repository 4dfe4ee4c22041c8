using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using FastReport;
using FastReport.Utils;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Local;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.VisualControls.Utils;
using TalbeVia.VisualControls.Utils.TextBoxHandler;

namespace TalbeVia.SmartControls
{
	partial class VocPropGeneralTab
	{

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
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
			this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
			this.pnlCommentContainer = new DevExpress.XtraEditors.PanelControl();
			this.lblComment = new System.Windows.Forms.Label();
			this.lblCommentSeparator = new System.Windows.Forms.Label();
			this.txtComment = new DevExpress.XtraEditors.MemoEdit();
			this.pnlIdentifierContainer = new DevExpress.XtraEditors.PanelControl();
			this.lblIdentifierSeparator = new System.Windows.Forms.Label();
			this.lblIdentifier = new System.Windows.Forms.Label();
			this.txtIdentifier = new DevExpress.XtraEditors.TextEdit();
			this.pnlVersionInfoContainer = new DevExpress.XtraEditors.PanelControl();
			this.lblUseVersion = new System.Windows.Forms.Label();
			this.txtUseVersion = new DevExpress.XtraEditors.TextEdit();
			this.pnlCommonInfoContainer = new DevExpress.XtraEditors.PanelControl();
			this.lblObjectType = new System.Windows.Forms.Label();
			this.imgType = new System.Windows.Forms.PictureBox();
			this.lblContains = new System.Windows.Forms.Label();
			this.txtContains = new DevExpress.XtraEditors.TextEdit();
			this.lblTopSeparator = new System.Windows.Forms.Label();
			this.lblUrl = new System.Windows.Forms.Label();
			this.ubUrl = new TalbeVia.SmartControls.Url.UrlBox();
			((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).BeginInit();
			this.pnlHolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlCommentContainer)).BeginInit();
			this.pnlCommentContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlIdentifierContainer)).BeginInit();
			this.pnlIdentifierContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlVersionInfoContainer)).BeginInit();
			this.pnlVersionInfoContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.txtUseVersion.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlCommonInfoContainer)).BeginInit();
			this.pnlCommonInfoContainer.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgType)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtContains.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// lblNoElements
			// 
			this.lblNoElements.Size = new System.Drawing.Size(387, 461);
			// 
			// pnlHolder
			// 
			this.pnlHolder.Controls.Add(this.pnlCommentContainer);
			this.pnlHolder.Controls.Add(this.pnlIdentifierContainer);
			this.pnlHolder.Controls.Add(this.pnlVersionInfoContainer);
			this.pnlHolder.Controls.Add(this.pnlCommonInfoContainer);
			this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHolder.Location = new System.Drawing.Point(0, 0);
			this.pnlHolder.Name = "pnlHolder";
			this.pnlHolder.Size = new System.Drawing.Size(387, 461);
			this.pnlHolder.TabIndex = 1;
			this.pnlHolder.Visible = false;
			// 
			// pnlCommentContainer
			// 
			this.pnlCommentContainer.AutoSize = true;
			this.pnlCommentContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlCommentContainer.Controls.Add(this.lblComment);
			this.pnlCommentContainer.Controls.Add(this.lblCommentSeparator);
			this.pnlCommentContainer.Controls.Add(this.txtComment);
			this.pnlCommentContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlCommentContainer.Location = new System.Drawing.Point(2, 154);
			this.pnlCommentContainer.Name = "pnlCommentContainer";
			this.pnlCommentContainer.Size = new System.Drawing.Size(383, 125);
			this.pnlCommentContainer.TabIndex = 33;
			// 
			// lblComment
			// 
			this.lblComment.Location = new System.Drawing.Point(6, 13);
			this.lblComment.Name = "lblComment";
			this.lblComment.Size = new System.Drawing.Size(120, 13);
			this.lblComment.TabIndex = 0;
			this.lblComment.Text = "lblComment";
			// 
			// lblCommentSeparator
			// 
			this.lblCommentSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblCommentSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblCommentSeparator.Enabled = false;
			this.lblCommentSeparator.Location = new System.Drawing.Point(6, 5);
			this.lblCommentSeparator.Name = "lblCommentSeparator";
			this.lblCommentSeparator.Size = new System.Drawing.Size(371, 2);
			this.lblCommentSeparator.TabIndex = 29;
			// 
			// txtComment
			// 
			this.txtComment.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtComment.Enabled = false;
			this.txtComment.Location = new System.Drawing.Point(6, 29);
			this.txtComment.Margin = new System.Windows.Forms.Padding(3, 3, 3, 6);
			this.txtComment.Name = "txtComment";
			this.txtComment.Properties.ReadOnly = true;
			this.txtComment.Size = new System.Drawing.Size(371, 90);
			this.txtComment.TabIndex = 1;
			// 
			// pnlIdentifierContainer
			// 
			this.pnlIdentifierContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlIdentifierContainer.Controls.Add(this.ubUrl);
			this.pnlIdentifierContainer.Controls.Add(this.lblUrl);
			this.pnlIdentifierContainer.Controls.Add(this.lblIdentifierSeparator);
			this.pnlIdentifierContainer.Controls.Add(this.lblIdentifier);
			this.pnlIdentifierContainer.Controls.Add(this.txtIdentifier);
			this.pnlIdentifierContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlIdentifierContainer.Location = new System.Drawing.Point(2, 93);
			this.pnlIdentifierContainer.Name = "pnlIdentifierContainer";
			this.pnlIdentifierContainer.Size = new System.Drawing.Size(383, 61);
			this.pnlIdentifierContainer.TabIndex = 34;
			// 
			// lblIdentifierSeparator
			// 
			this.lblIdentifierSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblIdentifierSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblIdentifierSeparator.Enabled = false;
			this.lblIdentifierSeparator.Location = new System.Drawing.Point(6, 5);
			this.lblIdentifierSeparator.Name = "lblIdentifierSeparator";
			this.lblIdentifierSeparator.Size = new System.Drawing.Size(371, 2);
			this.lblIdentifierSeparator.TabIndex = 30;
			// 
			// lblIdentifier
			// 
			this.lblIdentifier.Location = new System.Drawing.Point(6, 44);
			this.lblIdentifier.Name = "lblIdentifier";
			this.lblIdentifier.Size = new System.Drawing.Size(120, 13);
			this.lblIdentifier.TabIndex = 16;
			this.lblIdentifier.Text = "lblIdentifier";
			// 
			// txtIdentifier
			// 
			this.txtIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtIdentifier.Location = new System.Drawing.Point(130, 39);
			this.txtIdentifier.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.txtIdentifier.Name = "txtIdentifier";
			this.txtIdentifier.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtIdentifier.Properties.ReadOnly = true;
			this.txtIdentifier.Size = new System.Drawing.Size(247, 18);
			this.txtIdentifier.TabIndex = 2;
			this.txtIdentifier.TabStop = false;
			// 
			// pnlVersionInfoContainer
			// 
			this.pnlVersionInfoContainer.AutoSize = true;
			this.pnlVersionInfoContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlVersionInfoContainer.Controls.Add(this.lblUseVersion);
			this.pnlVersionInfoContainer.Controls.Add(this.txtUseVersion);
			this.pnlVersionInfoContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlVersionInfoContainer.Location = new System.Drawing.Point(2, 70);
			this.pnlVersionInfoContainer.Name = "pnlVersionInfoContainer";
			this.pnlVersionInfoContainer.Size = new System.Drawing.Size(383, 23);
			this.pnlVersionInfoContainer.TabIndex = 32;
			// 
			// lblUseVersion
			// 
			this.lblUseVersion.Location = new System.Drawing.Point(6, 8);
			this.lblUseVersion.Name = "lblUseVersion";
			this.lblUseVersion.Size = new System.Drawing.Size(120, 13);
			this.lblUseVersion.TabIndex = 16;
			this.lblUseVersion.Text = "lblUseVersion";
			// 
			// txtUseVersion
			// 
			this.txtUseVersion.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtUseVersion.Location = new System.Drawing.Point(130, 5);
			this.txtUseVersion.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.txtUseVersion.Name = "txtUseVersion";
			this.txtUseVersion.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtUseVersion.Properties.ReadOnly = true;
			this.txtUseVersion.Size = new System.Drawing.Size(247, 18);
			this.txtUseVersion.TabIndex = 2;
			this.txtUseVersion.TabStop = false;
			// 
			// pnlCommonInfoContainer
			// 
			this.pnlCommonInfoContainer.AutoSize = true;
			this.pnlCommonInfoContainer.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlCommonInfoContainer.Controls.Add(this.lblObjectType);
			this.pnlCommonInfoContainer.Controls.Add(this.imgType);
			this.pnlCommonInfoContainer.Controls.Add(this.lblContains);
			this.pnlCommonInfoContainer.Controls.Add(this.txtContains);
			this.pnlCommonInfoContainer.Controls.Add(this.lblTopSeparator);
			this.pnlCommonInfoContainer.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlCommonInfoContainer.Location = new System.Drawing.Point(2, 2);
			this.pnlCommonInfoContainer.Name = "pnlCommonInfoContainer";
			this.pnlCommonInfoContainer.Size = new System.Drawing.Size(383, 68);
			this.pnlCommonInfoContainer.TabIndex = 31;
			// 
			// lblObjectType
			// 
			this.lblObjectType.AutoSize = true;
			this.lblObjectType.Location = new System.Drawing.Point(44, 16);
			this.lblObjectType.Name = "lblObjectType";
			this.lblObjectType.Size = new System.Drawing.Size(73, 13);
			this.lblObjectType.TabIndex = 13;
			this.lblObjectType.Text = "lblObjectType";
			// 
			// imgType
			// 
			this.imgType.Location = new System.Drawing.Point(6, 6);
			this.imgType.Name = "imgType";
			this.imgType.Size = new System.Drawing.Size(32, 32);
			this.imgType.TabIndex = 20;
			this.imgType.TabStop = false;
			// 
			// lblContains
			// 
			this.lblContains.Location = new System.Drawing.Point(6, 53);
			this.lblContains.Name = "lblContains";
			this.lblContains.Size = new System.Drawing.Size(120, 13);
			this.lblContains.TabIndex = 17;
			this.lblContains.Text = "lblContains";
			// 
			// txtContains
			// 
			this.txtContains.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.txtContains.Location = new System.Drawing.Point(130, 50);
			this.txtContains.Margin = new System.Windows.Forms.Padding(3, 3, 3, 0);
			this.txtContains.Name = "txtContains";
			this.txtContains.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.txtContains.Properties.ReadOnly = true;
			this.txtContains.Size = new System.Drawing.Size(247, 18);
			this.txtContains.TabIndex = 3;
			this.txtContains.TabStop = false;
			// 
			// lblTopSeparator
			// 
			this.lblTopSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.lblTopSeparator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.lblTopSeparator.Enabled = false;
			this.lblTopSeparator.Location = new System.Drawing.Point(6, 43);
			this.lblTopSeparator.Name = "lblTopSeparator";
			this.lblTopSeparator.Size = new System.Drawing.Size(371, 2);
			this.lblTopSeparator.TabIndex = 15;
			// 
			// lblUrl
			// 
			this.lblUrl.Location = new System.Drawing.Point(6, 20);
			this.lblUrl.Name = "lblUrl";
			this.lblUrl.Size = new System.Drawing.Size(120, 13);
			this.lblUrl.TabIndex = 31;
			this.lblUrl.Text = "lblUrl";
			// 
			// ubUrl
			// 
			this.ubUrl.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
			this.ubUrl.Location = new System.Drawing.Point(130, 15);
			this.ubUrl.Name = "ubUrl";
			this.ubUrl.Size = new System.Drawing.Size(247, 18);
			this.ubUrl.TabIndex = 32;
			// 
			// VocPropGeneralTab
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.pnlHolder);
			this.Name = "VocPropGeneralTab";
			this.Size = new System.Drawing.Size(387, 461);
			this.Controls.SetChildIndex(this.lblNoElements, 0);
			this.Controls.SetChildIndex(this.pnlHolder, 0);
			((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).EndInit();
			this.pnlHolder.ResumeLayout(false);
			this.pnlHolder.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pnlCommentContainer)).EndInit();
			this.pnlCommentContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.txtComment.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlIdentifierContainer)).EndInit();
			this.pnlIdentifierContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.txtIdentifier.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlVersionInfoContainer)).EndInit();
			this.pnlVersionInfoContainer.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.txtUseVersion.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlCommonInfoContainer)).EndInit();
			this.pnlCommonInfoContainer.ResumeLayout(false);
			this.pnlCommonInfoContainer.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgType)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtContains.Properties)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion
		private DevExpress.XtraEditors.PanelControl pnlHolder;
		private System.Windows.Forms.Label lblCommentSeparator;
		private System.Windows.Forms.Label lblComment;
		private DevExpress.XtraEditors.MemoEdit txtComment;
		private System.Windows.Forms.Label lblObjectType;
		private System.Windows.Forms.PictureBox imgType;
		private System.Windows.Forms.Label lblContains;
		private DevExpress.XtraEditors.TextEdit txtContains;
		private System.Windows.Forms.Label lblTopSeparator;
		private System.Windows.Forms.Label lblUseVersion;
		private DevExpress.XtraEditors.TextEdit txtUseVersion;
		private DevExpress.XtraEditors.PanelControl pnlCommonInfoContainer;
		private DevExpress.XtraEditors.PanelControl pnlVersionInfoContainer;
		private DevExpress.XtraEditors.PanelControl pnlCommentContainer;
		private DevExpress.XtraEditors.PanelControl pnlIdentifierContainer;
		private System.Windows.Forms.Label lblIdentifierSeparator;
		private System.Windows.Forms.Label lblIdentifier;
		private DevExpress.XtraEditors.TextEdit txtIdentifier;
		private TalbeVia.SmartControls.Url.UrlBox ubUrl;
		private System.Windows.Forms.Label lblUrl;
	}
}
