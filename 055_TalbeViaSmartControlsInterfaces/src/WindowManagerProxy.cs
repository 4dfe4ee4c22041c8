/*
 * Adapts an IActualWindowManager to the ILegacyWindowManager interface by forwarding calls to the
 * wrapped manager held in _real. Most dialog methods pass the IWin32Window given to the
 * constructor as the owner argument, so callers of the legacy interface never pass a window
 * themselves; a few take an explicit owner parameter instead. Some methods fill in fixed trailing
 * arguments (true, false or null) that the legacy signatures do not expose. The owning Form is
 * resolved lazily from that window and cached, and only the three-argument OpenCard overload uses
 * it. Apart from the static FindForm helper, no method adds logic beyond this argument mapping.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using Keys = System.Windows.Forms.Keys;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition;
using TalbeVia.GuiBase;
using IBar = TalbeVia.GuiBase.IBar;
namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Stateless apart from the owner window and the cached form, so one instance can serve every
    /// caller that shares the same owner window.
    /// </summary>
    public class WindowManagerProxy : ILegacyWindowManager
    {
        /// <summary>
        /// Target of every forwarded call; set once in the constructor without a null check, so a
        /// null manager makes each forwarding method throw NullReferenceException on first use.
        /// </summary>
        private readonly IActualWindowManager _real;
        /// <summary>
        /// Window handed to the real manager as the dialog owner; only the constructor assigns it,
        /// and it may be a Form, a Control inside a form, or null.
        /// </summary>
        private IWin32Window _owner;
        /// <summary>
        /// Cache of the Form resolved from _owner; it stays null until EnsureForm runs and FindForm
        /// finds a form.
        /// </summary>
        private Form _form;
        /// <summary>
        /// Stores both references as given; a null owner is accepted and simply reaches the real
        /// manager as a null owner argument.
        /// </summary>
        public WindowManagerProxy(IWin32Window owner, IActualWindowManager real)
        {
            _owner = owner;
            _real = real;
        }

        /// <summary>
        /// Forwards with no owner or form, unlike the three-argument overload below.
        /// </summary>
        public Form OpenCard(IBusinessObject businessObject)
        {
            return _real.OpenCard(businessObject);
        }

        /// <summary>
        /// Resolves the owning form first and passes it as the fourth argument, so the card opens
        /// with a known parent form.
        /// </summary>
        public Form OpenCard(IBusinessObject businessObject, bool readOnly, object customContext)
        {
            // Must run before _form is read, otherwise the first call would pass a null form even
            // when the owner sits on one.
            EnsureForm();
            return _real.OpenCard(businessObject, readOnly, customContext, _form);
        }

        /// <summary>
        /// Lazily fills _form. Because the guard only tests for null, a failed lookup (FindForm
        /// returning null) is retried on every later call instead of being remembered, so an owner
        /// placed on a form after construction is picked up once it is attached.
        /// </summary>
        private void EnsureForm()
        {
            if (_form != null)
                return;
            _form = FindForm(_owner);
        }

        /// <summary>
        /// Maps an owner window to a Form: a Form owner is returned as is, a Control gives
        /// Control.FindForm(), which walks its parents and yields null if it is not on a form, and
        /// null or any other IWin32Window yields null. For example, a UserControl hosted on a Form
        /// returns that Form.
        /// </summary>
        public static Form FindForm(IWin32Window owner)
        {
            var asForm = owner as Form;
            if (asForm != null)
                return asForm;
            // The "as" cast also turns a null owner into null, so the next check covers both
            // cases.
            var asControl = owner as Control;
            if (asControl == null)
                return null;
            return asControl.FindForm();
        }

        public Form OpenCard(IBusinessObject businessObject, DocumentMode documentMode)
        {
            return _real.OpenCard(businessObject, documentMode);
        }

        /// <summary>
        /// Passes null for the two trailing arguments. Unlike the readOnly/customContext overload,
        /// no owner form is supplied.
        /// </summary>
        public Form OpenCard(IBusinessObject businessObject, DocumentMode documentMode, bool readOnly)
        {
            return _real.OpenCard(businessObject, documentMode, readOnly, null, null);
        }

        public Form ReopenCard(IBusinessObject businessObject, bool needReload)
        {
            return _real.ReopenCard(businessObject, needReload);
        }

        public Form OpenProperties(IBusinessObject businessObject)
        {
            return _real.OpenProperties(businessObject);
        }

        /// <summary>
        /// From here on, dialog methods prepend _owner as the first argument so the real manager
        /// can parent the dialog; the other arguments are passed unchanged.
        /// </summary>
        public DialogFormResult<ISheafView> OpenSheafEditDialog(Document doc, DocumentSheaf sheaf, Document childDoc, bool showCheck)
        {
            return _real.OpenSheafEditDialog(_owner, doc, sheaf, childDoc, showCheck);
        }

        public DialogFormResult<DocumentCopy> OpenDocCopyEditDialog(Document doc, IModifiableList parentList, DocumentCopy docCopy)
        {
            return _real.OpenDocCopyEditDialog(_owner, doc, parentList, docCopy);
        }

        public DialogResult OpenDocCopyDestroyDialog(Document doc, DocumentCopy docCopy)
        {
            return _real.OpenDocCopyDestroyDialog(_owner, doc, docCopy);
        }

        public DialogResult OpenDocCopyWriteOffDialog(IDocument doc, IModifiableList parentList, DocumentCopy docCopy)
        {
            return _real.OpenDocCopyWriteOffDialog(_owner, doc, parentList, docCopy);
        }

        /// <summary>
        /// Always passes true as the second argument; the legacy interface offers no way to choose
        /// another value.
        /// </summary>
        public Form OpenOperInfo(DataRow data)
        {
            return _real.OpenOperInfo(data, true);
        }

        public Form OpenNewInstruction(Instruction instruction)
        {
            return _real.OpenNewInstruction(instruction);
        }

        public Form OpenNewInstruction(Instruction instruction, Document document)
        {
            return _real.OpenNewInstruction(instruction, document);
        }

        /// <summary>
        /// Always passes false as the trailing argument to the real CreateNewInstruction.
        /// </summary>
        public void CreateNewInstruction(BarItem instructionItemType, bool period, Document refDoc)
        {
            _real.CreateNewInstruction(instructionItemType, period, refDoc, false);
        }

        public void OpenReplaceInstruction(Instruction instruction, InstructionEditType SaveState)
        {
            _real.OpenReplaceInstruction(instruction, SaveState);
        }

        public void ForwardInstruction(BarItem instructionItemType, Instruction selectedInstruction, bool forwardReport, bool bindToDocument)
        {
            _real.ForwardInstruction(instructionItemType, selectedInstruction, forwardReport, bindToDocument);
        }

        /// <summary>
        /// The returned count comes straight from the real manager; _owner parents any dialog it
        /// shows.
        /// </summary>
        public int DeleteInstruction(Instruction selectedInstruction)
        {
            return _real.DeleteInstruction(_owner, selectedInstruction);
        }

        /// <summary>
        /// Same as the overload above, plus the total row count for a multi-row delete.
        /// </summary>
        public int DeleteInstruction(Instruction selectedInstruction, int allDeleteRowsCount)
        {
            return _real.DeleteInstruction(_owner, selectedInstruction, allDeleteRowsCount);
        }

        /// <summary>
        /// Uses the caller's owner parameter, not the stored _owner, so the archive dialog can be
        /// parented to a different window.
        /// </summary>
        public List<long> InstructionMoveToArchive(IWin32Window owner, IEnumerable<Instruction> instructions)
        {
            return _real.InstructionMoveToArchive(owner, instructions);
        }

        public void InstructionMoveToFolder(Instruction selectedInstruction)
        {
            _real.InstructionMoveToFolder(selectedInstruction);
        }

        public int InstructionSendPerson(Instruction selectedInstruction)
        {
            return _real.InstructionSendPerson(selectedInstruction);
        }

        public void CreateNewReport(Instruction selectedInstruction)
        {
            _real.CreateNewReport(selectedInstruction);
        }

        public void TakeReport(Instruction selectedInstruction)
        {
            _real.TakeReport(selectedInstruction);
        }

        /// <summary>
        /// Passes stateMode through untouched; how each mode value is read is decided by the real
        /// manager.
        /// </summary>
        public bool GetSelectrdState(int stateMode)
        {
            return _real.GetSelectrdState(stateMode);
        }

        public void SelectedInstructionSetBaseFolder(Instruction selectedInstruction)
        {
            _real.SelectedInstructionSetBaseFolder(selectedInstruction);
        }

        /// <summary>
        /// SelectedFilterID is passed on as is.
        /// </summary>
        public DialogResult OpenFilters(IIdentifiableBusinessObject businessObject, IObjectList list, Guid SelectedFilterID)
        {
            return _real.OpenFilters(_owner, businessObject, list, SelectedFilterID);
        }

        /// <summary>
        /// Data lookup only, so no owner window is needed.
        /// </summary>
        public IFilterList GetFilterList(Guid tableID, string objectTypeName, Guid appliedFilterID, IDocumentViewDocument bo)
        {
            return _real.GetFilterList(tableID, objectTypeName, appliedFilterID, bo);
        }

        public IDateFilterSettingForm GetDateFilterSettingForm(DateFilterStructure dateFilterStructure)
        {
            return _real.GetDateFilterSettingForm(dateFilterStructure);
        }

        /// <summary>
        /// Parameterless overload; the real manager decides the initial filter settings.
        /// </summary>
        public IDateFilterSettingForm GetDateFilterSettingForm()
        {
            return _real.GetDateFilterSettingForm();
        }

        public DialogResult OpenFilterDialog(IIdentifiableBusinessObject businessObject, IDocumentViewDocument mainBObj)
        {
            return _real.OpenFilterDialog(_owner, businessObject, mainBObj);
        }

        public Form OpenDoubleDilog(string text, DataRow[] data, List<String> names)
        {
            return _real.OpenDoubleDilog(text, data, names);
        }

        public Form OpenEDSCheckResult(Operation businessObject, string refObjectName)
        {
            return _real.OpenEDSCheckResult(businessObject, refObjectName);
        }

        public Form OpenPropertiesOnTab(IBusinessObject businessObject, string tabName)
        {
            return _real.OpenPropertiesOnTab(businessObject, tabName);
        }

        public Form OpenCardOnTab(IIdentifiableBusinessObject businessObject, string tabName)
        {
            return _real.OpenCardOnTab(businessObject, tabName);
        }

        /// <summary>
        /// cardType receives whatever the real manager writes to its own out parameter.
        /// </summary>
        public IBusinessObject OpenCreateDocDialog(string caption, Guid selectedID, out int cardType)
        {
            return _real.OpenCreateDocDialog(_owner, caption, selectedID, out cardType);
        }

        public IBusinessObject OpenNewInstructionFolderDialog(IIdentifiableBusinessObject selectedFolder)
        {
            return _real.OpenNewInstructionFolderDialog(_owner, selectedFolder);
        }

        public int OpenMoveInstructionFolderDialog(IIdentifiableBusinessObject selectedFolder)
        {
            return _real.OpenMoveInstructionFolderDialog(_owner, selectedFolder);
        }

        /// <summary>
        /// Three overloads follow; each adds trailing arguments (root folder, then banned folders)
        /// and prepends _owner.
        /// </summary>
        public long OpenSelectFolderDialog(string dialogCaption, string actionCaption, string objectType, long selectedFolder,
                                           IBusinessObject actinObject)
        {
            return _real.OpenSelectFolderDialog(_owner, dialogCaption, actionCaption, objectType, selectedFolder, actinObject);
        }

        public long OpenSelectFolderDialog(string dialogCaption, string actionCaption, string objectType, long selectedFolder,
                                           IBusinessObject actinObject, long rootFolderID)
        {
            return _real.OpenSelectFolderDialog(_owner, dialogCaption, actionCaption, objectType, selectedFolder, actinObject,
                                                rootFolderID);
        }

        public long OpenSelectFolderDialog(string dialogCaption, string actionCaption, string objectType, long selectedFolder, IBusinessObject actionObject, long rootFolder, IEnumerable<Guid> bannedFolders)
        {
            return _real.OpenSelectFolderDialog(_owner, dialogCaption, actionCaption, objectType, selectedFolder, actionObject, rootFolder, bannedFolders);
        }

        /// <summary>
        /// Appends true as a fixed last argument that this signature does not expose.
        /// </summary>
        public long OpenCreateFolderDialog(string objectType, long selectedFolder, long focusedFolder, IBusinessObject actinObject)
        {
            return _real.OpenCreateFolderDialog(_owner, objectType, selectedFolder, focusedFolder, actinObject, true);
        }

        public long OpenCreateConsolidatedFolderDialog(string objectType, long selectedFolder, long focusedFolder,
                                                       IBusinessObject actinObject)
        {
            return _real.OpenCreateConsolidatedFolderDialog(_owner, objectType, selectedFolder, focusedFolder, actinObject);
        }

        public long OpenDocumentSearchFolderDialog(AbstractSearchFolder folder, string folderType)
        {
            return _real.OpenDocumentSearchFolderDialog(_owner, folder, folderType);
        }

        public DataRowView OpenInstructionUserDialog(Instruction DisplayedInstruction)
        {
            return _real.OpenInstructionUserDialog(_owner, DisplayedInstruction);
        }

        public DataRowView OpenInstructionUserDialog(Instruction DisplayedInstruction, bool replaced)
        {
            return _real.OpenInstructionUserDialog(_owner, DisplayedInstruction, replaced);
        }

        /// <summary>
        /// Unpacks RowInfo and Type from the selected element. With a null selectedElement it sends
        /// a null row and a null type, so the dialog opens with nothing preselected.
        /// </summary>
        public SubjectInfo OpenInstructionUserDialog(SubjectInfo selectedElement, string dialogHeader, string selectedPanelHeader,
                                                     ListReceiversManager receiversManager)
        {
            if (selectedElement != null)
            {
                return _real.OpenInstructionUserDialog(_owner, selectedElement.RowInfo, selectedElement.Type, dialogHeader,
                                                       selectedPanelHeader, receiversManager);
            }
            // The casts decide which overload of the real method the null literals bind to.
            return _real.OpenInstructionUserDialog(_owner, (DataRow)null, (string)null, dialogHeader, selectedPanelHeader, receiversManager);
        }

        public Dictionary<DataRow, string> OpenInstructionUserDialog(string entetyName, Dictionary<DataRow, string> selectedElement,
                                                                     string dialogHeader, string selectedPanelHeader)
        {
            return _real.OpenInstructionUserDialog(_owner, entetyName, selectedElement, dialogHeader, selectedPanelHeader);
        }

        /// <summary>
        /// Overload with a receivers manager; the one below omits it.
        /// </summary>
        public ReceiverCollection OpenInstructionUsersDialog(Instruction instruction, ListReceiversManager receiversManager,
                                                             ReceiverCollection receivers, string[] sourceVocabularies)
        {
            return _real.OpenInstructionUsersDialog(_owner, instruction, receiversManager, receivers, sourceVocabularies);
        }

        public ReceiverCollection OpenInstructionUsersDialog(Instruction instruction, ReceiverCollection receivers, string[] sourceVocabularies)
        {
            return _real.OpenInstructionUsersDialog(_owner, instruction, receivers, sourceVocabularies);
        }

        public List<IDocumentViewDocument> OpenChooseFilesDialog(Document document)
        {
            return _real.OpenChooseFilesDialog(_owner, document);
        }

        public IVocNamesRecognForm GetVocNamesRecognForm()
        {
            return _real.GetVocNamesRecognForm();
        }

        public double OpenStringHeightDialog()
        {
            return _real.OpenStringHeightDialog(_owner);
        }

        /// <summary>
        /// The returned array comes straight from the real sort dialog.
        /// </summary>
        public object[] OpenSortDialog(Control.ControlCollection controls)
        {
            return _real.OpenSortDialog(_owner, controls);
        }

        public void OpenFieldDialog(Control.ControlCollection controls)
        {
            _real.OpenFieldDialog(_owner, controls);
        }

        public IBusinessObject OpenGroupDialog(IIdentifiableBusinessObject selectedFolder, bool isNew)
        {
            return _real.OpenGroupDialog(_owner, selectedFolder, isNew);
        }

        /// <summary>
        /// Non-dialog forms such as this one are opened without the owner window.
        /// </summary>
        public Form OpenSendGroupDialog(IDocumentViewDocument businessObject, bool isTree, string childList)
        {
            return _real.OpenSendGroupDialog(businessObject, isTree, childList);
        }

        public Form OpenDiscardDialog(IDocumentViewDocument businessObject)
        {
            return _real.OpenDiscardDialog(businessObject);
        }

        /// <summary>
        /// The out values (card type, file mode, archive and re-register flags) are all assigned by
        /// the real manager and passed back unchanged.
        /// </summary>
        public IBusinessObject OpenCreateDocOnBaseDialog(string caption, long selectedID, IBusinessObject document, out int cardType,
                                                         out SaveFileMode fileMode, out bool sendBaseToArchive, out bool reregisterWithSheafs, List<IFile> files)
        {
            return _real.OpenCreateDocOnBaseDialog(_owner, caption, selectedID, document, out cardType, out fileMode, out sendBaseToArchive, out reregisterWithSheafs, files);
        }

        /// <summary>
        /// Same as above without the re-register flag.
        /// </summary>
        public IBusinessObject OpenCreateDocOnBaseDialog(string caption, long selectedID, IBusinessObject document,
                                        out int cardType, out SaveFileMode fileMode, out bool sendBaseToArchive, List<IFile> files)
        {
            return _real.OpenCreateDocOnBaseDialog(_owner, caption, selectedID, document, out cardType, out fileMode, out sendBaseToArchive, files);
        }

        /// <summary>
        /// Always passes false as the second argument, ahead of callerSource.
        /// </summary>
        public Document OpenSelectDocument(string callerSource)
        {
            return _real.OpenSelectDocument(_owner, false, callerSource);
        }

        public void OpenSelectRubricsDialog(List<IDocumentViewDocument> selected, bool MultiSelection)
        {
            _real.OpenSelectRubricsDialog(_owner, selected, MultiSelection);
        }

        /// <summary>
        /// The search flags and text are passed by ref, so changes the real dialog makes to them
        /// reach the caller's variables.
        /// </summary>
        public void OpenSearchTreeDialog(TreeList tree, ref bool isCheckReg, ref bool isWholeWord, ref bool isUp, ref string searchText)
        {
            _real.OpenSearchTreeDialog(_owner, tree, ref isCheckReg, ref isWholeWord, ref isUp, ref searchText);
        }

        public ICustomDialog CreateCustomDialog()
        {
            return _real.CreateCustomDialog();
        }

        public DialogResult OpenDocSign(IBusinessObject doc, long operID)
        {
            return _real.OpenDocSign(_owner, doc, operID);
        }

        /// <summary>
        /// The application-closing methods below forward without any owner window.
        /// </summary>
        public void CloseApplication()
        {
            _real.CloseApplication();
        }

        public void CancelClosing()
        {
            _real.CancelClosing();
        }

        public void SuspendClosing()
        {
            _real.SuspendClosing();
        }

        public void ResumeClosing()
        {
            _real.ResumeClosing();
        }

        public void OpenVocExportXmlDialog(IDocumentViewDocument selected, string listName, bool IsTree)
        {
            _real.OpenVocExportXmlDialog(_owner, selected, listName, IsTree);
        }

        public void OpenDocumentExportXmlDialog(IDocumentViewDocument selected)
        {
            _real.OpenDocumentExportXmlDialog(_owner, selected);
        }

        public Dictionary<DataRow, string> OpenDialogueElementChoice(Dictionary<DataRow, string> selectedElement)
        {
            return _real.OpenDialogueElementChoice(_owner, selectedElement);
        }

        public Dictionary<DataRow, string> OpenDialogChoiceObjects(string[] sourceVocabularies,
                                                                   string dialogChoiceObjectName, string panelChoiceObjectName,
                                                                   string panelChosenValuesName, Dictionary<DataRow, string> selected,
                                                                   out DialogResult dialogResult)
        {
            return _real.OpenDialogChoiceObjects(_owner, sourceVocabularies, dialogChoiceObjectName, panelChoiceObjectName, panelChosenValuesName, selected, out dialogResult);
        }

        /// <summary>
        /// Like InstructionMoveToArchive, this uses the caller's owner instead of _owner.
        /// </summary>
        public void GroupSaveFilesInOS(IWin32Window owner, IRuntimeDocument doc, IEnumerable<IFileSource> files)
        {
            _real.GroupSaveFilesInOS(owner, doc, files);
        }

        public void ManageInstructionsParameters()
        {
            _real.ManageInstructionsParameters();
        }

        public void OpenInstructionCardManager(long InstructionTypeID, bool isInstruction, string InstructionTypeName)
        {
            _real.OpenInstructionCardManager(_owner, InstructionTypeID, isInstruction, InstructionTypeName);
        }

        /// <summary>
        /// title, shortTitle and parentId come back through the real manager's out parameters; the
        /// bool result is returned unchanged.
        /// </summary>
        public bool CreateOrganizationGroup(IDocumentViewDocument vocabulary, Guid potentialParentId, out string title, out string shortTitle, out Guid parentId)
        {
            return _real.CreateOrganizationGroup(_owner, vocabulary, potentialParentId, out title, out shortTitle, out parentId);
        }

        /// <summary>
        /// The ref values carry the current group data in and any edited values back out.
        /// </summary>
        public bool EditOrganizationGroup(IDocumentViewDocument vocabulary, Guid objectId, ref string title, ref string shortTitle,
                                          ref Guid parentId)
        {
            return _real.EditOrganizationGroup(_owner, vocabulary, objectId, ref title, ref shortTitle, ref parentId);
        }

        public void SetFocusedFolder(long folderID)
        {
            _real.SetFocusedFolder(folderID);
        }

        public void RefreshDocumentsFolders(long newFolderID)
        {
            _real.RefreshDocumentsFolders(newFolderID);
        }

        public void RefreshInstructionsFolders(long newFolderID)
        {
            _real.RefreshInstructionsFolders(newFolderID);
        }

        /// <summary>
        /// ids is forwarded as an array; a call with no ids passes an empty array rather than null.
        /// </summary>
        public void RefreshGridAfterChange(string entityName, params long[] ids)
        {
            _real.RefreshGridAfterChange(entityName, ids);
        }

        public void RefreshDocumentTabs(Document document)
        {
            _real.RefreshDocumentTabs(document);
        }

        public void EnableShortcuts()
        {
            _real.EnableShortcuts();
        }

        public void DisableShortcuts()
        {
            _real.DisableShortcuts();
        }

        /// <summary>
        /// Opens a form without an owner window; the instruction array is passed as given.
        /// </summary>
        public Form GroupForwardInstructions(Instruction[] instructions, bool useControl, string instructionType, long instructionTypeID, bool asReport)
        {
            return _real.GroupForwardInstructions(instructions, useControl, instructionType, instructionTypeID, asReport);
        }

        /// <summary>
        /// Passes _owner first and null as an extra last argument that the legacy signature does
        /// not expose.
        /// </summary>
        public void FillReportMenu(IBarItem barItem, long operTypeID, Func<ISelectedObjectData> objectSelector, BarManager barManager)
        {
            _real.FillReportMenu(_owner, barItem, operTypeID, objectSelector, barManager, null);
        }

        /// <summary>
        /// Here _owner is passed as the last argument, not the first as in the other methods.
        /// </summary>
        public void AddCustomButtonsInReportGroup(long operTypeID, Func<ISelectedObjectData> objectSelector, BarManager barManager,
                                                  IBar bar, string pageName, string groupName)
        {
            _real.AddCustomButtonsInReportGroup(operTypeID, objectSelector, barManager, bar, pageName, groupName, _owner);
        }

        /// <summary>
        /// The logger is named after the declaring type, which GetCurrentMethod().DeclaringType
        /// resolves to this class when the static initializer runs.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
