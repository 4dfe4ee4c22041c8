/*
 * Shows a Yes/No question with a system icon, a wrapped message and a check box. The check box
 * state is loaded from the user configuration when the dialog is built and written back when it
 * closes. Caption, message and check box text are looked up as resource names, with the name
 * doubling as the default text.
 */
using System.Drawing;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Вопрос с переключателем "показывать это сообщение"; состояние переключателя сохраняется в
	/// пользовательской конфигурации, в папке ConfigurationNode, атрибуте ShowMessage.
	/// Заголовок, текст и подпись переключателя - имена ресурсов группы MessagesGroup.
	/// </summary>
	public class CheckBoxMessageBox : Form
	{
		private const string ShowMessageAttribute = "ShowMessage";

		private readonly CheckBox _chkShowMessage;
		private readonly string _configurationNode;

		public CheckBoxMessageBox(MessageBoxIcon icon, string caption, string messageText, string chkShowMessageText, string configurationNode)
		{
			_configurationNode = configurationNode;
			Text = GetResourceString(caption);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(10);

			var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
			var top = new FlowLayoutPanel { AutoSize = true, WrapContents = false };
			// Hand maps to the error icon, Exclamation to the warning icon and Question to the
			// question icon; any other value, including None, shows the information icon.
			Icon systemIcon = icon == MessageBoxIcon.Question ? SystemIcons.Question : icon == MessageBoxIcon.Hand ? SystemIcons.Error
				: icon == MessageBoxIcon.Exclamation ? SystemIcons.Warning : SystemIcons.Information;
			top.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Size = systemIcon.Size });
			top.Controls.Add(new Label { Text = GetResourceString(messageText), AutoSize = true, MaximumSize = new Size(500, 0) });
			layout.Controls.Add(top);
			_chkShowMessage = new CheckBox { Text = GetResourceString(chkShowMessageText), AutoSize = true };
			// With nothing stored, the box starts checked.
			_chkShowMessage.Checked = ConfigurationHelper.UserConfig.GetConfigurationBool(configurationNode, ShowMessageAttribute, true);
			layout.Controls.Add(_chkShowMessage);
			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var btnNo = new Button { Text = DialogResult.No.ToString(), DialogResult = DialogResult.No };
			var btnYes = new Button { Text = DialogResult.Yes.ToString(), DialogResult = DialogResult.Yes };
			// Button texts are the enum names Yes and No; in the right-to-left panel No is added
			// first and so sits rightmost. Enter answers Yes and Escape answers No.
			buttons.Controls.Add(btnNo);
			buttons.Controls.Add(btnYes);
			AcceptButton = btnYes;
			CancelButton = btnNo;
			layout.Controls.Add(buttons);
			Controls.Add(layout);
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			// The state is stored however the dialog closes, including the title bar close button,
			// and is saved at once.
			ConfigurationHelper.UserConfig.SetConfigurationBool(_configurationNode, ShowMessageAttribute, _chkShowMessage.Checked);
			ConfigurationHelper.UserConfig.SaveSettings();
			base.OnFormClosed(e);
		}

		private static string GetResourceString(string resourceName)
		{
			return TalbeViaResourceManager.Instance.GetString("MessagesGroup", resourceName, resourceName);
		}
	}
}
