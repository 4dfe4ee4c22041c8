/*
 * Lists saved profiles and deletes the chosen one after a second confirmation dialog. The caller
 * sets CurrentProfileName before showing the form and reads it back afterward, since deleting the
 * current profile resets it to the default entry. When the OK button must not close the form,
 * DialogResult is set back to None: nothing selected, the default entry chosen, or confirmation
 * declined.
 */
using System;

using System.Windows.Forms;
using DevExpress.XtraEditors;
using GarroTor.Logic;

using System.IO;

namespace GarroTor
{
    public partial class DeleteProfile : XtraForm
    {
        /// <summary>
        /// Serves as input for preselecting the combo entry and as output after a deletion.
        /// </summary>
        public string CurrentProfileName { get { return _currentProfileName; } set { _currentProfileName = value; } }
        string _currentProfileName = "";
        public DeleteProfile()
        {
            InitializeComponent();

        }

        private void DeleteProfile_Load(object sender, EventArgs e)
        {
            LoadProfiles();
        }

        /// <summary>
        /// Загрузка профилей
        /// </summary>
        private void LoadProfiles()
        {
            // Added first, so it always sits at index 0 with no file behind it.
            ProfilescomboBoxEdit.Properties.Items.Add("По умолчанию");
            string dir = FileManager.GetPath(FilePath.Profiles);
            FileManager.EnsurePath(FilePath.Profiles);
            // Every file is listed whatever its extension, shown without extension, so "Work.xml"
            // appears as "Work".
            string[] files = Directory.GetFiles(dir);
            foreach (string file in files)
            {
                string name = Path.GetFileNameWithoutExtension(file);
                ProfilescomboBoxEdit.Properties.Items.Add(name);
            }
            // Отобразим в комбо, необходимый профиль
            ProfilescomboBoxEdit.SelectedIndex = ProfilescomboBoxEdit.Properties.Items.IndexOf(CurrentProfileName);
        }
       
        /// <summary>
        /// Удаление выделенного профиля
        /// </summary>
        private void SaveProfilesButton_Click(object sender, EventArgs e)
        {
            // The OK button carries DialogResult.OK, so resetting to None keeps the dialog open.
            if (ProfilescomboBoxEdit.SelectedItem == null)
            {
                DialogResult = DialogResult.None;
                return;
            }
            if (ProfilescomboBoxEdit.SelectedItem.ToString().Trim() == "По умолчанию")
            {
                MessageBox.Show("Профиль «По умолчанию» удалить нельзя", "Внимание!",
                     MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                DialogResult = DialogResult.None;
                return;
            }
            //Подтвердить удаление профиля
            FenreMex.ConfirmDeleteProfile Confirm = new FenreMex.ConfirmDeleteProfile();
            Confirm.ProfileName = ProfilescomboBoxEdit.SelectedItem.ToString();
            if (Confirm.ShowDialog() == DialogResult.OK)
            {
                if (ProfilescomboBoxEdit.SelectedItem != null)
                {
                    DeletingProfile(ProfilescomboBoxEdit.SelectedItem.ToString());
                }
            }
            else
            {
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Удаление выделенного профиля
        /// </summary>
        /// <param name="ProfilesName">Имя профиля</param>
        private void DeletingProfile(string ProfilesName)
        {
            string dir = FileManager.GetPath(FilePath.FenreMex);
            dir = Path.Combine(dir, "Profiles");
            // The profile name plus ".xml" forms the file name; if it does not exist, nothing is
            // deleted.
            string file = System.IO.Path.Combine(dir, ProfilesName + ".xml");
            if (File.Exists(file))
            {
                System.IO.File.Delete(file);
            }
            // Deleting the current profile, e.g. "Work" while CurrentProfileName is "Work",
            // switches it to the default entry.
            if (Path.GetFileNameWithoutExtension(file) == CurrentProfileName)
                CurrentProfileName = "По умолчанию";
        }

    }
}
