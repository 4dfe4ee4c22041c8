/*
 * Runs the application's main window and exposes it to COM clients. Main sets up logging and
 * visual styles, registers the LIEngine COM class, runs the form on the main thread, then
 * unregisters. Start can instead open the form on a new STA thread and block until it is shown.
 * ExecuteForm, Start and the static members share one form slot, the Started event and InitLock,
 * and at most one form is published in the slot at a time.
 */
using System;
using System.Windows.Forms;
using log4net;
using System.Threading;
using Timer = System.Threading.Timer;

namespace GarroTor
{
    internal static class Program
    {
        private const int WAIT_FORM_TIMEOUT_SEC = 90;
        /// <summary>
        /// Looks up the logger in the named repository on every access rather than caching it.
        /// </summary>
        private static ILog log => LogManager.GetLogger("FenreMexLogRepository",
           System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public static MainForm MainFormInstance
        {
            get { return _mainFormInstance; }
        }

        private static readonly object InitLock = new object();
        /// <summary>
        /// Signalled once the published form is shown; reset when that form closes so the next
        /// Start waits again.
        /// </summary>
        private static readonly ManualResetEvent Started = new ManualResetEvent(false);
        private static MainForm _mainFormInstance;

        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                Logger.InitLogger();
               
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                ComServer.RegisterCreatables(typeof(LIEngine));
                ExecuteForm();
                _mainFormInstance = null;
                ComServer.UnregisterCreatables();
            }
            catch (Exception ex)
            {
                log.Error("Ошибка запуска GarroTor: " + ex.Message, ex);
                MessageBox.Show(
                    "Ошибка запуска FenreMex, обратитесь к Администратору. ",
                    "Внимание",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
        }

        private static void ExecuteForm()
        {
            var form = new MainForm(0x2, true, "");

            // Publishes this form only if the slot is empty; otherwise it releases any waiter and
            // returns without showing the new form.
            var oldMainFormInstance = Interlocked.CompareExchange(ref _mainFormInstance, form, null);
            if (oldMainFormInstance != null)
            {
                Started.Set();
                return;
            }

            form.Shown += (s, e) =>
            {
                Started.Set();
            };
            Application.Run(form);

            // Runs after the form closes. The identity check keeps a later form in the slot from
            // being cleared.
            lock (InitLock)
            {
                log.InfoFormat("Завершаем поток формы");
                if (!ReferenceEquals(_mainFormInstance, form))
                {
                    return;
                }
                _mainFormInstance = null;
                Started.Reset();
            }
        }

        public static void Start(EventHandler mainFormInstanceClosed)
        {
            lock (InitLock)
            {
                // If a form already exists, only the close handler is attached; += with a null
                // handler leaves the event unchanged.
                if (_mainFormInstance != null)
                {
                    if (mainFormInstanceClosed != null)
                    {
                        _mainFormInstance.Closed += mainFormInstanceClosed;
                    }
                    return;
                }

                Started.Reset();
                var initThread = new Thread(ExecuteForm);
                initThread.SetApartmentState(ApartmentState.STA);
                initThread.Start();

                // On timeout the exception is thrown, but the started thread keeps running.
                if (!Started.WaitOne(TimeSpan.FromSeconds(WAIT_FORM_TIMEOUT_SEC)))
                {
                    throw new TimeoutException(string.Format("Форма не появилась за {0} секунд", WAIT_FORM_TIMEOUT_SEC));
                }

                // Comparing null with null writes nothing, so this is an atomic read of the slot.
                var form = Interlocked.CompareExchange(ref _mainFormInstance, null,
                    null);
                if (form == null)
                {
                    // When no form is in the slot, the caller's close handler is invoked at once,
                    // so it is still notified.
                    if (mainFormInstanceClosed != null)
                    {
                        mainFormInstanceClosed.Invoke(null, EventArgs.Empty);
                    }
                    return;
                }
                form.Closed += mainFormInstanceClosed;
            }
        }
    }
}
