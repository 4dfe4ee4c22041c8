/*
 * Declares the window contract that client code calls to show cards, property windows, dialogs and
 * folder pickers for business objects and instructions, without referring to concrete form
 * classes. Members hand back the opened Form, a DialogResult or DialogFormResult, or the value
 * picked in the dialog, so callers read the outcome from the return value and from out or ref
 * parameters. Beyond dialogs, it exposes application-level control: closing the application,
 * suspending and resuming closing, switching shortcuts, refreshing folders, grids and document
 * tabs, and filling report menus on DevExpress bar managers.
 */
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition;
using TalbeVia.BusinessObjects.Utils;
using DevExpress.XtraTreeList;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ILegacyWindowManager
    {
        /// <summary>
        /// The OpenCard overloads differ in which of the read-only flag, DocumentMode and custom
        /// context the caller supplies. Each returns the Form that shows the card, so the caller
        /// can keep a reference to it.
        /// </summary>
        Form OpenCard(IBusinessObject businessObject);
        Form OpenCard(IBusinessObject businessObject, bool readOnly, object customContext);
        Form OpenCard(IBusinessObject businessObject, DocumentMode documentMode);
        Form OpenCard(IBusinessObject businessObject, DocumentMode documentMode, bool readOnly);
        /// <summary>
        /// The caller states through needReload whether a reload is wanted before the card is shown
        /// again.
        /// </summary>
        Form ReopenCard(IBusinessObject businessObject, bool needReload);
        Form OpenProperties(IBusinessObject businessObject);
        /// <summary>
        /// The edit dialogs return a DialogFormResult carrying the edited value, typed as
        /// ISheafView or DocumentCopy. The destroy and write-off dialogs return only a
        /// DialogResult.
        /// </summary>
        DialogFormResult<ISheafView> OpenSheafEditDialog(Document doc, DocumentSheaf sheaf, Document childDoc, bool showCheck);
        DialogFormResult<DocumentCopy> OpenDocCopyEditDialog(Document doc, IModifiableList parentList, DocumentCopy docCopy);
        DialogResult OpenDocCopyDestroyDialog(Document doc, DocumentCopy docCopy);
        DialogResult OpenDocCopyWriteOffDialog(IDocument doc, IModifiableList parentList, DocumentCopy docCopy);
        /// <summary>
        /// Takes a raw DataRow rather than a business object.
        /// </summary>
        Form OpenOperInfo(DataRow data);
        Form OpenNewInstruction(Instruction instruction);
        Form OpenNewInstruction(Instruction instruction, Document document);
        /// <summary>
        /// CreateNewInstruction, OpenReplaceInstruction and ForwardInstruction return void, so
        /// their effect reaches callers only through side effects. The instruction item type is
        /// passed as a DevExpress BarItem.
        /// </summary>
        void CreateNewInstruction(BarItem instructionItemType, bool period, Document refDoc);
        void OpenReplaceInstruction(Instruction instruction, InstructionEditType SaveState);
        void ForwardInstruction(BarItem instructionItemType, Instruction selectedInstruction, bool forwardReport, bool bindToDocument);
        /// <summary>
        /// DeleteInstruction and InstructionSendPerson report their outcome as an int rather than a
        /// DialogResult.
        /// </summary>
        int DeleteInstruction(Instruction selectedInstruction);
        int DeleteInstruction(Instruction selectedInstruction, int allDeleteRowsCount);

	    /// <param name="owner">окно владельца или хотя бы одно окно из владеющего приложения. Утсанавливается как Owner для окна выбора архива</param>
	    /// <returns>Если отправка в архив отменена, то null</returns>
	    List<long> InstructionMoveToArchive(IWin32Window owner, IEnumerable<Instruction> instructions);
        void InstructionMoveToFolder(Instruction selectedInstruction);
        int InstructionSendPerson(Instruction selectedInstruction);

        void CreateNewReport(Instruction selectedInstruction);
        void TakeReport(Instruction selectedInstruction);
		/// <summary>
		/// Maps an int stateMode to a bool. The meaning of each mode value is left to the
		/// implementation.
		/// </summary>
		bool GetSelectrdState(int stateMode); 
        void SelectedInstructionSetBaseFolder(Instruction selectedInstruction);
        /// <summary>
        /// OpenFilters and OpenFilterDialog return a DialogResult, while GetFilterList and
        /// GetDateFilterSettingForm return objects for the caller to work with.
        /// GetDateFilterSettingForm also has an overload without a DateFilterStructure argument.
        /// </summary>
        DialogResult OpenFilters(IIdentifiableBusinessObject businessObject, IObjectList list, Guid SelectedFilterID);
        IFilterList GetFilterList(Guid tableID, string objectTypeName, Guid appliedFilterID, IDocumentViewDocument bo);
        IDateFilterSettingForm GetDateFilterSettingForm(DateFilterStructure dateFilterStructure);
        IDateFilterSettingForm GetDateFilterSettingForm();
        DialogResult OpenFilterDialog(IIdentifiableBusinessObject businessObject, IDocumentViewDocument mainBObj);
        Form OpenDoubleDilog(string text, DataRow[] data, List<string> names);
        Form OpenEDSCheckResult(Operation businessObject, string refObjectName);
        Form OpenPropertiesOnTab(IBusinessObject businessObject, string tabName);
        Form OpenCardOnTab(IIdentifiableBusinessObject businessObject, string tabName);
        /// <summary>
        /// Besides the created object, reports the chosen card type through out int cardType. C#
        /// requires the implementation to assign it on every normal return.
        /// </summary>
        IBusinessObject OpenCreateDocDialog(string caption, Guid selectedID, out int cardType);
        /// <summary>
        /// Marked Obsolete, so any call compiles with a warning.
        /// </summary>
        [Obsolete]
        IBusinessObject OpenNewInstructionFolderDialog(IIdentifiableBusinessObject selectedFolder);
        [Obsolete]
        int OpenMoveInstructionFolderDialog(IIdentifiableBusinessObject selectedFolder);
	    /// <summary>
	    /// Folder dialogs return the chosen folder as a long ID. The later overloads add, in turn,
	    /// a root folder ID and a set of banned folders given as Guids, while the folders
	    /// themselves are identified by long.
	    /// </summary>
	    long OpenSelectFolderDialog(string dialogCaption, string actionCaption, string objectType, long selectedFolder, IBusinessObject actinObject);
	    long OpenSelectFolderDialog(string dialogCaption, string actionCaption, string objectType, long selectedFolder, IBusinessObject actinObject, long rootFolderID);
	    long OpenSelectFolderDialog(string dialogCaption, string actionCaption, string objectType, long selectedFolder, IBusinessObject actionObject, long rootFolder, IEnumerable<Guid> bannedFolders);
        /// <summary>
        /// Both creation dialogs take the selected and the focused folder separately and return a
        /// long folder ID.
        /// </summary>
        long OpenCreateFolderDialog(string objectType, long selectedFolder, long focusedFolder, IBusinessObject actinObject);
        long OpenCreateConsolidatedFolderDialog(string objectType, long selectedFolder, long focusedFolder, IBusinessObject actinObject);
        long OpenDocumentSearchFolderDialog(AbstractSearchFolder folder, string folderType);
        /// <summary>
        /// The OpenInstructionUserDialog overloads return a DataRowView, a SubjectInfo or a
        /// Dictionary&lt;DataRow, string&gt;. A caller picks the overload that matches the shape of
        /// selection it already holds.
        /// </summary>
        DataRowView OpenInstructionUserDialog(Instruction DisplayedInstruction);
        DataRowView OpenInstructionUserDialog(Instruction DisplayedInstruction, bool replaced);
        SubjectInfo OpenInstructionUserDialog(SubjectInfo selectedElement, string dialogHeader, string selectedPanelHeader, ListReceiversManager receiversManager);
        Dictionary<DataRow, string> OpenInstructionUserDialog(string entetyName, Dictionary<DataRow, string> selectedElement, string dialogHeader, string selectedPanelHeader);
        /// <summary>
        /// OpenInstructionUsersDialog takes the current ReceiverCollection and returns a
        /// ReceiverCollection. One overload also takes a ListReceiversManager.
        /// </summary>
        ReceiverCollection OpenInstructionUsersDialog(Instruction instruction, ListReceiversManager receiversManager, ReceiverCollection receivers, string[] sourceVocabularies);
        ReceiverCollection OpenInstructionUsersDialog(Instruction instruction, ReceiverCollection receivers, string[] sourceVocabularies);
        List<IDocumentViewDocument> OpenChooseFilesDialog(Document document);
        IVocNamesRecognForm GetVocNamesRecognForm();
        double OpenStringHeightDialog();
        /// <summary>
        /// Both take a WinForms ControlCollection. Only OpenSortDialog returns a result, as an
        /// untyped object array.
        /// </summary>
        object[] OpenSortDialog(Control.ControlCollection controls);
        void OpenFieldDialog(Control.ControlCollection controls);
        IBusinessObject OpenGroupDialog(IIdentifiableBusinessObject selectedFolder, bool isNew);
        Form OpenSendGroupDialog(IDocumentViewDocument businessObject, bool isTree, string childList);
        Form OpenDiscardDialog(IDocumentViewDocument businessObject);
        /// <summary>
        /// Returns the new object and reports the card type, SaveFileMode and the
        /// send-base-to-archive flag through out parameters. The longer overload also returns
        /// reregisterWithSheafs. The files list is passed in as input.
        /// </summary>
        IBusinessObject OpenCreateDocOnBaseDialog(string caption, long selectedID, IBusinessObject document, out int cardType,
            out SaveFileMode fileMode, out bool sendBaseToArchive, out bool reregisterWithSheafs, List<IFile> files);
        IBusinessObject OpenCreateDocOnBaseDialog(string caption, long selectedID, IBusinessObject document, out int cardType,
            out SaveFileMode fileMode, out bool sendBaseToArchive, List<IFile> files);
        Document OpenSelectDocument(string callerSource);
        void OpenSelectRubricsDialog(List<IDocumentViewDocument> selected, bool MultiSelection);
        /// <summary>
        /// The ref flags and searchText carry the current search options into the dialog and bring
        /// changed values back, so a caller that keeps these variables gets the last options for
        /// the next search.
        /// </summary>
        void OpenSearchTreeDialog(TreeList tree, ref bool isCheckReg, ref bool isWholeWord, ref bool isUp, ref string searchText);
        ICustomDialog CreateCustomDialog();
	    /// <summary>
	    /// The owner window is passed so the save operation has a parent window.
	    /// </summary>
	    void GroupSaveFilesInOS(IWin32Window owner, IRuntimeDocument doc, IEnumerable<IFileSource> files);
        DialogResult OpenDocSign(IBusinessObject doc, long operID);
        /// <summary>
        /// Application-level close control. SuspendClosing and ResumeClosing are declared as a
        /// pair.
        /// </summary>
        void CloseApplication();
        void CancelClosing();

        void SuspendClosing();
        void ResumeClosing();

        void OpenVocExportXmlDialog(IDocumentViewDocument selected, string listName, bool IsTree);

        void OpenDocumentExportXmlDialog(IDocumentViewDocument selected);

        Dictionary<DataRow, string> OpenDialogueElementChoice(Dictionary<DataRow, string> selectedElement);

        /// <summary>
        /// Returns the chosen rows and also the DialogResult through an out parameter, so a caller
        /// can tell a cancelled dialog from an empty choice.
        /// </summary>
        Dictionary<DataRow, string> OpenDialogChoiceObjects(string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, Dictionary<DataRow, string> selected, out DialogResult dialogResult);

        void ManageInstructionsParameters();
        void OpenInstructionCardManager(long InstructionTypeID, bool isInstruction, string InstructionTypeName);

        /// <summary>
        /// Creation returns title, short title and parent through out parameters. The edit version
        /// uses ref, so current values go in and edited values come back. Both report success as a
        /// bool.
        /// </summary>
        bool CreateOrganizationGroup(IDocumentViewDocument vocabulary, Guid potentialParentId, out string title, out string shortTitle, out Guid parentId);

        bool EditOrganizationGroup(IDocumentViewDocument vocabulary, Guid objectId, ref string title, ref string shortTitle, ref Guid parentId);

        /// <summary>
        /// These three take a long folder ID, the same ID type the folder dialogs return.
        /// </summary>
        void SetFocusedFolder(long folderID);
        void RefreshDocumentsFolders(long newFolderID);
        void RefreshInstructionsFolders(long newFolderID);

        /// <summary>
        /// Because ids is a params array, callers may pass no IDs, and the implementation then
        /// receives an empty array.
        /// </summary>
        void RefreshGridAfterChange(string entityName, params Int64[] ids);

        void RefreshDocumentTabs(Document document);

        /// <summary>
        /// Declared as a pair for switching keyboard shortcuts off and back on.
        /// </summary>
        void EnableShortcuts();
        void DisableShortcuts();
        Form GroupForwardInstructions(Instruction[] instructions, bool useControl, string instructionType, long instructionTypeID, bool asReport);

        /// <summary>
        /// The selection is passed as a Func&lt;ISelectedObjectData&gt;, so the implementation
        /// decides when the selected data is read, not the caller at call time.
        /// </summary>
        void FillReportMenu(IBarItem barItem, long operTypeID, Func<ISelectedObjectData> objectSelector, BarManager barManager);
        void AddCustomButtonsInReportGroup(long operTypeID, Func<ISelectedObjectData> objectSelector, BarManager barManager, IBar bar,
            string pageName, string groupName);
    }
}
