using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraBars;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Utils;

namespace TalbeVia.SmartControls.TasksSmartControls
{
    public class TaskInstructionsTab : DocumentView, IExportableListOwner, ISmartFormElement, IView
    {
        #region Bar handling

        private const string barInstructionsName = "barInstructionsToolbar";

        private const string barButtonInstructionOpenName = "barButtonTaskInstructionOpen";
        private const string barButtonInstructionBaseDocumentOpenName = "barButtonTaskInstructionBaseDocumentOpen";
        private const string barButtonInstructionResponseDocumentOpenName = "barButtonTaskInstructionResponseDocumentOpen";
        private const string barButtonInstructionsRefreshName = "barButtonTaskInstructionRefresh";
        private const string popupMenuInstructionsName = "popupMenuInstructions";

        private IBar barInstructions;

        private IBarItem barButtonInstructionOpen;
        private IBarItem barButtonInstructionBaseDocumentOpen;
        private IBarItem barButtonInstructionResponseDocumentOpen;
        private IBarItem barButtonInstructionsRefresh;
        private PopupMenu popupMenuInstructions;

        #endregion Bar handling

        #region Instruction grid

        public class TaskInstructionsGrid : ObjectListGridView
        {
            protected override void DisplayData()
            {
                base.DisplayData();

                GridColumn col = Grid.Columns.ColumnByFieldName("RespReceiver");
                if (col != null)
                {
                    Grid.Columns[col.FieldName].Caption =
                        TalbeViaResourceManager.Instance.GetString("FormsGroup", "TaskInstructionRecieversCaption");
                }

                col = Grid.Columns.ColumnByFieldName("ReadDate");
                if (col != null)
                {
                    Grid.Columns[col.FieldName].Caption =
                        TalbeViaResourceManager.Instance.GetString("FormsGroup", "TaskInstructionRecieveDate");
                }
            }
        }

        #endregion Instruction grid

        #region ExportableListOwner implementation
        IExportableListAdapter IExportableListOwner.ExportableListAdapter
        {
            get
            {
                TaskInstructionsGrid grid = lgvInstructions;
                return grid == null ? null : grid.GetExportableAdapter();
            }
        }

        #endregion ExportableListOwner implementation

        #region Fields

        // Класс будет отвечать за экспорт выбранных задач в печатный вид.
        private SmartFormExportListAdapter _smartFormExportListAdapter;

        private static readonly ILog __log = LogManager.GetLogger(typeof (TaskDocumentsTab));

        private InstructionDocBarLogic _docBarLogic;

        private IContainer components;

        private TaskInstructionsGrid lgvInstructions;

        #endregion Fields

        #region Ctors

        /// <summary>
        ///  Инициализация контрола
        /// </summary>
        public TaskInstructionsTab() : base()
        {
            InitializeComponent();

            lgvInstructions.HasBlank = true;
            lgvInstructions.CurrentSchemaName = "INSTRUCTION";

            lgvInstructions.AllowDrop = false;

            HasBlank = true;
            BlankView = lgvInstructions;

            lgvInstructions.SelectionChanged += lgvInstructions_SelectionChanged;
            lgvInstructions.ItemActivate += lgvInstructions_ItemActivate;

            lgvInstructions.GetActiveObjectToolTip += delegate(object s, CustomColumnDisplayTextEventArgs e)
            {
                Instruction instr = e.Value as Instruction;
                if (instr != null && e.Column.FieldName == "StateName")
                {
                    e.DisplayText = instr.Attributes.GetString("StateName");
                }
            };
        }

        #endregion Ctors

        #region Actions

        protected override string ListName
        {
            get { return "INSTRUCTIONS"; }
        }

        #endregion Actions

        #region Overloaded members

        public override string MenuCategoryName
        {
            get { return "categoryTasks"; }
        }

