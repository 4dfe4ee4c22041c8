namespace GarroTor
{
    partial class DeleteProfile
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteProfile));
            this.DeleteProfilesButton = new DevExpress.XtraEditors.SimpleButton();
            this.SaveProfilesBtnn = new DevExpress.XtraEditors.SimpleButton();
            this.Profileslabel = new System.Windows.Forms.Label();
            this.ProfilescomboBoxEdit = new DevExpress.XtraEditors.ComboBoxEdit();
            ((System.ComponentModel.ISupportInitialize)(this.ProfilescomboBoxEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // DeleteProfilesButton
            // 
            this.DeleteProfilesButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.DeleteProfilesButton.Location = new System.Drawing.Point(158, 70);
            this.DeleteProfilesButton.Name = "DeleteProfilesButton";
            this.DeleteProfilesButton.Size = new System.Drawing.Size(75, 23);
            this.DeleteProfilesButton.TabIndex = 19;
            this.DeleteProfilesButton.Text = "Отмена";
            // 
            // SaveProfilesBtnn
            // 
            this.SaveProfilesBtnn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.SaveProfilesBtnn.Location = new System.Drawing.Point(66, 70);
            this.SaveProfilesBtnn.Name = "SaveProfilesBtnn";
            this.SaveProfilesBtnn.Size = new System.Drawing.Size(75, 23);
            this.SaveProfilesBtnn.TabIndex = 18;
            this.SaveProfilesBtnn.Text = "Ок";
            this.SaveProfilesBtnn.Click += new System.EventHandler(this.SaveProfilesButton_Click);
            // 
            // Profileslabel
            // 
            this.Profileslabel.AutoSize = true;
            this.Profileslabel.Location = new System.Drawing.Point(14, 18);
            this.Profileslabel.Name = "Profileslabel";
            this.Profileslabel.Size = new System.Drawing.Size(52, 13);
            this.Profileslabel.TabIndex = 17;
            this.Profileslabel.Text = "Профили";
            // 
            // ProfilescomboBoxEdit
            // 
            this.ProfilescomboBoxEdit.EditValue = "";
            this.ProfilescomboBoxEdit.Location = new System.Drawing.Point(17, 34);
            this.ProfilescomboBoxEdit.Name = "ProfilescomboBoxEdit";
            this.ProfilescomboBoxEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.ProfilescomboBoxEdit.Size = new System.Drawing.Size(216, 20);
            this.ProfilescomboBoxEdit.TabIndex = 16;
            // 
            // DeleteProfile
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(247, 111);
            this.Controls.Add(this.DeleteProfilesButton);
            this.Controls.Add(this.SaveProfilesBtnn);
            this.Controls.Add(this.Profileslabel);
            this.Controls.Add(this.ProfilescomboBoxEdit);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximumSize = new System.Drawing.Size(255, 145);
            this.MinimumSize = new System.Drawing.Size(255, 138);
            this.Name = "DeleteProfile";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Удаление профиля";
            this.Load += new System.EventHandler(this.DeleteProfile_Load);
            ((System.ComponentModel.ISupportInitialize)(this.ProfilescomboBoxEdit.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DevExpress.XtraEditors.SimpleButton DeleteProfilesButton;
        private DevExpress.XtraEditors.SimpleButton SaveProfilesBtnn;
        private System.Windows.Forms.Label Profileslabel;
        private DevExpress.XtraEditors.ComboBoxEdit ProfilescomboBoxEdit;
    }
}
