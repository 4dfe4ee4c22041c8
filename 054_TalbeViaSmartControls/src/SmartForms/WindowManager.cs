using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls;
using TalbeVia.SmartControls.ExternalCallRoot;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Interfaces.ExternalCall;

namespace TalbeVia.SmartForms
{
    /// <summary>
    /// Оконный менеджер клиента: одна копия на процесс. Показывает сообщения и вопросы бизнес-слоя,
    /// диалог выбора папки, дает активное окно как владельца диалогов и держит вызов сканирования FenreMex.
    /// </summary>
    public sealed class WindowManager : IActualWindowManager
    {
        private static readonly WindowManager _instance = new WindowManager();

        private int _closingSuspended;
        private bool _closingRequested;
        private bool _closingCancelled;
        private IFenreMexCaller _fenreMexCaller;

        private WindowManager()
        {
        }

        public static WindowManager Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Active form of the application; null when no form of this process is active.
        /// </summary>
        public Form ActiveForm
        {
            get { return Form.ActiveForm; }
        }

        public IWindowInfo ActiveWindow
        {
            get { return new WindowInfo((IWin32Window)ActiveForm); }
        }

        /// <summary>
        /// Set before the first read of FenreMexCaller: a postponed caller only connects to an
        /// already running FenreMex and does not start it (service mode).
        /// </summary>
        public bool FenreMexPostponed { get; set; }

        /// <summary>
        /// The scanning caller; the reader that keeps it disposes it at the end of the process.
        /// </summary>
        public IFenreMexCaller FenreMexCaller
        {
            get
            {
                // FenreMexExternalCaller (chosen when FenreMex is installed) is not in the build yet
                // (it waits on WaitExtClientForm), so the COM caller is used; it reports NotInstalled on scan.
                if (_fenreMexCaller == null) _fenreMexCaller = new FenreMexCOMCaller();
                return _fenreMexCaller;
            }
        }

        #region Обработчики бизнес-слоя (BusinessLayerContext)

        /// <summary>
        /// Shows the operation result as a question and returns the user's choice. The ID of the
        /// result is the message resource key; without it the message text (or key) is shown.
        /// </summary>
        public static OperationResult.UserChoise ShowAskUser(IWindowInfo owner, OperationResult operResult)
        {
            DialogResult result = ShowOperationResult(owner, operResult, MessageBoxButtons.YesNo);
            switch (result)
            {
                case DialogResult.Yes:
                case DialogResult.OK:
                    return OperationResult.UserChoise.Yes;
                case DialogResult.No:
                    return OperationResult.UserChoise.No;
                case DialogResult.Ignore:
                    return OperationResult.UserChoise.Ignore;
                default:
                    return OperationResult.UserChoise.Cancel;
            }
        }

