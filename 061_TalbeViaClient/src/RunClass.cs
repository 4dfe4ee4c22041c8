/*
 * Starts the desktop client. Main records the start time, applies the UI culture and hooks three
 * global exception handlers, then runs Setup either through the splash-screen starter or, in
 * command-line service mode, directly, and finally enters the message loop of the shared
 * application context. Setup configures log4net, logs environment details, registers old-log
 * cleanup and records the client path in the registry. It then installs global factories and UI
 * callbacks, checks the config file and free disk space, and starts the host either with
 * command-line credentials in service mode or interactively. An early return from Setup leaves the
 * host unstarted, but Main still enters the message loop. Main's finally block releases what Setup
 * created, in a fixed order.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.DataLayer;
using DevExpress.Data;
using TalbeVia.DiskTools;
using CommonUtils = TalbeVia.CommonTypes.Utils.CommonUtils;
using TalbeVia.GuiBase;
using System.Threading;
using System.Threading.Tasks;
using TalbeVia.VisualControls.Utils;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Utils.Queries;
using TalbeVia.SmartForms;
using TalbeVia.SmartForms.Providers;
using TalbeVia.SmartForms.Plugins;
using TalbeVia.VisualControls;
using TalbeVia.SmartControls;
using System.Collections.Generic;
using TalbeVia.SmartControls.Interfaces.ExternalCall;
using System.Reflection;
using DevExpress.Skins;
using System.IO;
using System.Deployment.Application;

namespace TalbeVia.Client
{
    public class RunClass
    {
        /// <summary>
        /// Free-space threshold for CheckDriveSpace: 100 * 1024 * 1024 = 104,857,600 bytes (100
        /// MiB), computed as a long.
        /// </summary>
        private const long MinimalRequiredFreeDiskSpace = 100L * 1024 * 1024;


        /// <summary>
        /// Stays null until Setup has configured log4net, which is why Main checks it before
        /// logging a failure.
        /// </summary>
        private static ILog _log;
        /// <summary>
        /// Captured first thing in Main so that Setup can log how long the process took to reach
        /// Main.
        /// </summary>
        private static DateTime _startTime;

        /// <summary>
        /// Periodic log-flushing task created in Setup and disposed in Main's finally block.
        /// </summary>
        private static IPeriodicTimerTask _flushLogTask;
        /// <summary>
        /// Created near the end of Setup with the default client parameters; disposed in Main after
        /// ObjectManager.CloseAll.
        /// </summary>
        private static MemoryGuard _memoryGuard;

        /// <summary>
        /// Taken from WindowManager in Setup so that Main can dispose it on exit; it remains null
        /// if Setup returned before that point.
        /// </summary>
        private static IFenreMexCaller _fenreMexCaller;

        //  Если локализация установленая в конфигурационном файле не установлена, то сохраняем ошибку в _localeError
        private static Exception _localeError;

        /// <summary>
        /// WinForms requires a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            _startTime = DateTime.Now;

            // Logging is not configured yet, so a culture failure is kept here and logged later by
            // Setup.
            _localeError = SetLocale();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            // Global handlers for exceptions on the UI thread, on any other thread, and in tasks
            // whose exceptions were never observed.
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            try
            {
                // Service mode, read from the command line, runs Setup with no splash screen;
                // otherwise Setup is handed to the splash-screen starter.
                if (!CommandLineHelper.GetAsService())
                    Initializer.Instance.StartSplashScreen(Setup);
                else
                    Setup();

                WinFormsUtils.ForceWinFormsContext();

                // Blocks in the message loop until the shared application context ends; the
                // finally block runs only after that.
                Application.Run(TalbeViaApplicationContext.Instance.WinFormsContext);
            }
            catch (Exception e)
            {
                // _log is still null if the failure happened before Setup configured logging.
                if (_log != null) _log.Error(@"Метод Main, ошибка", e);

                // Passes no owner window, since a main form may not exist yet.
                ResourceMessageBox.ShowError((IWin32Window)null, e.Message);

                Application.Exit();
            }
            finally
            {
                // Cleanup order is the log flush task, the caller, all objects through
                // ObjectManager, the memory guard, then disk tools; each null check covers a Setup
                // that stopped early.
                if (_flushLogTask != null)
                    _flushLogTask.Dispose();

                if (_fenreMexCaller != null)
                    _fenreMexCaller.Dispose();

                ObjectManager.CloseAll();

                if (_memoryGuard != null)
                    _memoryGuard.Dispose();

                DiskTools.DiskTools.Shutdown();
            }
        }

        private static void Setup()
        {
            ConfigurationHelper.MultiUser = CommandLineHelper.GetMultiUser();

            try
            {
                // The "logs" global property must be set before log4net reads its configuration so
                // that the config can refer to it; the folder comes from the LogsFolder setting,
                // defaulting to Logs.
                GlobalContext.Properties["logs"] = ConfigurationHelper.GetAppSettingsPath("LogsFolder", "Logs");

                // Reads log4net settings from the application's own .config file and reloads them
                // whenever that file changes.
                log4net.Config.XmlConfigurator.ConfigureAndWatch(new FileInfo(AppDomain.CurrentDomain.SetupInformation.ConfigurationFile));
            }
            catch (Exception)
            {
                // A logging setup failure marks the settings as incorrect and stops Setup before
                // any host is started.
                ConfigurationHelper.SettingsAreCorrect = false;
                ResourceMessageBox.ShowError(null, @"captionAutorizationError", @"errConfiguration");
                return;
            }

            _flushLogTask = LogHelper.CreateFlushLogTask();
            _log = LogManager.GetLogger(@"Main");
            _log.InfoFormat(@"Company name: {0}", Application.CompanyName);
            _log.InfoFormat(@"Product name: {0}", Application.ProductName);
            _log.InfoFormat(@"Product version: {0}", Application.ProductVersion);
            _log.InfoFormat(@"Build version: {0}", CommonUtils.GetAssemblyBuildVersion(typeof(RunClass).Assembly));
            _log.InfoFormat(@"OS version: {0}, kernel={1}", Environment.OSVersion, CommonUtils.GetKernelVersion());
            _log.InfoFormat(@".NET version: {0}", CommonUtils.GetDotNetVersion());
            _log.InfoFormat(@"Executable path: {0}", Application.ExecutablePath);

            var process = Process.GetCurrentProcess();
            // Logs the wall-clock times of process start and Main entry with their offsets from
            // process start; for example, a start at 10:00:00.000 and Main at 10:00:01.250 gives
            // an offset of 00:01.250.
            _log.InfoFormat(@"Process started: {0:HH:mm:ss.fff} ({1:mm\:ss\.fff}). Main called: {2:HH:mm:ss.fff} ({3:mm\:ss\.fff})", 
                process.StartTime, DateTime.Now.Subtract(process.StartTime),
                _startTime, _startTime.Subtract(process.StartTime));

            var exeFile = new FileInfo(Application.ExecutablePath);
            _log.InfoFormat(@"Executable file info: Size = {0} bytes, created {1:o}, modified {2:o}", 
                exeFile.Length, exeFile.CreationTimeUtc, exeFile.LastWriteTimeUtc);

            _log.InfoFormat(@"UI Culture: {0}", Thread.CurrentThread.CurrentUICulture.Name);
            if (_localeError != null)
                _log.Warn(@"Set CultureInfo failed", _localeError);

            DiskTools.DiskTools.Configure();
            ConfigureDiskCleaner();

            try
            {
                // For network deployments the activation URI is preferred, with the update
                // location as fallback; if both are null, the client is registered as a local
                // install, as in the non-deployed branch.
                if (ApplicationDeployment.IsNetworkDeployed)
                {
                    _log.InfoFormat(@"Setup. Network deployment: activation [{0}], update [{1}]",
                        ApplicationDeployment.CurrentDeployment.ActivationUri,
                        ApplicationDeployment.CurrentDeployment.UpdateLocation);

                    string path = null;

                    Uri updateUri = ApplicationDeployment.CurrentDeployment.ActivationUri;

                    if (updateUri == null)
                        updateUri = ApplicationDeployment.CurrentDeployment.UpdateLocation;

                    if (updateUri != null)
                        path = updateUri.ToString();

                    if (path != null)
                        Common.Interfaces.Interop.LocalRegistry.SaveClickOnceClientPath(Application.ExecutablePath, DataManager.ProductVersion, path);
                    else
                        Common.Interfaces.Interop.LocalRegistry.SaveLocalClientPath(Application.ExecutablePath, DataManager.ProductVersion);
                }
                else
                {
                    Common.Interfaces.Interop.LocalRegistry.SaveLocalClientPath(Application.ExecutablePath, DataManager.ProductVersion);
                }
            }
            catch (Exception ex)
            {
                // A registry failure is only logged, and startup continues.
                _log.Error(@"Ошибка сохранения пути к клиенту ЛД3 в реестр", ex);
            }
            CurrencyDataController.DisableThreadingProblemsDetection = true;

            // Global factories and user-interaction callbacks are installed here, before the host
            // is started.
            ControllerFactory.Current = new CardControllersFactory();
            Query.Factory = new QueryFactory();
            SkinManager.EnableFormSkins();
            WinFormsUtils.LoadBonusSkins();
            WinFormsUtils.SetDefaultWindowSkin();
            BusinessLayerContext.DefaultAskUserHandle = WindowManager.ShowAskUser;
            BusinessLayerContext.DefaultShowUserMessageHandle = WindowManager.ShowUserMessage;
            BusinessLayerContext.DefaultShowSelectDirectoryDialogHandle = WindowManager.ChoseFolderDialog;
            BusinessLayerContextProvider.Application = new ApplicationFactory();
            PluginsHost.Instance = new PluginsHost(TalbeViaResourceManager.Instance, new PluginFormFactory(), new SessionObserver());
            SmartFormsFactory.Factory = new TalbeviaSmartFormsFactory();

            // Without the executable's .config file, Setup shows an error and stops before the
            // host starts.
            if (!File.Exists(Application.ExecutablePath + @".config"))
            {
                ResourceMessageBox.ShowError(null, @"captionAutorizationError", @"configNotAvailable");
                return;
            }

            VisualControlsFactory.Factory = new SimpleVisualControlsFactory();
            MemberConverter.factory = new ConverterFactory();

            if (!File.Exists(Application.ExecutablePath + @".config"))
            {
                ResourceMessageBox.ShowError(null, @"captionAutorizationError", @"configNotAvailable");
                return;
            }

            //  Проверим есть ли достаточно свободного места на диске
            if (!CheckDriveSpace(TemporaryFilesManager.TempPath))
                return;
            // Like the temp-path check above, each check requires more than 100 MiB free for the
            // app-settings and user-settings paths; the first failing check has already shown an
            // error, and Setup stops.
            if (!CheckDriveSpace(ConfigurationHelper.GetAppSettingsConfigPath()))
                return;
            if (!CheckDriveSpace(ConfigurationHelper.GetUserSettingsConfigPath()))
                return;

            SettingsImportOptions importOptions;
            // The import runs only when ReadImportOptions returns true, but any non-null options
            // object still schedules its security action for after login.
            if (ConfigurationHelper.ReadImportOptions(out importOptions))
                ConfigurationHelper.Import(importOptions);

            if (importOptions != null)
                Initializer.Instance.SetAfterLoginImportAction(importOptions.SecurityImportAction);

            SpellCheckerHelper.Initialize();

            _memoryGuard = new MemoryGuard(ClientMemoryGuardParams.GetDefault());

            WinFormsUtils.ForceWinFormsContext();

            var asService = CommandLineHelper.GetAsService();

            // In service mode the caller is postponed; the caller object is kept so that Main can
            // dispose it.
            WindowManager.Instance.FenreMexPostponed = asService;
            _fenreMexCaller = WindowManager.Instance.FenreMexCaller;

            // Service mode logs in with the user, password, server address and authentication mode
            // from the command line, then switches the context to service mode; otherwise the host
            // starts without credentials and the main window is opened.
            if (asService)
            {
                var userName = CommandLineHelper.GetUserName();
                var password = CommandLineHelper.GetPassword();
                var serverAddress = CommandLineHelper.GetServerAddress();
                var isWindowsAuthentication = CommandLineHelper.IsWindowsAuthentication();

                BaseView.Initialize(WindowManager.Instance);

                TalbeViaApplicationContext.Instance.RunHost(userName, password, serverAddress, isWindowsAuthentication);
                TalbeViaApplicationContext.Instance.GoServiceMode();
            }
            else
            {
                TalbeViaApplicationContext.Instance.RunHost();
                Initializer.Instance.StartMainWindow();
            }
        }

        private static void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            _log.Fatal("TaskScheduler_UnobservedTaskException", e.Exception);
            // Marking the exception as observed keeps the runtime's unobserved-exception policy
            // from applying to it after it has been logged.
            e.SetObserved();
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            _log.Fatal(@"CurrentDomain_UnhandledException", e.ExceptionObject as Exception);
            // Flushes buffered log output because the process may be about to terminate.
            LogHelper.Flush();
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            _log.Fatal(@"Application_ThreadException", e.Exception);
            LogHelper.Flush();
            // After logging and flushing, the shared default handling decides what the user sees.
            WinFormsUtils.DefaultExceptionHandling(e);
        }

        /// <summary>
        /// Returns the exception instead of throwing, because logging is not ready when Main calls
        /// this; the culture comes from the UICulture setting, defaulting to ru-RU.
        /// </summary>
        private static Exception SetLocale()
        {
            Exception result = null;

            try
            {
                CommonUtils.SetLocale(AppSettingsHelper.GetAppSettingsString(@"UICulture", @"ru-RU"));
            }
            catch (Exception e)
            {
                result = e;
            }

            return result;
        }

        private static bool CheckDriveSpace(string drivePath)
        {
            try
            {
                var drive = new DriveInfo(drivePath);

                // The comparison is strict, so a volume with exactly 104,857,600 bytes free fails
                // the check.
                var result = drive.AvailableFreeSpace > MinimalRequiredFreeDiskSpace;

                if (!result)
                {
                    _log.ErrorFormat(@"Метод CheckDriveSpace: недостаточно свободного места на диске {0}, проверяемый путь: {1}", drive.Name, drivePath);
                    ResourceMessageBox.ShowErrorFormat(null, @"errUnsufficientDriveSpace", drive.Name);
                }

                // On a false result Setup stops, after the error has been logged and shown to the
                // user.
                return result;
            }
            catch (Exception ex)
            {
                _log.Error(string.Format(@"Ошибка при проверке свободного места на диске, путь: {0}", drivePath), ex);
                // Any exception while reading the drive also returns false, which stops Setup just
                // as low space does.
                return false;
            }
        }

        private static void ConfigureDiskCleaner()
        {
            // Logs are kept for LogsCleanupKeepDays days, defaulting to 7.
            int keepDays = AppSettingsHelper.GetAppSettingsInt(@"LogsCleanupKeepDays", 7);

            string localSettingsPath = AppSettingsHelper.GetLocalSettingsRootPath(CommonTools.GetAssemblyProductName(Assembly.GetExecutingAssembly()), string.Empty);
            List<string> versionDirNames = GetLocalSettingsVersionDirNames(localSettingsPath);

            var crlParams = DiskTools.DiskTools.Cleaner.Configuration;
            // LogsCleanupFolders is a semicolon-separated list; for example, "*.log;C:\Temp\*.tmp"
            // yields the bare mask *.log and the rooted folder C:\Temp with the mask *.tmp.
            string[] toWipe = AppSettingsHelper.GetAppSettingsString(@"LogsCleanupFolders", string.Empty).Split(';');
            foreach (string dir in toWipe)
            {
                string path = string.Empty;
                string mask = string.Empty;

                // An entry without a backslash is only a file mask, so path stays empty and the
                // mask is applied inside each version folder.
                if (!dir.Contains(@"\"))
                {
                    mask = dir;
                }
                else
                {
                    path = Path.GetDirectoryName(dir);
                    mask = Path.GetFileName(dir);
                }

                // Empty or relative folders are resolved under every version folder; for example,
                // Logs\*.log with version folders 1.0 and 1.2 adds <root>\1.0\Logs and
                // <root>\1.2\Logs where those folders exist.
                if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path))
                {
                    // для каждой версии client.exe
                    foreach (string ver in versionDirNames)
                    {
                        string ldPath = Path.Combine(localSettingsPath, ver, path);
                        if (!Directory.Exists(ldPath))
                        {
                            _log.DebugFormat(@"Пропускаем директорию версии, т.к. папка с логами отсутствует: dir={0}", ldPath);
                            continue;
                        }

                        _log.DebugFormat(@"Чистим логи в директории: dir={0}", ldPath);
                        crlParams.Folders.Add(new DiskCleanerParameters.Path()
                        {
                            Folder = ldPath,
                            KeepDays = keepDays,
                            Mask = mask,
                            Recursive = false,
                            KeepEmptyDirectories = true // не дадим этой чистилке удалять папочку ver
                        });
                    }
                }
                else
                {
                    _log.DebugFormat(@"Чистим логи в директории: dir={0}", path);
                    // A rooted folder is added once, with the same retention and non-recursive
                    // settings.
                    crlParams.Folders.Add(new DiskCleanerParameters.Path()
                    {
                        Folder = path,
                        KeepDays = keepDays,
                        Mask = mask,
                        Recursive = false,
                        KeepEmptyDirectories = true
                    });
                }
            }

            // The running cleaner is shut down first, then configured with the parameters that now
            // include the appended folders.
            DiskTools.DiskTools.Cleaner.Shutdown();
            DiskTools.DiskTools.Cleaner.Configure(crlParams);
        }

        private static List<string> GetLocalSettingsVersionDirNames(string localSettingsPath)
        {
            string[] localSettingsVersionDirs = Directory.GetDirectories(localSettingsPath);
            Version tmp;
            Version curVer = new Version(CommonUtils.ApplicationVersion);
            List<string> versionDirNames = new List<string>();
            foreach (string path in localSettingsVersionDirs)
            {
                // The folder name is the text after the last backslash, or the whole path if there
                // is none.
                int slash = path.LastIndexOf('\\');
                string name = path;
                if (slash >= 0)
                    name = path.Substring(slash + 1);
                if (Version.TryParse(name, out tmp) && tmp.CompareTo(curVer) <= 0)
                    versionDirNames.Add(name);
            }
            return versionDirNames;
        }
    }
}
