/*
 * Dialog that lists the available profiles and lets the user pick one. The caller sets
 * CurrentProfileName, and optionally ChooseProfile, CaptionChangeProfile and ChooseMode, before
 * showing it. On Load the combo gets a default entry plus one entry per file in the profiles
 * folder. OK copies the selected entry back into CurrentProfileName.
 */
using System;
using System.IO;
using DevExpress.XtraEditors;

namespace GarroTor
{
    public class ChangeProfile : XtraForm
    {
        /// <summary>
        /// When true, the caption is forced to the choose-profile title, overriding
        /// CaptionChangeProfile.
        /// </summary>
        public bool ChooseMode;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label Profileslabel;
        private ComboBoxEdit ProfilescomboBoxEdit;
        private SimpleButton DeleteProfilesButton;
        private SimpleButton SaveProfilesButton;
        string _captionChangeProfile = "";
        string _chooseProfile = "";
        string _currentProfileName = "";

        public ChangeProfile()
        {
            InitializeComponent();
        }

        public string CaptionChangeProfile
        {
            get { return _captionChangeProfile; }
            set { _captionChangeProfile = value; }
        }

        public string ChooseProfile
        {
            get { return _chooseProfile; }
            set { _chooseProfile = value; }
        }

        public string CurrentProfileName
        {
            get { return _currentProfileName; }
            set { _currentProfileName = value; }
        }

        private void ChangeProfile_Load(object sender, EventArgs e)
        {
            LoadProfiles();
        }

        private void LoadProfiles()
        {
            if (_chooseProfile != "")
            {
                Profileslabel.Text = _chooseProfile;
            }

            if (_captionChangeProfile != "")
            {
                Text = _captionChangeProfile;
            }

            if (ChooseMode)
            {
                Text = @"Выбор профиля";
            }
    
            // The default entry always sits at index 0, ahead of the file-based profiles.
            ProfilescomboBoxEdit.Properties.Items.Add("По умолчанию");
            string profilePath = Logic.FileManager.GetPath(Logic.FilePath.Profiles);
            Logic.FileManager.EnsurePath(Logic.FilePath.Profiles);
            string[] files = Directory.GetFiles(profilePath);
            foreach (string file in files)
            {
                // Entries use the file name without its extension, so "work.xml" appears as
                // "work". Files that differ only in extension give duplicate entries.
                var fileName = Path.GetFileNameWithoutExtension(file);
                ProfilescomboBoxEdit.Properties.Items.Add(fileName);
            }
            // IndexOf returns -1 when CurrentProfileName matches no entry, which leaves nothing
            // selected. With duplicates, the first match wins.
            ProfilescomboBoxEdit.SelectedIndex = ProfilescomboBoxEdit.Properties.Items.IndexOf(CurrentProfileName);
        }

        private void SaveProfilesButton_Click(object sender, EventArgs e)
        {
            // With no selection, CurrentProfileName keeps its previous value even though the
            // dialog still closes with OK.
            if (ProfilescomboBoxEdit.SelectedItem != null)
            {
                CurrentProfileName = ProfilescomboBoxEdit.SelectedItem.ToString();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(ChangeProfile));
            Profileslabel = new System.Windows.Forms.Label();
            ProfilescomboBoxEdit = new ComboBoxEdit();
            DeleteProfilesButton = new SimpleButton();
            SaveProfilesButton = new SimpleButton();
            ((System.ComponentModel.ISupportInitialize)ProfilescomboBoxEdit.Properties).BeginInit();
            SuspendLayout();

            Profileslabel.AutoSize = true;
            Profileslabel.Location = new System.Drawing.Point(12, 18);
            Profileslabel.Name = "Profileslabel";
            Profileslabel.Size = new System.Drawing.Size(124, 13);
            Profileslabel.TabIndex = 13;
            Profileslabel.Text = "Укажите имя профиля:";

            ProfilescomboBoxEdit.EditValue = "";
            ProfilescomboBoxEdit.Location = new System.Drawing.Point(12, 44);
            ProfilescomboBoxEdit.Name = "ProfilescomboBoxEdit";
            ProfilescomboBoxEdit.Properties.Buttons.AddRange(new[]
            {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)
            });
            ProfilescomboBoxEdit.Size = new System.Drawing.Size(216, 20);
            ProfilescomboBoxEdit.TabIndex = 12;

            DeleteProfilesButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            DeleteProfilesButton.Location = new System.Drawing.Point(153, 76);
            DeleteProfilesButton.Name = "DeleteProfilesButton";
            DeleteProfilesButton.Size = new System.Drawing.Size(75, 23);
            DeleteProfilesButton.TabIndex = 15;
            DeleteProfilesButton.Text = "Отмена";

            SaveProfilesButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            SaveProfilesButton.Location = new System.Drawing.Point(57, 76);
            SaveProfilesButton.Name = "SaveProfilesButton";
            SaveProfilesButton.Size = new System.Drawing.Size(75, 23);
            SaveProfilesButton.TabIndex = 14;
            SaveProfilesButton.Text = "ОК";
            SaveProfilesButton.Click += SaveProfilesButton_Click;

            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(247, 116);
            Controls.Add(DeleteProfilesButton);
            Controls.Add(SaveProfilesButton);
            Controls.Add(Profileslabel);
            Controls.Add(ProfilescomboBoxEdit);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            MaximumSize = new System.Drawing.Size(255, 150);
            MinimumSize = new System.Drawing.Size(255, 145);
            Name = "ChangeProfile";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "Выбор профиля";
            Load += ChangeProfile_Load;
            ((System.ComponentModel.ISupportInitialize)ProfilescomboBoxEdit.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
