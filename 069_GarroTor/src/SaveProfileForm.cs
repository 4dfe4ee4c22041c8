/*
 * Dialog that asks for a profile name and accepts it only after a check. Save is disabled on load
 * and enabled by editing the text. Clicking Save copies the text to ProfileName and runs Confirm,
 * whose result decides whether the button's OK result stands or is reset to None to keep the
 * dialog open. Confirm rejects the reserved default name. When a file with the same base name
 * exists in the profiles folder, it asks through ConfirmSaveProfile.
 */
namespace GarroTor
{
// ReSharper disable once CheckNamespace
    using System;
    using System.IO;
    using System.Windows.Forms;
    using DevExpress.LookAndFeel;
    using DevExpress.XtraEditors;

    public partial class SaveProfileForm : XtraForm
    {
        bool FChange;
        /// <summary>
        /// Setting Change also enables or disables the Save button. Every path through Confirm sets
        /// it false, so a new edit is needed before another save.
        /// </summary>
        public bool Change
        {
            set
            {
                if (!value)
                {
                    SaveProfilesButton.Enabled = false;
                }
                else
                {
                    SaveProfilesButton.Enabled = true;
                }
                FChange = value;
            }
            get
            {
                return FChange;
            }
        }
        private string _profileName = "";
        public SaveProfileForm()
        {
            InitializeComponent();
        }
        public string ProfileName
        {
            get 
            {
                return _profileName;
            }
            set 
            {
                _profileName = value;
            }
        }

        private void SaveProfilesButton_Click(object sender, EventArgs e)
        {
            ProfileName = SaveProfileTE.Text;
            // Setting DialogResult to None cancels the close that the button's OK DialogResult
            // would otherwise cause.
            if (Confirm())
                DialogResult = DialogResult.OK;
            else
                DialogResult = DialogResult.None;
        }

        private bool Confirm()
        {
            bool result = true;
            if (SaveProfileTE.Text.Trim() == "По умолчанию")
           {
               MessageBox.Show("Профиль «По умолчанию» изменить нельзя. Выберите другое имя",
                              "Внимание!", MessageBoxButtons.OK, MessageBoxIcon.Error,
                              MessageBoxDefaultButton.Button1);
               Change = false;
               result = false;
           }
           else
           {
               string path = Logic.FileManager.GetPath(Logic.FilePath.Profiles);
               Logic.FileManager.EnsurePath(Logic.FilePath.Profiles);
               string[] paths = Directory.GetFiles(path);
               string s;
               foreach (string st in paths)
               {
                   s = Path.GetFileNameWithoutExtension(st);
                   // Names are compared trimmed and case-sensitively against file names without
                   // extension; the first match decides the result.
                   if (SaveProfileTE.Text.Trim() == s.Trim())
                   {
                       if (new ConfirmSaveProfile{ProfileName = s.Trim()}.ShowDialog() == DialogResult.OK)
                       {
                           Change = false;
                           return result = true;
                       }
                       Change = false;
                       return result = false;
                   }
               }
               Change = false;
           }
            return result;
           
        }

        private void SaveProfileForm_EditValueChanged(object sender, EventArgs e)
        {
            Change = true;
        }

        private void SaveProfileForm_Load(object sender, EventArgs e)
        {
            SaveProfilesButton.Enabled = false;
        }
    }
}
