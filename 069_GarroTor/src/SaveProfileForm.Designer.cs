namespace GarroTor
{
// ReSharper disable once CheckNamespace
    partial class SaveProfileForm
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton DeleteProfilesButton;
        private DevExpress.XtraEditors.SimpleButton SaveProfilesButton;
        private DevExpress.XtraEditors.LabelControl SaveProfileNameLbl;
        private DevExpress.XtraEditors.TextEdit SaveProfileTE;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SaveProfileForm));
            this.DeleteProfilesButton = new DevExpress.XtraEditors.SimpleButton();
            this.SaveProfilesButton = new DevExpress.XtraEditors.SimpleButton();
            this.SaveProfileNameLbl = new DevExpress.XtraEditors.LabelControl();
            this.SaveProfileTE = new DevExpress.XtraEditors.TextEdit();
            ((System.ComponentModel.ISupportInitialize)(this.SaveProfileTE.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // DeleteProfilesButton
            // 
            this.DeleteProfilesButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.DeleteProfilesButton.Location = new System.Drawing.Point(205, 83);
            this.DeleteProfilesButton.Name = "DeleteProfilesButton";
            this.DeleteProfilesButton.Size = new System.Drawing.Size(75, 23);
            this.DeleteProfilesButton.TabIndex = 12;
            this.DeleteProfilesButton.Text = "Отмена";
            // 
            // SaveProfilesButton
            // 
            this.SaveProfilesButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.SaveProfilesButton.Location = new System.Drawing.Point(113, 83);
            this.SaveProfilesButton.Name = "SaveProfilesButton";
            this.SaveProfilesButton.Size = new System.Drawing.Size(75, 23);
            this.SaveProfilesButton.TabIndex = 11;
            this.SaveProfilesButton.Text = "Сохранить";
            this.SaveProfilesButton.Click += new System.EventHandler(this.SaveProfilesButton_Click);
            // 
            // SaveProfileNameLbl
            // 
            this.SaveProfileNameLbl.Location = new System.Drawing.Point(22, 21);
            this.SaveProfileNameLbl.Name = "SaveProfileNameLbl";
            this.SaveProfileNameLbl.Size = new System.Drawing.Size(113, 13);
            this.SaveProfileNameLbl.TabIndex = 23;
            this.SaveProfileNameLbl.Text = "Укажите имя профиля";
            // 
            // SaveProfileTE
            // 
            this.SaveProfileTE.Location = new System.Drawing.Point(22, 42);
            this.SaveProfileTE.Name = "SaveProfileTE";
            this.SaveProfileTE.Size = new System.Drawing.Size(258, 20);
            this.SaveProfileTE.TabIndex = 22;
            this.SaveProfileTE.EditValueChanged += new System.EventHandler(this.SaveProfileForm_EditValueChanged);
            // 
            // SaveProfileForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 116);
            this.Controls.Add(this.SaveProfileNameLbl);
            this.Controls.Add(this.SaveProfileTE);
            this.Controls.Add(this.DeleteProfilesButton);
            this.Controls.Add(this.SaveProfilesButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(300, 150);
            this.MinimumSize = new System.Drawing.Size(300, 150);
            this.Name = "SaveProfileForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Сохранение профиля";
            this.Load += new System.EventHandler(this.SaveProfileForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.SaveProfileTE.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
