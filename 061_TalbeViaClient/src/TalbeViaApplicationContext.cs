using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace TalbeVia.Client
{
	/// <summary>
	/// Контекст приложения: WinForms-контекст, главное окно (сначала заставка, затем главное окно),
	/// режим работы и пользователь, под которым работает клиент.
	/// </summary>
	public class TalbeViaApplicationContext : IApplicationContext
	{
		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static readonly TalbeViaApplicationContext _instance = new TalbeViaApplicationContext();

		private readonly ApplicationContext _winFormsContext = new ApplicationContext();

		public static TalbeViaApplicationContext Instance
		{
			get { return _instance; }
		}

		public ApplicationContext WinFormsContext
		{
			get { return _winFormsContext; }
		}

		/// <summary>
		/// Главное окно контекста: его закрытие завершает цикл сообщений.
		/// </summary>
		public Form MainForm
		{
			get { return _winFormsContext.MainForm; }
			set { _winFormsContext.MainForm = value; }
		}

		/// <summary>
		/// Работа как служба: без окон, с пользователем из командной строки.
		/// </summary>
		public bool IsServiceMode { get; private set; }

		public string Login { get; private set; }

		public bool IsWindowsAuthentication { get; private set; }

		/// <summary>
		/// Адрес сервера, заданный при запуске службы; null - из настроек.
		/// </summary>
		public string ServerAddress { get; private set; }

		public void GoServiceMode()
		{
			Log.Info("GoServiceMode");
			IsServiceMode = true;
			if (MainForm != null && !MainForm.IsDisposed)
				MainForm.Hide();
		}

		public void GoNormalMode()
		{
			Log.Info("GoNormalMode");
			IsServiceMode = false;
		}

		/// <summary>
		/// Вход отменён: цикл сообщений завершается.
		/// </summary>
		public void CancelAuth()
		{
			Log.Info("CancelAuth");
			_winFormsContext.ExitThread();
		}

		public void RunHost(string login, string pass, string url, bool isWinAuth)
		{
			Log.InfoFormat("RunHost: login={0}, server={1}, windows={2}", login, url, isWinAuth);
			ServerAddress = url;
			UpdateUserData(login, isWinAuth);
		}

		public void RunHost()
		{
			Log.Info("RunHost");
		}

		public void UpdateUserData(string login, bool isWindowsAuthentication)
		{
			Login = login;
			IsWindowsAuthentication = isWindowsAuthentication;
		}
	}
}
