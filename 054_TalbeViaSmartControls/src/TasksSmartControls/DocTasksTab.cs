/*
 * Shows the tasks of the displayed document in a grid and drives the task toolbar and popup menu
 * for it. The constructor puts a loading label over the grid and routes the grid's selection,
 * focus and change events to FireSelectedObjectChanged. InitializeBars looks up the toolbar,
 * buttons and popup menu by string id and attaches the click handlers, so it must run before
 * UpdateBarItemsStatusUnsafe, which reads those buttons. DisplayData binds DisplayedList to the
 * grid and hides the loading label once the base reports the data as displayed. The button
 * handlers call BaseView.WindowManager to create, open or remove tasks, then rebind the grid by
 * setting DisplayedObject to null and back to DisplayedList.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;

namespace TalbeVia.SmartControls.TasksSmartControls
{
    /// <summary>
    /// Вкладка задач.
    /// </summary>
    public sealed class DocTasksTab : DocumentView, IExportableListOwner
    {
        private static readonly log4net.ILog Log = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Ids кнопок тулбара.

        /// <summary>
        /// The two TaskCard names are tab names passed to OpenCardOnTab by OpenTask; the other ids
        /// are looked up through the bar manager with PetitionerID in InitializeBars.
        /// </summary>
        private const string TaskCardDocumentsTab = "tabPageTaskDocuments";
        private const string TaskCardInstructionsTab = "tabPageTaskInstructions";
        private const string TasksPopupMenu = "popupMenuTasks";
        private const string CreateTaskButton = "barButtonTaskTabCreateTask";
        private const string OpenTaskButton = "barButtonTaskTabOpen";
        private const string RefreshTaskButton = "barButtonTaskTabRefresh";
        private const string DeleteTaskButton = "barButtonTaskTabDelete";
        private const string OpenTaskDocumentsButton = "barButtonTaskTabOpenDocuments";
        private const string OpenTaskInstructionsButton = "barButtonTaskTabOpenInstructions";

        #endregion Ids кнопок тулбара.
        /// <summary>
        /// Имя схемы списка.
        /// </summary>
        protected override string ListName
        {
            // RefreshData passes this name to LoadGeneric, and MakeConfigNode uses it as the
            // suffix of the grid configuration node; the constructor writes the same literal into
            // grid.CurrentSchemaName separately.
            get { return "DOCTASKS"; }
        }

        /// <summary>
        /// Имя категории меню.
        /// </summary>
        public override string MenuCategoryName
        {
            get { return "categoryTasks"; }
        }

        /// <summary>
        /// These stay null until InitializeBars assigns them, so UpdateBarItemsStatusUnsafe and the
        /// click wiring depend on InitializeBars having run first.
        /// </summary>
        private IBarItem _buttonTaskCreate;
        private IBarItem _buttonTaskOpen;
        private IBarItem _buttonTaskRefresh;
        private IBarItem _buttonTaskDelete;
        
        private IBarItem _buttonTaskOpenDocuments;
        private IBarItem _buttonTaskOpenInstructions;

        /// <summary>
        /// Created in the constructor and disposed in Dispose; the export interface below returns
        /// the grid's own adapter, not this one.
        /// </summary>
        private readonly SmartFormExportListAdapter _smartFormExportListAdapter;
        private IBar _barTasksBar;
        private PopupMenu _popupMenuTasks;

        private System.ComponentModel.Container components;
        private Panel pnlHolder;
        private ObjectListGridView grid;
        private Label lblLoadText;

        /// <summary>
        /// Выбранная задача. "NULL", если грид скрыт или задача не выбрана.
        /// </summary>
        public TaskInfo SelectedDocTask
        {
            get
            {
                // A hidden grid yields null even if it still holds a selection. The cast expects
                // the grid to list TaskInfo objects; any other type would throw
                // InvalidCastException.
                if (grid.Visible && grid.SelectedObject != null)
                    return (TaskInfo) grid.SelectedObject;
                return null;
            }
        }

        #region DocumentView implementation

        /// <summary>Режим загрузки.
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                Log.Debug("Свойство LoadMode, get");
                return "List";
            }
        }

        /// <summary>True, если получен список задач.
        /// </summary>
        protected override bool HasData
        {
            // Always true, whether or not the task list has loaded yet.
            get { return true; }
        }

        /// <summary>Строчка, выводимая при пустом списке.
        /// </summary>
        protected override string NoElementsText
        {
            // This is a resource key, not display text; DisplayData resolves it in the
            // "FormsGroup" resources. The getter returns this key whatever the setter stores in
            // the base.
            get { return "lblNoDocTasks"; }
            set { base.NoElementsText = value; }
        }

        #endregion DocumentView implementation

        /// <summary>
        /// Конструктор.
        /// </summary>
        public DocTasksTab()
        {
            Log.Debug("Конструктор DocTasksTab");
            InitializeComponent();

            // The loading stub covers the grid until DisplayData sees DataDisplayed and sends the
            // label back.
            lblLoadText.Visible = true;
            lblLoadText.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblLoadingStub");
            lblLoadText.BringToFront();

            // The tab uses the grid itself as its blank view, and both are marked as having a
            // blank.
            grid.HasBlank = true;
            grid.CurrentSchemaName = "DOCTASKS";

            HasBlank = true;
            BlankView = grid;

            // Selection, focus and grid changes all lead to the same FireSelectedObjectChanged
            // call.
            grid.SelectionChanged += grid_SelectionChanged;
            grid.FocusRowChanged += grid_FocusChanged;
            grid.GridChanged += grid_GridChanged;
            grid.DisplayedListContainerChanged += grid_DisplayedListContainerChanged;

            _smartFormExportListAdapter = new SmartFormExportListAdapter(FindForm(), this);
        }

        /// <summary>
        /// Освобождение неуправляемых ресурсов.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                // No null check is needed: the field is readonly and set in the constructor.
                _smartFormExportListAdapter.Dispose();
            }
            base.Dispose(disposing);
        }

        #region DocumentView implementation

        /// <summary>Метод заполнения формы данными.
        /// </summary>
        protected override void DisplayData()
        {
            Log.Debug("Метод DisplayData, вход");
            // Raises the grid above the label, but the label stays visible until DataDisplayed is
            // true below.
            grid.BringToFront();

            // When DisplayedList is null, the grid keeps whatever object it was showing before.
            if (DisplayedList != null)
                grid.DisplayedObject = DisplayedList;

            HasBlank = true;
            grid.NoElementsStub.Dock = DockStyle.Fill;
            grid.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);

            base.DisplayData();

            // DataDisplayed is read after base.DisplayData has run; if it is false, the loading
            // label stays visible and the grid gets no focus.
            if ( DataDisplayed )
            {
                lblLoadText.Visible = false;
                lblLoadText.SendToBack();
                grid.Focus();
            }
            Log.Debug("Метод DisplayData, выход");
        }

        public override void MakeConfigNode(string parentObjectType, string parentID)
        {
            // parentID is not used; for example parentObjectType "Document" gives the node
            // "Document_DOCTASKS".
            grid.ConfigurationNode = parentObjectType + '_' + ListName;
        }

        #endregion DocumentView implementation

        #region SubviewBase implementation

        /// <summary>
        /// Обновление состояния элементов тулбара (безопасно для переопределения наследниками).
        /// </summary>
        protected override void UpdateBarItemsStatusUnsafe()
        {
            // Delete needs a selected task in the InProgress state; open, documents and
            // instructions need only a selected task. Each SelectedDocTask read re-queries the
            // grid.
            _buttonTaskDelete.Enabled = (SelectedDocTask != null && SelectedDocTask.TaskState == TaskState.InProgress);
            _buttonTaskOpen.Enabled = _buttonTaskOpenDocuments.Enabled = _buttonTaskOpenInstructions.Enabled = (SelectedDocTask != null);
        }

        /// <summary>
        /// Fires the BarNeeded event.
        /// </summary>
        public override void FireBarNeeded()
        {
            FireBarNeeded(_barTasksBar);
        }

        /// <summary>
        /// Fires the BarNoNeeded event.
        /// </summary>
        public override void FireBarNotNeeded()
        {
            FireBarNotNeeded(_barTasksBar);
        }

        /// <summary>
        /// Обработка тулбара
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            // The base setup runs first; then every bar item is fetched by id before any handler
            // is attached to it.
            base.InitializeBars(manager);

            _barTasksBar = manager.GetBar(PetitionerID, "barTasksToolbar");
            _buttonTaskCreate = manager.GetBarItem(PetitionerID, CreateTaskButton);
            _buttonTaskOpen = manager.GetBarItem(PetitionerID, OpenTaskButton);
            _buttonTaskRefresh = manager.GetBarItem(PetitionerID, RefreshTaskButton);
            _buttonTaskDelete = manager.GetBarItem(PetitionerID, DeleteTaskButton);
            _buttonTaskOpenInstructions = manager.GetBarItem(PetitionerID, OpenTaskInstructionsButton);
            _buttonTaskOpenDocuments = manager.GetBarItem(PetitionerID, OpenTaskDocumentsButton);

            _popupMenuTasks = manager.GetBarPopupMenu(PetitionerID, TasksPopupMenu);
            // The popup menu is queued for disposal with the view and bound to the grid, and
            // BeforePopup decides per click whether it opens.
            ToDispose.Add(_popupMenuTasks);
            manager.SetBarPopupMenuToGrid(grid, _popupMenuTasks);
            _popupMenuTasks.BeforePopup += PopupMenu_BeforePopup;

            _buttonTaskDelete.ItemClick += _buttonTaskDelete_ItemClick;
            _buttonTaskRefresh.ItemClick += _buttonTaskRefresh_ItemClick;
            _buttonTaskCreate.ItemClick += barButtonTaskTabCreate_ItemClick;
            _buttonTaskOpen.ItemClick += barButtonTaskTabOpen_ItemClick;

            _buttonTaskOpenDocuments.ItemClick += barButtonTaskTabOpenDocuments_ItemClick;
            _buttonTaskOpenInstructions.ItemClick += barButtonTaskTabOpenInstructions_ItemClick;
        }
        #endregion SubviewBase implementation

        #region Event handlers

        /// <summary>
        /// Обработка нажатия кнопки ' Удалить '.
        /// </summary>
        private void _buttonTaskDelete_ItemClick(object sender, ItemClickEventArgs e)
        {
            // RemoveTask does nothing for a null task, but the list is reloaded either way.
            RemoveTask(this.SelectedDocTask);
            RefreshData();
        }

        /// <summary>
        /// Обработка нажатия кнопки ' Обновить '(перечитывание задач и обновление грида).
        /// </summary>
        private void _buttonTaskRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            RefreshData();
        }

        /// <summary>
        /// Обработка нажатия кнопки ' Создать задачу'.
        /// </summary>
        private void barButtonTaskTabCreate_ItemClick(object sender, ItemClickEventArgs e)
        {
            CreateAndShowTask(DisplayedDocument);
        }

        /// <summary>
        /// Обработка нажатия кнопки ' Инструкция'.
        /// </summary>
        private void barButtonTaskTabOpenInstructions_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenTask(this.SelectedDocTask, TaskCardInstructionsTab);
        }

        /// <summary>
        /// Обработка нажатия кнопки ' Комплект применений'.
        /// </summary>
        private void barButtonTaskTabOpenDocuments_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenTask(this.SelectedDocTask, TaskCardDocumentsTab);
        }

        /// <summary>
        /// Обработка нажатия кнопки ' Открыть'.
        /// </summary>
        private void barButtonTaskTabOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenTask(this.SelectedDocTask, null);
        }

        /// <summary>
        /// Обработка всплывающего меню
        /// </summary>
        public void PopupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The cursor is turned into grid client coordinates, and the menu is cancelled unless
            // the point is on a row, a row cell or the empty-row area; a right-click on a column
            // header, for example, is cancelled.
            System.Drawing.Point pt = grid.PointToClient(Cursor.Position);
            GridHitInfo hi = grid.Grid.CalcHitInfo(pt);
            if (!hi.InRow && !hi.InRowCell && (hi.HitTest != GridHitTest.EmptyRow))
                e.Cancel = true;
        }

        /// <summary>
        /// Обработка события Load ( необходимо для подписки на событие KeyDown )
        /// </summary>
        void CopiesTab_Load(object sender, EventArgs e)
        {
            // Wired to Load in InitializeComponent; if no parent form exists at that moment, no
            // key handler is attached.
            if (ParentForm != null)
                ParentForm.KeyDown += ParentForm_KeyDown;
        }

        /// <summary>
        /// Обработка хоткеев.
        /// </summary>
        void ParentForm_KeyDown(object sender, KeyEventArgs e)
        {
        }

        /// <summary>
        /// Обработка события FocusedRowChanged
        /// </summary>
        private void grid_FocusChanged(object sender, EventArgs e)
        {
            FireSelectedObjectChanged();
        }

        /// <summary>
        /// Обработка события SelectionChanged
        /// </summary>
        private void grid_SelectionChanged(object sender, EventArgs e)
        {
            FireSelectedObjectChanged();
        }

        /// <summary>
        /// Обработка события GridChanged у грида ( чтобы не сбрасывать выбор таблицей )
        /// </summary>
        private void grid_GridChanged(object sender, EventArgs e)
        {
            FireSelectedObjectChanged();
        }

        /// <summary>
        /// Обработка события DisplayedListContainerChanged у грида.
        /// Переаттачить DisplayedObject, если он уже был присоединен.
        /// </summary>
        private void grid_DisplayedListContainerChanged(object sender, EventArgs e)
        {
            // Assigning null first means the grid always receives a changed value, even when
            // DisplayedList is the same object it already shows.
            grid.DisplayedObject = null;
            grid.DisplayedObject = DisplayedList;
        }

        /// <summary>
        /// Перезагружает список на форме.
        /// </summary>
        private void RefreshData()
        {
            // With no document nothing is reloaded and the button states are left as they were.
            if (DisplayedDocument == null) return;

            // Reloads the document's task list with the regular attribute group, then rebinds the
            // grid and recomputes the button states from the new selection.
            DisplayedDocument.LoadGeneric(GroupAttributes.Regular, ListName);

            grid.DisplayedObject = null;
            grid.DisplayedObject = DisplayedList;
            UpdateBarItemsStatusUnsafe();
        }

        /// <summary>
        /// Отменяет (удаляет) задачу.
        /// </summary>
        /// <param name="task">Задача на удаление.</param>
        private void RemoveTask(IIdentifiableBusinessObject task)
        {
            if (task != null)
            {
                // The window manager takes an array, so the single task is wrapped in a
                // one-element array.
                BaseView.WindowManager.RemoveTask(this, new[] { task });
            }
        }

        // Создает и показывает задачу.
        private void CreateAndShowTask(IDocument document)
        {
            IFormContainer form;
            // The window manager returns the new task and, through the out parameter, its form
            // container. Only when that container is a Form is a save subscription handed to
            // DisposeOnClose.
            IRuntimeTask task = BaseView.WindowManager.CreateAndShowTask(this, document, out form);

            var taskForm = form as Form;
            if(taskForm!=null)
            {
                taskForm.DisposeOnClose(new ObjectSavedSubscription(task,task_ObjectSaved));
            }
        }

        // Обработчик на сохранение задачи.
        void task_ObjectSaved(object sender, ObjectSavedEventArgs e)
        {
            // Rebinds the current DisplayedList after a save; unlike RefreshData it does not call
            // LoadGeneric.
            grid.DisplayedObject = null;
            grid.DisplayedObject = DisplayedList;
        }   

        // Открывает задачу и показывает ее вкладку.
        private void OpenTask(IIdentifiableBusinessObject task, string tabName)
        {
            // A null tabName opens the card normally; otherwise the card opens on the named tab.
            // An editable card then enters edit mode, and any other form is simply shown.
            Form taskForm = tabName != null ? BaseView.WindowManager.OpenCardOnTab(task, tabName) : BaseView.WindowManager.OpenCard(task);

            IEditableView editableTask = taskForm as IEditableView;
            if (editableTask == null)
                taskForm.Show();
            else
                editableTask.BeginEdit();
        }

        #endregion Event handlers

        #region IExportableList members

        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            // Export works from the grid's adapter, so it exports what the grid currently lists.
            get { return grid.GetExportableAdapter(); }
        }
        #endregion IExportableList members

        #region Component Designer generated code

        /// <summary>
        /// The label and the grid both fill pnlHolder and overlap, so z-order decides which one is
        /// seen; the constructor and DisplayData switch between them with BringToFront and
        /// SendToBack.
        /// </summary>
        private void InitializeComponent()
        {
            this.pnlHolder = new Panel();
            this.lblLoadText = new Label();
            this.grid = new ObjectListGridView();
            this.pnlHolder.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlHolder
            // 
            this.pnlHolder.Controls.Add(this.lblLoadText);
            this.pnlHolder.Controls.Add(this.grid);
            this.pnlHolder.Dock = DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(540, 340);
            this.pnlHolder.TabIndex = 0;
            // 
            // lblLoadText
            // 
            this.lblLoadText.Dock = DockStyle.Fill;
            this.lblLoadText.Location = new System.Drawing.Point(0, 0);
            this.lblLoadText.Name = "lblLoadText";
            this.lblLoadText.Size = new System.Drawing.Size(540, 340);
            this.lblLoadText.TabIndex = 1;
            this.lblLoadText.Text = "loadText";
            this.lblLoadText.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // grid
            // 
            this.grid.AllowFiltering = true;
            this.grid.AllowGrouping = true;
            this.grid.AllowMultipleSelection = true;
            this.grid.AllowSorting = true;
            this.grid.BlankView = null;
            this.grid.ConfigurationNode = null;
            this.grid.CurrentLoadModeName = "DefaultAttributesClient";
            this.grid.CurrentSchemaName = null;
            this.grid.DelaySelection = true;
            this.grid.DisabledGroupBox = false;
            this.grid.DisplayedObject = null;
            this.grid.Dock = DockStyle.Fill;
            this.grid.Editable = false;
            this.grid.ExtensionColumn = "Extension";
            this.grid.FileMode = false;
            this.grid.HasBlank = false;
            this.grid.Location = new System.Drawing.Point(0, 0);
            this.grid.Name = "grid";
            this.grid.NameColumn = "Name";
            this.grid.ObjectType = null;
            this.grid.RowFilter = "";
            this.grid.Size = new System.Drawing.Size(496, 196);
            this.grid.TabIndex = 0;
            this.grid.UseFilterParameterPanel = false;
            // 
            // DocTasksTab
            // 
            this.AutoScroll = true;
            this.AutoScrollMinSize = new System.Drawing.Size(540, 340);
            this.Controls.Add(this.pnlHolder);
            this.Name = "DocTasksTab";
            this.Size = new System.Drawing.Size(540, 340);
            this.Load += new EventHandler(this.CopiesTab_Load);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            this.pnlHolder.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
