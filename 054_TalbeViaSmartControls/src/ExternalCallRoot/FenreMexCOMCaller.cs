using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using TalbeVia.GuiBase;
using log4net;
using TalbeVia.SmartControls.Interfaces.ExternalCall;

namespace TalbeVia.SmartControls.ExternalCallRoot
{
    /// <summary>
    /// Сканироание из FenreMexLite - набора COM-объектов, связанных с FenreMex.
    /// Устаревший способ прямого обращения к COM-объектам из dll плагинов.
    /// В настоящее время является внутренним классом и предоставляется только при проблемах со способом запуска FenreMex как external.
    /// </summary>
    public class FenreMexCOMCaller
        : IFenreMexCaller
    {
        private readonly TalbeVia.Common.Client.Plugins.IResourceMessageBox _resourceMessageBox;

        /// <summary>
        /// Ctor.
        /// </summary>
        public FenreMexCOMCaller()
        {
            log.Info("FenreMex - режим COM");

            _resourceMessageBox = TalbeVia.GuiBase.ResourceMessageBox.Default;
        }

        /// <inheritdoc />
        public bool Connect(IWin32Window owner)
        {
            // COM не имееть подключения.
            return true;
        }

        /// <inheritdoc />
        public string ScanFile(IWin32Window owner, string defaultFilePath)
        {
            // FenreMex использует кастомный скин. Чтобы его применить, мы сохраняем текущий скин
            // пользователя и применяем его после посещения формы FenreMex.
            string savedSkin = UserLookAndFeel.Default.ActiveSkinName;

            string scanResult = string.Empty;

            FenreMexLite.FenreMexInvoker fenreMexInvoker = null;
            try
            {
                // COM-объект инициализирует все необходимое.
                fenreMexInvoker = new FenreMexLite.FenreMexInvoker();
            }
            catch (Exception exception)
            {
                if (fenreMexInvoker != null)
                {
                    fenreMexInvoker.Dispose();
                }

                log.Error("Возможно, FenreMex не установлен", exception);
                // Any failure to create the COM invoker is reported as NotInstalled.
                throw new FenreMexCallerException(FenreMexError.NotInstalled);
            }

            // Перерисовываем окна FenreMex в нужный скин.
            UserLookAndFeel.Default.SetSkinStyle(savedSkin);

            // Only a Form owner gets the close guard; any other IWin32Window owner is scanned
            // without one.
            var form = owner as Form;
            try
            {
                if (form != null)
                {
                    // While the scan runs, closing the owner form first asks for confirmation, and
                    // answering No keeps the form open.
                    form.Closing += LockFormClose;
                }

                scanResult = fenreMexInvoker.GetFileFromScanner(defaultFilePath);
                if (string.IsNullOrEmpty(scanResult))
                {
                    // An empty result counts as a failure and is handled by the catch below like
                    // any other scan error.
                    throw new Exception("usrErrGetFileFromScanner");
                }
            }
            catch (Exception exception)
            {
                log.Error(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "usrErrFileScan"), exception);
                // Every scan failure, including the empty result above, reaches the caller as
                // NoFileReturned; the original exception is only logged.
                throw new FenreMexCallerException(FenreMexError.NoFileReturned);
            }
            finally
            {
                fenreMexInvoker.Dispose();

                if (form != null)
                {
                    // Unhooked in finally so the guard is removed whether the scan succeeds or
                    // fails.
                    form.Closing -= LockFormClose;
                }
            }

            return scanResult;
        }

        private void LockFormClose(object sender, CancelEventArgs e)
        {
            MessageBoxButtons messageBoxBatton = MessageBoxButtons.YesNo;

            // The sender is passed as the warning's owner; answering No cancels the close.
            if (DialogResult.No == _resourceMessageBox.ShowWarning(sender as IWin32Window, messageBoxBatton, "wrnConfirmDocCardClosing"))
            {
                e.Cancel = true;
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        // Логирование
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
