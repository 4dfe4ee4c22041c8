/*
 * Recompiles the server's active cards as one linear run of Main, driven by the static Options
 * flags and ending the process with an ExitCodes value. Main sets the UI culture, configures
 * log4net and logs the environment, then connects to the application server with retries and
 * authenticates. Next it fetches the latest active cards for the product version and writes them
 * as XML twice, raw and then patched. It then compiles the patched files, either through the
 * form's modal dialog or directly through the card manager. Connection must precede
 * authentication, and authentication must precede attaching the business-object manager, because
 * each step uses the ObjectManager.Instance state left by the one before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Designer.Host.CardPackageHandler;
using TalbeVia.FlexibleCardConverter.BusinessLogic;
using TalbeVia.GuiBase;
using TalbeVia.SmartForms;
using TalbeVia.VisualControls;
using log4net;
using TalbeVia.Designer.Interfaces;
using Talbevia.Client.CommonTypes;
using Constants = TalbeVia.FlexibleCardConverter.BusinessLogic.Constants;

namespace TalbeVia.FlexibleCardConverter {
    /// <summary>
    /// Приложение для перекомпиляции активных карточек
    /// </summary>
    static class Program
    {
        /// <summary>
        /// One logger, named after the Program type, is shared by Main and every helper below.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Главный метод программы
        /// </summary>
        /// <param name="args">Аргументы запуска</param>
        [STAThread]
        static private void Main(string[] args)
        {
            // The locale is set before any form exists so the UI picks up the culture; a failure
            // is only kept here and logged after log4net is configured below.
            Exception exception = SetLocale();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            log4net.Config.XmlConfigurator.Configure();

            // The visual controls factory is assigned before the first form is constructed.
            VisualControlsFactory.Factory = new SimpleVisualControlsFactory();

            log.InfoFormat("Company name: {0}", Application.CompanyName);
            log.InfoFormat("Product name: {0}", Application.ProductName);
            log.InfoFormat("Product version: {0}", Application.ProductVersion);
            log.InfoFormat("Build version: {0}", CommonUtils.GetAssemblyBuildVersion(typeof(Program).Assembly));
            log.InfoFormat("OS version: {0}", Environment.OSVersion);
            log.InfoFormat(".NET version: {0}", CommonUtils.GetDotNetVersion());
            log.InfoFormat("Executable path: {0}", Application.ExecutablePath);
            FileInfo exeFi = new FileInfo(Application.ExecutablePath);
            log.InfoFormat("Executable file info: Size = {0} bytes, created {1:o}, modified {2:o}", exeFi.Length, exeFi.CreationTimeUtc, exeFi.LastWriteTimeUtc);
            log.InfoFormat("UI Culture: {0}", Thread.CurrentThread.CurrentUICulture.Name);
            if (exception != null) {
                log.Warn("Set CultureInfo failed", exception);
            }

            // UI mode is switched on before the arguments are parsed, so it stays on unless
            // ParseArguments turns it off.
            Options.IsUIMode = true;
            Options.ParseArguments(args);
            // When no stage flag is given, all three stages run: load, compile and save to server.
            if (!Options.NeedLoadCards && !Options.NeedCompileCards && !Options.NeedSaveCardsToServer) {
                Options.NeedLoadCards = true;
                Options.NeedCompileCards = true;
                Options.NeedSaveCardsToServer = true;
            }

            // Windows authentication defaults to off; only then are the login and password read
            // from app settings, each defaulting to null.
            bool windows_authentification = AppSettingsHelper.GetAppSettingsBool(Constants.WindowsAuthenticationParameter, false);
            if (!windows_authentification) {
                Options.UserName = AppSettingsHelper.GetAppSettingsString(Constants.ServerLoginParameter, null);
                Options.Password = AppSettingsHelper.GetAppSettingsString(Constants.ServerPasswordParameter, null);
            }

            // The form stays null outside UI mode; every later use of it sits behind an IsUIMode
            // check.
            FlexibleCardConverterForm fccForm = null;
            if (Options.IsUIMode) {
                fccForm = new FlexibleCardConverterForm();
                fccForm.OnExit += new Action(fccForm_OnExit);
                fccForm.Show();
                // Pumps messages so the form paints before the blocking connection loop starts.
                Application.DoEvents();
            }

            log.Info("--------------------Подключение к серверу приложений--------------------");
            string error;
            bool isConnectionEstablished = ConnectToAppServer(out error);
            if (!isConnectionEstablished) {
                log.Error(error);

                if (Options.IsUIMode) {
                    ResourceMessageBox.ShowError(null, TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionFlexibleCardConverterForm"), "errCouldNotConnectToAppServer");
                }

                // Connection failure exits at once; only UI mode also shows a message box, while
                // authentication failure below is only logged.
                Environment.Exit((int)ExitCodes.ConnectionToServerFailedCode);
            }

            log.Info("--------------------Аутентификация--------------------");
            bool isAuthenticated = Authentificate(out error);
            if (!isAuthenticated) {
                log.Error(error);
                Environment.Exit((int)ExitCodes.AuthentificationErrorCode);
            }

            if (Options.IsUIMode) {
                Application.DoEvents();
            }

            if (Options.IsUIMode) {
                fccForm.SetStatusString(TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblCardCompilationStatusGettingCards"));
            }

            // All three working directories are resolved under the assembly's directory, with
            // folder names taken from settings or the defaults shown.
            string assemblyDir = Path.GetDirectoryName(Constants.AssemblyLocation);
            string sourceCardsDirectory = Path.Combine(assemblyDir,
                AppSettingsHelper.GetAppSettingsString(Constants.SourceCardsDirectoryName, "ActiveCardsXml"));
            log.Info(string.Format("Директория для сохранения исходных XML-файлов: {0}", sourceCardsDirectory));

            string patchedCardsDirectory = Path.Combine(assemblyDir,
                AppSettingsHelper.GetAppSettingsString(Constants.PatchedCardsDirectoryName, "ReadyActiveCardsXml"));
            log.Info(string.Format("Директория для сохранения обработанных (пропатченных) XML-файлов: {0}", patchedCardsDirectory));

            string failedCardsDirectory = Path.Combine(assemblyDir,
                AppSettingsHelper.GetAppSettingsString(Constants.FailedCardsDirectoryName, "FailedActiveCardsXml"));
            // Only the failed-cards directory is created or cleared on every run, so it holds just
            // this run's failures.
            CardXmlFileHelper.CreateOrClearDirectory(failedCardsDirectory);
            log.Info(string.Format("Директория для сохранения обработанных XML-файлов c ошибками компиляции: {0}", failedCardsDirectory));

            ICardManager cardManager = new CardManager(new CardPackageManager());
            IList<CardEntry> cards = null;

            if (Options.NeedLoadCards) {
                log.Info("--------------------Формирование коллекции карточек на перекомпиляцию в XML файлы--------------------");
                cards = cardManager.GetMaxActiveCards(new Version(Application.ProductVersion));
                log.Info(string.Format("Число карточек на компиляцию: {0}", cards.Count));
                // With no cards, UI mode still shows the form modally with the empty list before
                // exiting. Visible is set to false first because WinForms will not call ShowDialog
                // on a form that is already visible.
                if (cards.Count == 0) {
                    if (Options.IsUIMode) {
                        fccForm.Init(cards, null, null, null);
                        fccForm.Visible = false;
                        fccForm.ShowDialog();
                    }
                    Environment.Exit((int)ExitCodes.NoActiveCardErrorCode);
                }

                foreach (CardEntry card in cards) {
                    // Card IDs are logged in their long form via GuidHelper.
                    log.Info(string.Format("Карточка: ID = {0}, Name = {1}", GuidHelper.ConvertToLong(card.ID), card.EntityName));
                }
            }

            CardXmlPatchProcessor processor = null;
            // Patching is off unless enabled in settings; the processor then stays null.
            var NeedApplyPatches = AppSettingsHelper.GetAppSettingsBool(Constants.NeedApllyPatches, false);
            string cardXmlPatchesDirectory = string.Empty;

            if (NeedApplyPatches) {
                cardXmlPatchesDirectory = Path.Combine(assemblyDir,
                    AppSettingsHelper.GetAppSettingsString(Constants.CardXmlPatchesDirectory, "CardXmlPatches"));
                string referencedAssemblies = AppSettingsHelper.GetAppSettingsString(Constants.CardXmlPatchesReferencedAssemblies, "System.dll");
                try {
                    // If the patch processor cannot be built, the error is shown and Main returns
                    // without calling Environment.Exit.
                    processor = new CardXmlPatchProcessor(cardXmlPatchesDirectory, referencedAssemblies);
                }
                catch (Exception ex) {
                    ResourceMessageBox.ShowError((IWin32Window)null, ex.Message);
                    return;
                }
            }

            // The helper with a null processor writes the untouched copy. The second helper,
            // holding the processor, writes the patched copy of the same cards. When loading is
            // skipped, the first helper is kept and used only for Load.
            CardXmlFileHelper cardXmlFileHelper = new CardXmlFileHelper(null);
            if (Options.NeedLoadCards) {
                cardXmlFileHelper.Save(sourceCardsDirectory, cards, new Version(Application.ProductVersion));
                cardXmlFileHelper = new CardXmlFileHelper(processor);
                try {
                    cardXmlFileHelper.Save(patchedCardsDirectory, cards, new Version(Application.ProductVersion));
                }
                catch (Exception ex) {
                    ResourceMessageBox.ShowError((IWin32Window)null, ex.Message);
                    return;
                }
            }

            if (Options.IsUIMode) {
                Application.DoEvents();
            }

            if (Options.NeedCompileCards) {
                log.Info("--------------------Компиляция и сохранение карточек--------------------");
                // Compilation always reads the patched directory, so with loading turned off it
                // works on files left there by an earlier run.
                var cardXmlPaths = cardXmlFileHelper.Load(patchedCardsDirectory);

                // These entries carry only DisplayLabel and serve the form's list; compilation
                // itself uses the paths.
                var cardsToBuild = GetCardsFromXml(cardXmlPaths);
                var needProcessErrorCode = false;

                if (Options.IsUIMode) {
                    if (!fccForm.IsDisposed) {
                        // In UI mode the form compiles through the card manager and reports
                        // WereCompilationErrors. The IsDisposed check covers a form that has
                        // already been closed.
                        fccForm.Init(cardsToBuild, cardXmlPaths, failedCardsDirectory, cardManager);
                        fccForm.Visible = false;
                        fccForm.ShowDialog();
                        needProcessErrorCode = fccForm.WereCompilationErrors;
                    }
                }
                else {
                    string message;
                    // Outside UI mode a failed build exits immediately, so needProcessErrorCode
                    // stays false on this branch. The save flag decides whether built cards reach
                    // the server.
                    if (!cardManager.BuildAndSaveToServer(cardXmlPaths, Options.NeedSaveCardsToServer, failedCardsDirectory,
                            out message)) {
                        Environment.Exit((int) ExitCodes.BuildToFileErrorCode);
                    }
                }

                // Patch files are marked done only when patches were applied and the dialog
                // reported no compilation errors.
                if (NeedApplyPatches && !needProcessErrorCode)
                {
                    RenamePatchFiles(cardXmlPatchesDirectory);
                }

                log.Info("Перекомпиляция активных карточек прошла: OK");
                // The run exits with SuccessCode even when the dialog reported compilation errors;
                // those errors only block the renaming of patch files.
                Environment.Exit((int)ExitCodes.SuccessCode);
            }
        }

        /// <summary>
        /// Each file is parsed whole. Only the first Object element under a root named
        /// DOCUMENT_ELEMENT is used, and files without it or without DisplayLabel are skipped, so
        /// the list can be shorter than the paths. Read and parse exceptions propagate to Main.
        /// </summary>
        private static List<CardEntry> GetCardsFromXml(string[] xmlCardPaths) {
            List<CardEntry> cards = new List<CardEntry>();

            foreach (string cardPath in xmlCardPaths) {
                string cardXmlContent;
                using (StreamReader sr = new StreamReader(cardPath)) {
                    cardXmlContent = sr.ReadToEnd();
                }
                XDocument xDocument = XDocument.Parse(cardXmlContent);
                XElement documentElement = xDocument.Elements("DOCUMENT_ELEMENT").Elements("Object")
                    .FirstOrDefault();
                if (documentElement != null) {
                    XAttribute displayLabelAttr = documentElement.Attribute("DisplayLabel");
                    if (displayLabelAttr != null) {
                        cards.Add(new CardEntry{
                            DisplayLabel = displayLabelAttr.Value
                        });
                    }
                }

            }
            return cards;
        }

        private static void RenamePatchFiles(string cardXmlPatchesDirectory)
        {
            var files = Directory.GetFiles(cardXmlPatchesDirectory, Constants.CardXmlPathFileMask);
            foreach (var file in files)
            {
                // A file named x becomes x_done.
                var fileDoneName = file + "_done";
                // File.Delete does not throw for a missing file; this removes a leftover x_done so
                // that File.Move, which fails when the target exists, can succeed.
                File.Delete(fileDoneName);
                File.Move(file, fileDoneName);
            }
        }

        static void fccForm_OnExit() {
            log.Info("Процесс перекомпиляции активных карточек был прерван пользователем");
            Environment.Exit((int)ExitCodes.CancelledByUserCode);
        }

        /// <summary>
        /// Подключиться к серверу приложений
        /// </summary>
        /// <param name="error">Сообщение об ошибке</param>
        /// <returns>True - если клиент удачно подключился к серверу приложений</returns>
        static private bool ConnectToAppServer(out string error) {
            // The timeout defaults to 60 seconds.
            int waitSeconds = ConfigurationHelper.GetAppSettingsInt(Constants.AppServerWaitingTimeParameter, 60);
            int waitedSeconds = 0;
            TalbeVia.Designer.Interfaces.IAuthenticationLogger authLogger = new FakeAuthLogger();
            error = string.Empty;

            // Each failed attempt adds 5 to the counter, and the condition is <=. With 60,
            // attempts happen at counts 0, 5, …, 60, which is 13 tries. The time spent inside
            // OpenConnection is not counted.
            while (waitedSeconds <= waitSeconds) {
                bool isOpen = ObjectManager.Instance.OpenConnection(authLogger);

                if (isOpen) {
                    return true;
                }

                // Wait for 5 seconds
                for (int i = 0; i < 100; i++) {
                    Thread.Sleep(50);
                    Application.DoEvents();
                }

                waitedSeconds += 5;
            }

            error = "Не удалось установить соединение с сервером";
            return false;
        }

        /// <summary>
        /// Аутентификация пользователя на сервере
        /// </summary>
        /// <param name="error">Сообщение об ошибке</param>
        /// <returns>True - если аутентификация прошла успешно. В противном случае - false.</returns>
        static private bool Authentificate(out string error) {
            // An empty error means success to the caller.
            error = String.Empty;

            AuthenticationData authData = new AuthenticationData();
            authData.Login = Options.UserName;
            authData.Password = Options.Password;
            TalbeVia.Designer.Interfaces.IAuthenticationLogger authLogger = new FakeAuthLogger();

            bool isAuthenticated = ObjectManager.Instance.Authenticate(authData, authLogger);

            if (!isAuthenticated) {
                error = "Не удалось аутентифицировать пользователя  " + Options.UserName;
                return false;
            }

            // The same logger object is reused through the GUI interface; the as cast yields null
            // instead of throwing if it does not implement it.
            TalbeVia.GuiBase.IAuthenticationLogger guiAuthLogger = authLogger as TalbeVia.GuiBase.IAuthenticationLogger;

            try {
                // Attaching uses the data and repository managers of the connected, authenticated
                // instance. Any exception is turned into the error text and a false result.
                BusinessObjects.ObjectManager.Attach(guiAuthLogger, ObjectManager.Instance.DataManager, ObjectManager.Instance.RepositoryManager);
                return true;
            }

            catch (Exception ex) {
                error = "Не удалось инициализировать ObjectManager для пользователя  " + Options.UserName + Environment.NewLine +
                    ex.Message;
            }

            return false;
        }


        /// <summary>
        /// Returns the exception instead of logging it, because this runs before log4net is
        /// configured. The culture defaults to ru-RU.
        /// </summary>
        private static Exception SetLocale() {
            Exception exception = null;
            try {
                CommonUtils.SetLocale(AppSettingsHelper.GetAppSettingsString("UICulture", "ru-RU"));
            }
            catch (Exception ex) {
                exception = ex;
            }
            return exception;
        }
    }
}
