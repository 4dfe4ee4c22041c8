/*
 * Shows a document's operations protocol, the users taking part in its operations, and drives the
 * toolbar and popup commands that act on it. The grid can show a flat list or a grouped view.
 * InitializeBars looks up every bar item by name and wires its handler, and it must run before any
 * status update, because UpdateBarItemsStatusUnsafe dereferences those fields. DisplayData binds
 * the document's "DOCOPERATIONS" list to the view model and swaps the loading label for the grid.
 * RefreshData reloads the document and redisplays it. Grid focus and selection events, and every
 * refresh, lead to UpdateBarItemsStatusUnsafe, which recomputes enablement and rebuilds the
 * add-operation submenu. Most command handlers call into the view model and then refresh.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using log4net;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.Security.Client;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Вкладка протоколов операций в свойствах документа
    /// </summary>
    public sealed class OperationsListsTab : DocumentView, IExportableListOwner
    {
        #region Member fileds
        /// <summary>
        /// Logger keyed by the declaring type; only LoadMode and DisplayData write Debug traces
        /// through it.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        #endregion Member fileds

        #region Constants

        /// <summary>
        /// Тип добавления участика
        /// </summary>
        public enum AddType
        {
            /// <summary>
            /// В начало списка
            /// </summary>
            Top,
            /// <summary>
            /// В конец списка
            /// </summary>
            Bottom,
            /// <summary>
            /// Перед текущим
            /// </summary>
            BeforeCurrent,
            /// <summary>
            /// После текущего
            /// </summary>
            AfterCurrent,
        }

        #region BarNames

        /// <summary>
        /// Each bar-name constant is passed together with PetitionerID to Manager.GetBarItem in
        /// InitializeBars, so it must stay equal to the name under which the item is registered in
        /// the bar manager.
        /// </summary>
        private const string ChainOperationButton = "barButtonAgreementTabChainOperation";
        private const string SendOperationButton = "barButtonAgreementTabSendOperation";
        private const string SendOperationAllButton = "barButtonAgreementTabSendOperationAll";
        private const string SendSubItem = "barSubItemAgreementTabSend";
        private const string MarkButton = "barButtonAgreementTabMark";
        private const string DefListButton = "barButtonAgreementTabDefList";
        private const string InstrSheafButton = "barButtonAgreementTabInstrSheaf";
        private const string SentInstrButton = "barButtonAgreementsTabSentInstr";
        private const string InstrDirectButton = "barButtonAgreementTabInstrDirect";
        private const string DeleteUserButton = "barButtonAgreementTabDeleteUser";
        
        /// <summary>
        /// Submenu holding the four add-user buttons; in UpdateBarItemsStatusUnsafe its Enabled
        /// value gates the before-current and after-current buttons.
        /// </summary>
        private const string AddUserMenu = "barSubItemAgreementTabAddUser";
        /// <summary>
        /// Pазмещается непосредственно после текущего участика.
        /// </summary>
        private const string AddUserAfterCurrentButton = "barButtonAgreementTabAddUserAfterCurrent";
        /// <summary>
        /// Пазмещается непосредственно перед текущим участником.
        /// </summary>
        private const string AddUserBeforeCurrentButton = "barButtonAgreementTabAddUserBeforeCurrent";
        /// <summary>
        /// Размещается в самом начале списка.
        /// </summary>
        private const string AddUserToTopButton = "barButtonAgreementTabAddUserToTop";
        /// <summary>
        /// Размещается в самом конце списка.
        /// </summary>
        private const string AddUserToBottomButton = "barButtonAgreementTabAddUserToBottom";

        private const string OperationButton = "barButtonAgreementTabOperation";
        private const string SignButton = "barButtonAgreementTabSign";
        private const string DetailsButton = "barButtonAgreementTabDetails";
        private const string EDSButton = "barButtonAgreementTabEDS";
        private const string RefreshButton = "barButtonAgreementTabRefresh";
        /// <summary>
        /// Popup menu attached to the view model through SetBarPopupMenu; PopupMenu_BeforePopup
        /// cancels it when the cursor is not over a row.
        /// </summary>
        private const string AgreementsPopupMenu = "popupMenuAgreements";

        /// <summary>
        /// Move-up and move-down items; besides their clicks, ParentForm_KeyDown triggers them for
        /// Ctrl+Up and Ctrl+Down.
        /// </summary>
        private const string AgreementUpContext = "contextAgreementUp";
        private const string AgreementDownContext = "contextAgreementDown";

        /// <summary>
        /// Check item whose CheckedChanged switches the view model between grouped and list
        /// display.
        /// </summary>
        private const string CheckAgreementGroup = "barCheckAgreementTabGroup";
        /// <summary>
        /// Submenu that FillOperationMenus clears and refills with one button per workflow
        /// operation type on every status update.
        /// </summary>
        private const string AgreementAddOper = "barButtonAgreementTabAddOper";
        #endregion BarNames

        #endregion

        #region Fields
        /// <summary>
        /// Container returned as ListDataControl; it holds the loading label and the view model
        /// stacked in the same fill-docked area, and visibility decides which one shows.
        /// </summary>
        private System.Windows.Forms.Panel pnlHolder;

        /// <summary>
        /// View model that owns the grid, the selection and the protocol editing operations; it
        /// stays hidden until DisplayData first binds data.
        /// </summary>
        private DocOperationViewModel docOperationViewModel;

        /// <summary>
        /// Loading stub shown over the hidden view model until DisplayData has run.
        /// </summary>
        private Label lblLoadText;

        /// <summary>
        /// Toolbar that FireBarNeeded and FireBarNotNeeded show and hide for this tab.
        /// </summary>
        private IBar barAgreement;

        //Кнопки для действий над участниками обработки
        private IBarItem ButtonChainOperation;
        /// <summary>
        /// These bar-item fields stay null until InitializeBars assigns them, so any handler or
        /// status update that reads them needs InitializeBars to have run first.
        /// </summary>
        private IBarItem ButtonSendOperation;
        private IBarItem ButtonSendAllOperation;
        private IBarItem SubItemSend;

        private IBarItem ButtonMark;
        private IBarItem ButtonDefList;
        private IBarItem ButtonInstrSheaf;
        private IBarItem ButtonSentInstr;
        private IBarItem ButtonInstrDirect;
        private IBarItem ButtonDeleteUser;

        //Кнопки для действий над протоколами операций
        private IBarItem MenuAddUser;
        private IBarItem ButtonAddUserAfterCurrent;
        private IBarItem ButtonAddUserBeforeCurrent;
        private IBarItem ButtonAddUserToTop;
        private IBarItem ButtonAddUserToBottom;

        private IBarItem ButtonOperation;
        private IBarItem ButtonSign;
        private IBarItem ButtonDetails;
        private IBarItem ButtonEDS;
        private IBarItem ButtonRefresh;

        private PopupMenu PopupMenuAgreements;
        private IBarItem ContextAgreementUp;
        private IBarItem ContextAgreementDown;

        private IBarItem CheckGroup;

        private IBarItem SubItemAddOper;

        /// <summary>
        /// Created in the constructor and disposed in Dispose; the explicit ExportableListAdapter
        /// property returns the view model's adapter, not this one.
        /// </summary>
        private readonly SmartFormExportListAdapter m_exportableAdapter;
        #endregion Fields

        #region Component Designer generated code
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Managed resources are released only when disposing is true, which covers both the
            // designer container and the export adapter this tab created.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // The adapter is disposed whether or not components is null, because the
                // constructor always creates it.
                m_exportableAdapter.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.lblLoadText = new System.Windows.Forms.Label();
            this.docOperationViewModel = new DocOperationViewModel();
            this.pnlHolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.lblLoadText);
            this.pnlHolder.Controls.Add(this.docOperationViewModel);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(540, 340);
            this.pnlHolder.TabIndex = 0;
            // 
            // lblLoadText
            // 
            this.lblLoadText.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblLoadText.Location = new System.Drawing.Point(0, 0);
            this.lblLoadText.Name = "lblLoadText";
            this.lblLoadText.Size = new System.Drawing.Size(540, 340);
            this.lblLoadText.TabIndex = 1;
            this.lblLoadText.Text = "loadText";
            this.lblLoadText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // docOperationViewModel
            // 
            this.docOperationViewModel.BlankView = null;
            this.docOperationViewModel.DisplayedObject = null;
            this.docOperationViewModel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.docOperationViewModel.HasBlank = false;
            this.docOperationViewModel.Location = new System.Drawing.Point(0, 0);
            this.docOperationViewModel.Name = "docOperationViewModel";
            this.docOperationViewModel.Size = new System.Drawing.Size(540, 340);
            this.docOperationViewModel.TabIndex = 0;
            // 
            // OperationsListsTab
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(540, 340);
            this.Controls.Add(this.pnlHolder);
            this.Name = "OperationsListsTab";
            this.Size = new System.Drawing.Size(540, 340);
            this.Load += new System.EventHandler(this.OperationsListsTab_Load);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            this.pnlHolder.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
        #endregion

        #region Propeties

        /// <summary>
        /// Документ уже типовой или нет
        /// </summary>
        private bool IsDefaultListLoaded
        {
            // True when the document's "DEFVLUSEDS" sublist has at least one element;
            // ButtonDefList_ItemClick reads it so the typical-list usage is recorded only once per
            // document. Returns false when no document is displayed.
            get
            {
                if (DisplayedDocument == null)
                {
                    return false;
                }

                // The indexer reads the sublist as it was last loaded, and
                // RefreshDisplayedDocument loads "DEFVLUSEDS" together with "DOCOPERATIONS".
                var text = ((IObjectListContainer)DisplayedDocument)["DEFVLUSEDS"];

                return text.Count > 0;
            }
        }

        /// <summary>
        ///  Доступности функции Электронных подписей
        /// </summary>
        private bool IsSecurityEnabled => SecurityContext.Current.Enabled;

        /// <summary>
        ///  Вложения документа
        /// </summary>
        private bool HasFiles
        {
            // False for a missing document, a null Files collection or an empty one; together with
            // IsSecurityEnabled it decides whether the Sign button or the Operation button is
            // visible.
            get
            {
                if (DisplayedDocument == null)
                {
                    return false;
                }

                return DisplayedDocument.Files != null && DisplayedDocument.Files.Count > 0;
            }
        }

        /// <summary>
        /// Отображается список или дерево
        /// </summary>
        public bool IsList => docOperationViewModel.DisplayType == DocOperationViewModel.DisplayOperType.List;

        /// <summary>
        /// Показывает, что документ уже удален.
        /// </summary>
        public bool DocumentIsDeleted { get; set; }

        /// <summary>
        ///  Основная контролл ListDataControl
        /// </summary>
        protected override Control ListDataControl => pnlHolder;

        /// <summary>
        /// Свойство LoadMode
        /// </summary>
        protected override string LoadMode
        {
            // Always returns the fixed mode "Operations", and writes a Debug trace on each read.
            get
            {
                log.Debug("Свойство LoadMode, get");

                return "Operations";
            }
        }

        /// <summary>
        /// Признак наличия данных
        /// </summary>
        protected override bool HasData => true;

        #endregion

        #region Constructor
        /// <summary>
        /// Конструктор.
        /// </summary>
        public OperationsListsTab()
        {
            // InitializeComponent must run first, because the lines below use the controls it
            // creates.
            InitializeComponent();
            // The tab starts in its loading state, with the label on top and the grid hidden;
            // DisplayData reverses this once data is bound.
            docOperationViewModel.Visible = false;
            lblLoadText.Visible = true;
            lblLoadText.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblLoadingStub");
            lblLoadText.BringToFront();

            DocumentIsDeleted = false;
            // These three subscriptions send view focus, selection and focused-row changes to
            // UpdateBarItemsStatusUnsafe, so the toolbar follows what is selected in the grid.
            docOperationViewModel.DocOperationController.gcDocOperation.FocusedViewChanged += gcDocOperation_FocusedViewChanged;
            docOperationViewModel.DocOperationController.SelectionChanged += DocOperationController_SelectionChanged;
            docOperationViewModel.DocOperationController.FocusedRowChanged += DocOperationController_FocusedRowChanged;

            // The adapter receives the FindForm() result and this tab as its owner; Dispose
            // releases it.
            m_exportableAdapter = new SmartFormExportListAdapter(FindForm(), this);
        }

        #endregion Constructor
        #region EventsHandlers

        /// <summary>
        /// A focused-row change can change the single selected item, so enablement is recomputed.
        /// </summary>
        private void DocOperationController_FocusedRowChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatusUnsafe();
        }

        /// <summary>
        /// Сменился выбор элемента
        /// Обработка разрешенности кнопок на тулбарах при смене выбора
        /// </summary>
        private void DocOperationController_SelectionChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatusUnsafe();
        }

        /// <summary>
        /// Buf #32426, обработка кнопок для этой формы
        /// </summary>
        private void ParentForm_KeyDown(object sender, KeyEventArgs e)
        {
            // The handler is attached to the parent form, which can host other tabs, so keys are
            // ignored while this tab is hidden.
            if (!Visible)
                return;

            // Insert follows the same rule as the toolbar: it only adds when the after-current
            // button is enabled, and that button is only enabled for a single selected user row in
            // grouped mode.
            if (e.KeyCode == Keys.Insert && ButtonAddUserAfterCurrent.Enabled)
            {
                AddUser(AddType.AfterCurrent);
                return;
            }

            // PerformClick raises the item's ItemClick, so the keyboard path reuses
            // ContextAgreementUp_ItemClick and its deleted-document check.
            if (e.Control && e.KeyCode == Keys.Up && ContextAgreementUp.Enabled)
            {
                ContextAgreementUp.PerformClick();
                return;
            }

            if (e.Control && e.KeyCode == Keys.Down && ContextAgreementDown.Enabled)
            {
                ContextAgreementDown.PerformClick();
            }
        }

        /// <summary>
        /// Переключение контекстных меню при смене системы представления данных.
        /// </summary>
        private void gcDocOperation_FocusedViewChanged(object sender, ViewFocusEventArgs e)
        {
            // In grouped mode, when focus moves from the details view back to a top-level view
            // (ParentView null), detail selections are cleared, so a selection is not left in both
            // levels. The toolbar is then recomputed for the newly focused view.
            if (docOperationViewModel.DocOperationController.gcDocOperation.FocusedView != null)
            {
                if (docOperationViewModel.DocOperationController.DisplayOperTypeView == DocOperationViewModel.DisplayOperType.Grouped && e.PreviousView != null && e.PreviousView.Name == docOperationViewModel.DocOperationController.gvDocOperationDetails.Name && e.View != null && e.View.ParentView == null)
                {
                    docOperationViewModel.DocOperationController.ClearAllDetailSelections();
                }

                UpdateBarItemsStatusUnsafe();
            }
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Отображение данных.
        /// </summary>
        protected override void DisplayData()
        {
            // Binds the "DOCOPERATIONS" sublist, marks that a blank exists and sets the empty-grid
            // text, then runs the base display and refreshes the view model before revealing it.
            // It expects DisplayedDocument to be non-null.
            log.Debug("Метод DisplayData, вход");

            docOperationViewModel.DisplayedObject = ((IObjectListContainer)DisplayedDocument)["DOCOPERATIONS"];
            HasBlank = true;

            // NoElementsText is a resource key within "FormsGroup"; the resolved text appears when
            // the protocol has no rows.
            docOperationViewModel.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
            base.DisplayData();

            // The view model refreshes only after base.DisplayData has run, so it sees the freshly
            // bound list.
            docOperationViewModel.RefreshData();

            docOperationViewModel.Visible = true;
            lblLoadText.Visible = false;
            lblLoadText.SendToBack();

            log.Debug("Метод DisplayData, выход");
        }

        /// <summary>
        /// Загрузка сохраненных настроек
        /// </summary>
        public void LoadDisplaySettings()
        {
            // Restores the saved display layout through the controller.
            docOperationViewModel.DocOperationController.LoadDisplayData();
        }
        #endregion

        #region Обновление данных
        /// <summary>
        /// Перезагрузить и обновить отображаемый документ
        /// </summary>
        private void RefreshDisplayedDocument()
        {
            // Reloads both sublists that this tab reads, the operations protocol and "DEFVLUSEDS",
            // from the first page.
            DisplayedDocument.LoadGeneric(GroupAttributes.FirstPage, "DOCOPERATIONS", "DEFVLUSEDS");
        }

        /// <summary>
        /// Обновление данных вкладки
        /// </summary>
        public void RefreshData()
        {
            // The collapsed-row state is captured before the reload, because DisplayData rebuilds
            // the grid; CollapseRows then reapplies it so the user's collapsed groups survive a
            // refresh.
            var collapsedRow = docOperationViewModel.GetCollapsedRow();
            if (DisplayedDocument == null)
            {
                log.Debug("RefreshData: DisplayedDocument == null, return");

                return;
            }

            // Reload comes before DisplayData, so the grid is rebound to current server data
            // rather than the cached list.
            RefreshDisplayedDocument();

            DisplayData();
            docOperationViewModel.CollapseRows(collapsedRow);

            // Runs last so enablement reflects the rebuilt data source and selection.
            UpdateBarItemsStatusUnsafe();
        }
        #endregion

        #region Загрузка баров
        /// <summary>
        /// Загрузка баров
        /// </summary>
        /// <param name="manager">Менеджер баров</param>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            // Base initialization runs first; the lookups below go through the Manager property
            // and PetitionerID, while SetBarPopupMenu uses the manager parameter.
            base.InitializeBars(manager);

            barAgreement = Manager.GetBar(PetitionerID, "barAgreementsToolbar");

            SubItemSend = Manager.GetBarItem(PetitionerID, SendSubItem);

            SubItemAddOper = Manager.GetBarItem(PetitionerID, AgreementAddOper);

            ButtonChainOperation = Manager.GetBarItem(PetitionerID, ChainOperationButton);
            ButtonSendOperation = Manager.GetBarItem(PetitionerID, SendOperationButton);
            ButtonSendAllOperation = Manager.GetBarItem(PetitionerID, SendOperationAllButton);

            MenuAddUser = Manager.GetBarItem(PetitionerID, AddUserMenu);
            ButtonAddUserAfterCurrent = Manager.GetBarItem(PetitionerID, AddUserAfterCurrentButton);
            ButtonAddUserBeforeCurrent = Manager.GetBarItem(PetitionerID, AddUserBeforeCurrentButton);
            ButtonAddUserToTop = Manager.GetBarItem(PetitionerID, AddUserToTopButton);
            ButtonAddUserToBottom = Manager.GetBarItem(PetitionerID, AddUserToBottomButton);

            ButtonDeleteUser = Manager.GetBarItem(PetitionerID, DeleteUserButton);
            ButtonDefList = Manager.GetBarItem(PetitionerID, DefListButton);
            ButtonDetails = Manager.GetBarItem(PetitionerID, DetailsButton);
            ButtonEDS = Manager.GetBarItem(PetitionerID, EDSButton);
            ButtonRefresh = Manager.GetBarItem(PetitionerID, RefreshButton);
            ButtonInstrDirect = Manager.GetBarItem(PetitionerID, InstrDirectButton);
            ButtonInstrSheaf = Manager.GetBarItem(PetitionerID, InstrSheafButton);
            ButtonMark = Manager.GetBarItem(PetitionerID, MarkButton);
            ButtonOperation = Manager.GetBarItem(PetitionerID, OperationButton);
            ButtonSentInstr = Manager.GetBarItem(PetitionerID, SentInstrButton);
            ButtonSign = Manager.GetBarItem(PetitionerID, SignButton);
            ContextAgreementDown = Manager.GetBarItem(PetitionerID, AgreementDownContext);
            ContextAgreementUp = Manager.GetBarItem(PetitionerID, AgreementUpContext);
            CheckGroup = Manager.GetBarItem(PetitionerID, CheckAgreementGroup);
            // The popup menu is looked up with GetBarPopupMenu, not GetBarItem.
            PopupMenuAgreements = Manager.GetBarPopupMenu(PetitionerID, AgreementsPopupMenu);

            // Attaches the popup to the view model, and the BeforePopup hook limits where it may
            // open.
            manager.SetBarPopupMenu(docOperationViewModel, PopupMenuAgreements);
            PopupMenuAgreements.BeforePopup += PopupMenu_BeforePopup;

            // Handlers are attached here and not in the constructor, because the items only exist
            // once the manager has been given.
            ButtonMark.ItemClick += ButtonMark_ItemClick;
            ButtonSendOperation.ItemClick += ButtonSendOperation_ItemClick;
            ButtonSendAllOperation.ItemClick += ButtonSendAllOperation_ItemClick;
            ButtonInstrSheaf.ItemClick += ButtonInstrSheaf_ItemClick;
            ButtonDefList.ItemClick += ButtonDefList_ItemClick;
            ButtonOperation.ItemClick += ButtonOperation_ItemClick;
            ButtonDeleteUser.ItemClick += ButtonDeleteUser_ItemClick;
            ButtonAddUserAfterCurrent.ItemClick += ButtonAddUserAfterCurrentItemClick;
            ButtonAddUserBeforeCurrent.ItemClick += ButtonAddUserBeforeCurrentItemClick;
            ButtonAddUserToTop.ItemClick += ButtonAddUserToTopItemClick;
            ButtonAddUserToBottom.ItemClick += ButtonAddUserToBottomItemClick;
            ButtonEDS.ItemClick += ButtonEDS_ItemClick;
            ButtonRefresh.ItemClick += ButtonRefresh_ItemClick;
            CheckGroup.CheckedChanged += CheckGroup_CheckedChanged;
            ButtonDetails.ItemClick += ButtonDetails_ItemClick;
            ContextAgreementDown.ItemClick += ContextAgreementDown_ItemClick;
            ContextAgreementUp.ItemClick += ContextAgreementUp_ItemClick;
            ButtonSign.ItemClick += ButtonSign_ItemClick;

            // Добавить в субменюшки необходимые элементы
            FillDynamicMenus();
        }

        /// <summary>
        /// Category name under which this tab's menu items are grouped.
        /// </summary>
        public override string MenuCategoryName => "categoryOperations";

        /// <summary>
        /// Converts the cursor to grid client coordinates and hit-tests the focused view. The menu
        /// is cancelled unless the point is on a row, a row cell or the empty area below the rows.
        /// The cast expects the focused view to be a GridView.
        /// </summary>
        public void PopupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var grid = docOperationViewModel.DocOperationController.gcDocOperation;
            var view = (GridView)grid.FocusedView;
            var point = grid.PointToClient(Cursor.Position);
            var info = view.CalcHitInfo(point);
            if (!info.InRow && !info.InRowCell && info.HitTest != GridHitTest.EmptyRow)
                e.Cancel = true;
        }

        /// <summary>
        /// Builds an instruction for every user in the protocol, whatever is selected.
        /// </summary>
        private void ButtonSendAllOperation_ItemClick(object sender, ItemClickEventArgs e)
        {
            docOperationViewModel.CreateInstruction(DisplayedDocument, docOperationViewModel.AllDocOperUsers);
        }

       
        /// <summary>
        /// Обновление состояния баров
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            // Suspends grid repainting while bar states are recomputed; the matching EndUpdate is
            // the method's last step.
            docOperationViewModel.DocOperationController.gcDocOperation.BeginUpdate();

            var haveUsers = false;
            // The grid's data source type depends on the display mode: a
            // List<DocOperationObjectListItem> in list mode and a DocOperationsObjectListGrouped
            // in grouped mode. A null source leaves haveUsers false.
            if (docOperationViewModel.DocOperationController.gcDocOperation.DataSource != null)
            {
                if (IsList)
                {
                    haveUsers = ((List<DocOperationObjectListItem>)docOperationViewModel.DocOperationController.gcDocOperation.DataSource).Count > 0;
                }
                else
                {
                    haveUsers = ((DocOperationsObjectListGrouped)docOperationViewModel.DocOperationController.gcDocOperation.DataSource).Count > 0;
                }
            }

            // These flags come from the single selected item; each is false when nothing is
            // selected. StateId is compared with 2 and 1 without further mapping.
            var stateNotDone = docOperationViewModel.SelectedObjectData != null && docOperationViewModel.SelectedObjectData.StateId != 2;
            // The current user's ID goes through GuidHelper.GetGuid so that it compares as a Guid
            // with the item's UserId.
            var linkTocurrentUser = docOperationViewModel.SelectedObjectData != null && docOperationViewModel.SelectedObjectData.UserId == GuidHelper.GetGuid(ObjectManager.Instance.CurrentUser.UserID);
            var stateIntoWork = docOperationViewModel.SelectedObjectData != null && docOperationViewModel.SelectedObjectData.StateId == 1;
            var stateWait = docOperationViewModel.SelectedObjectData != null && docOperationViewModel.SelectedObjectData.StateId != 2;
            var haveInstruction = docOperationViewModel.SelectedObjectData != null && docOperationViewModel.SelectedObjectData.InstructionID != Guid.Empty;
            var haveSelection = docOperationViewModel.SelectedCount != 0;
            var oneSelection = docOperationViewModel.SelectedCount == 1;
            var isUserSelected = docOperationViewModel.IsUserSelected;
            // True when exactly one row is selected, that row is not a user row, and at least one
            // user anywhere in the protocol has StateId 1.
            var hasFirstWaitStateUser = oneSelection && isUserSelected == false && docOperationViewModel.AllDocOperUsersData.Any(u => u.StateId == 1);
            var usersCount = docOperationViewModel.AllDocOperUsersData.Count;
            // True when there is no document or its "DocumentType" attribute is null or empty; it
            // blocks loading a typical list.
            var protocolWithoutType = DisplayedDocument == null || string.IsNullOrEmpty(DisplayedDocument.Attributes.GetString("DocumentType"));

            // The two conditions are exact complements, !S || (S && !F) equals !(S && F), so
            // exactly one of Sign and Operation is visible: Sign when security is on and the
            // document has files, Operation otherwise.
            ButtonSign.Visibility = IsSecurityEnabled && HasFiles ? BarItemVisibility.Always : BarItemVisibility.Never;
            ButtonOperation.Visibility = !IsSecurityEnabled || (IsSecurityEnabled && !HasFiles) ?
                BarItemVisibility.Always : BarItemVisibility.Never;

            // Send-all needs more than one user in the whole protocol: with 1 user it is disabled,
            // with 2 it is enabled.
            ButtonSendAllOperation.Enabled = usersCount > 1;
            var selectedUsers = docOperationViewModel.SelectedDocOperUsersData;
            // Starts disabled, which is the result when no user is selected.
            ButtonSendOperation.Enabled = false;
            bool selectedSameType;
            // With several users selected, sending needs them all to share a type; grouped mode
            // also needs the selection to be user rows. Send-all can only keep its enabled state,
            // and only if the types match.
            if (selectedUsers.Count > 1)
            {
                selectedSameType = docOperationViewModel.IsSameDocOpersType(selectedUsers);
                
                if (IsList)
                {
                    ButtonSendOperation.Enabled = DocumentIsDeleted ? false : selectedSameType;
                }
                else
                { 
                    ButtonSendOperation.Enabled = DocumentIsDeleted || !isUserSelected ? false : selectedSameType;
                }

                ButtonSendAllOperation.Enabled = !ButtonSendAllOperation.Enabled ? false : selectedSameType;
            }
            else if (selectedUsers.Count == 1)
            {
                // With one user selected, list mode needs stateWait; grouped mode also needs a
                // user row, and stateWait false or a deleted document disables it.
                if (IsList)
                {
                    ButtonSendOperation.Enabled = DocumentIsDeleted ? false : stateWait;
                }
                else
                {
                    ButtonSendOperation.Enabled = !stateWait || DocumentIsDeleted ? false : isUserSelected;
                }
            }

            // Stays 0 without a selection, which makes both grouped-mode move conditions below
            // false.
            var selectedUserOrderNum = 0;
            if (docOperationViewModel.SelectedObjectData != null)
                selectedUserOrderNum = docOperationViewModel.SelectedObjectData.OrdNum;

            // The group boundaries are used only for the list-mode move rules; grouped mode uses
            // OrdNum instead.
            var firstInGroup = docOperationViewModel.IsFirstInGroup(docOperationViewModel.SelectedObjectData);
            var lastInGroup = docOperationViewModel.IsLastInGroup(docOperationViewModel.SelectedObjectData);
            if (IsList)
            {
                // List mode allows deletion for one selected item with StateId 1, or for any
                // multi-selection, unless the document is deleted.
                ButtonDeleteUser.Enabled = !DocumentIsDeleted && ((oneSelection && stateIntoWork) || docOperationViewModel.SelectedCount > 1);
                ButtonInstrSheaf.Enabled = oneSelection && haveInstruction && !DocumentIsDeleted;
                ButtonSign.Enabled = linkTocurrentUser && oneSelection && !DocumentIsDeleted;
                ButtonOperation.Enabled = linkTocurrentUser && oneSelection && !DocumentIsDeleted;
                ButtonMark.Enabled = stateWait && oneSelection && !DocumentIsDeleted;
                ButtonDetails.Enabled = oneSelection && !DocumentIsDeleted;
                ContextAgreementUp.Enabled = !firstInGroup && oneSelection && !DocumentIsDeleted;
                ContextAgreementDown.Enabled = !lastInGroup && oneSelection && !DocumentIsDeleted;
            }
            else
            {
                // Grouped mode allows deletion for a user-row selection (a single item with
                // StateId 1, or several rows), or for the hasFirstWaitStateUser case, always with
                // at least one row selected.
                ButtonDeleteUser.Enabled = !DocumentIsDeleted && docOperationViewModel.SelectedCount >= 1 && ((isUserSelected && ((oneSelection && stateIntoWork) || !oneSelection)) || hasFirstWaitStateUser);
                // In grouped mode each single-item action is the list-mode rule ANDed with
                // isUserSelected, written as a ternary that yields false otherwise.
                ButtonInstrSheaf.Enabled = oneSelection && haveInstruction && !DocumentIsDeleted ? isUserSelected : false;
                ButtonSign.Enabled = linkTocurrentUser && oneSelection && !DocumentIsDeleted ? isUserSelected : false;
                ButtonOperation.Enabled = linkTocurrentUser && oneSelection && !DocumentIsDeleted ? isUserSelected : false;
                ButtonMark.Enabled = stateWait && oneSelection && !DocumentIsDeleted ? isUserSelected : false;
                ButtonDetails.Enabled = oneSelection && !DocumentIsDeleted ? isUserSelected : false;
                // Moves follow OrdNum against usersCount. With 3 users, OrdNum 1 enables only
                // down, OrdNum 3 enables only up, and OrdNum 2 enables both.
                ContextAgreementUp.Enabled = selectedUserOrderNum > 1 && oneSelection && !DocumentIsDeleted ? isUserSelected : false;
                ContextAgreementDown.Enabled = selectedUserOrderNum > 0 && selectedUserOrderNum < usersCount && oneSelection && !DocumentIsDeleted ? isUserSelected : false;
            }

            // Adding relative to the current row exists only in grouped mode with one selection;
            // before-current also needs a user row, and after-current copies it. The top and
            // bottom buttons are not recomputed here.
            MenuAddUser.Enabled = !IsList && oneSelection && !DocumentIsDeleted;
            ButtonAddUserBeforeCurrent.Enabled = !MenuAddUser.Enabled ? false : isUserSelected;
            ButtonAddUserAfterCurrent.Enabled = ButtonAddUserBeforeCurrent.Enabled;
            SubItemAddOper.Enabled = !DocumentIsDeleted;
            // The "DOCOPERATIONVOCS" vocabulary is filtered by the document's DocumTypeID; any
            // match means a typical list exists for this document type.
            var list = VocabulariesLists.Instance["DOCOPERATIONVOCS"];
            var listHasProtocol = false;
            if (DisplayedDocument != null)
            {
                var selected = list.Where(new AttributeConstraint(ConstraintOperations.Equal, DisplayedDocument.Entity.GetAttribute("DocumTypeID"), DisplayedDocument.Attributes.GetGuid("DocumTypeID"))).Select();
                listHasProtocol = selected.Count > 0;
            }

            // Loading a typical list needs an empty grid, a typical list for the type, a live
            // document and a set document type.
            ButtonDefList.Enabled = !haveUsers && listHasProtocol && !DocumentIsDeleted && !protocolWithoutType;

            // Enabled is still computed for these three items, but Visibility is set to Never on
            // every pass, so they stay hidden whatever Enabled becomes.
            ButtonChainOperation.Enabled = haveSelection && stateNotDone && IsList && !DocumentIsDeleted;
            // Пока убрали кнопку "Запуск цепочки поручений"
            ButtonChainOperation.Visibility = BarItemVisibility.Never;
            SubItemSend.Enabled = haveSelection && IsList && !DocumentIsDeleted;
            // Пока убрали кнопку "Запуск совещания"
            SubItemSend.Visibility = BarItemVisibility.Never;
            ButtonSentInstr.Enabled = oneSelection && stateNotDone && IsList && !DocumentIsDeleted;
            // Пока убрали кнопку "Создать поручение" пользователя
            ButtonSentInstr.Visibility = BarItemVisibility.Never;
            // The EDS item needs exactly one selected row and a live document.
            ButtonEDS.Enabled = !DocumentIsDeleted ? oneSelection : false;
            // The grouping toggle is always available.
            CheckGroup.Enabled = true;

            // The add-operation submenu is rebuilt on each status pass, inside the BeginUpdate and
            // EndUpdate bracket.
            FillOperationMenus();

            docOperationViewModel.DocOperationController.gcDocOperation.EndUpdate();
        }

        /// <summary>
        /// Shows this tab's toolbar through the base helper.
        /// </summary>
        public override void FireBarNeeded()
        {
            FireBarNeeded(barAgreement);
        }

        /// <summary>
        /// Hides this tab's toolbar through the base helper.
        /// </summary>
        public override void FireBarNotNeeded()
        {
            FireBarNotNeeded(barAgreement);
        }
        #endregion

        #region Методы-обработчики команд на панели инструментов
        /// <summary>
        /// The four add-user buttons differ only in the AddType they pass to AddUser.
        /// </summary>
        private void ButtonAddUserAfterCurrentItemClick(object sender, ItemClickEventArgs e)
        {
            AddUser(AddType.AfterCurrent);
        }

        private void ButtonAddUserBeforeCurrentItemClick(object sender, ItemClickEventArgs e)
        {
            AddUser(AddType.BeforeCurrent);
        }

        private void ButtonAddUserToTopItemClick(object sender, ItemClickEventArgs e)
        {
            AddUser(AddType.Top);
        }

        private void ButtonAddUserToBottomItemClick(object sender, ItemClickEventArgs e)
        {
            AddUser(AddType.Bottom);
        }

        /// <summary>
        /// Добавление пользователя.
        /// </summary>
        private void AddUser(AddType addType)
        {
            // Opens a chooser for "USER" objects with no preselection; the result maps chosen rows
            // to strings and is used only when the dialog returns OK.
            Dictionary<DataRow, string> selectedUser = BaseView.WindowManager.OpenDialogChoiceObjects(this,
            new[] { "USER" },
            TalbeViaResourceManager.Instance.GetString("FormsGroup", "selectExecutor"),
            string.Empty,
            TalbeViaResourceManager.Instance.GetString("FormsGroup", "executor"),
            new Dictionary<DataRow, string>(),
                out DialogResult dialogResult);

            // A cancelled dialog leaves the protocol untouched and skips the refresh.
            if (dialogResult != DialogResult.OK)
            {
                return;
            }

            // OK with nothing chosen skips the add but still reaches RefreshData.
            if (selectedUser.Count > 0)
            {
                try
                {
                    // Параметр OrdNum определяет место добавления.
                    // -1 означает конец списка, 1 - начало.
                    int ordNum = 0;

                    // Maps the insert position to an OrdNum. With the selected user at OrdNum 3,
                    // AfterCurrent passes 4 and BeforeCurrent passes 3. Both relative cases read
                    // SelectedObject, which the enablement rules only allow for one selected user
                    // row.
                    switch (addType)
                    {
                        case AddType.Top:
                            ordNum = 1;
                            break;
                        case AddType.Bottom:
                            ordNum = -1;
                            break;
                        case AddType.AfterCurrent:
                            ordNum = docOperationViewModel.SelectedObject.OrdNum + 1;
                            break;
                        case AddType.BeforeCurrent:
                            ordNum = docOperationViewModel.SelectedObject.OrdNum;
                            break;    
                    }

                    // A false result from AddUsers shows a warning naming the selected operation
                    // and returns without refreshing.
                    if (!docOperationViewModel.AddUsers(selectedUser, DisplayedDocument.ID, null, ordNum))
                    {
                        ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "wrnNotHaveUsersToAdd", docOperationViewModel.SelectedOperationName);
                        return;
                    }
                }
                catch (Exception)
                {
                    // Any exception from the position lookup or AddUsers is shown as a warning,
                    // and the method returns without refreshing.
                    ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "wrnDocOperationAdd", docOperationViewModel.SelectedOperationName);
                    return;
                }
            }

            // Reached after a successful add or an empty OK selection.
            RefreshData();
        }

        /// <summary>
        /// Handles a button built by FillOperationMenus; its Tag holds the operation type ID and
        /// display name. The chooser is reopened, with a warning each time, as long as the user
        /// confirms with nothing selected; Cancel or any failure returns without refreshing.
        /// </summary>
        private void AddOperation_ClickHandler(object sender, ItemClickEventArgs e)
        {
            var operation = CommonUtils.Cast<Tuple<Guid, string>>(e.Item.Tag);

            var usersCount = 0;
            do
            {
                var selectedUser = BaseView.WindowManager.OpenDialogChoiceObjects(this,
                    new[] { "USER" },
                    TalbeViaResourceManager.Instance.GetString("FormsGroup", "selectExecutor"),
                    string.Empty,
                    TalbeViaResourceManager.Instance.GetString("FormsGroup", "executor"),
                    new Dictionary<DataRow, string>(),
                        out DialogResult dialogResult);

                if (dialogResult != DialogResult.OK)
                {
                    return;
                }

                usersCount = selectedUser.Count;

                if (usersCount > 0)
                {
                    // The deleted check runs only once users have been chosen, just before they
                    // are written.
                    if (DisplayedDocument.IsDeleted())
                    {
                        ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");

                        return;
                    }

                    try
                    {
                        // The operation type name is looked up after passing the Guid through
                        // GuidHelper.ConvertToInt, and is given to AddUsers in place of the
                        // position argument used by AddUser.
                        if (!docOperationViewModel.AddUsers(selectedUser, DisplayedDocument.ID, VocabulariesLists.Instance.GetOperTypeNameByID(GuidHelper.ConvertToInt(operation.Item1))))
                        {
                            ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "wrnNotHaveUsersToAdd", operation.Item2);
                            return;
                        }
                    }
                    catch (Exception)
                    {
                        ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "wrnDocOperationAdd", docOperationViewModel.SelectedOperationName);
                        return;
                    }
                }
                else
                {
                    // An empty OK selection warns using the clicked item's caption, and the loop
                    // reopens the chooser.
                    ResourceMessageBox.ShowWarningFormat(this, MessageBoxButtons.OK, "wrnNotHaveUserToAddDocOperation", e.Item.Caption);
                }
            } while (usersCount == 0);

            // Reached only after users were added, because every other path returns.
            RefreshData();
        }

        private void ButtonDeleteUser_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Reloads both sublists from the current page before deleting, so DeleteUser works on
            // up-to-date data.
            DisplayedDocument.LoadGeneric(GroupAttributes.CurrentPage, "DOCOPERATIONS", "DEFVLUSEDS");
            try
            {
                docOperationViewModel.DeleteUser();
            }
            catch (Exception)
            {
                // A failed delete shows an error, and the grid is still refreshed afterwards.
                ResourceMessageBox.ShowError(this, "errDeleteDocOperation");
            }

            RefreshData();
        }

        /// <summary>
        /// Loads the typical user list for the document's type into an empty protocol while holding
        /// the document lock.
        /// </summary>
        private void ButtonDefList_ItemClick(object sender, ItemClickEventArgs e)
        {
            DisplayedDocument.LockObject();
            // When another user holds the lock, the warning names the document and the current
            // editor, found in "USERS" by CurEditorID, with a fallback text. It returns before the
            // try, so UnlockObject only runs when this tab holds the lock.
            if (!DisplayedDocument.IsMyLock)
            {
                var userName = VocabulariesLists.Instance["USERS"][
                                   DisplayedDocument.Attributes.GetDecimal("CurEditorID")];
                var userMessage = userName != null ? userName.Attributes.GetString("Name") : "<Пользователь не найден>";
                var okButton =
                    MessageBoxButtons.OK;
                ResourceMessageBox.ShowWarningFormat(this, okButton, "wrnTypicalListDocumentIsBlocked"
                    , DisplayedDocument.Attributes.GetString("Name"), userMessage);
                return;
            }

            try
            {
                // Reloading before the emptiness check catches rows added elsewhere since the grid
                // was last filled.
                RefreshDisplayedDocument();
                var operationsList = ((IObjectListContainer)DisplayedDocument)["DOCOPERATIONS"];
                // A protocol that already has rows is never replaced; the error is followed by a
                // refresh so the grid shows those rows.
                if (operationsList._GetContent().Rows.Count > 0)
                {
                    // Если у документа есть протокол операций, то выдается сообщение
                    ResourceMessageBox.ShowError(this, "errOperationsListNotEmpty");
                    RefreshData();
                    return;
                }

                if (string.IsNullOrEmpty(DisplayedDocument.Attributes.GetString("DocumentType")))
                {
                    var okButton =
                        MessageBoxButtons.OK;
                    ResourceMessageBox.ShowWarning(this, okButton, "wrnTypicalListDocTypeNotDef");
                    return;
                }

                // Reloads the vocabulary so the search below runs on current entries.
                VocabulariesLists.Instance.LoadList("DOCOPERATIONVOCS",
                    GroupAttributes.CurrentPage);

                // Загружаем все типы операций
                var operationVocs = VocabulariesLists.Instance["DOCOPERATIONVOCS"];

                // Ищем у которых тип документа совпадает типом документов
                DocOperationVoc selectedOperVoc = null;
                // The first vocabulary entry whose DocumTypeID equals the document's is used, and
                // later matches are ignored.
                foreach (DocOperationVoc operVoc in operationVocs)
                {
                    if (operVoc.Attributes.GetGuid("DocumTypeID") ==
                        DisplayedDocument.Attributes.GetGuid("DocumTypeID"))
                    {
                        selectedOperVoc = operVoc;
                        break;
                    }
                }

                // Если не нашли ни одного типа операций для данного документа, то выдаем сообщение
                if (selectedOperVoc == null)
                {
                    ResourceMessageBox.ShowWarningFormat(this,
                        MessageBoxButtons.OK, "wrnTypicalListNotDef",
                        DisplayedDocument.Attributes.GetString("DocumentType"));
                    return;
                }

                // Если нашли, то загружаем его типовой список пользователей
                var defListVocData = new DocOperationVoc(selectedOperVoc.Attributes.GetLong("ID"));
                try
                {
                    defListVocData.LoadListGeneric("DOCOPERATIONUSERS");
                    var operationUsers = defListVocData["DOCOPERATIONUSERS"];
                    docOperationViewModel.AddDocOperationUsers(operationUsers, DisplayedDocument.ID);

                    // Usage is recorded only when "DEFVLUSEDS", as loaded at the start of the try,
                    // is still empty, so it is not recorded twice.
                    if (!IsDefaultListLoaded)
                    {
                        DocOperationVoc.AddUsedDocOperationVoc(DisplayedDocument.ID);
                    }
                }
                catch (Exception)
                {
                    // A failure while loading or adding the typical users is shown as an error;
                    // the finally block still unlocks.
                    ResourceMessageBox.ShowError(this, "errLoadTypicalList");
                }
            }
            finally
            {
                // Runs on every exit after the lock check, including the early returns inside the
                // try.
                DisplayedDocument.UnlockObject();
            }
        }

        /// <summary>
        /// Moves the selected user up one place, which is offset -1. RefreshData runs only on
        /// failure, to bring the grid back in line with stored data.
        /// </summary>
        private void ContextAgreementUp_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (DisplayedDocument.IsDeleted())
            {
                ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");

                return;
            }

            try
            {
                docOperationViewModel.MoveUser(-1);
            }
            catch
            {
                ResourceMessageBox.ShowError(this, "errAgreementMoveUp");
                RefreshData();
            }
        }

        /// <summary>
        /// Mirror of the move-up handler with offset +1 and its own error resource.
        /// </summary>
        private void ContextAgreementDown_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (DisplayedDocument.IsDeleted())
            {
                ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");
                return;
            }

            try
            {
                docOperationViewModel.MoveUser(+1);
            }
            catch
            {
                ResourceMessageBox.ShowError(this, "errAgreementMoveDown");
                RefreshData();
            }
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку "Отметить выполненным"
        /// </summary>
        private void ButtonMark_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Confirmation comes before the deleted check, so a No leaves everything untouched,
            // including the grid.
            if (ResourceMessageBox.ShowQuestion(this, "qstMarkDocOper",
                    MessageBoxButtons.YesNo) != DialogResult.Yes)
            {
                return;
            }

            if (DisplayedDocument.IsDeleted())
            {
                ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");

                return;
            }

            try
            {
                // Failures are sorted by type: security errors go through SecurityHelper, a
                // document-server file error names the file from ex.Data["FileName"], and anything
                // else gets the generic message.
                docOperationViewModel.MarkOperation();
            }
            catch (SecurityClientException ex)
            {
                SecurityHelper.ShowError(ex, this, "errMarkOperation");
            }
            catch (DocumentFileException ex)
            {
                if (ex.ReasonCode == DocumentFileException.ErrorReason.DocServer)
                {
                    ResourceMessageBox.ShowErrorFormat(this, "errDocServerFileNotFound", ex.Data["FileName"]);
                }
                else
                {
                    ResourceMessageBox.ShowError(this, "errMarkOperation");
                }
            }
            catch
            {
                ResourceMessageBox.ShowError(this, "errMarkOperation");
            }

            // After the confirmation, the grid is refreshed whether marking succeeded or failed.
            RefreshData();
        }

        /// <summary>
        /// Обработчик кнопки "Отображать сгруппированные операции"
        /// </summary>
        private void CheckGroup_CheckedChanged(object sender, ItemClickEventArgs e)
        {
            // The display type changes the grid's data source type and the enablement rules, so a
            // recompute follows.
            if (CheckGroup.Checked)
            {
                docOperationViewModel.SetDisplayType(DocOperationViewModel.DisplayOperType.Grouped);
            }
            else
            {
                docOperationViewModel.SetDisplayType(DocOperationViewModel.DisplayOperType.List);
            }

            UpdateBarItemsStatusUnsafe();
        }

        /// <summary>
        /// Обработчик кнопки "Обновить"
        /// </summary>
        private void ButtonRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Manual reload that keeps collapsed rows.
            RefreshData();
        }

        /// <summary>
        /// Обработчик кнопки "Карточка пользователя"
        /// </summary>
        private void ButtonDetails_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens properties for the current selection through the view model.
            docOperationViewModel.OpenProperties();
        }

        /// <summary>
        /// Открывает свойства поручения, вызванного по операции
        /// </summary>
        private void ButtonInstrSheaf_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens the instruction linked to the selected operation row; the button is enabled
            // only when that row has a non-empty InstructionID.
            docOperationViewModel.OpenInstruction(DisplayedDocument);
        }

        /// <summary>
        /// Обработчик кнопки "Создать задание ..."
        /// </summary>
        private void ButtonSendOperation_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Builds an instruction only for the selected users, unlike the send-all handler.
            docOperationViewModel.CreateInstruction(DisplayedDocument, docOperationViewModel.SelectedDocOperUsers);
        }

        /// <summary>
        /// Обработчик кнопки "Выполнить операцию <имя_операции>"
        /// </summary>
        private void ButtonOperation_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Same error sorting as marking, plus DocumentNotFounException, which shows its
            // message and closes the hosting form when there is one; RefreshData runs after every
            // outcome.
            if (DisplayedDocument.IsDeleted())
            {
                ResourceMessageBox.ShowError(this, "errDocumentWasDeleted");

                return;
            }

            try
            {
                docOperationViewModel.OperationExecute();
            }
            catch (SecurityClientException ex)
            {
                SecurityHelper.ShowError(ex, this, "errExecuteOperation");
            }
            catch (DocumentFileException ex)
            {
                if (ex.ReasonCode == DocumentFileException.ErrorReason.DocServer)
                {
                    ResourceMessageBox.ShowErrorFormat(this, "errDocServerFileNotFound", ex.Data["FileName"]);
                }
                else
                {
                    ResourceMessageBox.ShowError(this, "errExecuteOperation");
                }
            }
            catch (DocumentNotFounException exDoc)
            {
                ResourceMessageBox.ShowError(this, exDoc.Message);
                if (ParentForm != null)
                {
                    ParentForm.Close();
                }
            }
            catch
            {
                ResourceMessageBox.ShowError(this, "errExecuteOperation");
            }

            RefreshData();
        }

        /// <summary>
        /// Обработчик кнопки "Поставить подписать документов текущего пользователя"
        /// </summary>
        private void ButtonSign_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Signs and refreshes; exceptions from SignDocument are not caught here.
            docOperationViewModel.SignDocument(DisplayedDocument);
            RefreshData();
        }

        /// <summary>
        /// Обработчик кнопки "Электронные подписи документа"
        /// </summary>
        private void ButtonEDS_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Opens the document's properties on the "tabPageEDS" page.
            BaseView.WindowManager.OpenPropertiesOnTab(DisplayedDocument, "tabPageEDS");
        }
        #endregion

        #region Dynamic menus

        /// <summary>
        /// Before clearing the links, every button this method created, recognised by its
        /// Tuple&lt;Guid, String&gt; tag, is unsubscribed and disposed, so repeated rebuilds do not
        /// pile up handlers or items. ToList takes a snapshot of the links first.
        /// </summary>
        private void FillOperationMenus()
        {
            foreach (var link in SubItemAddOper.ItemLinks.Cast<BarItemLink>().ToList())
            {
                if (link.Item != null && link.Item.Tag is Tuple<Guid, String>)
                {
                    link.Item.ItemClick -= AddOperation_ClickHandler;
                    link.Item.Dispose();
                }
            }
            SubItemAddOper.ItemLinks.Clear();
            // One button is made for each "OPERTYPES" entry whose IsWorkflow is "+", named with
            // the submenu name plus the ID and tagged with the ID and name tuple that
            // AddOperation_ClickHandler casts back.
            var list = VocabulariesLists.Instance["OPERTYPES"];
            var items = list.Where("IsWorkflow", "+")
                .SelectMembers(new[] { "ID", "DisplayName" });
            foreach (var item in items)
            {
                var id = item.GetGuid("ID");
                var name = item.GetString("DisplayName");
                var buttonWithName = new BarButtonItem(Manager as BarManager, name)
                {
                    Name = SubItemAddOper.Name + id,
                    Tag = new Tuple<Guid, String>(id, name)
                };
                buttonWithName.ItemClick += AddOperation_ClickHandler;
                SubItemAddOper.ItemLinks.Add(buttonWithName);
            }
        }

        /// <summary>
        /// Fills the send submenu once from "INSTRUCTIONTYPES", after clearing it; each button
        /// calls itemCreateTaskClick.
        /// </summary>
        private void FillDynamicMenus()
        {
            SubItemSend.ItemLinks.Clear();
            AddButtons(VocabulariesLists.Instance["INSTRUCTIONTYPES"], SubItemSend,
                itemCreateTaskClick, "'+' = UseControl");
        }

        /// <summary>
        /// Retitles the chain-operation and send-operation buttons for the currently selected
        /// operation.
        /// </summary>
        private void RenameActionButtons()
        {
            RenameButton(ButtonChainOperation);
            RenameButton(ButtonSendOperation);
        }

        /// <summary>
        /// Caption and hint are both the "ToolbarGroup" resource for the button's name with the
        /// selected operation name appended.
        /// </summary>
        private void RenameButton(IBarItem button)
        {
            button.Caption = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", button.Name)
                                + docOperationViewModel.SelectedOperationName;
            button.Hint = TalbeViaResourceManager.Instance.GetString("ToolbarGroup", button.Name)
                             + docOperationViewModel.SelectedOperationName;
        }

        /// <summary>
        /// Adds one button for each list entry whose "ReportFlag" is not "+". The name is kind plus
        /// the submenu name plus the entry ID, and the Tag holds that ID.
        /// </summary>
        private void AddButtons(IObjectList list, IBarItem subItem, ItemClickEventHandler itemClickHandler,
            string kind)
        {

            // Each element is cast to RepositoryWrapper, so the list must contain only such
            // objects.
            foreach (RepositoryWrapper wrapper in list)
            {
                if (wrapper.Attributes.GetString("ReportFlag") != "+")
                {
                    var wrapperID = wrapper.Attributes.GetGuid("ID");
                    var wrapperName = wrapper.Attributes.GetString("Name");
                    var buttonWithName = new BarButtonItem(Manager as BarManager, wrapperName)
                    {
                        Name = kind + subItem.Name + wrapperID,
                        Tag = wrapperID
                    };
                    buttonWithName.ItemClick += itemClickHandler;
                    subItem.ItemLinks.Add(buttonWithName);
                }
            }
        }

        /// <summary>
        /// Forwards to itemCreateIntrsuctionClick with the same arguments.
        /// </summary>
        private void itemCreateTaskClick(object sender, ItemClickEventArgs e)
        {
            itemCreateIntrsuctionClick(sender, e);
        }

        private void itemCreateIntrsuctionClick(object sender, ItemClickEventArgs e)
        {
            // Creates a new instruction for the clicked item linked to the displayed document.
            BaseView.WindowManager.CreateNewInstruction(e.Item, false, DisplayedDocument, true);
        }
        #endregion Dynamic menus

        #region Close Related Events
        /// <summary>
        /// Keyboard shortcuts exist only when a parent form is present at load. The form raises
        /// KeyDown for keys typed in its child controls only when its KeyPreview is true.
        /// </summary>
        private void OperationsListsTab_Load(object sender, EventArgs e)
        {
            if (ParentForm != null)
            {
                ParentForm.KeyDown += ParentForm_KeyDown;
            }
        }
        #endregion

        /// <summary>
        /// The controller's configuration key is the parent object type, an underscore and
        /// ListName, for example "DOC" and "Ops" give "DOC_Ops".
        /// </summary>
        public override void MakeConfigNode(string parentObjectType, string parentID)
        {
            docOperationViewModel.DocOperationController.ConfigurationNode = parentObjectType + '_' + ListName;
        }

        /// <summary>
        /// Export goes through the view model's adapter, not the m_exportableAdapter field created
        /// in the constructor.
        /// </summary>
        IExportableListAdapter IExportableListOwner.ExportableListAdapter => docOperationViewModel.ExportListsAdapter;
    }
}
