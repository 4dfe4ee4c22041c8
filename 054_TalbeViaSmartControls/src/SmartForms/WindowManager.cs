/*
 * Single process-wide window manager for the client. It shows business-layer operation results as
 * messages or questions, lets the user pick a folder, saves a group of files there and coordinates
 * closing the application. ShowAskUser and ShowUserMessage both go through ShowOperationResult,
 * which moves to the owner's thread, derives text, caption, icon and buttons from the
 * OperationResult and shows them through ResourceMessageBox. GroupSaveFilesInOS asks for the
 * folder through ShowSelectFolderDialog and reports each file's result through ShowUserMessage.
 * Most other interface members throw NotSupportedException, many through NoForm. The four closing
 * members share three fields: suspensions nest, a close requested while suspended runs when the
 * last one is resumed, and a cancel stops the close loop.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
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
        /// <summary>
        /// Created during type initialization; together with the private constructor this keeps it
        /// the only instance, and the static ChoseFolderDialog reaches instance methods through
        /// Instance.
        /// </summary>
        private static readonly WindowManager _instance = new WindowManager();

        /// <summary>
        /// Nesting depth of SuspendClosing calls. While it is above zero, CloseApplication only
        /// records a request. ResumeClosing lowers it by one and never below zero.
        /// </summary>
        private int _closingSuspended;
        /// <summary>
        /// Remembers a CloseApplication call made during suspension, so the ResumeClosing that
        /// brings the depth to zero runs the close. CancelClosing clears it.
        /// </summary>
        private bool _closingRequested;
        /// <summary>
        /// Checked before each form is closed in CloseApplication. CancelClosing sets it, which
        /// ends the loop early and makes CloseApplication return false. It is reset at the start of
        /// every close that is not suspended.
        /// </summary>
        private bool _closingCancelled;
        /// <summary>
        /// Null until FenreMexCaller is first read, then holds that caller for the rest of the
        /// process.
        /// </summary>
        private IFenreMexCaller _fenreMexCaller;

        /// <summary>
        /// Private, so no second manager can be created; callers use Instance.
        /// </summary>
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
            // Reads the Windows Forms static Form.ActiveForm on every call, so the value follows
            // focus and nothing is cached here.
            get { return Form.ActiveForm; }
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
            // Yes/No buttons are used only when the result's ButtonsType is none of the four kinds
            // mapped in ShowOperationResult. A result that asks for OKCancel still gets OK and
            // Cancel.
            DialogResult result = ShowOperationResult(owner, operResult, MessageBoxButtons.YesNo);
            switch (result)
            {
                // OK counts as Yes. For example, an OKCancel question answered with OK gives
                // DialogResult.OK, which maps here to UserChoise.Yes.
                case DialogResult.Yes:
                case DialogResult.OK:
                    return OperationResult.UserChoise.Yes;
                case DialogResult.No:
                    return OperationResult.UserChoise.No;
                case DialogResult.Ignore:
                    return OperationResult.UserChoise.Ignore;
                // Cancel and every DialogResult not listed above, such as Abort, Retry or None,
                // map to Cancel.
                default:
                    return OperationResult.UserChoise.Cancel;
            }
        }

        public static void ShowUserMessage(IWindowInfo owner, OperationResult operResult)
        {
            // Takes the same path as ShowAskUser but defaults to a single OK button and discards
            // the answer. A result that sets its own ButtonsType still shows those buttons.
            ShowOperationResult(owner, operResult, MessageBoxButtons.OK);
        }

        /// <summary>
        /// Returns the chosen folder, or null when the user cancels.
        /// </summary>
        public static string ChoseFolderDialog(IWindowInfo owner)
        {
            // A null owner becomes a null window, which ShowSelectFolderDialog replaces with the
            // active form. No description key is passed, so the dialog gets no description from
            // here.
            return Instance.ShowSelectFolderDialog(owner != null ? owner.Window : null, null);
        }

        private static DialogResult ShowOperationResult(IWindowInfo owner, OperationResult operResult, MessageBoxButtons defaultButtons)
        {
            // The business layer may ask from a worker thread: the box is shown on the owner's thread.
            Control ownerControl = owner != null ? owner.Window as Control : null;
            // Invoke runs this same method on the owner's thread and blocks until the box is
            // closed. On that thread InvokeRequired is false, so the recursion is one level deep.
            // An owner whose Window is not a Control is never moved to another thread.
            if (ownerControl != null && ownerControl.InvokeRequired)
                return (DialogResult)ownerControl.Invoke(new Func<DialogResult>(() => ShowOperationResult(owner, operResult, defaultButtons)));

            // A non-empty ID is used as the text even when Message is set; only a null or empty ID
            // falls back to Message.
            string text = string.IsNullOrEmpty(operResult.ID) ? operResult.Message : operResult.ID;
            // With additional text, the key is first resolved in MessagesGroup, falling back to
            // the key itself, and the result is used as a format string filled from
            // AdditionalText. Without additional text, the text is passed on unresolved. A
            // placeholder index beyond the supplied values makes string.Format throw
            // FormatException.
            if (operResult.AdditionalText != null && operResult.AdditionalText.Length > 0)
                text = string.Format(TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", text, text), operResult.AdditionalText);

            string caption;
            MessageBoxIcon icon;
            // Errors and unknown errors share the error caption and the hand icon. Any message
            // type not listed here gets the standard caption and no icon.
            switch (operResult.InfoType)
            {
                case MessageType.Error:
                case MessageType.UnknownError:
                    // Captions are resource key names, such as captionError, handed as they are to
                    // ResourceMessageBox.Show.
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
            // Only an explicit ButtonsType overrides defaultButtons; any other value keeps what
            // the caller chose, YesNo from ShowAskUser or OK from ShowUserMessage.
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
            // The using block disposes the dialog on every exit, including when ShowDialog throws.
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                // A null description leaves the dialog's default. A key missing from MessagesGroup
                // is shown as the key itself, because the key is also passed as the fallback
                // value.
                if (description != null)
                    dialog.Description = TalbeViaResourceManager.Instance.GetString(@"MessagesGroup", description, description);
                // A null owner falls back to ActiveForm. Any answer other than OK yields null,
                // which GroupSaveFilesInOS and ChoseFolderDialog treat as no folder chosen.
                return dialog.ShowDialog(owner ?? ActiveForm) == DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// Saves the files into one folder the user chooses; a file that cannot be saved shows
        /// the reason and the others are still saved.
        /// </summary>
        public void GroupSaveFilesInOS(IWin32Window owner, IRuntimeDocument doc, IEnumerable<IFileSource> files)
        {
            // Asks once for the whole group, before any file is touched.
            string folder = ShowSelectFolderDialog(owner, null);
            // A cancelled dialog returns before the files sequence is enumerated, so nothing is
            // saved and no message is shown.
            if (folder == null)
                return;

            // Wraps the raw owner so that ShowUserMessage can run on the owner's thread and show
            // its boxes over it.
            IWindowInfo ownerInfo = new WindowInfo(owner);
            foreach (IFileSource file in files)
            {
                // Each file's target is the chosen folder joined with the file's own OS name; for
                // example, folder D:\Out and name a.txt give D:\Out\a.txt. Two files with the same
                // name get the same target path.
                OperationResult result = file.Save(f => Path.Combine(folder, f.GetFileNameInOS()), false);
                // A saved file gives a result without a message (success type): only messages are shown.
                if (result != null && (result.InfoType == MessageType.Warning || result.InfoType == MessageType.Information
                                       || result.InfoType == MessageType.Error || result.InfoType == MessageType.UnknownError))
                    ShowUserMessage(ownerInfo, result);
            }
        }

        /// <summary>
        /// These members write out inline the same NotSupportedException text that NoForm builds.
        /// </summary>
        public Form OpenPropertiesOnTab(IBusinessObject businessObject, string tabName)
        {
            throw new NotSupportedException("No properties form exists in this client.");
        }

        /// <summary>
        /// SimpleVisualControlsFactory and PluginFormFactory both forward here, so their document
        /// selection also ends in this exception.
        /// </summary>
        public ISelectDocumentForm GetSelectDocumentForm(bool showArchive, string callerSource)
        {
            throw new NotSupportedException("No document selection form exists in this client.");
        }

        public IVocNamesRecognForm GetVocNamesRecognForm()
        {
            // Reached from SimpleVisualControlsFactory.GetVocNamesRecognForm.
            throw new NotSupportedException("No names recognition form exists in this client.");
        }

        public Dictionary<DataRow, string> OpenDialogChoiceObjects(IWin32Window owner, string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, Dictionary<DataRow, string> selected, out DialogResult dialogResult)
        {
            // This is the Dictionary-based overload; the ICollection<Int64> overload below throws
            // through NoForm. dialogResult is never assigned, because the body throws first.
            throw new NotSupportedException("No vocabulary choice dialog exists in this client.");
        }

        #region Окна, которых в этом клиенте нет

        /// <summary>
        /// The members below open forms and dialogs that this client does not have (nor a main window
        /// tree to refresh): each throws NotSupportedException naming what is missing.
        /// </summary>
        private static NotSupportedException NoForm(string what)
        {
            // Returned rather than thrown, so each member can use it in an expression-bodied
            // throw; the stack trace then starts in that member, not in this helper. For example,
            // NoForm with "card form" gives "No card form exists in this client."
            return new NotSupportedException("No " + what + " exists in this client.");
        }

        /// <summary>
        /// The four OpenCard overloads and ReopenCard all name the card form, so callers get one
        /// message whichever overload they pick.
        /// </summary>
        public Form OpenCard(IBusinessObject businessObject) => throw NoForm("card form");
        public Form OpenCard(IBusinessObject businessObject, bool readOnly, object customContext, Form customFormOwner) => throw NoForm("card form");
        public Form OpenCard(IBusinessObject businessObject, TalbeVia.VisualControls.Interfaces.DocumentMode documentMode) => throw NoForm("card form");
        public Form OpenCard(IBusinessObject businessObject, TalbeVia.VisualControls.Interfaces.DocumentMode documentMode, bool readOnly, object customContext, Form customFormOwner) => throw NoForm("card form");
        public Form ReopenCard(IBusinessObject businessObject, bool needReload) => throw NoForm("card form");
        public Form OpenProperties(IBusinessObject businessObject) => throw NoForm("properties form");
        public Form OpenHistory(IBusinessObject businessObject) => throw NoForm("history form");
        /// <summary>
        /// Members that would return a DialogFormResult or a DialogResult throw instead, so no
        /// result object is ever built.
        /// </summary>
        public DialogFormResult<ISheafView> OpenSheafEditDialog(IWin32Window owner, Document doc, DocumentSheaf sheaf, Document childDoc, bool showCheck) => throw NoForm("sheaf form");
        public DialogFormResult<DocumentCopy> OpenDocCopyEditDialog(IWin32Window owner, Document doc, IModifiableList parentList, DocumentCopy docCopy) => throw NoForm("document copy dialog");
        public DialogResult OpenDocCopyDestroyDialog(IWin32Window owner, Document doc, DocumentCopy docCopy) => throw NoForm("document copy dialog");
        public DialogResult OpenDocCopyWriteOffDialog(IWin32Window owner, IDocument doc, IModifiableList parentList, DocumentCopy docCopy) => throw NoForm("document copy dialog");
        public Form OpenOperInfo(System.Data.DataRow data, bool internalSignature) => throw NoForm("operation card");
        public Form OpenNewInstruction(Instruction instruction) => throw NoForm("instruction form");
        public Form OpenNewInstruction(Instruction instruction, Document document) => throw NoForm("instruction form");
        /// <summary>
        /// The DevExpress BarItem is accepted but never read, because the body throws first.
        /// </summary>
        public void CreateNewInstruction(BarItem instructionItemType, bool period, Document refDoc, bool bindToDocument) => throw NoForm("instruction form");
        public void OpenReplaceInstruction(Instruction instruction, CommonTypes.ServerTypes.InstructionEditType SaveState) => throw NoForm("instruction form");
        public void ForwardInstruction(BarItem instructionItemType, Instruction selectedInstruction, bool forwardReport, bool bindToDocument) => throw NoForm("instruction form");
        public IList<Int64> DeleteInstructionlist(IWin32Window owner, IViewableObject[] rows) => throw NoForm("instruction form");
        public int DeleteInstruction(IWin32Window owner, Instruction selectedInstruction) => throw NoForm("instruction form");
        public int DeleteInstruction(IWin32Window owner, Instruction selectedInstruction, int allDeleteRowsCount) => throw NoForm("instruction form");
        public List<Int64> InstructionMoveToArchive(IWin32Window owner, IEnumerable<Instruction> instructions) => throw NoForm("instruction form");
        public List<Int64> InstructionsMakeActive(IWin32Window owner, List<Instruction> instructions) => throw NoForm("instruction form");
        public void InstructionMoveToFolder(Instruction selectedInstruction) => throw NoForm("instruction form");
        public int InstructionSendPerson(Instruction selectedInstruction) => throw NoForm("instruction form");
        public void CreateNewReport(Instruction selectedInstruction) => throw NoForm("report form");
        public void TakeReport(Instruction selectedInstruction) => throw NoForm("report form");
        public bool GetSelectrdState(int stateMode) => throw NoForm("instruction form");
        public void SelectedInstructionSetBaseFolder(Instruction selectedInstruction) => throw NoForm("instruction form");
        /// <summary>
        /// Members with out or ref parameters, like this one, never assign them, because the throw
        /// ends the call first.
        /// </summary>
        public bool ChangeInstructionsReaded(IEnumerable<Instruction> instructions, bool? makeReaded, out bool changedUnRead) => throw NoForm("instruction form");
        public void SendQuickReport(Instruction instruction, bool approve) => throw NoForm("report form");
        /// <summary>
        /// All filter members, including both GetDateFilterSettingForm overloads, share the filter
        /// dialog text.
        /// </summary>
        public DialogResult OpenFilters(IWin32Window owner, IIdentifiableBusinessObject businessObject, IObjectList list, Guid SelectedFilterID) => throw NoForm("filter dialog");
        public IFilterList GetFilterList(Guid tableID, string objectTypeName, Guid appliedFilterID, IDocumentViewDocument bo) => throw NoForm("filter dialog");
        public IDateFilterSettingForm GetDateFilterSettingForm(DateFilterStructure dateFilterStructure) => throw NoForm("filter dialog");
        public IDateFilterSettingForm GetDateFilterSettingForm() => throw NoForm("filter dialog");
        public DialogResult OpenFilterDialog(IWin32Window owner, IIdentifiableBusinessObject businessObject, IDocumentViewDocument mainBObj) => throw NoForm("filter dialog");
        public Form OpenDoubleDilog(String text, System.Data.DataRow[] data, List<String> names) => throw NoForm("doubles dialog");
        public Form OpenEDSCheckResult(Operation businessObject, string refObjectName) => throw NoForm("signature check form");
        public Form OpenCardOnTab(IIdentifiableBusinessObject businessObject, string tabName) => throw NoForm("card form");
        public IBusinessObject OpenCreateDocDialog(IWin32Window owner, string caption, Guid selectedID, out int cardType) => throw NoForm("document creation dialog");
        public IBusinessObject OpenNewInstructionFolderDialog(IWin32Window owner, IIdentifiableBusinessObject selectedFolder) => throw NoForm("instruction form");
        public int OpenMoveInstructionFolderDialog(IWin32Window owner, IIdentifiableBusinessObject selectedFolder) => throw NoForm("instruction form");
        /// <summary>
        /// The four OpenSelectFolderDialog overloads throw without showing anything.
        /// ShowSelectFolderDialog is the member that shows the folder browser.
        /// </summary>
        public long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType, long selectedFolder, IBusinessObject actinObject) => throw NoForm("folder dialog");
        public long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType, long selectedFolder, IBusinessObject actinObject, long rootFolderID) => throw NoForm("folder dialog");
        public long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType, long selectedFolder, IBusinessObject actionObject, long rootFolder, IEnumerable<Guid> bannedFolders) => throw NoForm("folder dialog");
        public long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType, long selectedFolder, IEnumerable<IBusinessObject> actionObjects, long rootFolder, IEnumerable<Guid> bannedFolders, bool isGroupOperation) => throw NoForm("folder dialog");
        public long OpenCreateFolderDialog(IWin32Window owner, string objectType, long selectedFolder, long focusedFolder, IBusinessObject actinObject, bool needSelectNewFolder) => throw NoForm("folder dialog");
        public long OpenCreateConsolidatedFolderDialog(IWin32Window owner, string objectType, long selectedFolder, long focusedFolder, IBusinessObject actinObject) => throw NoForm("folder dialog");
        public long OpenDocumentSearchFolderDialog(IWin32Window owner, AbstractSearchFolder folder, string folderType) => throw NoForm("folder dialog");
        public System.Data.DataRowView OpenInstructionUserDialog(IWin32Window owner, Instruction DisplayedInstruction) => throw NoForm("instruction form");
        public System.Data.DataRowView OpenInstructionUserDialog(IWin32Window owner, Instruction DisplayedInstruction, bool replaced) => throw NoForm("instruction form");
        public SubjectInfo OpenInstructionUserDialog(IWin32Window owner, SubjectInfo selectedElement, string dialogHeader, string selectedPanelHeader, ListReceiversManager receiversManager) => throw NoForm("instruction form");
        public Dictionary<System.Data.DataRow, string> OpenInstructionUserDialog(IWin32Window owner, string entetyName, Dictionary<System.Data.DataRow, string> selectedElement, string dialogHeader, string selectedPanelHeader) => throw NoForm("instruction form");
        public SubjectInfo OpenInstructionUserDialog(IWin32Window owner, System.Data.DataRow selectedObject, string selectedObjectType, string dialogHeader, string selectedPanelHeader, ListReceiversManager receiversManager) => throw NoForm("instruction form");
        public ReceiverCollection OpenInstructionUsersDialog(IWin32Window owner, Instruction instruction, ListReceiversManager receiversManager, ReceiverCollection receivers, string[] sourceVocabularies) => throw NoForm("instruction form");
        public ReceiverCollection OpenInstructionUsersDialog(IWin32Window owner, Instruction instruction, ReceiverCollection receivers, string[] sourceVocabularies) => throw NoForm("instruction form");
        public List<IDocumentViewDocument> OpenChooseFilesDialog(IWin32Window owner, Document document) => throw NoForm("file choice dialog");
        public double OpenStringHeightDialog(IWin32Window owner) => throw NoForm("string height dialog");
        public object[] OpenSortDialog(IWin32Window owner, Control.ControlCollection controls) => throw NoForm("sort dialog");
        public void OpenFieldDialog(IWin32Window owner, Control.ControlCollection controls) => throw NoForm("field dialog");
        public IBusinessObject OpenGroupDialog(IWin32Window owner, IIdentifiableBusinessObject selectedFolder, bool isNew) => throw NoForm("group dialog");
        public void FindCorrespondentDoubleDialog(IWin32Window owner, TalbeVia.BusinessObjects.Interfaces.Queries.IDataRow correspondent, IModifiableRuntimeObjectList list) => throw NoForm("doubles dialog");
        public void FindDoubleDialog(IWin32Window owner, IModifiableRuntimeObjectList list) => throw NoForm("doubles dialog");
        public Form OpenSendGroupDialog(IDocumentViewDocument businessObject, bool isTree, string childList) => throw NoForm("group sending dialog");
        public Form OpenDiscardDialog(IDocumentViewDocument businessObject) => throw NoForm("discard dialog");
        public IBusinessObject OpenCreateDocOnBaseDialog(IWin32Window owner, string caption, long selectedID, IBusinessObject document, out int cardType, out SaveFileMode fileMode, out bool sendBaseToArchive, out bool reregisterWithSheafs, List<IFile> files) => throw NoForm("document creation dialog");
        public IBusinessObject OpenCreateDocOnBaseDialog(IWin32Window owner, string caption, long selectedID, IBusinessObject document, out int cardType, out SaveFileMode fileMode, out bool sendBaseToArchive, List<IFile> files) => throw NoForm("document creation dialog");
        public Document OpenSelectDocument(IWin32Window owner, bool showArchive, string callerSource) => throw NoForm("document selection form");
        public SelectJournalDialogResult OpenSelectJournalDialog(IWin32Window owner, ISelectJournalDialogProvider provider) => throw NoForm("journal selection dialog");
        public void OpenSelectRubricsDialog(IWin32Window owner, List<IDocumentViewDocument> selected, bool MultiSelection) => throw NoForm("rubric selection dialog");
        /// <summary>
        /// The ref arguments keep the caller's values, since the body throws before touching them.
        /// </summary>
        public void OpenSearchTreeDialog(IWin32Window owner, DevExpress.XtraTreeList.TreeList tree, ref bool isCheckReg, ref bool isWholeWord, ref bool isUp, ref string searchText) => throw NoForm("tree search dialog");
        public ICustomDialog CreateCustomDialog() => throw NoForm("custom dialog");
        public DialogResult OpenDocSign(IWin32Window owner, IBusinessObject doc, long operID) => throw NoForm("signing dialog");
        public void OpenVocExportXmlDialog(IWin32Window owner, IDocumentViewDocument selected, string listName, bool IsTree) => throw NoForm("XML export dialog");
        public void OpenDocumentExportXmlDialog(IWin32Window owner, IDocumentViewDocument selected) => throw NoForm("XML export dialog");
        public Dictionary<System.Data.DataRow, string> OpenDialogueElementChoice(IWin32Window owner, Dictionary<System.Data.DataRow, string> selectedElement) => throw NoForm("vocabulary choice dialog");
        public Dictionary<System.Data.DataRow, string> OpenDialogChoiceObjects(IWin32Window owner, string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, ICollection<Int64> selected, out DialogResult dialogResult) => throw NoForm("vocabulary choice dialog");
        public void ManageInstructionsParameters() => throw NoForm("instruction form");
        public void OpenInstructionCardManager(IWin32Window owner, Int64 InstructionTypeID, bool isInstruction, string InstructionTypeName) => throw NoForm("instruction form");
        public bool CreateOrganizationGroup(IWin32Window owner, IDocumentViewDocument vocabulary, Guid potentialParentId, out string title, out string shortTitle, out Guid parentId) => throw NoForm("organization group dialog");
        public bool EditOrganizationGroup(IWin32Window owner, IDocumentViewDocument vocabulary, Guid objectId, ref string title, ref string shortTitle, ref Guid parentId) => throw NoForm("organization group dialog");
        public void ConvertFilesToPdfA(IWin32Window owner, ICollection<IDocumentFile> files, IRuntimeDocument document) => throw NoForm("PDF/A conversion form");
        /// <summary>
        /// SetFocusedFolder and the refresh members throw too, so a caller that refreshes after a
        /// change gets an exception and not a no-op.
        /// </summary>
        public void SetFocusedFolder(Int64 folderID) => throw NoForm("folder dialog");
        public void RefreshDocumentsFolders(Int64 newFolderID) => throw NoForm("folder dialog");
        public void RefreshInstructionsFolders(Int64 newFolderID) => throw NoForm("instruction form");
        /// <summary>
        /// The params ids are never read; a call with no ids throws as well.
        /// </summary>
        public void RefreshGridAfterChange(string entityName, params Int64[] ids) => throw NoForm("main window tree");
        public void RefreshDocumentTabs(Document document) => throw NoForm("main window tree");
        public void MoveDocuments(IWin32Window owner, List<Document> documents, TalbeVia.BusinessObjects.Journal targetJournal = null, bool renumber = false) => throw NoForm("document moving form");
        /// <summary>
        /// EnableShortcuts and DisableShortcuts both throw, so neither can be used to switch
        /// shortcuts here.
        /// </summary>
        public void EnableShortcuts() => throw NoForm("main window shortcut handler");
        public void DisableShortcuts() => throw NoForm("main window shortcut handler");
        public Form GroupForwardInstructions(Instruction[] instructions, bool useControl, string instructionType, long instructionTypeID, bool asReport) => throw NoForm("instruction form");
        /// <summary>
        /// Both CreateAndShowTask overloads throw; this one throws before cardForm is assigned.
        /// </summary>
        public IRuntimeTask CreateAndShowTask(IWin32Window owner, IDocument document, out Common.Client.Interfaces.VisualControlInterfaces.IFormContainer cardForm) => throw NoForm("task form");
        public IRuntimeTask CreateAndShowTask(IWin32Window owner, IDocument document) => throw NoForm("task form");
        public void RemoveTask(IWin32Window owner, IEnumerable<IIdentifiableBusinessObject> tasksToDelete) => throw NoForm("task form");
        public void FormAndShowReport(IWin32Window owner, ReportTemplateInfo info, ReportParameters parameter, Func<string, string> postProcessReportAction) => throw NoForm("report form");
        public void FillReportMenu(IWin32Window owner, GuiBase.IBarItem barItem, Int64 operTypeID, Func<Common.Client.Interfaces.VisualControlInterfaces.ISelectedObjectData> objectSelector, BarManager barManager, DevExpress.XtraBars.Ribbon.RibbonPageGroup reportGroup) => throw NoForm("report form");
        public void AddCustomButtonsInReportGroup( Int64 operTypeID, Func<Common.Client.Interfaces.VisualControlInterfaces.ISelectedObjectData> objectSelector, BarManager barManager, GuiBase.IBar bar, string pageName, string groupName, IWin32Window owner) => throw NoForm("report form");
        public void CreateNewInstruction(Instruction instruction, Document baseDocument) => throw NoForm("instruction form");
        public void OpenFiles(IWin32Window owner, IList<IFileSource> files, IRuntimeDocument document, bool? editMode) => throw NoForm("file opening form");
        /// <summary>
        /// The certificate bytes are never read; the call throws whatever the array holds,
        /// including null.
        /// </summary>
        public void ShowCertificate(byte[] cert, IWindowInfo info) => throw NoForm("certificate form");
        public Form ShowSignatureInfo(object signatureInfo, bool isInternal) => throw NoForm("signature form");
        public Form OpenIssuerInfo(byte[] cert) => throw NoForm("certificate form");

        #endregion

        #region Закрытие приложения

        /// <summary>
        /// Closes the open forms, last opened first. Returns false when closing is suspended (it
        /// then happens on the last ResumeClosing), cancelled, or a form stays open.
        /// </summary>
        public bool CloseApplication()
        {
            // While closing is suspended the request is only recorded, and the return is false
            // even though the close runs later. For example, after SuspendClosing twice, the
            // second ResumeClosing runs it.
            if (_closingSuspended > 0)
            {
                _closingRequested = true;
                return false;
            }

            // Both flags are reset so that a cancel or a request from an earlier attempt does not
            // affect this one.
            _closingRequested = false;
            _closingCancelled = false;
            // Walks from the highest index down and checks the cancel flag before each form. Close
            // raises the form's closing events before it returns, which is where CancelClosing can
            // stop the loop.
            for (int i = Application.OpenForms.Count - 1; i >= 0 && !_closingCancelled; i--)
            {
                // Closing one form can close others too, shrinking OpenForms below i. For example,
                // with three forms open, closing index 2 may also close index 1, leaving Count at
                // 1; then i = 1 is skipped and i = 0 is closed.
                if (i < Application.OpenForms.Count)
                    Application.OpenForms[i].Close();
            }
            // True only when nobody cancelled and no form is left. A form that refuses its own
            // close without calling CancelClosing still leaves Count above zero, so the result is
            // false.
            return !_closingCancelled && Application.OpenForms.Count == 0;
        }

        public void CancelClosing()
        {
            // Also clears a pending request, so a later ResumeClosing does not start the close
            // again.
            _closingCancelled = true;
            _closingRequested = false;
        }

        public void SuspendClosing()
        {
            // Calls nest: each one needs a matching ResumeClosing before a requested close can
            // run.
            _closingSuspended++;
        }

        public void ResumeClosing()
        {
            // The first check keeps the depth from going below zero on an unmatched call. Only the
            // call that brings the depth to zero while a request is pending runs CloseApplication,
            // and its result is discarded here.
            if (_closingSuspended > 0 && --_closingSuspended == 0 && _closingRequested)
                CloseApplication();
        }

        #endregion
    }
}
