/*
 * Collects the user name, password, Windows-login flag and server address, and turns them into
 * ConnectionData for the caller through ILoginForm. Defaults come from the LoginForm section of
 * the application settings. The parameterised constructor chains to the default one, so the saved
 * values load first and the command-line values then replace them. SaveParameters writes the
 * current box texts back, and the licence warning label's visibility is the only store of
 * IsLastLicenseFault.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.GuiBase;
using TalbeVia.Configuration;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.Client
{
	/// <summary>
	/// Окно входа, каким его видит Initializer.
	/// </summary>
	public interface ILoginForm : IDisposable
	{
		DialogResult DialogResult { get; }

		LoginForm.LoginModeType LoginMode { get; set; }

		/// <summary>
		/// Прошлая попытка входа не удалась из-за отсутствия лицензии: окно говорит об этом.
		/// </summary>
		bool IsLastLicenseFault { get; set; }

		DialogResult ShowDialog(IWin32Window owner);

		/// <summary>
		/// Запоминает имя и сервер последнего удачного входа в настройках приложения.
		/// </summary>
		void SaveParameters();

		ConnectionData GetLoginData();
	}

	/// <summary>
	/// Окно входа: имя, пароль, вход Windows и адрес сервера. Без параметров окно берёт имя и
	/// сервер прошлого входа; с параметрами командной строки вход "быстрый" (Quick), без окна,
	/// если заданы имя и пароль или вход Windows.
	/// Адрес сервера дополняется настройками ServerSchema, ServerHost, ServerTcpPort, ServerObjectName.
	/// </summary>
	public class LoginForm : Form, ILoginForm
	{
		public enum LoginModeType
		{
			Full,
			Quick
		}

		private readonly TextBox _txtLogin = new TextBox { Width = 220 };
		private readonly TextBox _txtPassword = new TextBox { Width = 220, UseSystemPasswordChar = true };
		private readonly TextBox _txtServer = new TextBox { Width = 220 };
		private readonly CheckBox _chkWindows = new CheckBox { AutoSize = true };
		private readonly Label _lblLicence = new Label { AutoSize = true, ForeColor = Color.Red, Visible = false };

		public LoginForm()
		{
			InitializeForm();
			_txtLogin.Text = ConfigurationHelper.AppConfig.GetConfigurationString(ConfigurationConstants.LoginForm, ConfigurationConstants.Login, string.Empty);
			// The server text falls back to the configured server data rendered as a string when
			// no server was saved.
			_txtServer.Text = ConfigurationHelper.AppConfig.GetConfigurationString(ConfigurationConstants.LoginForm, ConfigurationConstants.Server,
				ServerUriBuilder.GetConfigData().ToString());
			// The parameterised constructor runs after this and sets LoginMode again.
			LoginMode = LoginModeType.Full;
		}

		/// <summary>
		/// For example, ("ivanov", "", null, false) gives Quick, because an empty password is still
		/// not null. ("ivanov", null, …) gives Full, and Windows authentication gives Quick
		/// whatever the name.
		/// </summary>
		public LoginForm(string userName, string password, string serverAddress, bool isWindowsAuthentication) : this()
		{
			_txtLogin.Text = userName;
			// A null password shows as empty, but the mode test below still sees the original
			// null.
			_txtPassword.Text = password ?? string.Empty;
			// A null address keeps the server loaded from the settings by the default constructor.
			if (serverAddress != null)
				_txtServer.Text = serverAddress;
			// The CheckedChanged handler is already attached by InitializeForm, so checking the
			// box here disables the login and password boxes at once.
			_chkWindows.Checked = isWindowsAuthentication;
			LoginMode = isWindowsAuthentication || (!string.IsNullOrEmpty(userName) && password != null) ? LoginModeType.Quick : LoginModeType.Full;
		}

		public LoginModeType LoginMode { get; set; }

		public bool IsLastLicenseFault
		{
			get { return _lblLicence.Visible; }
			set { _lblLicence.Visible = value; }
		}

		/// <summary>
		/// Saves the raw, untrimmed box texts, while GetLoginData trims them.
		/// </summary>
		public void SaveParameters()
		{
			ConfigurationHelper.AppConfig.SetConfigurationString(ConfigurationConstants.LoginForm, ConfigurationConstants.Login, _txtLogin.Text);
			ConfigurationHelper.AppConfig.SetConfigurationString(ConfigurationConstants.LoginForm, ConfigurationConstants.Server, _txtServer.Text);
			ConfigurationHelper.AppConfig.SaveSettings();
		}

		/// <summary>
		/// Данные входа; адрес сервера, не разобранный ServerUriBuilder, - FormatException с именем
		/// ресурса errWrongServerHostPortFormat.
		/// </summary>
		public ConnectionData GetLoginData()
		{
			// Starts from the configured server data and merges the parsed text into it.
			var server = ServerUriBuilder.GetConfigData();
			server.Merge(ServerUriBuilder.ParseUrl(_txtServer.Text.Trim()));
			// With Windows authentication the login is the current OS user name and the password
			// is empty, so the text boxes are ignored.
			return new ConnectionData
			{
				Server = server.ToServerData(),
				User = new AuthenticationData
				{
					Login = _chkWindows.Checked ? Environment.UserName : _txtLogin.Text.Trim(),
					Password = _chkWindows.Checked ? string.Empty : _txtPassword.Text,
					IsWindowsAuthentication = _chkWindows.Checked
				}
			};
		}

		private void InitializeForm()
		{
			Text = GetString("captionLogin");
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MinimizeBox = MaximizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Padding = new Padding(10);
			_chkWindows.Text = GetString("lblWindowsAuthentication");
			_lblLicence.Text = GetString("wrnLicenceAbsent");
			_chkWindows.CheckedChanged += delegate { _txtLogin.Enabled = _txtPassword.Enabled = !_chkWindows.Checked; };

			// With two columns, controls fill the table in pairs, label then editor. The empty
			// labels fill the left cell so that the checkbox and the licence warning line up under
			// the editors.
			var table = new TableLayoutPanel { ColumnCount = 2, AutoSize = true, Dock = DockStyle.Fill };
			table.Controls.Add(new Label { Text = GetString("lblLogin"), AutoSize = true, Anchor = AnchorStyles.Left });
			table.Controls.Add(_txtLogin);
			table.Controls.Add(new Label { Text = GetString("lblPassword"), AutoSize = true, Anchor = AnchorStyles.Left });
			table.Controls.Add(_txtPassword);
			table.Controls.Add(new Label());
			table.Controls.Add(_chkWindows);
			table.Controls.Add(new Label { Text = GetString("lblServer"), AutoSize = true, Anchor = AnchorStyles.Left });
			table.Controls.Add(_txtServer);
			table.Controls.Add(new Label());
			table.Controls.Add(_lblLicence);

			// The panel flows right to left, so Cancel, added first, ends up rightmost with OK to
			// its left.
			var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Dock = DockStyle.Bottom };
			var btnCancel = new Button { Text = GetString("btnCancel"), DialogResult = DialogResult.Cancel };
			var btnOk = new Button { Text = GetString("btnLogin"), DialogResult = DialogResult.OK };
			buttons.Controls.Add(btnCancel);
			buttons.Controls.Add(btnOk);
			// Enter triggers OK and Esc triggers Cancel. Each button's DialogResult closes the
			// modal dialog with that result.
			AcceptButton = btnOk;
			CancelButton = btnCancel;
			Controls.Add(table);
			Controls.Add(buttons);
		}

		/// <summary>
		/// The resource name is also the default, so a missing FormsGroup entry shows the name
		/// itself.
		/// </summary>
		private static string GetString(string resourceName)
		{
			return TalbeViaResourceManager.Instance.GetString("FormsGroup", resourceName, resourceName);
		}
	}
}
