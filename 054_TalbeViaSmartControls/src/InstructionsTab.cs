namespace TalbeVia.SmartControls
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;
	using BusinessObjects;
	using BusinessObjects.Base;
	using BusinessObjects.BaseClasses;
	using BusinessObjects.Instructions;
	using BusinessObjects.Interfaces;
	using BusinessObjects.ProcessDefinitions;
	using BusinessObjects.ReportsSystem;
	using BusinessObjects.Threads;
	using BusinessObjects.Utils;
	using BusinessObjects.ViewProviders;
	using CardControllers;
	using CommonTypes.Interfaces;
	using CommonTypes.Utils;
	using DevExpress.Utils;
	using DevExpress.XtraBars;
	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraTreeList.Columns;
	using DevExpress.XtraTreeList.Nodes;
	using DevExpress.XtraTreeList.Nodes.Operations;
	using GuiBase;
	using Interfaces;
	using Properties;
	using Security;
	using Security.Interfaces;
	using Tree;
	using Utils;
	using VisualControls.Interfaces;
	using WordBuilders;
	using Entity = BusinessObjects.Entity;

	/// <summary>
	/// Представление вкладки "Поручения"
	/// </summary>
	public sealed partial class InstructionsTab : DocumentView, IInstructionsListView, INewArchitecture, IExportableListOwner, ISmartFormElement, IView
	{
		#region Constants
		/// <summary>
		/// Ресурс с именем типа дела по умолчанию
		/// </summary>
		private const string DefaultSheafTypeResourceName = "SheafType_Notice";
		/// <summary>
		/// Имя группы документов в отчетах
		/// </summary>
		private const string DocumentGroupInstructionReports = "DocumentGroupInstructionReports";
		/// <summary>
		/// Имя атрибута-свойства представления
		/// </summary>
		private const string InstructionsViewTypeAttributeName = "InstructionsViewType";
		#endregion Constants

		#region ButtonNames
		//Кнопка "Создать"
		private const string CreateSubItem = "barSubItemInstructionTabCreate";
		//Кнопка "Создать"
		private const string CreateSubItem2 = "barSubItemInstructionTabCreate2";
		//Кнопка "Создать" повтор поручения
		private const string PeriodSubItem = "barSubItemInstructionTabCreatePeriod";
		//Кнопка "Открыть"
		private const string OpenButton = "barButtonInstructionTabOpen";
		//Кнопка "Открыть отчет"
		private const string OpenReportButton = "barButtonInstructionTabOpenReport";
		//Кнопка "Удалить"
		private const string DeleteButton = "barButtonInstructionTabDelete";
		//Кнопка "Отослать в почту"
		private const string SendProjectToMailButton = "barButtonInstructionTabSendProjectToMail";

		//Кнопка "Отправить"
		private const string SendButton = "barButtonInstructionTabSend";
		//Подменю "Отослать"
		private const string SendSubItem = "barSubItemInstructionTabSend";
		//Подменю "Передать"
		private const string ForwardSubItem = "barSubItemInstructionTabForward";
		//Кнопка "Передать как отчет"
		private const string ForwardSubItemAsReport = "barButtonInstructionForwardAsReport";

		//Кнопка "Создать отчет"
		private const string CreateReportButton = "barButtonInstructionTabCreateReport";
		//Кнопка "Принять отчет"
		private const string TakeReportButton = "barButtonInstructionTabTakeReport";
		//Кнопка "Проставить подпись"
		private const string InstructionEDS = "barButtonInstructionTabEDS";

		//Кнопка "Отметить как прочитанное"
		private const string MarkAsReaded = "barButtonInstructionTabMarkAsReaded";
		//Кнопка "Отметить как не прочитанное"
		private const string MarkAsUnReaded = "barButtonInstructionTabMarkAsUnReaded";

		//Кнопка "Исходный документ"
		private const string InstructionBaseDocumentButton = "barButtonInstructionBaseDocument";
		//Кнопка "Исходный документ: Открыть"
		private const string InstructionBaseDocumentOpenButton = "barButtonInstructionBaseDocumentOpen";
		//Кнопка "Исходный документ: Список файлов"
		private const string InstructionBaseDocumentFilesButton = "barButtonInstructionBaseDocumentFiles";
		//Кнопка "Исходный документ: Открыть файл"
		private const string InstrBaseDocumentFilesListButton = "barButtonInstrBaseDocumentFilesList";
		//Кнопка "Исходный документ: Открыть все файлы"
		private const string InstrBaseDocumentOpenAllFilesButton = "barButtonInstrBaseDocumentOpenAllFiles";
		//Кнопка "Исходный документ: Отправить по электронной почте"
		private const string InstructionBaseDocumentMailButton = "barButtonInstructionBaseDocumentMail";
		//Кнопка "Исходный документ: Связанные документы"
		private const string InstructionBaseDocumentLinkedDocsButton = "barButtonInstructionBaseDocumentLinkedDocs";
		//Кнопка "Исходный документ: Дела"
		private const string InstructionBaseDocumentSheafsButton = "barButtonInstructionBaseDocumentSheafs";
		//Кнопка "Исходный документ: В списках"
		private const string InstructionBaseDocumentListsButton = "barButtonInstructionBaseDocumentLists";
		//Кнопка "Исходный документ: История"
		private const string InstructionBaseDocumentHistoryButton = "barButtonInstructionBaseDocumentHistory";
		//Кнопка "Исходный документ: ЭЦП"
		private const string InstructionBaseDocumentEDSButton = "barButtonInstructionBaseDocumentEDS";
		//Кнопка "Исходный документ: Доступ"
		private const string InstructionBaseDocumentAccessButton = "barButtonInstructionBaseDocumentAccess";
		//Кнопка "Исходный документ: Свойства"
		private const string InstructionBaseDocumentPropertiesButton = "barButtonInstructionBaseDocumentProperties";

		//Кнопка "Ответный документ"
		private const string ReportResponseDocumentButton = "barButtonReportResponseDocument";
		//Кнопка "Ответный документ: Открыть"
		private const string ReportResponseDocumentOpenButton = "barButtonReportResponseDocumentOpen";
		//Кнопка "Ответный документ: Список файлов"
		private const string ReportResponseDocumentFilesButton = "barButtonReportResponseDocumentFiles";
		//Кнопка "Ответный документ: Открыть файл"
		private const string ReportResponseDocumentFilesListButton = "barButtonReportResponseDocumentFilesList";



		//Кнопка "Исходный документ: Поручение"
		private const string InstructionBaseDocumentTask = "barButtonInstructionBaseDocumentTask";

		//Кнопка "Ответный документ: Поручение"
		private const string ReportResponseDocumentTask = "barButtonReportResponseDocumentTask";

		//Кнопка "Ответный документ: Открыть все файлы"
		private const string ReportResponseDocumentOpenAllFilesButton = "barButtonReportResponseDocumentOpenAllFiles";
		//Кнопка "Ответный документ: Отправить по электронной почте"
		private const string ReportResponseDocumentMailButton = "barButtonReportResponseDocumentMail";
		//Кнопка "Ответный документ: Связанные документы"
		private const string ReportResponseDocumentLinkedDocsButton = "barButtonReportResponseDocumentLinkedDocs";
		//Кнопка "Ответный документ: Дела"
		private const string ReportResponseDocumentSheafsButton = "barButtonReportResponseDocumentSheafs";
		//Кнопка "Ответный документ: В списках"
		private const string ReportResponseDocumentListsButton = "barButtonReportResponseDocumentLists";
		//Кнопка "Ответный документ: История"
		private const string ReportResponseDocumentHistoryButton = "barButtonReportResponseDocumentHistory";
		//Кнопка "Ответный документ: ЭЦП"
		private const string ReportResponseDocumentEDSButton = "barButtonReportResponseDocumentEDS";
		//Кнопка "Ответный документ: Доступ"
		private const string ReportResponseDocumentAccessButton = "barButtonReportResponseDocumentAccess";
		//Кнопка "Ответный документ: Свойства"
		private const string ReportResponseDocumentPropertiesButton = "barButtonReportResponseDocumentProperties";
		//Кнопка "Создать аналитический отчет";
		private const string CreateAnalyticReportSubItem = "barSubItemInstructionReports";
		//Кнопка "Изменить состояние 'Прочитан/Не прочитан'"
		private const string ChangeReadedButton = "barButtonInstructionChangeReaded";
		//Кнопка "Свойства"
		private const string PropertiesButton = "barButtonInstructionTabProperties";
		//Кнопка "История"
		private const string HistoryButton = "barButtonInstructionTabHistory";


		//Кнопка "Вид"
		private const string ViewSubItem = "barSubItemInstructionRepr";

		//Кнопка "Таблицей"
		private const string TableCheck = "barCheckInstrTable";
		//Кнопка "Древовидно"
		private const string TreeCheck = "barCheckInstrTree";
		//Кнопка "Полная редакция"
		private const string TreeFullRedirection = "barCheckFullRedirectionTree";

		//Кнопка "Печать"
		private const string TreePrint = "barButtonPrintInstructionTree";
		//Кнопка "Печает ландшафт"
		private const string TreePrintLandscape = "barButtonPrintInstrTreeLandscape";
		//Кнопка "Печать портрет"
		private const string TreePrintPortrait = "barButtonPrintInstrTreePortrait";

		//Кнопка "Предварительный просмотр: справа"
		private const string PreviewRight = "barButtonInstructionPreviewRight";
		//Кнопка "Предварительный просмотр: снизу"
		private const string PreviewBottom = "barButtonInstructionPreviewBottom";
		//Кнопка "Предварительный просмотр: выключен"
		private const string PreviewOff = "barButtonInstructionPreviewOff";

		//Кнопка "Развернуть"
		private const string ExpandButton = "barButtonInstrTreeExpand";
		//Кнопка "Развернуть все"
		private const string ExpandAllButton = "barButtonInstrTreeExpandAll";
		//Кнопка "Свернуть"
		private const string CollapseButton = "barButtonInstrTreeCollapse";
		//Кнопка "Свернуть все"
		private const string CollapseAllButton = "barButtonInstrTreeCollapseAll";

		//Меню правым кликом - popupMenu
		private const string PopupMenuInstructionName = "popupMenuInstruction";
		//Кнопка "Перенести в архив"
		private const string MoveToArchiveButton = "barButtonInstructionTabMoveToArchive";
		//Кнопка "Восстановить из архива"
		private const string RestoreFromArchive = "barButtonInstructionTabRestoreFromArchive";
		//Кнопка "Отправить сотруднику"
		private const string SendPersonButton = "barButtonInstructionTabSendPerson";
		//Кнопка "Отозвать"
		private const string RecallButton = "barButtonInstructionTabRecall";
		//Кнопка "Заменить исполнителя"
		private const string ReplaceButton = "barButtonInstructionTabReplace";
		//Кнопка "Взять на исполнение"
		private const string TakeForWorkButton = "barButtonInstructionTabTakeForWork";
		//Кнопка "Повторить отправку"
		private const string RepeatTaskButton = "barButtonInstructionRepeat";
		//Кнопка "Повторить отправку"
		private const string RepeatTaskMenuButton = "barButtonInstructionRepeat2";
		//Меню "Повторить отправку"
		private const string RepeatTaskMenu = "barSubItemInstructionRepeat";
		//Кнопка "Повторное поручение с цепочкой реализаций"
		private const string RepeatTaskChain = "barButtonInstructionRepeatChain";

		/// <summary>
		/// Name of the document page that holds this tab.
		/// </summary>
		private const string InstructionsPage = "DocumentPageInstructions";
		/// <summary>
		/// Same value as DocumentGroupInstructionReports.
		/// </summary>
		private const string ReportsGroup = "DocumentGroupInstructionReports";

		//Настройки фильтрации поручений
		//Все
		private const string ShowAllInstructions = "barCheckInstructionTabAllItems";
		//Непрочитанные
		private const string ShowUnreadInstructions = "barCheckInstructionTabUnreadItems";
		//Прочитанные
		private const string ShowReadInstructions = "barCheckInstructionTabReadItems";
		//Удаленные
		private const string ShowDeletedInstructions = "barCheckInstructionTabDeletedItems";
		//Меню "Показать"
		private const string ShowMenu = "barSubItemInstructionTabShow";
		//Атрибут представления (InstructionsTab): фильтр поручений
		private const string InstructionFilterAttribute = "InstructionFilter";
		//Значения атрибута: Все
		private const string AllInstructionFilter = "All";
		//Значения атрибута: Прочитанные
		private const string ReadInstructionFilter = "Read";
		//Значения атрибута: Непрочитанные
		private const string UnreadInstructionFilter = "Unread";
		//Атрибут представления (InstructionsTab): отображать удаленные
		private const string ShowDeletedInstrAttr = "ShowDeletedInstructions";

		//Кнопка "Создать поручение"
		private const string InstructionTask = "barButtonInstructionTask";
		//Кнопка "Создать резолюцию"
		private const string InstructionWork = "barButtonInstructionWork";
		#endregion ButtonNames

		/// <summary>
		/// Configuration node under which the tab keeps its settings; the names below are the child
		/// entries saved there.
		/// </summary>
		private const string DocumentInstructionTabConfigNode = "DocumentInstructionTab";
		/// <summary>
		/// Stored placement of the preview panel.
		/// </summary>
		private const string PreviewModeConfigNode = "InstructionPreviewMode";
		/// <summary>
		/// Stored splitter position of the preview panel.
		/// </summary>
		private const string PreviewSplitterPositionConfigNode = "InstructionPreviewSplitterPosition";
		/// <summary>
		/// Stored state of the full-redirection tree filter.
		/// </summary>
		private const string FullRedirectionTreeFilterConfigNode = "FullRedirectionTreeFilter";


		#region Fields

		//region GuiControls
		/// <summary>
		/// Верхняя панель (для таблицы и дерева)
		/// </summary>
		private Panel pnlTop;
		/// <summary>
		/// Grid for the table view; it shares the upper panel with the tree list, and only one of
		/// the two is used at a time, according to CurrentViewType.
		/// </summary>
		private InstructionGrid grid;

		//Контрол разделителя
		private SplitContainerControl splitterControl;

		//Панель ведения основного списка с деревом
		private InternalTreeList treeList;
		//Не удалять. Для свертки при отсутствии элементов. 
		private Control treeListNoElemStub;

		/// <summary>
		/// Splitter between the list and the preview when the preview is placed to the right.
		/// </summary>
		private SplitterControl splitterMiddle;

		//Нижняя панель для предпросмотра
		private Panel pnlBottom;

		/// <summary>
		/// Preview used when the panel sits at the bottom.
		/// </summary>
		private InstructionPreview previewBottom;
		/// <summary>
		/// Preview placed in the lower half of splitterControl by the designer.
		/// </summary>
		private InstructionPreview preview;

		/// <summary>
		/// Supplies tooltips for tree cells through GetActiveObjectInfo.
		/// </summary>
		private ToolTipController _instructionTypeToolTipController;
		//endregion GuiControls

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Adapter that exposes the list to the smart form's export.
		/// </summary>
		private SmartFormExportListAdapter _smartFormExportListsAdapter;

		/// <summary>
		/// Controller behind the list; it decides the view mode and resolves instructions by ID.
		/// </summary>
		private readonly IInstructionsListController _controller;

		/// <summary>
		/// Holds the tree's field names, including the ID column used to map tree nodes back to
		/// instructions.
		/// </summary>
		private InstructionsTreeListViewModel _treeListViewModel;

		/// <summary>
		/// Saved splitter position, used when the preview panel is moved or hidden.
		/// </summary>
		private Point _splitterPos;

		/// <summary>
		/// Remembers the displayed state of the full-redirection tree filter.
		/// </summary>
		private bool _displayFullRedirectionFilterState;
		/// <summary>
		/// Set when the user changed the full-redirection filter by hand.
		/// </summary>
		private bool _fullRedirectionFilterManualChange;
		/// <summary>
		/// Backing field of SettingSelection; change it only through the property so the grid's
		/// DelaySelection stays in step.
		/// </summary>
		private bool _settingSelection;

		/// <summary>
		/// Object list currently shown in the tab.
		/// </summary>
		private IObjectList _currentObjectList;

		/// <summary>
		/// Toolbar logic for the buttons that act on the selected instruction's documents.
		/// </summary>
		private InstructionDocBarLogic _docBarLogic;

		/// <summary>
		/// IDs of expanded tree nodes, so the expand state can follow a node by its ID rather than
		/// by its position.
		/// </summary>
		private HashSet<long> _expandedNodeIds;

		/// <summary>
		/// Export adapter used when the tree view is active.
		/// </summary>
		private IExportableListAdapter _treeListExportableAdapter;

		/// <summary>
		/// Prints the tree list in portrait or landscape.
		/// </summary>
		private TreeListPrintingHelper _printer;

		/// <summary>
		/// Set once the tree's saved settings have been applied.
		/// </summary>
		private bool _treeListSettingsLoaded;

		/// <summary>
		/// Set only by GetTestInstructionTab.
		/// </summary>
		private bool _testMode;

		#region Кнопки для управления с контейнера

		/// <summary>
		/// Toolbar provided by the hosting card; the IBarItem fields below are its buttons, which
		/// the tab shows, hides and enables.
		/// </summary>
		private IBar _barInstructions;

		private IBarItem _subItemPeriod;
		private IBarItem _buttonOpenButton;
		private IBarItem _buttonOpenReportButton;
		private IBarItem _buttonDeleteButton;
		private IBarItem _buttonSendProjectToMail;

		private IBarItem _buttonSendButton;
		private IBarItem _subItemSendButton;
		private IBarItem _subItemForwardButton;
		private IBarItem _buttonForwardAsReport;

		private IBarItem _buttonCreateReportButton;
		private IBarItem _buttonTakeReportButton;
		private IBarItem _buttonCreateAnalyticReportButton;

		private IBarItem _buttonChangeReadedButton;

		private IBarItem _buttonProperties;
		private IBarItem _buttonHistory;

		//Кнопка "Таблицей"
		private IBarItem _checkTable;
		//Кнопка "Древом"
		private IBarItem _checkTree;
		//Кнопка "Полная редакция"
		private IBarItem _checkFullRedirection;
		//Кнопка "Печати"
		private IBarItem _buttonPrint;
		//Кнопка "Печает ландшафт"
		private IBarItem _buttonPrintLandscape;
		//Кнопка "Печать портрет"
		private IBarItem _buttonPrintPortrait;

		//Предварительный просмотр: Выключен
		private IBarItem _checkPreviewOff;
		//Предварительный просмотр: Справа
		private IBarItem _checkPreviewRight;
		//Предварительный просмотр: Снизу
		private IBarItem _checkPreviewBottom;

		//Кнопка "Развернуть"
		private IBarItem _buttonExpand;
		//Кнопка "Свернуть"
		private IBarItem _buttonCollapse;
		//Кнопка "Развернуть все"
		private IBarItem _buttonExpandAll;
		//Кнопка "Свернуть все"
		private IBarItem _buttonCollapseAll;

		//Кнопка "Вид"
		private IBarItem _viewSubMenu;

		//Меню правым кликом
		private PopupMenu _popupMenuInstruction;
		//Кнопка "Перенести в архив"
		private IBarItem _buttonMoveToArchive;
		//Кнопка "Восстановить из архива"
		private IBarItem _buttonRestoreFromArchive;
		//Кнопка "Отправить сотруднику"
		private IBarItem _buttonSendPerson;
		//Кнопка "Отозвать"
		private IBarItem _buttonRecall;
		//Кнопка "Заменить исполнителя"
		private IBarItem _buttonReplace;
		//Кнопка "Взять на исполнение"
		private IBarItem _buttonTakeForWork;
		//Кнопка "Повторить отправку"
		private IBarItem _buttonRepeatTask;
		//Кнопка "Повторное поручение с цепочкой реализаций"
		private IBarItem _buttonRepeatChain;
		//Меню "Повторить отправку"
		private IBarItem _menuRepeatTask;
		//Кнопка "Повторить отправку"
		private IBarItem _menuButtonRepeatTask;

		//Кнопка "Исходный документ"
		private IBarItem _barButtonInstructionBaseDocument;
		//Кнопка "Исходный документ: Открыть"
		private IBarItem _barButtonInstructionBaseDocumentOpen;
		//Кнопка "Исходный документ: Список файлов"
		private IBarItem _barButtonInstructionBaseDocumentFiles;
		//Кнопка "Исходный документ: Список файлов: Открыть файл"
		private IBarItem _barButtonInstrBaseDocumentFilesList;
		//Кнопка "Исходный документ: Открыть все файлы"
		private IBarItem _barButtonInstrBaseDocumentOpenAllFiles;
		//Кнопка "Исходный документ: Отправить по электронной почте"
		private IBarItem _barButtonInstructionBaseDocumentMail;
		//Кнопка "Исходный документ: Связанные документы"
		private IBarItem _barButtonInstructionBaseDocumentLinkedDocs;
		//Кнопка "Исходный документ: Дела"
		private IBarItem _barButtonInstructionBaseDocumentSheafs;
		//Кнопка "Исходный документ: В списках"
		private IBarItem _barButtonInstructionBaseDocumentLists;
		//Кнопка "Исходный документ: История"
		private IBarItem _barButtonInstructionBaseDocumentHistory;
		//Кнопка "Исходный документ: ЭЦП"
		private IBarItem _barButtonInstructionBaseDocumentEDS;
		//Кнопка "Исходный документ: Доступ"
		private IBarItem _barButtonInstructionBaseDocumentAccess;
		//Кнопка "Исходный документ: Свойства"
		private IBarItem _barButtonInstructionBaseDocumentProperties;
		//Кнопка "Ответный документ"
		private IBarItem _barButtonReportResponseDocument;
		//Кнопка "Ответный документ: Открыть"
		private IBarItem _barButtonReportResponseDocumentOpen;
		//Кнопка "Ответный документ: Список файлов"
		private IBarItem _barButtonReportResponseDocumentFiles;
		//Кнопка "Ответный документ: Список файлов: открыть файл"
		private IBarItem _barButtonReportResponseDocumentFilesList;
		//Кнопка "Ответный документ: Открыть все файлы"
		private IBarItem _barButtonReportResponseDocumentOpenAllFiles;
		//Кнопка "Ответный документ: Отправить по электронной почте"
		private IBarItem _barButtonReportResponseDocumentMail;
		//Кнопка "Ответный документ: Связанные документы"
		private IBarItem _barButtonReportResponseDocumentLinkedDocs;
		//Кнопка "Ответный документ: Дела"
		private IBarItem _barButtonReportResponseDocumentSheafs;
		//Кнопка "Ответный документ: В списках"
		private IBarItem _barButtonReportResponseDocumentLists;
		//Кнопка "Ответный документ: История"
		private IBarItem _barButtonReportResponseDocumentHistory;
		//Кнопка "Ответный документ: ЭЦП"
		private IBarItem _barButtonReportResponseDocumentEDS;
		//Кнопка "Ответный документ: Доступ"
		private IBarItem _barButtonReportResponseDocumentAccess;

		//Реквизиты
		private IBarItem _barButtonReportResponseDocumentProperties;

		//Кнопка создания поручения
		private IBarItem _barButtonInstructionTask;
		//Кнопка создания резолюции
		private IBarItem _barButtonInstructionWork;

		//Кнопка показать все поручения
		private IBarItem _checkAllInstructions;
		//Кнопка показать непрочитанные поручения
		private IBarItem _checkUnreadInstructions;
		//Кнопка показать прочитанные поручения
		private IBarItem _checkReadInstructions;
		//Кнопка показать удаленные поручения
		private IBarItem _checkDeletedInstructions;
		//Кнопка ЭЦП поручения
		private IBarItem _barButtonInstructionEds;

		//Кнопка "Отметить как прочитанное"
		private IBarItem _barButtonMarkReaded;
		//Кнопка "Отметить как не прочитанное"
		private IBarItem _barButtonMarkUnreaded;

		//Кнопка "Исходный документ: Поручение"
		private IBarItem _barButtonInstructionBaseDocumentTask;
		//Кнопка "Ответный документ: Поручение"
		private IBarItem _barButtonReportResponseDocumentTask;

		//Кнопка "Показать"
		private IBarItem _menuShow;

		#endregion Кнопки для управления с контейнера

		/// <summary>
		/// Backing field of PreviewMode; assign through the property so the panel placement is
		/// updated too.
		/// </summary>
		private InstructionListPreviewMode _previewMode;

		/// <summary>
		/// Subscription for tree state changes; dispose it when the tab is disposed so the handler
		/// no longer fires.
		/// </summary>
		private IDisposable _stateChangedForTree;

		#endregion Fields

		#region Component Designer generated code

		/// <summary>
		/// Designer-built layout: the tree list and the grid both fill the upper panel, and the
		/// preview fills the lower one. The lists' event handlers are attached here, so renaming or
		/// removing a handler means editing this method as well.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			pnlBottom = new Panel();
			preview = new InstructionPreview();
			splitterControl = new SplitContainerControl();
			pnlTop = new Panel();
			treeList = new InternalTreeList();
			_instructionTypeToolTipController = new ToolTipController(components);
			grid = new InstructionGrid();
			pnlBottom.SuspendLayout();
			((ISupportInitialize)(splitterControl)).BeginInit();
			splitterControl.SuspendLayout();
			pnlTop.SuspendLayout();
			((ISupportInitialize)(treeList)).BeginInit();
			SuspendLayout();
			// 
			// lblNoElements
			// 
			lblNoElements.Size = new Size(496, 392);
			// 
			// pnlBottom
			// 
			pnlBottom.Controls.Add(preview);
			pnlBottom.Dock = DockStyle.Fill;
			pnlBottom.Location = new Point(0, 0);
			pnlBottom.Name = "pnlBottom";
			pnlBottom.Size = new Size(496, 171);
			pnlBottom.TabIndex = 3;
			// 
			// preview
			// 
			preview.AutoScroll = false;
			preview.AutoScrollMinSize = new Size(564, 426);
			preview.BackColor = SystemColors.Window;
			preview.BlankView = null;
			preview.DisplayedObject = null;
			preview.Dock = DockStyle.Fill;
			preview.HasBlank = false;
			preview.Location = new Point(0, 0);
			preview.Name = "preview";
			preview.ShowAttributes = true;
			preview.ShowBorder = true;
			preview.Size = new Size(496, 171);
			preview.TabIndex = 4;
			// 
			// splitterControl
			// 
			splitterControl.Dock = DockStyle.Fill;
			splitterControl.Horizontal = false;
			splitterControl.Location = new Point(0, 0);
			splitterControl.Name = "splitterControl";
			splitterControl.Panel1.Controls.Add(pnlTop);
			splitterControl.Panel1.Text = "Panel1";
			splitterControl.Panel2.Controls.Add(pnlBottom);
			splitterControl.Panel2.Text = "Panel2";
			splitterControl.Size = new Size(496, 392);
			splitterControl.SplitterPosition = 216;
			splitterControl.TabIndex = 2;
			splitterControl.Text = "splitterControl";
			// 
			// pnlTop
			// 
			pnlTop.Controls.Add(treeList);
			pnlTop.Controls.Add(grid);
			pnlTop.Dock = DockStyle.Fill;
			pnlTop.Location = new Point(0, 0);
			pnlTop.Name = "pnlTop";
			pnlTop.Size = new Size(496, 216);
			pnlTop.TabIndex = 1;
			// 
			// treeList
			// 
			treeList.Dock = DockStyle.Fill;
			treeList.Location = new Point(0, 0);
			treeList.Name = "treeList";
			treeList.OptionsBehavior.Editable = false;
			treeList.OptionsSelection.EnableAppearanceFocusedCell = false;
			treeList.OptionsSelection.MultiSelect = false;
			treeList.OptionsView.AutoWidth = false;
			treeList.OptionsView.ShowFocusedFrame = false;
			treeList.Size = new Size(496, 216);
			treeList.TabIndex = 1;
			treeList.ToolTipController = _instructionTypeToolTipController;
			treeList.GetStateImage += TreeList_GetStateImage;
			treeList.NodeCellStyle += TreeList_NodeCellStyle;
			treeList.CustomDrawNodeCell += TreeList_CustomDrawCell;
			treeList.FocusedNodeChanged += TreeList_FocusedNodeChanged;
			treeList.SelectionChanged += treeList_SelectionChanged;
			treeList.DoubleClick += TreeListOnDoubleClick;
			treeList.AfterExpand += TreeListOnAfterExpand;
			treeList.AfterCollapse += TreeListOnAfterCollapse;
			treeList.NodesReloaded += treeList_NodesReloaded;
			// 
			// _instructionTypeToolTipController
			// 
			_instructionTypeToolTipController.GetActiveObjectInfo += _instructionTypeToolTipController_GetActiveObjectInfo;
			// 
			// grid
			// 
			grid.AllowFiltering = true;
			grid.AllowGrouping = true;
			grid.AllowMultipleSelection = true;
			grid.AllowSorting = true;
			grid.BlankView = null;
			grid.ConfigurationNode = null;
			grid.ConfigurationNodePrefix = null;
			grid.CurrentLoadModeName = "ListItemClient";
			grid.CurrentSchemaName = null;
			grid.DelaySelection = true;
			grid.DisabledGroupBox = false;
			grid.DisplayedObject = null;
			grid.Dock = DockStyle.Fill;
			grid.Editable = false;
			grid.ExtensionColumn = "Extension";
			grid.FileMode = false;
			grid.HasBlank = false;
			grid.Location = new Point(0, 0);
			grid.Name = "grid";
			grid.NameColumn = "Name";
			grid.ObjectType = null;
			grid.Size = new Size(496, 216);
			grid.TabIndex = 0;
			grid.UseFilterParameterPanel = false;
			grid.SelectionChanged += grid_SelectionChanged;
			grid.ValidateBold += Grid_ValidateBold;
			grid.ItemActivate += OnInstructionActivate;
			// 
			// InstructionsTab
			// 
			Controls.Add(splitterControl);
			Name = "InstructionsTab";
			Size = new Size(496, 392);
			DisplayedObjectChanged += InstructionsTab_DisplayedObjectChanged;
			Controls.SetChildIndex(lblNoElements, 0);
			Controls.SetChildIndex(splitterControl, 0);
			pnlBottom.ResumeLayout(false);
			((ISupportInitialize)(splitterControl)).EndInit();
			splitterControl.ResumeLayout(false);
			pnlTop.ResumeLayout(false);
			((ISupportInitialize)(treeList)).EndInit();
			ResumeLayout(false);
		}

		#endregion Component Designer generated code

		#region Properties

		/// <summary>
		/// Текущий режим отображения
		/// </summary>
		private ViewTypes CurrentViewType
		{
			get
			{
				// The controller, not the tab, owns the current mode, so switching between grid
				// and tree must go through it.
				return _controller.CurrentViewType;
			}
		}

		/// <summary>
		/// Идентификатор сфокусированного объекта
		/// </summary>
		public long FocusedId { get; private set; }

		/// <summary>
		/// Marks that the selection is currently being changed by the tab itself and not by the
		/// user; setting it also drives the grid's DelaySelection.
		/// </summary>
		private bool SettingSelection
		{
			get
			{
				return _settingSelection;
			}
			set
			{
				// The grid flag is touched only on a real change of value, so repeated sets with
				// the same value do not toggle it.
				if (_settingSelection != value)
				{
					_settingSelection = value;
					// While the selection is being set from code, the grid's delayed selection is
					// turned off, so the grid applies the new selection at once instead of
					// deferring it; it is turned back on when this flag is cleared.
					grid.DelaySelection = !value;
				}
			}
		}

		/// <summary>
		/// Используется для устранения в таблице автоматической смены выделения текущего узла
		/// </summary>
		private bool SettingExpandState { get; set; }

		/// <summary>
		/// Таблица
		/// </summary>
		protected override Control ListDataControl
		{
			get
			{
				// Only the upper half of the splitter is treated as the list area, so the preview
				// panel below is not part of it.
				return splitterControl.Panel1;
			}
		}

		/// <summary>
		/// Текст, который будет выводиться в лейбле, когда таблица пуста
		/// </summary>
		protected override string NoElementsText
		{
			// Returns a resource key, not display text; the setter still passes values to the
			// base, but the getter ignores them and always returns this key.
			get { return "lblNoDocInstruction"; }
			set { base.NoElementsText = value; }
		}

		/// <summary>
		/// Имя списка
		/// В простых имейлах (без вложений) заголовок писем
		/// </summary>
		protected override string ListName
		{
			// Fixed list name, also used as the subject line of simple emails sent without
			// attachments.
			get { return "INSTRUCTIONS"; }
		}

		/// <summary>
		/// Список идентификаторов для всех выделенных объектов
		/// </summary>
		public long[] FullSelectionIds
		{
			get
			{
				ViewTypes viewType = _controller.CurrentViewType;
				switch (viewType)
				{
					case ViewTypes.Grid:
						// FullSelection can be null in grid mode; an empty array is returned then
						// so callers can enumerate without a null check.
						if (grid.FullSelection != null)
							return grid.FullSelection.Select(x => x.ID).ToArray();
						return new long[0];
					case ViewTypes.TreeList:
						// Unlike the grid branch, group nodes are not filtered out here, so every
						// selected tree node's ID column is converted to long, whatever it holds.
						return treeList.Selection.Cast<TreeListNode>().Select(node => CommonUtils.ConvertTo<long>(node[_treeListViewModel.IdFieldName])).ToArray();
					// Any view type other than grid or tree yields null, not an empty array, so
					// callers must handle both.
					default:
						{
							return null;
						}
				}
			}
		}

		/// <summary>
		/// Множество строк выделенных документов
		/// </summary>
		public List<DataRow> SelectedDataRows
		{
			get
			{
				switch (_controller.CurrentViewType)
				{
					case ViewTypes.Grid:
						return grid.SelectedRows;
					case ViewTypes.TreeList:
						var result = new List<DataRow>();
						// Only rows that are not group nodes are taken, and each is read from the
						// focused node rather than from the selected node itself, so with several
						// selected rows the list repeats the focused row's data once per selected
						// non-group row.
						foreach (var c in
							treeList.Selection.Cast<TreeListNode>().Where(node => !IsGroupNode(node)).
								Select(node => treeList.GetDataRecordByNode(treeList.FocusedNode)))
						{
							// The tree's data record can be either a DataRowView or a bare DataRow
							// depending on its data source, so both shapes are unwrapped; any
							// other record type is silently dropped from the result.
							if (c is DataRowView)
							{
								result.Add(((DataRowView) c).Row);
							}
							else if (c is DataRow)
							{
								result.Add((DataRow) c);
							}
						}
						return result;
					// As with FullSelectionIds, an unknown view type gives null rather than an
					// empty list.
					default:
						{
							return null;
						}
				}
			}
		}

		/// <summary>
		/// Выбранный документ
		/// </summary>
		public override IDocumentViewDocument SelectedObject
		{
			get
			{
				switch (_controller.CurrentViewType)
				{
					case ViewTypes.Grid:
						return grid.SelectedObject;
					case ViewTypes.TreeList:
						// The first selected node that is not a group node decides the result. A
						// null entry in the selection ends the search with null even when later
						// entries are real instructions.
						for (var i = 0; i < treeList.Selection.Count; i++)
						{
							TreeListNode node = treeList.Selection[i];
							if (node == null)
								return null;
							if (!IsGroupNode(node))
							{
								// Tree nodes carry only the identifier in the column named by the
								// view model, so the full instruction is fetched from the
								// controller by that ID instead of being read from the node.
								long instructionId = CommonUtils.ConvertTo<long>(node[_treeListViewModel.IdFieldName]);
								return _controller.GetInstructionByID(instructionId);
							}
						}

						// Reached when nothing is selected or every selected node is a group node,
						// so callers must handle null.
						return null;
					default:
						{
							return null;
						}
				}
			}
		}

		/// <summary>
		/// Размещение панели предварительного просмотра поручения
		/// </summary>
		public InstructionListPreviewMode PreviewMode
		{
			get
			{
				return _previewMode;
			}
			set
			{
				// The placement is refreshed on every assignment, even if the mode has not
				// changed.
				_previewMode = value;
				UpdatePreviewPlacement();
			}
		}
		#endregion Properties

		#region Methods
		/// <summary>
		/// Factory for a tab instance that runs in test mode.
		/// </summary>
		public static InstructionsTab GetTestInstructionTab()
		{
			// Builds the tab through the parameterless constructor and flags it as a test
			// instance, so code that checks this flag can behave differently from a normal card
			// tab.
			var instructionsTab = new InstructionsTab();
			instructionsTab._testMode = true;
			return instructionsTab;	
		}

		#endregion Methods
	}
}
