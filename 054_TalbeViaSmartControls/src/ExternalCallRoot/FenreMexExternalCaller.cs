using System;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using FenreMex.Connect;
using TalbeVia.SmartControls.Interfaces.ExternalCall;
using System.Threading.Tasks;

namespace TalbeVia.SmartControls.ExternalCallRoot
{
    /// <summary>
    /// Новый способ запуска FenreMex - как ARS процесса.
    /// При первом вызове FenreMex запускается в качестве ARS-процесса.
    /// Далее осуществляется подключение к нему по named pipes.
    /// После сканирования FenreMex не закрывается, потому что требует продолжительного времени для холодного запуска.
    /// FenreMex просто переводится в режим отображения себя, если он был полностью закрыт.
    /// </summary>
    public class FenreMexExternalCaller
        : IFenreMexCaller
    {
        private readonly FenreMexProcess _fenreMexProcess;
        /// <summary>
        /// The same five-minute limit is used for the background connect and for the waiting dialog
        /// in Connect.
        /// </summary>
        private TimeSpan _waitTimeSpan = TimeSpan.FromMinutes(5);
        // Логирование
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="isService">Включенный режим службы. Процесс будет только подключаться к уже запущенному FenreMex, без попытки запуска процесса.</param>
        public FenreMexExternalCaller(bool isService = false)
        {
            log.Info("FenreMex - режим External");

            // Создаем экземпляр объекта для работы с внешним процессом ARS
            _fenreMexProcess = new FenreMexProcess();

            // При первом создании объекта стартуем подключение
            if (!isService)
            {
                // In service mode nothing is started here, so the first Connect or ScanFile call
                // has to reach an already running process.
                StartFenreMexProcess();
            }
        }

        /// <summary>
        /// Установлен ли FenreMex именно этого типа, являются взаимоисключающими с обычным FenreMex
        /// </summary>
        public static bool IsInstalled
        {
            get { return FenreMexProcess.IsInstalled; }
        }

        /// <summary>
        /// Запускает FenreMex процесс.
        /// Пользователь об этом даже ничего не узнает, пока не нажмет сканирование.
        /// </summary>
        private void StartFenreMexProcess()
        {
            if (FenreMexProcess.IsInstalled)
            {
                log.Info("Запуск процесса FenreMex");

                // This catch sees only exceptions thrown while starting ConnectAsync, not failures
                // inside the running task.
                try
                {
                    // Запускаем процесс в отдельном потоке
                    if (AppSettingsHelper.GetAppSettingsBool("FenreMexWarmUp", true))
                    {
                        // The warm-up runs only when the connect task completes normally and
                        // returns true; a faulted or cancelled connect skips the continuation
                        // without logging here.
                        _fenreMexProcess.ConnectAsync(_waitTimeSpan).ContinueWith(res =>
                        {
                            try
                            {
                                if (res.Result)
                                {
                                    log.Info("Запуск прогревания FenreMex");
                                    _fenreMexProcess.WarmUpAsync(); // прогреваем процесс
                                }
                                else
                                {
                                    log.Info("Прогревание FenreMex не было запущено из-за отрицательного результата соединения");
                                }
                            }
                            catch (Exception ex)
                            {
                                log.Error("Ошибка при запуске разогревания FenreMex", ex);
                            }
                        }, TaskContinuationOptions.OnlyOnRanToCompletion);
                    }
                    else
                    {
                        // With warm-up switched off, the connect is still started but its result
                        // is not observed.
                        _fenreMexProcess.ConnectAsync(_waitTimeSpan);
                    }
                }
                catch (Exception e)
                {
                    log.Error("Ошибка при первоначальном запуске процесса FenreMex", e);
                }
            }
        }

        /// <inheritdoc />
        public bool Connect(IWin32Window owner)
        {
            log.Info("Запуск процесса FenreMex - режим External");

            try
            {
                if (!FenreMexProcess.IsInstalled)
                {
                    log.Warn("Модуль FenreMex не установлен");
                    return false;
                }

                log.Info("Модуль FenreMex установлен, проверка подключения");

                // Отображаем диалог только в том случае, если запущен процесс
                if (!_fenreMexProcess.IsConnected)
                {
                    log.Info("Производится подключение к FenreMex");
                    WaitReadyForm.Wait(owner, _fenreMexProcess, _waitTimeSpan);
                }

                // Returns true whenever the module is installed and no exception escaped;
                // IsConnected is not checked again after the wait.
                return true;
            }
            catch (Exception ex)
            {
                log.Error("Не удалось установить подключение к FenreMex в связи с непредвиденной ошибкой", ex);
                
                return false;
            }
        }

        /// <inheritdoc />
        public string ScanFile(IWin32Window owner, string defaultFilePath)
        {
            log.Info("Запуск сканирования FenreMex - режим External");

            // Connect is tried only when there is no connection yet; if it fails, the caller gets
            // NotInstalled.
            if (!_fenreMexProcess.IsConnected && !Connect(owner))
            {
                log.Warn("не удалось установить подключение к FenreMex");
                throw new FenreMexCallerException(FenreMexError.NotInstalled);
            }

            // A null result from the external call falls back to defaultFilePath, so the caller
            // never receives null from this line.
            return WaitExtClientForm.ExternalCall(owner, _fenreMexProcess, (c, o) => c.ScanFileAsync(defaultFilePath)) ?? defaultFilePath;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            log.Info("Освобождение ресурсов процесса FenreMex" );
                
            // Освобождаем процесс
            if (_fenreMexProcess != null)
            {
                _fenreMexProcess.Dispose();
            }
        }
    }
}
