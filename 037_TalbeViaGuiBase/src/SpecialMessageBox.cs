/*
 * Shows a message dialog with an icon, localized caption, title, message and details text,
 * Yes/No/Cancel buttons and an optional check box. The constructor resolves every text through the
 * resource manager and enables details scrolling only when the text is too tall. Each button
 * stores its choice and closes the form, so callers read DialogResultState and LogicSwitchState
 * after closing. A global look-and-feel subscription runs from Shown to FormClosed to keep the
 * read-only text boxes matching the form background.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using TalbeVia.Client.CommonTypes;

namespace TalbeVia.GuiBase
{
    public partial class SpecialMessageBox : LocalizableForm
    {
        #region Private members
        /// <summary>
        /// Starts as Cancel, so closing through the window's close box reports Cancel; both Yes and
        /// No have the form-level DialogResult OK, so only this field tells them apart.
        /// </summary>
        DialogResult dialogResultState = DialogResult.Cancel;

        const int minTextBoxHeight = 145;
        const int maxTextBoxHeight = 569;

        private MessageBoxIcon iconType;
        private bool logicSwitchState = false;
        #endregion Private members

        #region Public properties
        /// <summary>
        /// Get's the dialog result as enumarated by DialogResult.
        /// </summary>
        public DialogResult DialogResultState
        {
            get { return dialogResultState; }
        }

        /// <summary>
        /// Get's the state of the logic switch button state
        /// </summary>
        public bool LogicSwitchState
        {
            get { return logicSwitchState; }
        }
        #endregion Public properties

        #region constructor
        public SpecialMessageBox(MessageBoxIcon iconType, string captionText, string titleText, string messageText, string expandMessageText, bool useLogicSwitch)
        {
            // Controls must exist before the texts below can be set.
            InitializeComponent();
            InitializeForm();
            this.iconType = iconType;
            this.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", captionText);
            this.memEditText.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", messageText);
            this.memoEditDetails.Text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", expandMessageText);
            this.logicSwitch.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "LogicSwitch");
            this.messageTitle.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", titleText);

            this.logicSwitch.Enabled = useLogicSwitch;
            // The hidden label, which sizes itself vertically, measures the details text at the
            // box's width; above the box's 126-pixel height, vertical scroll bars are turned on.
            this.expandTextLabel.Text = this.memoEditDetails.Text;

            if (expandTextLabel.GetPreferredSize(expandTextLabel.Size).Height > this.memoEditDetails.Height)
                this.memoEditDetails.Properties.ScrollBars = ScrollBars.Vertical;

            // Matching the form's background makes the borderless, read-only memo boxes look like
            // plain labels.
            memEditText.BackColor = this.BackColor;
            memoEditDetails.BackColor = this.BackColor;
        }
        #endregion

        #region Events
        private void iconBox_Paint(object sender, PaintEventArgs e)
        {
            // Paint an icon based on the window's icon type
            switch (iconType)
            {
                // The MessageBoxIcon enum gives Information the same value as Asterisk, Warning as
                // Exclamation, and Error and Stop as Hand, so these cases cover them too.
                case MessageBoxIcon.Asterisk:
                    e.Graphics.DrawIcon(System.Drawing.SystemIcons.Information, 0, 0);
                    break;
                case MessageBoxIcon.Exclamation:
                    e.Graphics.DrawIcon(System.Drawing.SystemIcons.Warning, 0, 0);
                    break;
                case MessageBoxIcon.Hand:
                    e.Graphics.DrawIcon(System.Drawing.SystemIcons.Error, 0, 0);
                    break;
                case MessageBoxIcon.Question:
                    e.Graphics.DrawIcon(System.Drawing.SystemIcons.Question, 0, 0);
                    break;
                case MessageBoxIcon.None:
                    // Hiding the box leaves an empty space but draws nothing.
                    this.iconBox.Visible = false;
                    break;
                default:
                    e.Graphics.DrawIcon(System.Drawing.SystemIcons.Information, 0, 0);
                    break;
            }
        }

        private void btnYes_Click(object sender, EventArgs e)
        {
            this.dialogResultState = DialogResult.Yes;
            Close();
        }

        private void btnNo_Click(object sender, EventArgs e)
        {
            this.dialogResultState = DialogResult.No;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.dialogResultState = DialogResult.Cancel;
            Close();
        }
        
        private void logicSwitch_CheckedChanged(object sender, EventArgs e)
        {
            // Flips instead of reading Checked; it matches the box because both start unchecked
            // and each change raises one event.
            this.logicSwitchState = !this.logicSwitchState;
        }

        private void SpecialMessageBox_Shown(object sender, EventArgs e)
        {
            // We want to be able to change colours through app-wide xtralooknfeel changes, so we register when this form
            // is shown, as changes to xtralookndfeel are app-wide and not local to this form. 
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged += new EventHandler(Default_StyleChanged);
        }

        private void SpecialMessageBox_FormClosed(object sender, FormClosedEventArgs e)
        {
            // A new delegate with the same target and method removes the earlier one; without
            // this, the global default object keeps a reference to the closed form.
            DevExpress.LookAndFeel.UserLookAndFeel.Default.StyleChanged -= new EventHandler(Default_StyleChanged);
        }

        void Default_StyleChanged(object sender, EventArgs e)
        {
            memEditText.BackColor = this.BackColor;
            memoEditDetails.BackColor = this.BackColor;
        }
        #endregion Events
    }
}
