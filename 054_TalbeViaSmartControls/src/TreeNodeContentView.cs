/*
 * Holds the state of a sealed view, derived from DragDropView, that shows object lists and exposes
 * events for grid, selection, activation, focus and tree popup changes. It keeps four display
 * controls side by side: a grid, a grouped grid, a tree and a WinForms ListView. Most of the
 * declarations pair a string constant, holding a bar, ribbon page or menu item name, with a field
 * typed by the IBarItem or IBar interface. The pairs are grouped by feature: date and filter
 * settings, sheafs, documents, instructions, tasks, vocabularies, currently edited files, view
 * options and attached files. No code here assigns these members, so apart from the constants
 * every field holds its C# default, null or false, until something sets it.
 */
using System;
using DevExpress.XtraBars;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.VocabularyControl;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Display object lists in a grid view.
	/// </summary>	
	public sealed partial class TreeNodeContentView : DragDropView, ITreeNodeContentView, INewArchitecture
	{
		/// <summary>
		/// Событие изменения Grid'а.
		/// </summary>
		public event EventHandler GridChanged;
		/// <summary>
		/// Событиe изменения выделенного объекта.
		/// </summary>
		public event EventHandler SelectedObjectChanged;
		/// <summary>
		/// Щелчок по элементу в представлении.
		/// </summary>
		public event EventHandler ItemActivate;

		/// <summary>
		/// Like the three events above, this is a field-like event, so its backing delegate stays
		/// null while no handler is subscribed.
		/// </summary>
		public event EventHandler FocusChanged;

		/// <summary>
		/// Declared next to TreePopupEvent. Only the names order the two, since no code here raises
		/// either one.
		/// </summary>
		public event EventHandler BeforeTreePopupEvent;

		public event EventHandler TreePopupEvent;

		/// <summary>
		/// NOT_REALIZED and HideFunctionality both hold BarItemVisibility.Never, so either one
		/// gives the same visibility and only the names differ. Changing the value of one leaves
		/// the other unchanged.
		/// </summary>
		private const BarItemVisibility NOT_REALIZED = BarItemVisibility.Never;
		private const BarItemVisibility HideFunctionality = BarItemVisibility.Never;
		/// <summary>
		/// The only visibility constant set to Always. It is the visible counterpart of the two
		/// Never constants above.
		/// </summary>
		private const BarItemVisibility EnabledFunctionality = BarItemVisibility.Always;

		/// <summary>
		/// Two separate references of the same interface type, declared on one line. Each starts
		/// null, and either can be used wherever an ITreeMenuHandler is expected.
		/// </summary>
		private ITreeMenuHandler _treeMenuHandler, _nomenclaturesTreeMenu;
		/// <summary>
		/// Four presentation controls are held at once: this grid, a ListView, a tree and a grouped
		/// grid. All four start null.
		/// </summary>
		private ObjectListGridView grid;
		private System.Windows.Forms.ListView listView;
		private ObjectListTree tree;
		private ObjectListGroupedGridView groupedGrid;

		#region IBarItem controls

		#region DateSetting
		/// <summary>
		/// Each value equals the name of the matching field below, letter for letter. For example,
		/// BarButtonDateLast7Days holds "barButtonDateLast7Days", the name of the field declared at
		/// the start of the next block.
		/// </summary>
		private const string BarButtonDateLast30Days = "barButtonDateLast30Days";
		private const string BarButtonDateLast7Days = "barButtonDateLast7Days";
		private const string BarButtonDateLast90Days = "barButtonDateLast90Days";
		private const string BarButtonDateLast365Days = "barButtonDateLast365Days";
		private const string BarButtonDateCurrentWeek = "barButtonDateCurrentWeek";
		private const string BarButtonDateCurrentMonth = "barButtonDateCurrentMonth";
		private const string BarButtonDateCurrentQuarter = "barButtonDateCurrentQuarter";
		private const string BarButtonDateCurrentYear = "barButtonDateCurrentYear";
		private const string BarButtonDateWithoutLimit = "barButtonDateWithoutLimit";

		/// <summary>
		/// Nine date-range item references, one per constant above. They are declared in a
		/// different order from the constants: the 7-day item comes first here but second above.
		/// </summary>
		private IBarItem barButtonDateLast7Days;
		private IBarItem barButtonDateLast30Days;
		private IBarItem barButtonDateLast90Days;
		private IBarItem barButtonDateLast365Days;
		private IBarItem barButtonDateCurrentWeek;
		private IBarItem barButtonDateCurrentMonth;
		private IBarItem barButtonDateCurrentQuarter;
		private IBarItem barButtonDateCurrentYear;
		private IBarItem barButtonDateWithoutLimit;
		#endregion

		#region FilterSetting
		/// <summary>
		/// Three of these names use the barSubItem prefix rather than barButton, so those three
		/// name sub-item entries rather than plain buttons. Their fields below keep the same
		/// prefixes.
		/// </summary>
		private const string BarButtonFilterCancelFilter = "barButtonFilterCancelFilter";
		private const string BarSubItemFilterCommonFilters = "barSubItemFilterCommonFilters";
		private const string BarSubItemFilterPrivateFilters = "barSubItemFilterPrivateFilters";
		private const string BarSubItemFilterLastUsedFilters = "barSubItemFilterLastUsedFilters";
		private const string BarButtonFilterAllItems = "barButtonFilterAllItems";
		private const string BarButtonFilterUnreadItems = "barButtonFilterUnreadItems";
		private const string BarButtonFilterReadItems = "barButtonFilterReadItems";
		private const string BarButtonFilterLogicalDeleted = "barButtonFilterLogicalDeleted";
		/// <summary>
		/// Eight filter item references. As with the date group, each field name equals the value
		/// of its constant.
		/// </summary>
		private IBarItem barButtonFilterCancelFilter;
		private IBarItem barSubItemFilterCommonFilters;
		private IBarItem barSubItemFilterPrivateFilters;
		private IBarItem barSubItemFilterLastUsedFilters;
		private IBarItem barButtonFilterAllItems;
		private IBarItem barButtonFilterUnreadItems;
		private IBarItem barButtonFilterReadItems;
		private IBarItem barButtonFilterLogicalDeleted;
		#endregion

		/// <summary>
		/// Four top-level filter and date item names, followed by two page names. FilterPage and
		/// FilterPageCategory carry no bar prefix, and their fields at 99–100 add a leading
		/// underscore.
		/// </summary>
		private const string BarButtonDateSetting = "barButtonDateSetting";
		private const string BarButtonFilterSetting = "barButtonFilterSetting";
		private const string BarButtonFilterTabApply = "barButtonFilterTabApply";
		private const string BarButtonFilterTabCancel = "barButtonFilterTabCancel";
		private const string FilterPage = "FilterPage";
		private const string FilterPageCategory = "FilterPageCategory";

		/// <summary>
		/// These item fields match their constants' values exactly. The page fields that follow are
		/// typed IBar, not IBarItem, so they hold whole bars or pages rather than single items.
		/// </summary>
		private IBarItem barButtonDateSetting;
		private IBarItem barButtonFilterSetting;
		private IBarItem barButtonFilterTabApply;
		private IBarItem barButtonFilterTabCancel;
		private IBar _filterPage;
		private IBar _filterPageCategory;
		/// <summary>
		/// Has no paired name constant. It is typed by the IFilterableListView interface instead of
		/// any of the four concrete display controls.
		/// </summary>
		private IFilterableListView _filterableView;
		#region barCheckReadUnread
		/// <summary>
		/// A lone check item. Its field carries a leading underscore, so here the field name is the
		/// constant's value with "_" in front.
		/// </summary>
		private const string BarCheckFilterUnread = "barCheckFilterUnread";
		private IBarItem _barCheckFilterUnread;
		#endregion

		#region SheafButton
		/// <summary>
		/// Two of these names are sub-items and two are buttons. DocumentsPageSheafs, which names a
		/// page, is paired with the IBar field _documentsPageSheafs.
		/// </summary>
		private const string BarSubItemSheafOpenDocument = "barSubItemSheafOpenDocument";
		private const string BarSubItemSheafOpenDocFiles = "barSubItemSheafOpenDocFiles";
		private const string BarButtonSheafAddSheaf = "barButtonSheafAddSheaf";
		private const string BarButtonSheafSheafs = "barButtonSheafSheafs";
		private const string DocumentsPageSheafs = "DocumentsPageSheafs";

		/// <summary>
		/// In this group the naming is mixed: the first three fields have no underscore, while
		/// _barButtonSheafSheafs and _documentsPageSheafs do.
		/// </summary>
		private IBarItem barSubItemSheafOpenDocument;
		private IBarItem barSubItemSheafOpenDocFiles;
		private IBarItem barButtonSheafAddSheaf;
		private IBarItem _barButtonSheafSheafs;
		private IBar _documentsPageSheafs;
		#endregion

		#region OpenDocumentAt
		/// <summary>
		/// The five OpenDocumentAt names, each paired with an underscore-prefixed field that
		/// follows. A sixth, ButtonOpenDocumentAtFiles, sits in the Document group at 150.
		/// </summary>
		private const string BarButtonOpenDocumentAtInstructions = "barButtonOpenDocumentAtInstructions";
		private const string BarButtonOpenDocumentAtAgreementList = "barButtonOpenDocumentAtAgreementList";
		private const string BarButtonOpenDocumentAtCopies = "barButtonOpenDocumentAtCopies";
		private const string BarButtonOpenDocumentAtSheafs = "barButtonOpenDocumentAtSheafs";
		private const string BarButtonOpenDocumentAtTasks = "barButtonOpenDocumentAtTasks";
		private IBarItem _barButtonOpenDocumentAtInstructions;
		private IBarItem _barButtonOpenDocumentAtAgreementList;
		private IBarItem _barButtonOpenDocumentAtCopies;
		private IBarItem _barButtonOpenDocumentAtSheafs;
		private IBarItem _barButtonOpenDocumentAtTasks;
		#endregion

		#region Document
		/// <summary>
		/// The constant names here drop the "bar" prefix that their values keep. For example,
		/// SubItemDocumentCreate holds "barSubItemDocumentCreate", which pairs with the field
		/// _barSubItemDocumentCreate.
		/// </summary>
		private const string SubItemDocumentCreate = "barSubItemDocumentCreate";
		private const string ButtonDocumentCreateDocument = "barButtonDocumentCreateDocument";
		private const string ButtonDocumentCreateShortcut = "barButtonDocumentCreateShortcut";
		private const string SubItemDocumentCreateInstruction = "barSubItemDocumentCreateInstruction";
		private const string ButtonDocumentCreateFolder = "barButtonDocumentCreateFolder";

		private const string ButtonDocumentOpen = "barButtonDocumentOpen";
		private const string ButtonDocumentRename = "barButtonDocumentRename";
		private const string ButtonDocumentDelete = "barButtonDocumentDelete";
		private const string ButtonDocumentDeleteLogical = "barButtonDocumentDeleteLogical";
		private const string ButtonDocumentUndelete = "barButtonDocumentUndelete";
		private const string ButtonDocumentReregister = "barButtonDocumentReregister";
		private const string ButtonDocumentMove = "barButtonDocumentMove";
		private const string ButtonDocumentMoveToArchive = "barButtonDocumentMoveToArchive";
		private const string ButtonDocumentRestoreFromArchive = "barButtonDocumentRestoreFromArchive";
		private const string ButtonOpenDocumentAtFiles = "barButtonOpenDocumentAtFiles";
		private const string ButtonDocumentWriteOff = "barButtonDocumentWriteOff";
		private const string ButtonDocumentAutoFill = "barButtonDocumentAutoFill";
		/// <summary>
		/// The only underscore-named constant. Its value equals the name of the RibbonPageGroup
		/// field DocumentsGroupAutoFill, which is typed by the concrete DevExpress class rather
		/// than an interface.
		/// </summary>
		private const string _documentsGroupAutoFill = "DocumentsGroupAutoFill";
		private const string ButtonDocumentDiscard = "barButtonDocumentDiscard";
		private const string ButtonDocumentExportXml = "barButtonDocumentExportXml";
		private const string ButtonPrintDocumentsGrid = "barButtonPrintDocumentsGrid";
		private const string ButtonPrintDocumentsGridLandscape = "barButtonPrintDocumentsGridLandscape";
		private const string ButtonExportDocumentsGridToWord = "barButtonExportDocumentsGridToWord";
		private const string ButtonExportDocumentsGridToExcel = "barButtonExportDocumentsGridToExcel";
		private const string ButtonExportDocumentsGridToWordLandscape = "barButtonExportDocumentsGridToWordLandscape";
		private const string ButtonExportDocumentsGridToExcelLandscape = "barButtonExportDocumentsGridToExcelLandscape";
		private const string ButtonDocumentRegisterFromXml = "barButtonDocumentRegisterFromXml";
		private const string ButtonDocumentChangeReaded = "barButtonDocumentChangeReaded";
		private const string ButtonDocumentMarkAsUnread = "barButtonDocumentMarkAsUnread";
		/// <summary>
		/// The value of this constant is "barSubItemPrintDocumentsGrid", not an Export name, and it
		/// pairs with _barSubItemExportGrid. A text search for the item name has to use Print.
		/// </summary>
		private const string ButtonSubItemExportGrid = "barSubItemPrintDocumentsGrid";
		private const string ButtonDocumentMarkAsRead = "barButtonDocumentMarkAsRead";
		/// <summary>
		/// These two task read-state names are declared in the Document group. Their fields,
		/// _barButtonTaskMarkAsUnread and _barButtonTaskMarkAsRead, are declared in the Task group.
		/// </summary>
		private const string ButtonTaskMarkAsUnread = "barButtonTaskMarkAsUnread";
		private const string ButtonTaskMarkAsRead = "barButtonTaskMarkAsRead";
		private const string ButtonDocumentProperties = "barButtonDocumentProperties";
		/// <summary>
		/// These three constant names contain Properties but their values do not. They hold
		/// "barButtonDocumentHistory", "barButtonDocumentEDS" and "barButtonDocumentAccessLevel".
		/// </summary>
		private const string ButtonDocumentPropertiesHistory = "barButtonDocumentHistory";
		private const string ButtonDocumentPropertiesEds = "barButtonDocumentEDS";
		private const string ButtonDocumentPropertiesAccessLevel = "barButtonDocumentAccessLevel";
		private const string BarButtonGroupByDepartments = "barButtonGroupByDepartments";
		private const string BarButtonGroupByGroup = "barButtonGroupByGroup";

		/// <summary>
		/// Three item references declared on one line. Each still corresponds to its own constant
		/// at 136, 137 and 139.
		/// </summary>
		private IBarItem _barButtonDocumentCreateDocument, _barButtonDocumentCreateShortcut, _barButtonDocumentCreateFolder;
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup DocumentsGroupAutoFill;
		private IBarItem _barSubItemDocumentCreate, _barSubItemDocumentCreateInstruction;
		private IBarItem _barButtonDocumentOpen;
		private IBarItem _barButtonDocumentRename;
		private IBarItem _barButtonDocumentDelete;
		private IBarItem _barButtonDocumentDeleteLogical;
		private IBarItem _barButtonDocumentUndelete;
		private IBarItem _barButtonDocumentReregister;
		/// <summary>
		/// The field name ends in MoveDocument, but ButtonDocumentMove holds
		/// "barButtonDocumentMove". So in this pair the field name is not the constant's value plus
		/// an underscore.
		/// </summary>
		private IBarItem _barButtonDocumentMoveDocument;
		private IBarItem _barButtonDocumentMoveToArchive;
		private IBarItem _barButtonDocumentRestoreFromArchive;
		/// <summary>
		/// Two archive flags with no paired name constant. Both are false by C# default until
		/// assigned.
		/// </summary>
		private bool _docMoveToArchiveRight;
		private bool _docRestoreFromArchiveRight;
		private IBarItem _barButtonOpenDocumentAtFiles;
		private IBarItem _barButtonDocumentWriteOff;
		private IBarItem _barButtonDocumentAutoFill;
		private IBarItem _barSubItemExportGrid;
		private IBarItem _barButtonDocumentExportXml;
		private IBarItem _barButtonPrintDocumetsGrid;
		private IBarItem _barButtonPrintDocumetsGridLandscape;
		private IBarItem _barButtonExportDocumentsGridToExcel;
		private IBarItem _barButtonExportDocumentsGridToWord;
		private IBarItem _barButtonExportDocumentsGridToExcelLandscape;
		private IBarItem _barButtonExportDocumentsGridToWordLandscape;
		private IBarItem _barButtonDocumentRegisterFromXml;
		private IBarItem _barButtonDocumentChangeReaded;
		private IBarItem _barButtonDocumentMarkAsUnread;
		private IBarItem _barButtonDocumentMarkAsRead;
		private IBarItem _barButtonDocumentProperties;
		private IBarItem _barButtonDocumentPropertiesHistory;
		private IBarItem _barButtonDocumentPropertiesEds;
		private IBarItem _barButtonDocumentPropertiesAccessLevel;
		private IBarItem _barButtonGroupByDepartments;
		private IBarItem _barButtonGroupByGroup;

		/// <summary>
		/// Paired with ButtonDocumentDiscard at 154, but declared apart from the other document
		/// fields.
		/// </summary>
		private IBarItem _barButtonDocumentDiscard;
		#endregion

		#region Instruction
		/// <summary>
		/// Each constant holds a name that pairs with the ButtonInstr field listed in the same
		/// position below. For example, InstrOpenDocFiles holds "barSubItemInstructionDocFiles" and
		/// pairs with ButtonInstrDocOpenFiles.
		/// </summary>
		private const string InstrMoveToFolder = "barButtonInstructionMoveToFolder";
		private const string InstrTakeForWork = "barButtonInstructionTakeForWork";
		private const string InstrOpenDoc = "barButtonInstructionDocOpen";
		private const string InstrOpenDocFiles = "barSubItemInstructionDocFiles";
		private const string InstrOpenDocProperties = "barButtonInstructionDocProperties";
		private const string InstrOpenReDoc = "barButtonInstructionReDocOpen";
		private const string InstrOpenReDocFiles = "barSubItemInstructionReDocFiles";
		private const string InstrOpenReDocProperties = "barButtonInstructionReDocProperties";
		private const string InstrSheafs = "barButtonInstructionSheafs";
		private const string InstrDelete = "barButtonInstructionDelete";
		private IBarItem ButtonInstrMoveToFolder;
		private IBarItem ButtonInstrTakeForWork;
		private IBarItem ButtonInstrDocOpen;
		private IBarItem ButtonInstrDocOpenFiles;
		private IBarItem ButtonInstrDocProperties;
		private IBarItem ButtonInstrReDocOpen;
		private IBarItem ButtonInstrReDocOpenFiles;
		private IBarItem ButtonInstrReDocProperties;
		private IBarItem ButtonInstrSheafs;
		private IBarItem ButtonInstrDelete;
		#endregion

		#region Task
		/// <summary>
		/// The seven task item names. Each pairs with the underscore-prefixed field of the same
		/// name, although the constants and the fields are listed in different orders.
		/// </summary>
		private const string BarButtonDeleteTask = "barButtonDeleteTask";
		private const string BarButtonCreateTask = "barButtonCreateTask";
		private const string BarButtonOpenTask = "barButtonOpenTask";
		private const string BarButtonOpenTaskAtInstructions = "barButtonOpenTaskAtInstructions";
		private const string BarButtonOpenTaskAtDocuments = "barButtonOpenTaskAtDocuments";
		private const string BarButtonPropertiesTask = "barButtonPropertiesTask";
		private const string BarButtonRefreshTask = "barButtonRefreshTask";
		private IBarItem _barButtonCreateTask;
		private IBarItem _barButtonOpenTask;
		private IBarItem _barButtonOpenTaskAtInstructions;
		private IBarItem _barButtonOpenTaskAtDocuments;
		private IBarItem _barButtonPropertiesTask;
		private IBarItem _barButtonDeleteTask;
		private IBarItem _barButtonRefreshTask;
		private IBarItem _barButtonTaskMarkAsUnread;
		private IBarItem _barButtonTaskMarkAsRead;
		#endregion

		#region contentPopupMenu
		/// <summary>
		/// ContentPopupMenu names the concrete PopupMenu field at 267. The four navigation names
		/// and the two refresh names pair with the IBarItem fields below it.
		/// </summary>
		private const string ContentPopupMenu = "popupMenuContent";
		private const string ButtonFirstName = "barButtonFirst";
		private const string ButtonPreviousName = "barButtonPrevious";
		private const string ButtonNextName = "barButtonNext";
		private const string ButtonLastName = "barButtonLast";
		private const string ButtonRefreshGridName = "barButtonRefreshGrid";
		private const string BarButtonRefreshInstructions = "barButtonRefreshInstructions";


		/// <summary>
		/// Typed by DevExpress's concrete PopupMenu class rather than an interface, like the
		/// RibbonPageGroup fields. Its name constant holds "popupMenuContent".
		/// </summary>
		private DevExpress.XtraBars.PopupMenu PopupMenuContent;
		private IBarItem barButtonFirst;
		private IBarItem barButtonPrevious;
		private IBarItem barButtonNext;
		private IBarItem barButtonLast;
		private IBarItem barButtonRefreshGrid;
		private IBarItem _barButtonRefreshInstructions;
		#endregion

		#region Vocabulary
		/// <summary>
		/// In this group each field comes before its constant, and most constants use the camelCase
		/// field name with a bar prefix. Because C# is case-sensitive, barButtonVocLock (the
		/// constant) and ButtonVocLock (the field) are different members.
		/// </summary>
		private IBarItem SubItemVocabularyCreate;
		private const string BarSubItemVocabularyCreate = "barSubItemVocabularyCreate";

		private IBarItem ButtonVocNew;
		/// <summary>
		/// The value here, "barButtonCreateVocabulary", does not follow the constant's name
		/// ButtonVocabularyAdd. It pairs with the field ButtonVocNew.
		/// </summary>
		private const string ButtonVocabularyAdd = "barButtonCreateVocabulary";

		private IBarItem ButtonVocDelete;
		private const string ButtonVocabularyDelete = "barButtonVocabularyDelete";

		private IBarItem ButtonVocProperties;
		private const string ButtonVocabularyProperties = "barButtonVocabularyProperties";

		private IBarItem ButtonVocLock;
		private const string barButtonVocLock = "barButtonVocLock";

		private IBarItem ButtonVocUnlock;
		private const string barButtonVocUnlock = "barButtonVocUnlock";

		/// <summary>
		/// SubItemFindDouble names a sub-item, while ButtonFindDouble and ButtonFindCDouble at
		/// 325–328 name buttons. These are three separate items, each with its own constant.
		/// </summary>
		private IBarItem SubItemFindDouble;
		private const string barSubItemFindDouble = "barSubItemFindDouble";

		private IBarItem ButtonVocabularyVersions;
		private const string barButtonVocabularyVersions = "barButtonVocabularyVersions";

		private IBarItem ButtonVocabularyHistory;
		private const string barButtonVocabularyHistory = "barButtonVocabularyHistory";

		private IBarItem ButtonVocClose;
		private const string barButtonVocClose = "barButtonVocClose";

		private IBarItem ButtonVocOpen;
		private const string barButtonVocOpen = "barButtonVocOpen";

		private IBarItem ButtonGroupCollapse;
		private const string barButtonGroupCollapse = "barButtonGroupCollapse";

		private IBarItem ButtonGroupExpand;
		private const string barButtonGroupExpand = "barButtonGroupExpand";

		private IBarItem SubItemVocPrint;
		private const string barSubItemVocPrint = "barSubItemVocPrint";

		private IBarItem ButtonVocExportXml;
		/// <summary>
		/// The value ends in "XML" in capitals while the constant name ends in Xml. An ordinal
		/// string comparison treats the two spellings as different.
		/// </summary>
		private const string barButtonVocExportXml = "barButtonVocExportXML";

		private IBarItem ButtonOpenVocabularyEntry;
		private const string barButtonOpenVocabularyEntry = "barButtonOpenVocabularyEntry";

		private IBarItem ButtonFindDouble;
		private const string barButtonFindDouble = "barButtonFindDouble";

		private IBarItem ButtonFindCDouble;
		private const string barButtonFindCDouble = "barButtonFindCDouble";

		/// <summary>
		/// Three ribbon page groups held as concrete RibbonPageGroup objects, each with a name
		/// constant. VocsViewGroupShow at 340 has no field.
		/// </summary>
		private DevExpress.XtraBars.Ribbon.RibbonPageGroup CorrespondentsPageGroup;
		private const string VocMainGroupCorrespondents = "VocMainGroupCorrespondents";

		private DevExpress.XtraBars.Ribbon.RibbonPageGroup ClearPageGroup;
		private const string VocsMainGroupClear = "VocsMainGroupClear";

		private DevExpress.XtraBars.Ribbon.RibbonPageGroup _vocsMainView;
		private const string VocsMainGroupView = "VocsMainGroupView";

		/// <summary>
		/// A group name with no field of its own anywhere in this class.
		/// </summary>
		private const string VocsViewGroupShow = "VocsViewGroupShow";

		/// <summary>
		/// The vocabulary folder properties item. It follows the uppercase Bar naming style of the
		/// earlier groups, unlike the camelCase vocabulary constants above.
		/// </summary>
		private IBarItem ButtonVocabularyFolderProperties;
		private const string BarButtonVocabularyFolderProperties = "barButtonVocabularyFolderProperties";

		#endregion


		#region Currently-Edited-Files		

		/// <summary>
		/// The members in this group have no access modifier, which makes them private by C#
		/// default, the same as the explicitly private fields elsewhere.
		/// </summary>
		IBarItem ButtonCurrentlyEditedFilesOpen;
		const string barButtonCurrentlyEditedFilesOpen = "barButtonCurrentlyEditedFilesOpen";

		IBarItem ButtonCurrentlyEditedFilesUndo;
		const string barButtonCurrentlyEditedFilesUndo = "barButtonCurrentlyEditedFilesUndo";

		IBarItem ButtonCurrentlyEditedFilesCheckIn;
		const string barButtonCurrentlyEditedFilesCheckIn = "barButtonCurrentlyEditedFilesCheckIn";

		IBarItem ButtonCurrentlyEditedFilesDocumentOpen;
		const string barButtonCurrentlyEditedFilesDocumentOpen = "barButtonCurrentlyEditedFilesDocumentOpen";

		IBarItem ButtonCurrentlyEditedFilesDocument;
		const string barButtonCurrentlyEditedFilesDocument = "barButtonCurrentlyEditedFilesDocument";

		IBarItem ButtonCurrentlyEditedFilesProperties;
		const string barButtonCurrentlyEditedFilesProperties = "barButtonCurrentlyEditedFilesProperties";

		IBarItem ButtonCurrentlyEditedFilesEds;
		/// <summary>
		/// The constant name and value use EDS in capitals, while the field uses Eds.
		/// </summary>
		const string barButtonCurrentlyEditedFilesEDS = "barButtonCurrentlyEditedFilesEDS";

		IBarItem ButtonCurrentlyEditedFilesRights;
		const string barButtonCurrentlyEditedFilesRights = "barButtonCurrentlyEditedFilesRights";

		IBarItem ButtonCurrentlyEditedFilesRefresh;
		const string barButtonCurrentlyEditedFilesRefresh = "barButtonCurrentlyEditedFilesRefresh";

		/// <summary>
		/// This field's constant is declared after a gap, at 380.
		/// </summary>
		IBarItem ButtonCurrentlyEditedFilesCopyUrl;


		const string barButtonCurrentlyEditedFilesCopyUrl = "barButtonCurrentlyEditedFilesCopyUrl";

		#endregion

		#region ViewPage
		/// <summary>
		/// Six view option item references, each declared before its camelCase name constant, as in
		/// the vocabulary group.
		/// </summary>
		private IBarItem ButtonStringHeight;
		private const string barButtonStringHeight = "barButtonStringHeight";

		private IBarItem ButtonSort;
		private const string barButtonSort = "barButtonSort";

		private IBarItem ButtonFields;
		private const string barButtonFields = "barButtonFields";

		private IBarItem ButtonAutoAllocation;
		private const string barButtonAutoAllocation = "barButtonAutoAllocation";

		private IBarItem ButtonAutofilter;
		private const string barButtonAutofilter = "barButtonAutofilter";

		private IBarItem ButtonCollapsed;
		private const string barButtonCollapsed = "barButtonCollapsed";

		#endregion ViewPage

		#region TreeMenu

		/// <summary>
		/// Two popup menu names with no paired field in this class. They differ in casing style:
		/// one starts in lowercase and one in uppercase.
		/// </summary>
		private const string popupMenuOrganizationGroupTree = "popupMenuOrganizationGroupTree";
		private const string PopupMenuNomenclaturesGroupTree = "popupMenuNomenclaturesGroupTree";

		#endregion

		#region AttachedFilesTab

		/// <summary>
		/// The attached-files page name. It pairs with the IBar field that follows, while the five
		/// item names below pair with IBarItem fields.
		/// </summary>
		private const string DocAttachedFilesPage = "DocAttachedFilesPage";

		private IBar _docAttachedFilesPage;

		/// <summary>
		/// Open and Add are sub-item names. The three AddFile, AddScan and AddTemplate buttons and
		/// the View button are separate buttons, each with its own field.
		/// </summary>
		private const string BarSubItemAttachedFilesOpen = "barSubItemAttachedFilesOpen";
		private IBarItem _barSubItemAttachedFilesOpen;

		private const string BarSubItemAttachedFilesAdd = "barSubItemAttachedFilesAdd";
		private IBarItem _barSubItemAttachedFilesAdd;

		private const string BarButtonAttachedFilesAddFile = "barButtonAttachedFilesAddFile";
		private IBarItem _barButtonAttachedFilesAddFile;

		private const string BarButtonAttachedFilesAddScan = "barButtonAttachedFilesAddScan";
		private IBarItem _barButtonAttachedFilesAddScan;

		private const string BarButtonAttachedFilesAddTemplate = "barButtonAttachedFilesAddTemplate";
		private IBarItem _barButtonAttachedFilesAddTemplate;

		private const string BarButtonAttachedFilesView = "barButtonAttachedFilesView";
		private IBarItem _barButtonAttachedFilesView;

		#endregion

		/// <summary>
		/// Set explicitly to null, which is the same as the default it would get anyway.
		/// </summary>
		private ITreeView _treeView = null;

		/// <summary>
		/// Four text strings with no initializer, so each is null until assigned.
		/// </summary>
		private string textShortcut;
		private string textProject;
		private string textDocument;
		private string textCurrent;

		/// <summary>
		/// Two hint strings whose names match the delete item at 181 and the move item at 185. Both
		/// are null until assigned.
		/// </summary>
		private string barButtonDocumentDeleteHint;
		private string barButtonDocumentMoveHint;

		#endregion			
	}
}
