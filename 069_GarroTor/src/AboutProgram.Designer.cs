namespace GarroTor
{
    partial class AboutProgram
    {
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutProgram));
            this.OKButton = new DevExpress.XtraEditors.SimpleButton();
            this.ProgramNameLbl = new DevExpress.XtraEditors.LabelControl();
            this.TelLbl = new DevExpress.XtraEditors.LabelControl();
            this.FaksLbl = new DevExpress.XtraEditors.LabelControl();
            this.CopyrightLbl = new DevExpress.XtraEditors.LabelControl();
            this.VersionLbl = new DevExpress.XtraEditors.LabelControl();
            this.AttentionLbl = new DevExpress.XtraEditors.LabelControl();
            this.RihgtsLbl = new DevExpress.XtraEditors.LabelControl();
            this.PictureEdt = new DevExpress.XtraEditors.PictureEdit();
            this.SiteLbl = new System.Windows.Forms.LinkLabel();
            this.EmailLbl = new System.Windows.Forms.LinkLabel();
            ((System.ComponentModel.ISupportInitialize)(this.PictureEdt.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // OKButton
            // 
            this.OKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.OKButton.Location = new System.Drawing.Point(319, 320);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 26;
            this.OKButton.Text = "OK";
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // ProgramNameLbl
            // 
            this.ProgramNameLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.ProgramNameLbl.Appearance.Options.UseFont = true;
            this.ProgramNameLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.ProgramNameLbl.Location = new System.Drawing.Point(130, 24);
            this.ProgramNameLbl.Name = "ProgramNameLbl";
            this.ProgramNameLbl.Size = new System.Drawing.Size(229, 14);
            this.ProgramNameLbl.TabIndex = 29;
            this.ProgramNameLbl.Text = "TalbeVia: Сканирование документов";
            // 
            // TelLbl
            // 
            this.TelLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.TelLbl.Appearance.Options.UseFont = true;
            this.TelLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.TelLbl.Location = new System.Drawing.Point(130, 193);
            this.TelLbl.Name = "TelLbl";
            this.TelLbl.Size = new System.Drawing.Size(135, 14);
            this.TelLbl.TabIndex = 30;
            this.TelLbl.Text = "тел. +7 (000) 000-0000";
            // 
            // FaksLbl
            // 
            this.FaksLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.FaksLbl.Appearance.Options.UseFont = true;
            this.FaksLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.FaksLbl.Location = new System.Drawing.Point(130, 215);
            this.FaksLbl.Name = "FaksLbl";
            this.FaksLbl.Size = new System.Drawing.Size(139, 14);
            this.FaksLbl.TabIndex = 32;
            this.FaksLbl.Text = "факс +7 (000) 000-0001";
            // 
            // CopyrightLbl
            // 
            this.CopyrightLbl.AllowDrop = true;
            this.CopyrightLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.CopyrightLbl.Appearance.Options.UseFont = true;
            this.CopyrightLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.CopyrightLbl.Location = new System.Drawing.Point(130, 281);
            this.CopyrightLbl.Name = "CopyrightLbl";
            this.CopyrightLbl.Size = new System.Drawing.Size(160, 14);
            this.CopyrightLbl.TabIndex = 34;
            this.CopyrightLbl.Text = "© 2005-2010 ЗАО «Разработчик»";
            // 
            // VersionLbl
            // 
            this.VersionLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.VersionLbl.Appearance.Options.UseFont = true;
            this.VersionLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.VersionLbl.Location = new System.Drawing.Point(130, 55);
            this.VersionLbl.Name = "VersionLbl";
            this.VersionLbl.Size = new System.Drawing.Size(85, 14);
            this.VersionLbl.TabIndex = 36;
            this.VersionLbl.Text = "Версия 2.7.2.4";
            this.VersionLbl.Click += new System.EventHandler(this.labelControl8_Click);
            // 
            // AttentionLbl
            // 
            this.AttentionLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.AttentionLbl.Appearance.Options.UseFont = true;
            this.AttentionLbl.Appearance.Options.UseTextOptions = true;
            this.AttentionLbl.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
            this.AttentionLbl.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.AttentionLbl.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.AttentionLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.AttentionLbl.Location = new System.Drawing.Point(130, 81);
            this.AttentionLbl.Name = "AttentionLbl";
            this.AttentionLbl.Size = new System.Drawing.Size(275, 98);
            this.AttentionLbl.TabIndex = 37;
            this.AttentionLbl.Text = resources.GetString("AttentionLbl.Text");
            // 
            // RihgtsLbl
            // 
            this.RihgtsLbl.AllowDrop = true;
            this.RihgtsLbl.Appearance.Font = new System.Drawing.Font("Tahoma", 9F);
            this.RihgtsLbl.Appearance.Options.UseFont = true;
            this.RihgtsLbl.ImageAlignToText = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.RihgtsLbl.Location = new System.Drawing.Point(130, 302);
            this.RihgtsLbl.Name = "RihgtsLbl";
            this.RihgtsLbl.Size = new System.Drawing.Size(118, 14);
            this.RihgtsLbl.TabIndex = 38;
            this.RihgtsLbl.Text = "Все права защищены";
            // 
            // PictureEdt
            // 
            this.PictureEdt.Dock = System.Windows.Forms.DockStyle.Left;
            this.PictureEdt.EditValue = global::GarroTor.Properties.Resources.info2;
            this.PictureEdt.Location = new System.Drawing.Point(0, 0);
            this.PictureEdt.Name = "PictureEdt";
            this.PictureEdt.Size = new System.Drawing.Size(100, 355);
            this.PictureEdt.TabIndex = 28;
            // 
            // SiteLbl
            // 
            this.SiteLbl.AutoSize = true;
            this.SiteLbl.Font = new System.Drawing.Font("Tahoma", 9F);
            this.SiteLbl.Location = new System.Drawing.Point(128, 258);
            this.SiteLbl.Name = "SiteLbl";
            this.SiteLbl.Size = new System.Drawing.Size(96, 14);
            this.SiteLbl.TabIndex = 39;
            this.SiteLbl.TabStop = true;
            this.SiteLbl.Text = "www.scan-vendor.example";
            this.SiteLbl.Click += new System.EventHandler(this.SiteLbl_Click);
            // 
            // EmailLbl
            // 
            this.EmailLbl.AutoSize = true;
            this.EmailLbl.Font = new System.Drawing.Font("Tahoma", 9F);
            this.EmailLbl.Location = new System.Drawing.Point(128, 237);
            this.EmailLbl.Name = "EmailLbl";
            this.EmailLbl.Size = new System.Drawing.Size(134, 14);
            this.EmailLbl.TabIndex = 40;
            this.EmailLbl.TabStop = true;
            this.EmailLbl.Text = "e-mail: support@scan-vendor.example";
            this.EmailLbl.Click += new System.EventHandler(this.EmailLbl_Click);
            // 
            // AboutProgram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(417, 355);
            this.Controls.Add(this.EmailLbl);
            this.Controls.Add(this.SiteLbl);
            this.Controls.Add(this.RihgtsLbl);
            this.Controls.Add(this.AttentionLbl);
            this.Controls.Add(this.VersionLbl);
            this.Controls.Add(this.CopyrightLbl);
            this.Controls.Add(this.FaksLbl);
            this.Controls.Add(this.TelLbl);
            this.Controls.Add(this.ProgramNameLbl);
            this.Controls.Add(this.PictureEdt);
            this.Controls.Add(this.OKButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "AboutProgram";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "О программе TalbeVia: Сканирование документов";
            this.Load += new System.EventHandler(this.AboutProgram_Load);
            ((System.ComponentModel.ISupportInitialize)(this.PictureEdt.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.SimpleButton OKButton;
        private DevExpress.XtraEditors.PictureEdit PictureEdt;
        private DevExpress.XtraEditors.LabelControl ProgramNameLbl;
        private DevExpress.XtraEditors.LabelControl TelLbl;
        private DevExpress.XtraEditors.LabelControl FaksLbl;
        private DevExpress.XtraEditors.LabelControl CopyrightLbl;
        private DevExpress.XtraEditors.LabelControl VersionLbl;
        private DevExpress.XtraEditors.LabelControl AttentionLbl;
        private DevExpress.XtraEditors.LabelControl RihgtsLbl;
        private System.Windows.Forms.LinkLabel SiteLbl;
        private System.Windows.Forms.LinkLabel EmailLbl;
    }
}
