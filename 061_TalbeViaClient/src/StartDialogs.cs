using System.Drawing;
using System.Windows.Forms;
using TalbeVia.GuiBase;

namespace TalbeVia.Client
{
	/// <summary>
	/// Общий вид стартовых диалогов: текст из ресурса MessagesGroup (с подстановкой параметров) и
	/// кнопки, закрывающие окно со своим результатом.
	/// </summary>
	public abstract class StartDialog : Form
	{
		protected StartDialog(string captionResourceName, string textResourceName, object[] args, params DialogResult[] buttons)
		{
			Text = GetString(captionResourceName);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(10);
			Body = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, WrapContents = false };
			Body.Controls.Add(new Label { Text = string.Format(GetString(textResourceName), args), AutoSize = true, MaximumSize = new Size(460, 0) });
			var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom };
			for (int i = buttons.Length - 1; i >= 0; i--)
				panel.Controls.Add(new Button { Text = GetString("btn" + buttons[i]), DialogResult = buttons[i] });
			AcceptButton = (IButtonControl)panel.Controls[panel.Controls.Count - 1];
			Controls.Add(Body);
			Controls.Add(panel);
		}

		protected FlowLayoutPanel Body { get; private set; }

		protected static string GetString(string resourceName)
		{
			return TalbeViaResourceManager.Instance.GetString("MessagesGroup", resourceName, resourceName);
		}
	}

	/// <summary>
	/// Предупреждение о скором окончании лицензии с переключателем "показывать в следующий раз".
	/// </summary>
	public class LicenceExpirationForm : StartDialog
	{
		private readonly CheckBox _chkShowNextTime = new CheckBox { Checked = true, AutoSize = true };
		private readonly Label _lblDays = new Label { AutoSize = true };

		public LicenceExpirationForm() : base("captionWarning", "wrnLicenceExpiration", new object[0], DialogResult.OK)
		{
			_chkShowNextTime.Text = GetString("chkShowNextTime");
			Body.Controls.Add(_lblDays);
			Body.Controls.Add(_chkShowNextTime);
		}

		public int DaysLeft
		{
			set { _lblDays.Text = string.Format(GetString("msgLicenceDaysLeft"), value); }
		}

		public bool ShowNextTime
		{
			get { return _chkShowNextTime.Checked; }
		}
	}

	/// <summary>
	/// Локальная (offline) база создана для другого сервера или пользователя: пересоздать её (Yes)?
	/// </summary>
	public class WrongOfflineDBForm : StartDialog
	{
		public WrongOfflineDBForm(string server, string login)
			: base("captionQuestion", "qstWrongOfflineDB", new object[] { server, login }, DialogResult.Yes, DialogResult.No)
		{
		}
	}

	/// <summary>
	/// В прошлый раз работали за доверителя: продолжить работу за него (Yes)?
	/// </summary>
	public class LastModeWasInDeputyMessageBox : StartDialog
	{
		public LastModeWasInDeputyMessageBox(string deputyUserName)
			: base("captionQuestion", "qstLastModeWasInDeputy", new object[] { deputyUserName }, DialogResult.Yes, DialogResult.No)
		{
		}
	}
}