        public static void ShowUserMessage(IWindowInfo owner, OperationResult operResult)
        {
            ShowOperationResult(owner, operResult, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Returns the chosen folder, or null when the user cancels.
        /// </summary>
        public static string ChoseFolderDialog(IWindowInfo owner)
        {
            return Instance.ShowSelectFolderDialog(owner != null ? owner.Window : null, null);
        }

        private static DialogResult ShowOperationResult(IWindowInfo owner, OperationResult operResult, MessageBoxButtons defaultButtons)
        {
            // The business layer may ask from a worker thread: the box is shown on the owner's thread.
            Control ownerControl = owner != null ? owner.Window as Control : null;
            if (ownerControl != null && ownerControl.InvokeRequired)
                return (DialogResult)ownerControl.Invoke(new Func<DialogResult>(() => ShowOperationResult(owner, operResult, defaultButtons)));

            string text = string.IsNullOrEmpty(operResult.ID) ? operResult.Message : operResult.ID;
            if (operResult.AdditionalText != null && operResult.AdditionalText.Length > 0)
                text = string.Format(TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", text, text), operResult.AdditionalText);

            string caption;
            MessageBoxIcon icon;
            switch (operResult.InfoType)
            {
                case MessageType.Error:
                case MessageType.UnknownError:
                    caption = @"captionError";
                    icon = MessageBoxIcon.Hand;
                    break;
                case MessageType.Warning:
                    caption = @"captionWarning";
                    icon = MessageBoxIcon.Exclamation;
                    break;
                case MessageType.Question:
                    caption = @"captionQuestion";
                    icon = MessageBoxIcon.Question;
                    break;
                case MessageType.Information:
                    caption = @"captionInformation";
                    icon = MessageBoxIcon.Asterisk;
                    break;
                default:
                    caption = @"captionStandard";
                    icon = MessageBoxIcon.None;
                    break;
            }

            MessageBoxButtons buttons;
            switch (operResult.ButtonsType)
            {
                case OperationResult.MessageButtonsType.YesNo:
                    buttons = MessageBoxButtons.YesNo;
                    break;
                case OperationResult.MessageButtonsType.YesNoCancel:
                    buttons = MessageBoxButtons.YesNoCancel;
                    break;
                case OperationResult.MessageButtonsType.OKCancel:
                    buttons = MessageBoxButtons.OKCancel;
                    break;
                case OperationResult.MessageButtonsType.OK:
                    buttons = MessageBoxButtons.OK;
                    break;
                default:
                    buttons = defaultButtons;
                    break;
            }

            // The values of OperationResult.MessageBoxDefaultButton are those of the Windows Forms enum.
            return ResourceMessageBox.Show(owner != null ? owner.Window : null, text, caption, buttons, icon,
                                           (MessageBoxDefaultButton)(int)operResult.DefaultButton);
        }

        #endregion

        /// <summary>
        /// Shows the folder browser; description is a message resource key shown above the tree.
        /// Returns the chosen path, or null when the user cancels.
        /// </summary>
        public string ShowSelectFolderDialog(IWin32Window owner, string description)
        {
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                if (description != null)
                    dialog.Description = TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", description, description);
                return dialog.ShowDialog(owner ?? ActiveForm) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// Saves the files into one folder the user chooses; a file that cannot be saved shows
        /// the reason and the others are still saved.
        /// </summary>
        public void GroupSaveFilesInOS(IWin32Window owner, IRuntimeDocument doc, IEnumerable<IFileSource> files)
        {
            string folder = ShowSelectFolderDialog(owner, null);
            if (folder == null)
                return;

            IWindowInfo ownerInfo = new WindowInfo(owner);
            foreach (IFileSource file in files)
            {
                OperationResult result = file.Save(f => Path.Combine(folder, f.GetFileNameInOS()), false);
                // A saved file gives a result without a message (success type): only messages are shown.
                if (result != null && (result.InfoType == MessageType.Warning || result.InfoType == MessageType.Information
                                       || result.InfoType == MessageType.Error || result.InfoType == MessageType.UnknownError))
                    ShowUserMessage(ownerInfo, result);
            }
        }

        public Form OpenPropertiesOnTab(IBusinessObject businessObject, string tabName)
        {
            throw new NotSupportedException("No properties form exists in this client.");
        }

        public ISelectDocumentForm GetSelectDocumentForm(bool showArchive, string callerSource)
        {
            throw new NotSupportedException("No document selection form exists in this client.");
        }

        public IVocNamesRecognForm GetVocNamesRecognForm()
        {
            throw new NotSupportedException("No names recognition form exists in this client.");
        }

        public Dictionary<DataRow, string> OpenDialogChoiceObjects(IWin32Window owner, string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, Dictionary<DataRow, string> selected, out DialogResult dialogResult)
        {
            throw new NotSupportedException("No vocabulary choice dialog exists in this client.");
        }

        #region Закрытие приложения

        /// <summary>
        /// Closes the open forms, last opened first. Returns false when closing is suspended (it
        /// then happens on the last ResumeClosing), cancelled, or a form stays open.
        /// </summary>
        public bool CloseApplication()
        {
            if (_closingSuspended > 0)
            {
                _closingRequested = true;
                return false;
            }

            _closingRequested = false;
            _closingCancelled = false;
            for (int i = Application.OpenForms.Count - 1; i >= 0 && !_closingCancelled; i--)
            {
                if (i < Application.OpenForms.Count)
                    Application.OpenForms[i].Close();
            }
            return !_closingCancelled && Application.OpenForms.Count == 0;
        }

        public void CancelClosing()
        {
            _closingCancelled = true;
            _closingRequested = false;
        }

        public void SuspendClosing()
        {
            _closingSuspended++;
        }

        public void ResumeClosing()
        {
            if (_closingSuspended > 0 && --_closingSuspended == 0 && _closingRequested)
                CloseApplication();
        }

        #endregion
    }
}
