/*
 * Declares the client's window and dialog service. Callers pass in business objects, instructions,
 * documents, filters or folder IDs, and the service opens cards, property and history forms,
 * selection and editing dialogs, report menus, and file or signature viewers. Modal members mostly
 * take an IWin32Window owner. They give the outcome back as a DialogResult, a DialogFormResult, a
 * chosen object, a long folder ID, or out and ref parameters. Card-opening members return the
 * opened Form. Many operations come as overload families that add parameters step by step, and the
 * interface also carries switches for application closing, keyboard shortcuts and the FenreMex
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.Interfaces.FlexibleCardApi;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
    /// Every member here is declared without a body, so adding one requires each implementing class
    /// to supply it before it compiles.
    /// </summary>
    public interface IActualWindowManager
    {
        /// <summary>
        /// Shortest card overload: only the business object is given, so readOnly, the custom
        /// context, the owner form and the DocumentMode are left to the implementation.
        /// </summary>
        Form OpenCard(IBusinessObject businessObject);
        /// <summary>
        /// Adds readOnly, a customContext object and a customFormOwner Form. The last two have the
        /// same types as the (context, owner) pair taken by IFormWithFlexibleCard.AddCustomContext.
        /// </summary>
        Form OpenCard(IBusinessObject businessObject, bool readOnly, object customContext, Form customFormOwner);
        /// <summary>
        /// DocumentMode is written with its full namespace because
        /// TalbeVia.VisualControls.Interfaces is not among this file's using directives.
        /// </summary>
        Form OpenCard(IBusinessObject businessObject, TalbeVia.VisualControls.Interfaces.DocumentMode documentMode);
        /// <summary>
        /// Widest card overload, combining DocumentMode with readOnly, customContext and
        /// customFormOwner.
        /// </summary>
        Form OpenCard(IBusinessObject businessObject, TalbeVia.VisualControls.Interfaces.DocumentMode documentMode, bool readOnly, object customContext, Form customFormOwner);
        /// <summary>
        /// Takes the same object as OpenCard plus a needReload flag, and also returns the resulting
        /// Form.
        /// </summary>
        Form ReopenCard(IBusinessObject businessObject, bool needReload);
        /// <summary>
        /// Property and history windows are opened from the bare business object and returned as
        /// Form instances, like the cards.
        /// </summary>
        Form OpenProperties(IBusinessObject businessObject);
        Form OpenHistory(IBusinessObject businessObject);

        /// <summary>
        /// doc is the owning document and childDoc a second Document passed alongside the sheaf.
        /// The result is wrapped in a DialogFormResult typed over ISheafView.
        /// </summary>
        DialogFormResult<ISheafView> OpenSheafEditDialog(IWin32Window owner, Document doc, DocumentSheaf sheaf, Document childDoc, bool showCheck);

        /// <summary>
        /// The copy editor also receives the list the copy sits in, as an IModifiableList, and its
        /// DialogFormResult is typed over DocumentCopy.
        /// </summary>
        DialogFormResult<DocumentCopy> OpenDocCopyEditDialog(IWin32Window owner, Document doc, IModifiableList parentList, DocumentCopy docCopy);

        /// <summary>
        /// The destroy dialog needs no parent list and reports only a DialogResult.
        /// </summary>
        DialogResult OpenDocCopyDestroyDialog(IWin32Window owner, Document doc, DocumentCopy docCopy);

        /// <summary>
        /// Unlike the destroy dialog, write-off takes the document as IDocument rather than
        /// Document and also receives the modifiable parent list.
        /// </summary>
        DialogResult OpenDocCopyWriteOffDialog(IWin32Window owner, IDocument doc, IModifiableList parentList, DocumentCopy docCopy);


        /// <summary>
        /// открывает карточку операции
        /// </summary>
        /// <param name="data">запись о операции</param>
        /// <param name="internalSignature">внутренняя подпись</param>
        Form OpenOperInfo(System.Data.DataRow data, bool internalSignature);

        Form OpenNewInstruction(Instruction instruction);
        /// <summary>
        /// Same as the previous overload, with a Document passed alongside the instruction.
        /// </summary>
        Form OpenNewInstruction(Instruction instruction, Document document);
        /// <summary>
        /// The BarItem passed as instructionItemType carries the type choice from the ribbon or
        /// menu. period, refDoc and bindToDocument are further inputs, and nothing is returned.
        /// </summary>
        void CreateNewInstruction(BarItem instructionItemType, bool period, Document refDoc, bool bindToDocument);
        /// <summary>
        /// SaveState is typed as the server-side InstructionEditType from CommonTypes.ServerTypes.
        /// </summary>
        void OpenReplaceInstruction(Instruction instruction, CommonTypes.ServerTypes.InstructionEditType SaveState);
        /// <summary>
        /// Takes the same kind of BarItem as CreateNewInstruction, plus the instruction being
        /// forwarded and two flags.
        /// </summary>
        void ForwardInstruction(BarItem instructionItemType, Instruction selectedInstruction, bool forwardReport, bool bindToDocument);
        /// <summary>
        /// Bulk delete over IViewableObject rows returns Int64 identifiers as an IList. The
        /// single-instruction DeleteInstruction overloads return an int instead.
        /// </summary>
        IList<Int64> DeleteInstructionlist(IWin32Window owner, IViewableObject[] rows);
        int DeleteInstruction(IWin32Window owner, Instruction selectedInstruction);
        /// <summary>
        /// Adds an int allDeleteRowsCount to the single-instruction form.
        /// </summary>
        int DeleteInstruction(IWin32Window owner, Instruction selectedInstruction, int allDeleteRowsCount);
        /// <summary>
        /// Archiving accepts any IEnumerable of instructions, while InstructionsMakeActive on the
        /// next line requires a List. Both return a List of Int64.
        /// </summary>
        List<Int64> InstructionMoveToArchive(IWin32Window owner, IEnumerable<Instruction> instructions);
        List<Int64> InstructionsMakeActive(IWin32Window owner, List<Instruction> instructions);
        void InstructionMoveToFolder(Instruction selectedInstruction);
        int InstructionSendPerson(Instruction selectedInstruction);
        void CreateNewReport(Instruction selectedInstruction);
        void TakeReport(Instruction selectedInstruction);
        /// <summary>
        /// Maps an int stateMode to a bool answer.
        /// </summary>
        bool GetSelectrdState(int stateMode);
        /// <summary>
        /// Установить базовую папку в качестве основной для указанных ординаров
        /// </summary>
        /// <param name="selectedInstruction"></param>
        void SelectedInstructionSetBaseFolder(Instruction selectedInstruction);
        /// <summary>
        /// makeReaded is a nullable bool, so null is a third input besides true and false. Because
        /// changedUnRead is an out parameter, C# requires the implementation to assign it on every
        /// normal return, next to the bool result.
        /// </summary>
        bool ChangeInstructionsReaded(IEnumerable<Instruction> instructions, bool? makeReaded, out bool changedUnRead);

        void SendQuickReport(Instruction instruction, bool approve);
        /// <summary>
        /// SelectedFilterID is a Guid, the same type as the filter IDs used by GetFilterList and
        /// IFilterList.AppliedFilterID.
        /// </summary>
        DialogResult OpenFilters(IWin32Window owner, IIdentifiableBusinessObject businessObject, IObjectList list, Guid SelectedFilterID);

        /// <summary>
        /// Returns an IFilterList, which exposes AppliedFilterID and cancel and delete events. The
        /// table is named by Guid and the object type by string.
        /// </summary>
        IFilterList GetFilterList(Guid tableID, string objectTypeName, Guid appliedFilterID,
                                  IDocumentViewDocument bo);

        /// <summary>
        /// Builds an IDateFilterSettingForm seeded from a DateFilterStructure, whereas the overload
        /// below takes no starting structure. The returned form implements IDisposable.
        /// </summary>
        IDateFilterSettingForm
            GetDateFilterSettingForm(DateFilterStructure dateFilterStructure);

        IDateFilterSettingForm GetDateFilterSettingForm();
        /// <summary>
        /// Takes both the business object the filter belongs to and a separate main
        /// IDocumentViewDocument.
        /// </summary>
        DialogResult OpenFilterDialog(IWin32Window owner, IIdentifiableBusinessObject businessObject,
                                      IDocumentViewDocument mainBObj);

        /// <summary>
        /// Takes a message text, an array of DataRows and a list of names, and returns a Form.
        /// </summary>
        Form OpenDoubleDilog(String text, System.Data.DataRow[] data, List<String> names);
        Form OpenEDSCheckResult(Operation businessObject, string refObjectName);
        Form OpenPropertiesOnTab(IBusinessObject businessObject, string tabName);
        Form OpenCardOnTab(IIdentifiableBusinessObject businessObject, string tabName);
        /// <summary>
        /// cardType is an out int, so the implementation must assign it before returning alongside
        /// the chosen IBusinessObject.
        /// </summary>
        IBusinessObject OpenCreateDocDialog(IWin32Window owner, string caption, Guid selectedID, out int cardType);

        /// <summary>
        /// Marked Obsolete. Folder choice and creation are also offered by the long-ID
        /// OpenSelectFolderDialog and OpenCreateFolderDialog members below.
        /// </summary>
        [Obsolete]
        IBusinessObject OpenNewInstructionFolderDialog(IWin32Window owner, IIdentifiableBusinessObject selectedFolder);

        /// <summary>
        /// Also obsolete, and returns an int, whereas the folder dialogs below use long IDs.
        /// </summary>
        [Obsolete]
        int OpenMoveInstructionFolderDialog(IWin32Window owner, IIdentifiableBusinessObject selectedFolder);

        /// <summary>
        /// Folder dialogs return the chosen folder as a long. This first overload takes the object
        /// acted on as actinObject and no root folder.
        /// </summary>
        long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType,
                                    long selectedFolder, IBusinessObject actinObject);

        /// <summary>
        /// Adds rootFolderID, a long like the selected folder.
        /// </summary>
        long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType,
                                    long selectedFolder, IBusinessObject actinObject, long rootFolderID);

        /// <summary>
        /// Adds bannedFolders, which are Guids even though folders are otherwise addressed by long
        /// IDs.
        /// </summary>
        long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType,
                                    long selectedFolder, IBusinessObject actionObject, long rootFolder,
                                    IEnumerable<Guid> bannedFolders);

        /// <summary>
        /// Group form: a collection of action objects plus isGroupOperation, with the same long
        /// result.
        /// </summary>
        long OpenSelectFolderDialog(IWin32Window owner, string dialogCaption, string actionCaption, string objectType,
                                    long selectedFolder, IEnumerable<IBusinessObject> actionObjects, long rootFolder,
                                    IEnumerable<Guid> bannedFolders, bool isGroupOperation);

        /// <summary>
        /// selectedFolder and focusedFolder are separate long IDs. needSelectNewFolder is an extra
        /// flag, and the result is a long.
        /// </summary>
        long OpenCreateFolderDialog(IWin32Window owner, string objectType, long selectedFolder, long focusedFolder, IBusinessObject actinObject, bool needSelectNewFolder);
        long OpenCreateConsolidatedFolderDialog(IWin32Window owner, string objectType, long selectedFolder, long focusedFolder, IBusinessObject actinObject);
        /// <summary>
        /// Takes an AbstractSearchFolder and a folderType string and returns a long.
        /// </summary>
        long OpenDocumentSearchFolderDialog(IWin32Window owner, AbstractSearchFolder folder, string folderType);
        /// <summary>
        /// Returns a DataRowView for the chosen user. The next overload adds a replaced flag.
        /// </summary>
        System.Data.DataRowView OpenInstructionUserDialog(IWin32Window owner, Instruction DisplayedInstruction);

        System.Data.DataRowView OpenInstructionUserDialog(IWin32Window owner, Instruction DisplayedInstruction,
                                                          bool replaced);

        /// <summary>
        /// This variant works with SubjectInfo and a ListReceiversManager instead of a DataRowView,
        /// and takes dialog and panel header texts.
        /// </summary>
        SubjectInfo OpenInstructionUserDialog(IWin32Window owner,
                        SubjectInfo selectedElement,
                        string dialogHeader,
                        string selectedPanelHeader,
                        ListReceiversManager receiversManager);

        /// <summary>
        /// The preselection and the result are both dictionaries keyed by DataRow with string
        /// values. entetyName names the entity to choose from.
        /// </summary>
        Dictionary<System.Data.DataRow, string> OpenInstructionUserDialog(IWin32Window owner, string entetyName, Dictionary<System.Data.DataRow, string> selectedElement,
                                                          string dialogHeader, string selectedPanelHeader);

        SubjectInfo OpenInstructionUserDialog(IWin32Window owner, System.Data.DataRow selectedObject, string selectedObjectType, string dialogHeader, string selectedPanelHeader, ListReceiversManager receiversManager);
        /// <summary>
        /// The plural form edits a ReceiverCollection drawn from the named sourceVocabularies. The
        /// overload on the next line omits the ListReceiversManager.
        /// </summary>
        ReceiverCollection OpenInstructionUsersDialog(IWin32Window owner, Instruction instruction, ListReceiversManager receiversManager, ReceiverCollection receivers, string[] sourceVocabularies);
        ReceiverCollection OpenInstructionUsersDialog(IWin32Window owner, Instruction instruction, ReceiverCollection receivers, string[] sourceVocabularies);

        List<IDocumentViewDocument> OpenChooseFilesDialog(IWin32Window owner, Document document);

        Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition.IVocNamesRecognForm GetVocNamesRecognForm();

        /// <summary>
        /// Returns a double.
        /// </summary>
        double OpenStringHeightDialog(IWin32Window owner);

        /// <summary>
        /// Takes a WinForms ControlCollection and returns an object array.
        /// </summary>
        object[] OpenSortDialog(IWin32Window owner, Control.ControlCollection controls);

        void OpenFieldDialog(IWin32Window owner, Control.ControlCollection controls);

        IBusinessObject OpenGroupDialog(IWin32Window owner, IIdentifiableBusinessObject selectedFolder, bool isNew);

        /// <summary>
        /// correspondent is the query IDataRow from BusinessObjects.Interfaces.Queries, not
        /// System.Data.DataRow.
        /// </summary>
        void FindCorrespondentDoubleDialog(IWin32Window owner, TalbeVia.BusinessObjects.Interfaces.Queries.IDataRow correspondent, IModifiableRuntimeObjectList list);

        void FindDoubleDialog(IWin32Window owner, IModifiableRuntimeObjectList list);

        Form OpenSendGroupDialog(IDocumentViewDocument businessObject, bool isTree, string childList);

        Form OpenDiscardDialog(IDocumentViewDocument businessObject);

        /// <summary>
        /// Four out results, the card type, SaveFileMode, sendBaseToArchive and
        /// reregisterWithSheafs, must all be assigned by the implementation. files is a List
        /// reference, so the implementation can read or modify the caller's list.
        /// </summary>
        IBusinessObject OpenCreateDocOnBaseDialog(IWin32Window owner, string caption, long selectedID, IBusinessObject document, out int cardType, out SaveFileMode fileMode, out bool sendBaseToArchive, out bool reregisterWithSheafs, List<IFile> files);
        /// <summary>
        /// Same as above without the reregisterWithSheafs out parameter.
        /// </summary>
        IBusinessObject OpenCreateDocOnBaseDialog(IWin32Window owner, string caption, long selectedID, IBusinessObject document, out int cardType, out SaveFileMode fileMode, out bool sendBaseToArchive, List<IFile> files);

        /// <summary>
        /// Returns the chosen Document directly. GetSelectDocumentForm below takes the same
        /// showArchive and callerSource inputs but returns the ISelectDocumentForm itself.
        /// </summary>
        Document OpenSelectDocument(IWin32Window owner, bool showArchive, string callerSource);
        Common.Client.Interfaces.VisualControlInterfaces.ISelectDocumentForm GetSelectDocumentForm(bool showArchive, string callerSource);

        SelectJournalDialogResult OpenSelectJournalDialog(IWin32Window owner, ISelectJournalDialogProvider provider);

        void OpenSelectRubricsDialog(IWin32Window owner, List<IDocumentViewDocument> selected, bool MultiSelection);

        /// <summary>
        /// The four search options are ref parameters: their values go in, and any assignment made
        /// by the implementation is written back to the caller's variables.
        /// </summary>
        void OpenSearchTreeDialog(IWin32Window owner, DevExpress.XtraTreeList.TreeList tree, ref bool isCheckReg, ref bool isWholeWord, ref bool isUp, ref string searchText);

        ICustomDialog CreateCustomDialog();

        DialogResult OpenDocSign(IWin32Window owner, IBusinessObject doc, long operID);

        /// <summary>
        /// CloseApplication returns a bool. CancelClosing, SuspendClosing and ResumeClosing below
        /// take nothing and return nothing.
        /// </summary>
        bool CloseApplication();
        void CancelClosing();
        void SuspendClosing();
        void ResumeClosing();

        /// <summary>
        /// открывает диалог экспорта документа в XML формат
        /// </summary>
        /// <param name="owner"> для какого контрола будет показано диалоговое окно</param>
        /// <param name="selected"> выбранный документ</param>
        /// <param name="listName"> имя списка, к которому относится выбранная строка</param>
        /// <param name="IsTree"> дерево или нет</param>
        void OpenVocExportXmlDialog(IWin32Window owner, IDocumentViewDocument selected, string listName, bool IsTree);

        /// <summary>
        /// открывает диалог экспорта в XML формат
        /// </summary>
        /// <param name="owner">для какого контрола будет показано диалоговое окно</param>
        /// <param name="selected">выбранный документ</param>
        void OpenDocumentExportXmlDialog(IWin32Window owner, IDocumentViewDocument selected);
        Dictionary<System.Data.DataRow, string> OpenDialogueElementChoice(IWin32Window owner, Dictionary<System.Data.DataRow, string> selectedElement);
        /// <summary>
        /// The two OpenDialogChoiceObjects overloads differ only in the preselection: a
        /// DataRow-keyed dictionary here, a collection of Int64 IDs on the next line. Both report
        /// the DialogResult through out.
        /// </summary>
        Dictionary<System.Data.DataRow, string> OpenDialogChoiceObjects(IWin32Window owner, string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, Dictionary<System.Data.DataRow, string> selected, out DialogResult dialogResult);
        Dictionary<System.Data.DataRow, string> OpenDialogChoiceObjects(IWin32Window owner, string[] sourceVocabularies, string dialogChoiceObjectName, string panelChoiceObjectName, string panelChosenValuesName, ICollection<Int64> selected, out DialogResult dialogResult);
        void ManageInstructionsParameters();
        void OpenInstructionCardManager(IWin32Window owner, Int64 InstructionTypeID, bool isInstruction, string InstructionTypeName);
        /// <summary>
        /// Create returns a bool and hands out the new title, shortTitle and parentId. Edit below
        /// passes the same three by ref, so current values go in and edited ones come back.
        /// </summary>
        bool CreateOrganizationGroup(IWin32Window owner, IDocumentViewDocument vocabulary, Guid potentialParentId, out string title, out string shortTitle, out Guid parentId);
        bool EditOrganizationGroup(IWin32Window owner, IDocumentViewDocument vocabulary, Guid objectId, ref string title, ref string shortTitle, ref Guid parentId);
        string ShowSelectFolderDialog(IWin32Window owner, string description);
        void GroupSaveFilesInOS(IWin32Window owner, IRuntimeDocument doc, IEnumerable<IFileSource> files);
        /// <summary>
        /// Takes a collection of IDocumentFile plus the owning IRuntimeDocument.
        /// </summary>
        void ConvertFilesToPdfA(IWin32Window owner, ICollection<IDocumentFile> files, IRuntimeDocument document);
        void SetFocusedFolder(Int64 folderID);
        void RefreshDocumentsFolders(Int64 newFolderID);
        void RefreshInstructionsFolders(Int64 newFolderID);
        /// <summary>
        /// ids is a params array, so callers may list any number of Int64 IDs after the entity
        /// name, including none, which yields an empty array.
        /// </summary>
        void RefreshGridAfterChange(string entityName, params Int64[] ids);
        void RefreshDocumentTabs(Document document);

        /// <summary>
        /// Перемещает выбранные регистрационные карточки в указанный журнал.
        /// Показывает индикатор прогресса для длинных операций.
        /// </summary>
        /// <param name="owner">Окно-управляющий для индикатора прогресса</param>
        /// <param name="documents">Выбранные регистрационные карточки.</param>
        /// <param name="targetJournal">Целевой архив. Необходимо передавать только по значению параметра <paramref name="renumber"/> равному True</param>
        /// <param name="renumber">Признак необходимости перенумерации карточек. Переносит карточки в новый архив и обновляет системные номера.</param>
        /// <remarks>
        /// Перенумерация карточек парвильно работает только для карточек входящей корреспонденции.
        /// Перемещение карточек по папкам реализовано простейшим образом — перебором всех документов.
        /// И без перенумерации карточек.
        /// </remarks>
        void MoveDocuments(IWin32Window owner, List<Document> documents, TalbeVia.BusinessObjects.Journal targetJournal = null, bool renumber = false);

        /// <summary>
        /// EnableShortcuts and DisableShortcuts form a parameterless pair with no return values.
        /// </summary>
        void EnableShortcuts();
        void DisableShortcuts();

        /// <summary>
        /// FenreMexPostponed is read-write. FenreMexCaller below is read-only and typed from the
        /// ExternalCall namespace.
        /// </summary>
        bool FenreMexPostponed { get; set; }
        TalbeVia.SmartControls.Interfaces.ExternalCall.IFenreMexCaller FenreMexCaller { get; }

        /// <summary>
        /// Takes an array of instructions with the instruction type given both as a string and as a
        /// long ID, and returns a Form.
        /// </summary>
        Form GroupForwardInstructions(Instruction[] instructions, bool useControl, string instructionType, long instructionTypeID, bool asReport);

        /// <summary>
        /// The out IFormContainer hands the card form back alongside the created IRuntimeTask. The
        /// overload on the next line omits it.
        /// </summary>
        IRuntimeTask CreateAndShowTask(IWin32Window owner, IDocument document, out Common.Client.Interfaces.VisualControlInterfaces.IFormContainer cardForm);
        IRuntimeTask CreateAndShowTask(IWin32Window owner, IDocument document);
        void RemoveTask(IWin32Window owner, IEnumerable<IIdentifiableBusinessObject> tasksToDelete);
        /// <summary>
        /// postProcessReportAction is an optional string-to-string function that defaults to null.
        /// </summary>
        void FormAndShowReport(IWin32Window owner, ReportTemplateInfo info, ReportParameters parameter, Func<string, string> postProcessReportAction = null);

        /// <summary>
        /// objectSelector is a Func, so the selected-object data is produced whenever the delegate
        /// is invoked, not when FillReportMenu itself is called.
        /// </summary>
        void FillReportMenu(IWin32Window owner, GuiBase.IBarItem barItem, Int64 operTypeID, Func<Common.Client.Interfaces.VisualControlInterfaces.ISelectedObjectData> objectSelector, BarManager barManager, DevExpress.XtraBars.Ribbon.RibbonPageGroup reportGroup);

        /// <summary>
        /// Takes the same operTypeID and objectSelector as FillReportMenu, but names the target by
        /// page and group strings and an IBar.
        /// </summary>
        void AddCustomButtonsInReportGroup(
            Int64 operTypeID, 
            Func<Common.Client.Interfaces.VisualControlInterfaces.ISelectedObjectData> objectSelector, 
            BarManager barManager, 
            GuiBase.IBar bar, 
            string pageName,
            string groupName,
            IWin32Window owner);

        /// <summary>
        /// Another CreateNewInstruction overload, this one starting from an existing Instruction
        /// and a base Document.
        /// </summary>
        void CreateNewInstruction(Instruction instruction, Document baseDocument);

        /// <summary>
        /// editMode is a nullable bool that defaults to null, giving a third state besides true and
        /// false.
        /// </summary>
        void OpenFiles(IWin32Window owner, IList<IFileSource> files, IRuntimeDocument document, bool? editMode = null);

        /// <summary>
        /// The certificate arrives as raw bytes together with an IWindowInfo.
        /// </summary>
        void ShowCertificate(byte[] cert, IWindowInfo info);

        /// <summary>
        /// Отображает информацию о подписи
        /// </summary>
        /// <param name="signatureInfo">Объект BusinessObjects.Files.InternalSignature или BusinessObjects.Files.EDSSignature</param>
        /// <param name="isInternal">Признак внутренней подписи</param>
        Form ShowSignatureInfo(object signatureInfo, bool isInternal);

        /// <summary>
        /// Отображает карточку удостоверяющего лица
        /// </summary>
        /// <param name="cert">Сертификат удостоверяющего лица</param>
        Form OpenIssuerInfo(byte[] cert);
    }
}
