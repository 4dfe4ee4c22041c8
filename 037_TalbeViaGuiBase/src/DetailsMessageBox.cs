using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Сообщение об ошибке с подробностями: заголовок и текст - имена ресурсов группы MessagesGroup
	/// (или сам текст, если такого ресурса нет), подробности - строка формата, в которую
	/// подставляется исключение. Подробности можно скопировать в буфер обмена, а если не onlyClipboard,
	/// то и сохранить в файл.
	/// </summary>
	public class DetailsMessageBox : Form
	{
		public DetailsMessageBox(string captionText, string text, string textDetails, MessageBoxIcon icon, Exception e, bool onlyClipboard)
		{
			Text = GetResourceString(captionText);
			string details = string.Format(GetResourceString(textDetails), e);
			FormBorderStyle = FormBorderStyle.Sizable;
			MinimizeBox = ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterScreen;
			Size = new Size(560, 360);

			Icon systemIcon = icon == MessageBoxIcon.Hand ? SystemIcons.Error : icon == MessageBoxIcon.Exclamation ? SystemIcons.Warning
				: icon == MessageBoxIcon.Question ? SystemIcons.Question : SystemIcons.Information;
			var top = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, WrapContents = false, Padding = new Padding(8) };
			top.Controls.Add(new PictureBox { Image = systemIcon.ToBitmap(), Size = systemIcon.Size });
			top.Controls.Add(new Label { Text = GetResourceString(text), AutoSize = true, MaximumSize = new Size(480, 0) });
			var txtDetails = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill, Text = details };

			var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, AutoSize = true };
			var btnOk = new Button { Text = DialogResult.OK.ToString(), DialogResult = DialogResult.OK };
			buttons.Controls.Add(btnOk);
			var btnCopy = new Button { Text = "Копировать", AutoSize = true };
			btnCopy.Click += delegate { Clipboard.SetText(details); };
			buttons.Controls.Add(btnCopy);
			if (!onlyClipboard)
			{
				var btnSave = new Button { Text = "Сохранить...", AutoSize = true };
				btnSave.Click += delegate
				{
					using (var dialog = new SaveFileDialog { Filter = "*.txt|*.txt" })
						if (dialog.ShowDialog(this) == DialogResult.OK)
							File.WriteAllText(dialog.FileName, details);
				};
				buttons.Controls.Add(btnSave);
			}
			AcceptButton = CancelButton = btnOk;
			Controls.Add(txtDetails);
			Controls.Add(top);
			Controls.Add(buttons);
		}

		private static string GetResourceString(string resourceName)
		{
			return TalbeViaResourceManager.Instance.GetString("MessagesGroup", resourceName, resourceName);
		}
	}
}