        /// <summary>
        /// Режим загрузки
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                __log.Debug("Свойство LoadMode, get");
                return "List";
            }
        }

        /// <summary>
        /// Имеет ли форма данные для отображения
        /// </summary>
        protected override bool HasData
        {
            get { return true; }
        }

        /// <summary>
        /// Имя текста вывода, если нет данных
        /// </summary>
        protected override string NoElementsText
        {
            get
            {
                return "lblNoDocTasks";
            }
            set
            {
                base.NoElementsText = value;
            }
        }

        protected override void DisplayData()
        {
            TaskInfo task = (TaskInfo) DisplayedObject;

            lgvInstructions.DisplayedObject = task.Instructions;
            if (!DataDisplayed)
            {
                base.DisplayData();
            }
        }

        /// <summary>
        ///  Инициилизация панелей инструментов
        /// </summary>
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);

            _docBarLogic = new InstructionDocBarLogic(this, BaseView.WindowManager, Manager.Manager);

            //Получаем документы для экспорта
            _smartFormExportListAdapter = new SmartFormExportListAdapter(this.FindForm(), this);

            barInstructions = manager.GetBar(PetitionerID, barInstructionsName);

            barButtonInstructionOpen = manager.GetBarItem(PetitionerID, barButtonInstructionOpenName);
            barButtonInstructionBaseDocumentOpen = manager.GetBarItem(PetitionerID, barButtonInstructionBaseDocumentOpenName);
            barButtonInstructionResponseDocumentOpen = manager.GetBarItem(PetitionerID, barButtonInstructionResponseDocumentOpenName);
            barButtonInstructionsRefresh = manager.GetBarItem(PetitionerID, barButtonInstructionsRefreshName);

            popupMenuInstructions = manager.GetBarPopupMenu(PetitionerID, popupMenuInstructionsName);

            barButtonInstructionOpen.ItemClick += barButtonInstructionOpen_ItemClick;
            barButtonInstructionBaseDocumentOpen.ItemClick += barButtonInstructionBaseDocumentOpen_ItemClick;
            barButtonInstructionResponseDocumentOpen.ItemClick += barButtonInstructionResponseDocumentOpen_ItemClick;
            barButtonInstructionsRefresh.ItemClick += barButtonInstructionsRefresh_ItemClick;

            popupMenuInstructions.BeforePopup += popupMenuInstructions_BeforePopup;

            manager.SetBarPopupMenuToGrid(lgvInstructions, popupMenuInstructions);
        }

        public override void MakeConfigNode(string parentObjectType, string parentID)
        {
            lgvInstructions.ConfigurationNode = parentObjectType + '_' + ListName;
        }

        protected override void UpdateBarItemsStatusUnsafe()
        {
            Instruction instruction = GetSelectedInstruction();
            bool hasInstruction = instruction != null;

            barButtonInstructionOpen.Enabled = hasInstruction;
            barButtonInstructionBaseDocumentOpen.Enabled =
                hasInstruction &&
                ((instruction.IsReport &&
                  instruction.RelationObject != null &&
                  instruction.RelationObject.Attachment != null) ||
                 instruction.Attachment != null);

            bool canOpenResponseDoc = hasInstruction &&
                                      ((instruction.IsReport &&
                                        instruction.Attachment != null)
                                       || (instruction.IsTask &&
                                           instruction.RelationObject != null &&
                                           instruction.RelationObject.Attachment != null));
            barButtonInstructionResponseDocumentOpen.Enabled = canOpenResponseDoc;

            barButtonInstructionsRefresh.Enabled = true;
        }

        public override void FireBarNeeded()
        {
            FireBarNeeded(barInstructions);
        }

        public override void FireBarNotNeeded()
        {
            FireBarNotNeeded(barInstructions);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Overloaded members

        #region Другие методы

        private Instruction GetSelectedInstruction()
        {
            IDocumentViewDocument doc = lgvInstructions.SelectedCount == 1 ?
                lgvInstructions.SelectedObject : null;

            return doc == null ? null : CommonTools.Cast<Instruction>(doc);
        }

        private void OpenSelectedInstructionCardOnTab(string tabName)
        {
            Instruction instr = GetSelectedInstruction();
            if (instr == null)
            {
                return;
            }

            if (instr.LockInstruction() < 0)
            {
                __log.WarnFormat("Поручение {0} заблокировано другим пользователем", instr.ID);
            }

            if (instr.DocumentBinding == Instruction.DocumentBindingMode.Default)
            {
                instr.DocumentBinding = Instruction.DocumentBindingMode.ToDocument;
            }

            Form card = BaseView.WindowManager.OpenCard(instr);
            if (card == null)
            {
                instr.UnLockInstruction();
            }
        }

        #endregion Другие методы

        #region Flow Control

        private void lgvInstructions_ItemActivate(object sender, EventArgs e)
        {
            OpenSelectedInstructionCardOnTab("tabPageGeneral");
        }

        private void lgvInstructions_SelectionChanged(object sender, EventArgs e)
        {
            UpdateBarItemsStatusUnsafe();
        }

        private void popupMenuInstructions_BeforePopup(object sender, CancelEventArgs e)
        {
            Point loc = lgvInstructions.PointToClient(Cursor.Position);
            GridHitInfo hitInfo = lgvInstructions.Grid.CalcHitInfo(loc);
            if (!hitInfo.InRow && !hitInfo.InRowCell && hitInfo.HitTest != GridHitTest.EmptyRow)
            {
                e.Cancel = true;
            }
        }

        private void barButtonInstructionOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            OpenSelectedInstructionCardOnTab("tabPageGeneral");
        }

        private void barButtonInstructionBaseDocumentOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            Instruction instr = GetSelectedInstruction();
            if (instr == null)
            {
                return;
            }

            _docBarLogic.OpenBaseDocument(instr, "tabPageInstructions");
        }

        private void barButtonInstructionResponseDocumentOpen_ItemClick(object sender, ItemClickEventArgs e)
        {
            Instruction instr = GetSelectedInstruction();
            if (instr == null)
            {
                return;
            }

            _docBarLogic.OpenResponseDocument(instr, "tabPageInstructions");
        }

        private void barButtonInstructionsRefresh_ItemClick(object sender, ItemClickEventArgs e)
        {
            TaskInfo task = (TaskInfo)DisplayedObject;
            IModifiableRuntimeObjectList instructionList = task.Instructions;
            instructionList.NeedsReload = true;
            instructionList.EnsureMode(GroupAttributes.Pagination);
            lgvInstructions.RefreshData();
            UpdateBarItemsStatusUnsafe();
        }

        #endregion Flow Control

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.lgvInstructions = new TaskInstructionsGrid();
            this.SuspendLayout();
            // 
            // lblNoElements
            // 
            this.lblNoElements.Size = new System.Drawing.Size(701, 504);
            // 
            // lgvInstructions
            // 
            this.lgvInstructions.AllowCustomizeColumns = true;
            this.lgvInstructions.AllowFiltering = true;
            this.lgvInstructions.AllowFindPanel = true;
            this.lgvInstructions.AllowGrouping = false;
            this.lgvInstructions.AllowMultipleSelection = true;
            this.lgvInstructions.AllowSelectGroupRow = true;
            this.lgvInstructions.AllowSorting = true;
            this.lgvInstructions.BlankView = this.lgvInstructions;
            this.lgvInstructions.ColumnSettingsConfigNodeName = null;
            this.lgvInstructions.ConfigurationNode = null;
            this.lgvInstructions.ConfigurationNodePrefix = null;
            this.lgvInstructions.CurrentLoadModeName = "DefaultAttributesClient";
            this.lgvInstructions.CurrentSchemaName = null;
            this.lgvInstructions.DelaySelection = true;
            this.lgvInstructions.DisabledGroupBox = false;
            this.lgvInstructions.DisplayedGroupKey = new System.Guid("00000000-0000-0000-0000-000000000000");
            this.lgvInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lgvInstructions.Editable = false;
            this.lgvInstructions.ExtensionColumn = null;
            this.lgvInstructions.FileMode = false;
            this.lgvInstructions.HasBlank = true;
            this.lgvInstructions.IsProcessChangingGroups = false;
            this.lgvInstructions.Location = new System.Drawing.Point(0, 0);
            this.lgvInstructions.Name = "lgvInstructions";
            this.lgvInstructions.NameColumn = "Name";
            this.lgvInstructions.NeedApplyFilters = true;
            this.lgvInstructions.NeedRestoreFocus = true;
            this.lgvInstructions.ObjectType = null;
            this.lgvInstructions.ParentVocabulary = null;
            this.lgvInstructions.RowFilter = "";
            this.lgvInstructions.ShowDeletedInstructions = false;
            this.lgvInstructions.ShowLogicalDeleted = false;
            this.lgvInstructions.Size = new System.Drawing.Size(701, 504);
            this.lgvInstructions.StatusBarVisible = false;
            this.lgvInstructions.TabIndex = 1;
            this.lgvInstructions.UseFilterParameterPanel = false;
            // 
            // TaskInstructionsTab
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lgvInstructions);
            this.Name = "TaskInstructionsTab";
            this.Size = new System.Drawing.Size(701, 504);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.lgvInstructions, 0);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code
    }
}
