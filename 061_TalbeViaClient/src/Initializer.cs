/*
 * Runs client startup. A splash form is made the application's main form, and once it is shown a
 * callback runs; StartMainWindow reads the command-line login values, builds the login form and
 * moves the rest of startup onto a thread-pool worker. That worker loops through login, an
 * optional return to deputy mode, building the main window and, in offline mode, checking or
 * creating the local database, and retries after errors. Dialogs are run on the GUI thread through
 * Invoke on whatever form is currently Context.MainForm, with the splash as owner while it exists.
 * One AutoResetEvent is shared: ShowLogin waits on it for the login dialog, and CreateMainWindow
 * waits on it until the new window reports that it was shown.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.Data;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Parts;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.SmartControls.Parts;
using TalbeVia.SmartForms;
using TalbeVia.VisualControls;
using Talbevia.Client.CommonTypes;
using log4net;

namespace TalbeVia.Client
{
	/// <summary>
	/// Passed as the IAuthenticationLogger to ObjectManager.SetupUser and to DeputyModeLogger, so
	/// their messages reach the user through the public Show methods below, which are called from
	/// the worker thread.
	/// </summary>
	public class Initializer : IAuthenticationLogger
	{
		public delegate void InitializationMethodDelegate();

		/// <summary>
		/// Typed delegates let Control.Invoke call the private Sync methods with arguments packed
		/// into an object array and return their results boxed as object.
		/// </summary>
		private delegate bool ShowFormInvoker();

		private delegate void ShowSimpleErrorInvoker(string param);

		private delegate void ShowSimpleWarningInvoker(string caption, string text);

		private delegate void ShowResourceExceptionInvoker(string captionText, string text, string textDetails, Exception e);

		private delegate void ShowExceptionInvoker(Exception e);

		private delegate void ShowErrorInvoker(string param, params object[] args);

		private delegate DialogResult ShowQuestionInvoker(string param, params object[] args);

		private delegate MessageDisplayModes ShowLicenceExpirationInvoker(int daysLeft);

		private delegate DialogResult ShowWrongOfflineDBFormInvoker(string server, string login);

		/// <summary>
		/// Mutable box passed as state to SynchronizationContext.Send, so the delegate can hand a
		/// result back to SetupDeputyUser.
		/// </summary>
		private class ThreadTuple
		{
			public bool State { get; set; }
		}

		private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		private static Initializer _instance;

		private ILoginForm _loginForm;

		private SplashForm _splashForm;

		private DateTime _startTime;

		/// <summary>
		/// Handshake between the worker and the GUI thread: reset before each wait, and set by
		/// ShowLoginSync after the login dialog closes or by MainForm_OnVisibleChanged when the
		/// main window is shown.
		/// </summary>
		private readonly AutoResetEvent _syncEvent = new AutoResetEvent(false);

		/// <summary>
		/// Holds the shown-subscription on the main window; it is disposed when that fires, when a
		/// new window is built, and when the splash closes.
		/// </summary>
		private readonly DisposableList _formShowSubs = new DisposableList();

		/// <summary>
		/// Passed to each ObjectManager.SetupUser call in Login; stays null unless
		/// SetAfterLoginImportAction sets it.
		/// </summary>
		private Action _importAction;

		/// <summary>
		/// True when the command line gave an empty, not missing, user name; InitializeApplication
		/// then shows errLoginUserName before the first login.
		/// </summary>
		private bool _userNameEmptyParameter;

		/// <summary>
		/// Set by ShowWarningOK when the warning is wrnLicenceAbsent; Login hands it to the next
		/// full login dialog and clears it, so it affects one dialog only.
		/// </summary>
		private bool _isLastLecenseFault;

		/// <summary>
		/// Lazy singleton with no locking. The constructor records the calling thread as the GUI
		/// thread, so the first access should happen on that thread.
		/// </summary>
		public static Initializer Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Initializer();
				}
				return _instance;
			}
		}

		private static IApplicationContext Context => TalbeViaApplicationContext.Instance;

		/// <summary>
		/// The Invoke target follows Context.MainForm: the splash until CreateMainWindowSync swaps
		/// in the main window, and the splash again if that fails.
		/// </summary>
		private static Control Invoker => Context.MainForm;

		private Initializer()
		{
			WinFormsUtils.GuiThreadID = Thread.CurrentThread.ManagedThreadId;
			_importAction = null;
		}

		/// <summary>
		/// Runs once the new main window is shown. Disposing the list drops the subscription before
		/// the worker blocked in CreateMainWindow is woken.
		/// </summary>
		private void MainForm_OnVisibleChanged(object sender, EventArgs e)
		{
			Log.Info("MainForm_OnVisibleChanged");
			_formShowSubs.Dispose();
			_syncEvent.Set();
		}

		/// <summary>
		/// Control.Invoke blocks the caller until the delegate has run on the GUI thread, then
		/// returns its result as object or rethrows its exception.
		/// </summary>
		public static object InvokeMethod(Delegate method)
		{
			return Invoker.Invoke(method);
		}

		public static object InvokeMethod(Delegate method, object[] args)
		{
			return Invoker.Invoke(method, args);
		}

		/// <summary>
		/// BeginInvoke queues the call and returns at once; EndInvokeMethod waits for it and
		/// returns its result.
		/// </summary>
		public static IAsyncResult BeginInvokeMethod(Delegate method)
		{
			return Invoker.BeginInvoke(method);
		}

		public static IAsyncResult BeginInvokeMethod(Delegate method, object[] args)
		{
			return Invoker.BeginInvoke(method, args);
		}

		public static object EndInvokeMethod(IAsyncResult asyncResult)
		{
			return Invoker.EndInvoke(asyncResult);
		}

		/// <summary>
		/// Invoke returns only after the modal dialog closes, by which point ShowLoginSync has set
		/// the event; the result is then read from the form's DialogResult.
		/// </summary>
		private DialogResult ShowLogin()
		{
			_syncEvent.Reset();
			InvokeMethod(new MethodInvoker(ShowLoginSync));
			_syncEvent.WaitOne();
			return _loginForm.DialogResult;
		}

		private void SaveLoginParameters()
		{
			InvokeMethod(new MethodInvoker(SaveLoginParametersSync));
		}

		private void ResetSplash()
		{
			_splashForm.SetMessage("strInitializing");
		}

		/// <summary>
		/// Marshals through the splash's own Invoke rather than Invoker, because by now
		/// Context.MainForm may already be the main window.
		/// </summary>
		private void CloseSplash()
		{
			_splashForm.Invoke(new MethodInvoker(CloseSplashSync));
		}

		private DialogResult ShowWrongOfflineDBForm(string server, string login)
		{
			return (DialogResult)InvokeMethod(new ShowWrongOfflineDBFormInvoker(ShowWrongOfflineDBFormSync), new object[] { server, login });
		}

		public void SetSplashText(string resourceName)
		{
			_splashForm.SetMessage(resourceName);
		}

		public void ShowError(string resourceName)
		{
			InvokeMethod(new ShowSimpleErrorInvoker(ShowErrorSync), new object[] { resourceName });
		}

		/// <summary>
		/// Uses fixed caption and message resources; the exception goes to the details box with a
		/// {0} details template.
		/// </summary>
		public void ShowException(Exception e)
		{
			InvokeMethod(new ShowResourceExceptionInvoker(ShowResourceExceptionSync), new object[] { "captionAutorizationError", "errAuthenticationUnknown", "{0}", e });
		}

		public void ShowError(string resourceName, params object[] args)
		{
			InvokeMethod(new ShowErrorInvoker(ShowErrorSync), new object[] { resourceName, args });
		}

		public void ShowError(string captionResourceName, string messageResourceName)
		{
			InvokeMethod(new Action<string, string>(ShowErrorSync), new object[] { captionResourceName, messageResourceName });
		}

		public void ShowWarningOK(string captionResourceName, string resourceName)
		{
			// Records whether this warning reports a missing licence before the warning is shown.
			_isLastLecenseFault = resourceName == "wrnLicenceAbsent";
			InvokeMethod(new ShowSimpleWarningInvoker(ShowWarningSync), new object[] { captionResourceName, resourceName });
		}

		public DialogResult ShowQuestion(string resourceName, params object[] args)
		{
			return (DialogResult)InvokeMethod(new ShowQuestionInvoker(ShowQuestionSync), new object[] { resourceName, args });
		}

		public MessageDisplayModes ShowLicenceExpiration(int daysLeft)
		{
			return (MessageDisplayModes)InvokeMethod(new ShowLicenceExpirationInvoker(ShowLicenceExpirationSync), new object[] { daysLeft });
		}

		public void ShowException(string captionText, string text, string textDetails, Exception e)
		{
			InvokeMethod(new ShowResourceExceptionInvoker(ShowResourceExceptionSync), new object[] { captionText, text, textDetails, e });
		}

		/// <summary>
		/// The splash becomes the application's main form. initMethod runs on the GUI thread only
		/// after the splash is first shown, with its message set to strInitializing.
		/// </summary>
		public void StartSplashScreen(InitializationMethodDelegate initMethod)
		{
			_splashForm = new SplashForm();
			_splashForm.Shown += delegate
			{
				SetSplashText("strInitializing");
				initMethod();
			};
			Context.MainForm = _splashForm;
		}

		/// <summary>
		/// A null user name means none was given, so the form starts empty. An empty string still
		/// builds a prefilled form but also raises the error flag. Argument errors from the command
		/// line are rethrown with the errLoginIn text, and the rest of startup runs on a
		/// thread-pool thread.
		/// </summary>
		public void StartMainWindow()
		{
			try
			{
				string userName = CommandLineHelper.GetUserName();
				string password = CommandLineHelper.GetPassword();
				string serverAddress = CommandLineHelper.GetServerAddress();
				bool isWindowsAuthentication = CommandLineHelper.IsWindowsAuthentication();
				_userNameEmptyParameter = userName == string.Empty;
				_loginForm = ((userName != null) ? new LoginForm(userName, password, serverAddress, isWindowsAuthentication) : new LoginForm());
			}
			catch (ArgumentException ex)
			{
				throw new Exception(string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errLoginIn"), ex.Message));
			}
			ThreadPool.QueueUserWorkItem(InitializeApplication);
		}

		private void ShowLoginSync()
		{
			// The splash owns the modal dialog; the event is set only after the dialog closes.
			_loginForm.ShowDialog(_splashForm);
			_syncEvent.Set();
		}

		private void SaveLoginParametersSync()
		{
			_loginForm.SaveParameters();
		}

		private void CloseSplashSync()
		{
			// Clears the splash reference, so ShowResourceExceptionSync later shows dialogs with
			// no owner, and disposes the login form and any subscription.
			Log.Info("CloseSplashSync: закрываем сплеш");
			_splashForm.Close();
			_splashForm = null;
			if (_loginForm != null)
			{
				_loginForm.Dispose();
				_loginForm = null;
			}
			_formShowSubs.Dispose();
		}

		private void ShowResourceExceptionSync(string captionText, string text, string textDetails, Exception e)
		{
			using (DetailsMessageBox dlg = new DetailsMessageBox(captionText, text, textDetails, MessageBoxIcon.Hand, e, onlyClipboard: true))
			{
				// Falls back to no owner once the splash is closed or disposed.
				dlg.ShowDialog((_splashForm == null || _splashForm.IsDisposed) ? null : _splashForm);
			}
		}

		private void ShowErrorSync(string resourceName)
		{
			ResourceMessageBox.ShowError(_splashForm, "captionAutorizationError", resourceName);
		}

		private void ShowErrorSync(string captionResourceName, string messageResourceName)
		{
			ResourceMessageBox.ShowError(_splashForm, captionResourceName, messageResourceName);
		}

		private void ShowErrorSync(string resourceName, params object[] args)
		{
			ResourceMessageBox.ShowErrorFormat(_splashForm, "captionAutorizationError", resourceName, args);
		}

		private void ShowWarningSync(string resourceCaptionName, string resourceName)
		{
			ResourceMessageBox.ShowSimpleWarning(_splashForm, resourceCaptionName, resourceName);
		}

		private DialogResult ShowQuestionSync(string resourceName, params object[] args)
		{
			return ResourceMessageBox.ShowQuestionFormat(_splashForm, resourceName, args);
		}

		private MessageDisplayModes ShowLicenceExpirationSync(int daysLeft)
		{
			LicenceExpirationForm form = new LicenceExpirationForm
			{
				DaysLeft = daysLeft
			};
			form.ShowDialog(_splashForm);
			// An unchecked "show next time" box maps to Ignore.
			if (!form.ShowNextTime)
			{
				return MessageDisplayModes.Ignore;
			}
			return MessageDisplayModes.Display;
		}

		/// <summary>
		/// Runs on the GUI thread. The window is built hidden, subscribed for its shown event and
		/// made Context.MainForm before its controls and tree are created, so Invoke calls made
		/// during initialization go to it. On success the session enters the Regular stage.
		/// </summary>
		private bool CreateMainWindowSync()
		{
			Log.Info("CreateMainWindowSync. Enter");
			MainWindow mainWindow = null;
			Form prevMainForm = Context.MainForm;
			try
			{
				_splashForm.SetMessage("strInitializingMainWindow");
				mainWindow = new MainWindow(showOnLoad: false);
				_formShowSubs.Dispose();
				_formShowSubs.Add(new FormShownSubscription(mainWindow, MainForm_OnVisibleChanged));
				Context.MainForm = mainWindow;
				_splashForm.SetMessage("strInitializingMainTree");
				mainWindow.CreateControl();
				mainWindow.InitializeMainForm();
				SessionContext.CurrentContext.ExecutionStage = ExecutionStage.Regular;
				Log.Info("CreateMainWindowSync. Exit on success");
				return true;
			}
			catch (Exception e)
			{
				// Restoring the previous main form keeps the splash as the Invoke target for the
				// retry.
				Context.MainForm = prevMainForm;
				Log.Warn("CreateMainWindowSync", e);
				ShowResourceExceptionSync("captionMainFormInitError", "errMainFormInit", "errMainFormInitDetails", e);
				// Disposal errors are only logged; the result is false either way.
				try
				{
					mainWindow?.Dispose();
					return false;
				}
				catch (Exception arg)
				{
					Log.WarnFormat("Ошибка при закрытии главной формы {0}", arg);
					return false;
				}
			}
		}

		private static DialogResult ShowWrongOfflineDBFormSync(string server, string login)
		{
			// Shown with no owner and not disposed here; its result decides whether
			// CreateOfflineDB recreates the database.
			WrongOfflineDBForm frm = new WrongOfflineDBForm(server, login);
			return frm.ShowDialog();
		}

		private DialogResult ShowLastModeWasInDeputySync(string deputyUserName)
		{
			using (LastModeWasInDeputyMessageBox frm = new LastModeWasInDeputyMessageBox(deputyUserName))
			{
				return frm.ShowDialog(_splashForm);
			}
		}

		private void InitializeApplication(object state)
		{
			// The error is only shown; startup still goes on into the login loop.
			if (_userNameEmptyParameter)
			{
				ShowError("captionError", "errLoginUserName");
			}
			// Retries until it succeeds or the user cancels. After an error a retry keeps the
			// login data of the pass that logged in and skips the login prompt; after a failed
			// main window it shows the prompt again, where the user can cancel.
			ConnectionData loginData = null;
			do
			{
				try
				{
					// Reset on each pass. Login resets it again after a confirmed dialog, so the
					// logged total leaves out time spent in the login dialog.
					_startTime = DateTime.UtcNow;
					if (loginData == null)
					{
						loginData = Login();
						if (loginData == null)
						{
							CloseSplash();
							Context.CancelAuth();
							break;
						}
						TalbeViaApplicationContext.Instance.UpdateUserData(loginData.User.Login, loginData.User.IsWindowsAuthentication);
					}
					// A deputy saved by an earlier session leads to the deputy prompt; a false
					// result cancels startup like a cancelled login.
					PersistentDeputy deputyStore = new PersistentDeputy();
					if (deputyStore.DeputyExists)
					{
						long objId = deputyStore.DeputyObjId;
						if (!SetupDeputyUser(objId))
						{
							CloseSplash();
							Context.CancelAuth();
							break;
						}
					}
					if (!CreateMainWindow())
					{
						// Like a failed quick login, the next pass shows the full login dialog.
						loginData = null;
						_loginForm.LoginMode = LoginForm.LoginModeType.Full;
						continue;
					}
					CloseSplash();
					TalbeViaApplicationContext.Instance.GoNormalMode();
					// A physical user ID that differs from the user ID means the session ended up
					// in deputy mode. It is saved so the next start asks again; otherwise any
					// saved deputy is removed.
					if (ObjectManager.Instance.CurrentUser.PhysicalUserID != ObjectManager.Instance.CurrentUser.UserID)
					{
						deputyStore.Save(ObjectManager.Instance.CurrentUser);
					}
					else
					{
						deputyStore.Remove();
					}
					// The window is built and the splash is closed, so only the offline database is
					// tried again, with the same login data.
					while (!EnsureOfflineDatabase(loginData))
					{
					}
					Log.InfoFormat("InitializeApplication: инициализация завершена, общее время {0}", DateTime.UtcNow - _startTime);
				}
				catch (Exception ex)
				{
					Log.ErrorFormat("Необработаное исключение при старте программы {0}", ex);
					ShowException(ex);
					continue;
				}
				break;
			}
			while (true);
		}

		private bool SetupDeputyUser(long deputyObjId)
		{
			// If the name lookup returns null, msgUserNotfound is shown and the logger's
			// ContinueInitialization decides whether startup goes on.
			string deputyUserName = UserVersionService.GetUserFullName(deputyObjId);
			if (deputyUserName == null)
			{
				string text = TalbeViaResourceManager.Instance.GetString("MessagesGroup", "msgUserNotfound");
				DeputyModeLogger deputyLogger = new DeputyModeLogger(null, this, text);
				deputyLogger.ShowError(null);
				return deputyLogger.ContinueInitialization;
			}
			// Asked on the GUI thread, over the splash. Any answer but Yes returns true, and
			// startup goes on as the signed-in user.
			if ((DialogResult)InvokeMethod(new Func<string, DialogResult>(ShowLastModeWasInDeputySync), new object[] { deputyUserName }) == DialogResult.Yes)
			{
				DeputyModeLogger logger = new DeputyModeLogger(null, this, deputyUserName);
				ThreadTuple result = new ThreadTuple
				{
					State = true
				};
				// Send runs the setup synchronously on the data source's synchronization context.
				// State starts true and becomes false only if setup fails and the logger says not
				// to continue.
				SessionContext.CurrentContext.DataSource.SyncronizationContext.Send(delegate(object state)
				{
					ObjectManager objectManager = ObjectManager.Instance as ObjectManager;
					if (!objectManager.SetupDeputyUser(deputyObjId, logger))
					{
						(state as ThreadTuple).State = logger.ContinueInitialization;
					}
				}, result);
				return result.State;
			}
			return true;
		}

		private bool CreateMainWindow()
		{
			Log.Info("CreateMainWindow. Enter");
			// Reset first, so only the new window's shown event can end the wait below. A timeout
			// after three minutes is only logged, and the result stays true.
			_syncEvent.Reset();
			_splashForm.SetMessage("Инициализация главного окна...");
			bool success = (bool)InvokeMethod(new ShowFormInvoker(CreateMainWindowSync));
			Log.InfoFormat("CreateMainWindow. Invoke return {0}", success);
			if (success)
			{
				bool wait = _syncEvent.WaitOne(TimeSpan.FromMinutes(3.0));
				if (!wait)
				{
					Log.Warn("CreateMainWindow. Sync wait failed");
				}
			}
			return success;
		}

		private bool EnsureOfflineDatabase(ConnectionData data)
		{
			try
			{
				Log.Info("EnsureOfflineDatabase");
				// Only offline mode needs the local database. Any error is shown, and false makes
				// InitializeApplication call this again.
				if (SessionContext.CurrentContext.DataSource.IsOfflineMode)
				{
					CreateOfflineDB(data.Server.DiscoveryServiceUri, data.User.Login);
				}
				return true;
			}
			catch (Exception exception)
			{
				Log.ErrorFormat("Ошибка при создании offline базы данных {0}", exception);
				ShowException(exception);
				return false;
			}
		}

		/// <summary>
		/// Loops until a user is set up or the full dialog is cancelled, which returns null. Quick
		/// mode skips the dialog and uses the form's stored data; a rejected quick login switches
		/// to full mode, so the next pass asks. Exceptions are shown and the pass repeats with the
		/// mode unchanged.
		/// </summary>
		private ConnectionData Login()
		{
			ConnectionData loginData;
			while (true)
			{
				try
				{
					ResetSplash();
					if (_loginForm.LoginMode == LoginForm.LoginModeType.Full)
					{
						_loginForm.IsLastLicenseFault = _isLastLecenseFault;
						_isLastLecenseFault = false;
						if (ShowLogin() != DialogResult.OK)
						{
							loginData = null;
							break;
						}
					}
					_startTime = DateTime.UtcNow;
					Log.Info("Login: запуск процесса входа");
					loginData = _loginForm.GetLoginData();
					if (!ObjectManager.SetupUser(loginData, this, _importAction))
					{
						if (_loginForm.LoginMode == LoginForm.LoginModeType.Quick)
						{
							_loginForm.LoginMode = LoginForm.LoginModeType.Full;
						}
					}
					else
					{
						// Parameters are saved, on the GUI thread, only after SetupUser has
						// accepted them.
						SaveLoginParameters();
						ConfigurationHelper.ReloadUserConfig();
						break;
					}
				}
				catch (Exception exception)
				{
					Log.ErrorFormat("Ошибка при инициализации пользователя {0}", exception);
					ShowException(exception);
				}
			}
			return loginData;
		}

		/// <summary>
		/// A passing check, or a missing database that is then created, leads to synchronization. A
		/// wrong database with no recorded server is recreated without asking. Otherwise the user
		/// is asked, and any answer but Yes returns without recreating or synchronizing.
		/// </summary>
		private void CreateOfflineDB(string server, string login)
		{
			IDataManager dataSource = SessionContext.CurrentContext.DataSource;
			try
			{
				dataSource.CheckOfflineDB(server, login);
			}
			catch (OfflineDBNotExistsException)
			{
				dataSource.CreateOfflineDB(server, login);
			}
			catch (WrongOfflineDBException wrongDbException)
			{
				if (string.IsNullOrEmpty(wrongDbException.Server))
				{
					dataSource.CreateOfflineDB(server, login);
				}
				else
				{
					DialogResult result = ShowWrongOfflineDBForm(wrongDbException.Server, wrongDbException.Login);
					if (result == DialogResult.Yes)
					{
						dataSource.CreateOfflineDB(server, login);
					}
					else
					{
						return;
					}
				}
			}
			dataSource.SynchronizeOfflineDB(server, login);
		}

		public void SetAfterLoginImportAction(Action importAction)
		{
			// Takes effect only for login attempts that start after it is set.
			_importAction = importAction;
		}
	}
}
