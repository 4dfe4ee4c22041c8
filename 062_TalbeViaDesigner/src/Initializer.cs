/*
 * Drives application startup from the splash screen. Once the splash form's handle exists, a
 * thread-pool worker runs the login loop and sends every dialog and form change back to the GUI
 * thread through splashForm.Invoke. Each pass shows the login dialog, opens a connection,
 * authenticates and attaches the business-object layer. A failure shows an error and loops back to
 * the dialog, and a cancel closes the splash, which ends the message loop. On success the main
 * form is created on the GUI thread, the worker waits on the shared AutoResetEvent until that form
 * becomes visible, and then the splash and login forms are closed.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using Talbevia.Client.CommonTypes;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Designer.Forms;
using TalbeVia.Designer.Interfaces;
using log4net;
using GuiUtils = TalbeVia.GuiBase.WinFormsUtils;

namespace TalbeVia.Designer
{
    /// <summary>
    /// Реализаует интерфейс ILogger
    /// Отображает на сплэше сообщения Логгера и общает ими с ObjectManager
    /// </summary>
    public class Initializer : IAuthenticationLogger, TalbeVia.GuiBase.IAuthenticationLogger
    {
        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private MainForm mainForm;
        private SplashForm splashForm;
        private LoginForm loginForm;
		private static Initializer instance;
		private static ApplicationContext context;
		/// <summary>
		/// One handshake event shared by the login and main-window steps: the GUI side sets it and
		/// the worker waits on it, and because it auto-resets, each WaitOne consumes one signal.
		/// </summary>
		private AutoResetEvent synEvent;

		private delegate void StringInvoker(string param);
		private delegate bool Predicate();

		public static Initializer Instance
		{
			// Created lazily on first read, with no locking; the first read must happen on the GUI
			// thread, because the constructor records that thread and creates the forms on it.
			get { if (instance == null) { instance = new Initializer(); } return instance; }
		}

		public static ApplicationContext Context
		{
			// The splash form starts as the context's main form, so closing it before a main
			// window replaces it ends Application.Run.
			get { if (context == null) { context = new ApplicationContext(Instance.splashForm); } return context; }
		}

		#region Конструкторы
		private Initializer()
		{
			// Records the calling thread as the GUI thread; this is the thread that reads Context
			// before Application.Run.
			TalbeVia.GuiBase.WinFormsUtils.GuiThreadID = Thread.CurrentThread.ManagedThreadId;

			splashForm = new SplashForm();
            // The worker starts only once the handle exists, because every later Invoke on
            // splashForm needs that handle.
            splashForm.HandleCreated += OnSplashHandleCreated;

			loginForm = new LoginForm();
			synEvent = new AutoResetEvent(false);
		}
		#endregion

		#region События
		void OnSplashHandleCreated(object sender, EventArgs e)
		{
			// После инициализации формы можно приступать к инициализации прилоежния
			ThreadPool.QueueUserWorkItem(InitializeApplication);
		}

		void MainForm_OnVisibleChanged(object sender, EventArgs e)
		{
			// Unsubscribed on the first change, so hiding or showing the main window later does
			// not signal the event again.
			mainForm.VisibleChanged -= new EventHandler(this.MainForm_OnVisibleChanged);
			synEvent.Set();
		}
		#endregion
		#region Closing
		private void CloseAll()
		{
			// Invoke blocks the worker until the forms have been closed on the GUI thread.
			splashForm.Invoke((MethodInvoker)CloseAllSync);
		}

		private void CloseAllSync()
		{
			//Закрываем формы
			loginForm.Dispose();
			loginForm = null;
			splashForm.Close();
			// By now Context.MainForm is the main window, so closing the splash no longer ends the
			// message loop; nulling the field makes SetSplashMessage drop any later messages.
			splashForm = null;
		}

		#endregion

		#region Сообщения
		/// <summary>
		/// выводим сообщение в сплеше
		/// </summary>
		/// <param name="message"></param>
		public void SetSplashMessage(string message)
		{
			if (splashForm != null)
			{
				splashForm.SetMessage(message);
			}
		}
		#endregion

		#region RequestLogin
		/// <summary>
		/// Асинхронно выводит окно запроса логина.
		/// В асинхронном режиме синхронизирует попадание в диалог
		/// </summary>
		/// <returns>Возвращает результат сработанного диалога</returns>
		private DialogResult ShowLogin()
		{
			// Invoke runs ShowDialog on the GUI thread and returns only after the dialog closes,
			// so the event is already set and the WaitOne below returns at once, consuming that
			// signal.
			splashForm.Invoke((MethodInvoker)ShowLoginSync);
			synEvent.WaitOne();
			return loginForm.DialogResult;
		}

		private void ShowLoginSync()
		{
			loginForm.ShowDialog(splashForm);
			synEvent.Set();
		}

		private void ResetSplash()
		{
			splashForm.SetMessage("Инициализация...");
			_log.Info("Инициализация...");
		}

		private void CloseSplash()
		{
			// Used on cancel: closing the splash while it is still the context's main form ends
			// Application.Run and so the application.
			splashForm.Invoke((MethodInvoker)CloseSplashSync);
		}

		private void CloseSplashSync()
		{
			splashForm.Close();
		}

		/// <summary>
		/// After a connection failure only the password is cleared and the login name is kept;
		/// after failed authentication both are cleared.
		/// </summary>
		private void ClearLogin(bool clearLogin)
		{
			if (clearLogin)
			{
				loginForm.Login = String.Empty;
			}

			loginForm.Password = string.Empty;
		}
		#endregion
		#region ShowError
		private void ShowError(string resourceName)
		{
			// The string itself is shown as the message text, with the product name as the
			// caption.
			splashForm.Invoke((StringInvoker)ShowErrorSync, resourceName);
		}

        private void ShowError(string captionResourceName, string messageResourceName)
        {
            splashForm.Invoke((Action<string, string>)ShowErrorSync, captionResourceName, messageResourceName);
        }

		private void ShowErrorSync(string resourceName)
		{
			MessageBox.Show(splashForm, resourceName, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

        private void ShowErrorSync(string captionResourceName, string messageResourceName)
        {
            MessageBox.Show(splashForm, messageResourceName, captionResourceName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
		#endregion
		#region Создаем основное окно

		/// <summary>
		/// Создаем главную форму
		/// </summary>
		private void CreateMainWindow()
		{
            _log.Info("Инициализация главного окна...");
			// Clears any leftover signal, so the wait below ends only on the main form's
			// VisibleChanged.
			synEvent.Reset();
			splashForm.SetMessage("Инициализация главного окна...");
			// Runs on the GUI thread and returns false if building or showing the main form threw;
			// in that case no VisibleChanged signal is awaited.
			bool result = (bool)splashForm.Invoke((Predicate)CreateMainWindowSync);
			// если не было исключения, ждем очередного сигнала синхронизации событий
			if (result)
			{
				// If Show raised VisibleChanged while still inside Invoke, the event is already
				// set and this returns at once.
				synEvent.WaitOne();
			}
		}

        private bool CreateMainWindowSync()
		{
			try
			{
				// Запускаем основное окно
				_log.Info("Присвоение контексту нового экземпляра формы");
				this.mainForm = new MainForm(this); // конструируем главное окно
				this.mainForm.VisibleChanged += new EventHandler(this.MainForm_OnVisibleChanged);
				// Replacing the context's main form moves the end of the message loop from the
				// splash to the main window.
				Context.MainForm = mainForm;
				mainForm.Show();
				return true;
			}
            catch (System.IO.FileNotFoundException ex)
			{
				_log.Error("Ошибка инициализации главного окна. Отсутвуют файлы или библиотеки: ",ex);
			}
			catch (System.Reflection.ReflectionTypeLoadException ex)
			{
				_log.Debug(ex.LoaderExceptions);
				_log.Error("Ошибка инициализации Main: \n" + ex.LoaderExceptions);
			}
			catch (Exception ex)
			{
				_log.Error("Ошибка инициализации Main: ", ex);
			}
			return false;
		}
		#endregion

		#region Инициализация приложения
		/// <summary>
		/// Инициализирует приложение:
		/// - Логинится - Показывает модальное окно, пока пользователь не логинится или отменяет вход
		/// - Создает основное окно приложения
		/// </summary>
		private void InitializeApplication(object state)
		{
			while (true)
			{
				// Any result other than OK, for example Cancel, ends initialization without
				// creating the main window.
				if (ShowLogin() != DialogResult.OK)
				{
					CloseSplash();
					return;
				}

				// сбрасываем сообшение сплэша
				ResetSplash();

				// Connecting, authenticating and attaching run on the worker thread; only the
				// dialogs are sent to the GUI thread.
				if (!ObjectManager.Instance.OpenConnection(this))
				{
					ClearLogin(false);
					ShowError("Извините, невозможно установить соединение с сервером TalbeVia. Попробуйте повторить попытку позже.");
				}
				else
				{
					AuthenticationData data = new AuthenticationData();
					data.Login = loginForm.Login;
					data.Password = loginForm.Password;

					if (!ObjectManager.Instance.Authenticate(data, this))
					{
						ClearLogin(true);
						ShowError("Извините, произошла ошибка при входе в систему. Пожалуйста, проверьте правильность написания имени пользователя и пароля.");
					}
					else
					{

						// A failed attach shows a generic error and retries from the login dialog,
						// with the entered credentials left as they were.
						try
						{
							// присоединяем слой бизнесс обьектов
							TalbeVia.BusinessObjects.ObjectManager.Attach(this, ObjectManager.Instance.DataManager, ObjectManager.Instance.RepositoryManager);
						}
						catch
						{
							ShowError("Извините, произошла ошибка при входе в систему.");
							continue;
						}

						// The loop is left only after connect, authenticate and attach have all
						// succeeded.
						break;
					}
				}
			}

            _log.Info("Создание главного окна");
			CreateMainWindow();
			// If the MainForm constructor threw, the splash is still the context's main form, so
			// closing it here ends the application.
			CloseAll();
		}
		#endregion

		 /// <summary>
		 /// Connection and authentication code report progress through these explicit members,
		 /// which forward to the splash label and error boxes through Invoke.
		 /// </summary>
		 void TalbeVia.GuiBase.IAuthenticationLogger.SetSplashText(string resourceName)
		{
			SetSplashMessage(resourceName);
		}

		void TalbeVia.GuiBase.IAuthenticationLogger.ShowError(string resourceName)
		{
			ShowError(resourceName);
		}

		void  TalbeVia.GuiBase.IAuthenticationLogger.ShowError(string captionResourceName, string messageResourceName)
		{
		}

		void  TalbeVia.GuiBase.IAuthenticationLogger.ShowException(Exception e)
		{
			ShowError(e.Message);
		}

		void TalbeVia.GuiBase.IAuthenticationLogger.ShowError(string resourceName, params object[] args)
		{
			ShowError(resourceName);
		}

		void TalbeVia.GuiBase.IAuthenticationLogger.ShowWarningOK(string captionResourceName, string resourceName)
		{
			// Goes through the two-argument error box, so the caption argument becomes the box
			// title.
			ShowError(captionResourceName, resourceName);
		}

		DialogResult TalbeVia.GuiBase.IAuthenticationLogger.ShowQuestion(string resourceName, params object[] args)
		{
			return DialogResult.None;
		}

		TalbeVia.GuiBase.MessageDisplayModes TalbeVia.GuiBase.IAuthenticationLogger.ShowLicenceExpiration(int daysLeft)
		{
			return default(TalbeVia.GuiBase.MessageDisplayModes);
		}

		void TalbeVia.GuiBase.IAuthenticationLogger.ShowException(string captionText, string text, string textDetails, Exception e)
		{
			// Покажем не то, но пока что нам этого достаточно
			ShowError(text);
		}
	}
}
