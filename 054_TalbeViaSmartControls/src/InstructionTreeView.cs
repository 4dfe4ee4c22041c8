/*
 * Shows the instructions of a document as a read-only tree, with rows linked through RowID and
 * ParentRowID, and an instruction preview docked below a horizontal splitter. A right-click on a
 * cell opens a one-item context menu, and a double-click on the focused cell goes the same way.
 * Both resolve the node's instruction through GetNodeInstruction, which reads the node's Tag or
 * falls back to the source document's content rows. The resize handler keeps the preview at least
 * as tall as the splitter's MinExtra while the tree can still give up height.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Utils;
using System.Diagnostics.CodeAnalysis;
#endregion

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Дерево поручений документа с предварительным просмотром
    /// </summary>
    public class InstructionTreeView : ObjectListView
    {
        #region Поля

        private System.ComponentModel.Container components;
        private System.Windows.Forms.Label lblDataWaiting;
        private TreeList treeInstructions;
        private TreeListColumn treeColumnCreator;
        private TreeListColumn treeColumnReceiver;
        private TreeListColumn treeColumnExecutor;
        private TreeListColumn treeColumnCreationDate;
        private TreeListColumn treeColumnState;
        private TreeListColumn treeColumnMesageType;
        private TreeListColumn treeColumnExecutionDate;
        /// <summary>
        /// Splits the tree docked at the top from the preview panel that fills the rest; its
        /// MinSize and MinExtra of 90 are also the limits used by the resize handler.
        /// </summary>
        private Splitter splitterMiddle;
        private Panel pnlPreview;
        private InstructionPreview instructionPreview;
        private Label lblNoInstructions;
        private PopupMenu popupTreeMenu;
        private BarManager barManager;
        private BarDockControl barDockTop;
        private BarDockControl barDockBottom;
        private BarDockControl barDockLeft;
        private BarDockControl barDockRight;
        private BarButtonItem barButtonView;

        #endregion

        #region Свойства

        /// <summary>
        /// Документ - источник
        /// </summary>
        public Document Source
        {
            get
            {
                // Null when nothing is displayed or the displayed object is not a Document; the
                // double-click handler and GetNodeInstruction depend on this.
                return DisplayedObject as Document;
            }
        }

        #endregion

        #region Конструктор и деструктор

        /// <summary>
        /// Конструктор дерева поручений
        /// </summary>
        public InstructionTreeView()
        {
            InitializeComponent();

            // Binds the popup menu as the tree's context menu; without this binding BeforePopup
            // and CloseUp never fire and the view item cannot be reached.
            this.barManager.SetPopupContextMenu(this.treeInstructions, popupTreeMenu);
        }

        /// <summary>
        /// Освобождает используемые ресурсы.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // Detaches the shown instruction from the preview before the base control is
                // disposed.
                instructionPreview.DisplayedObject = null;
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Код, автоматически создаваемый конструктором компонентов

        /// <summary>
        /// Обязательный метод поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        [SuppressMessage(
           "Microsoft.Maintainability",
           "CA1502:AvoidExcessiveComplexity",
           Justification = "Generated with the Designer.")]
        private void InitializeComponent()
        {
            this.lblDataWaiting = new System.Windows.Forms.Label();
            this.treeInstructions = new TreeList();
            this.treeColumnCreator = new TreeListColumn();
            this.treeColumnReceiver = new TreeListColumn();
            this.treeColumnExecutor = new TreeListColumn();
            this.treeColumnCreationDate = new TreeListColumn();
            this.treeColumnState = new TreeListColumn();
            this.treeColumnMesageType = new TreeListColumn();
            this.treeColumnExecutionDate = new TreeListColumn();
            this.splitterMiddle = new Splitter();
            this.pnlPreview = new Panel();
            this.instructionPreview = new InstructionPreview();
            this.lblNoInstructions = new System.Windows.Forms.Label();
            popupTreeMenu = new PopupMenu();
            barButtonView = new BarButtonItem();
            barManager = new BarManager();
            barDockTop = new BarDockControl();
            barDockBottom = new BarDockControl();
            barDockLeft = new BarDockControl();
            barDockRight = new BarDockControl();
            ((System.ComponentModel.ISupportInitialize)(this.treeInstructions)).BeginInit();
            this.pnlPreview.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(popupTreeMenu)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            this.SuspendLayout();
            //
            // lblDataWaiting
            //
            this.lblDataWaiting.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblDataWaiting.Location = new System.Drawing.Point(0, 0);
            this.lblDataWaiting.Name = "lblDataWaiting";
            this.lblDataWaiting.Size = new System.Drawing.Size(632, 488);
            this.lblDataWaiting.TabIndex = 2;
            this.lblDataWaiting.Text = "lblDataWaiting";
            this.lblDataWaiting.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // treeInstructions
            //
            this.treeInstructions.BestFitVisibleOnly = true;
            this.treeInstructions.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.treeInstructions.Columns.AddRange(new TreeListColumn[] {
                        this.treeColumnCreator,
                        this.treeColumnReceiver,
                        this.treeColumnExecutor,
                        this.treeColumnCreationDate,
                        this.treeColumnState,
                        this.treeColumnMesageType,
                        this.treeColumnExecutionDate});
            this.treeInstructions.Dock = System.Windows.Forms.DockStyle.Top;
            this.treeInstructions.KeyFieldName = "RowID";
            this.treeInstructions.Location = new System.Drawing.Point(0, 0);
            this.treeInstructions.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.treeInstructions.Name = "treeInstructions";
            this.treeInstructions.OptionsBehavior.Editable = false;
            this.treeInstructions.OptionsView.ShowIndicator = false;
            this.treeInstructions.ParentFieldName = "ParentRowID";
            this.treeInstructions.Size = new System.Drawing.Size(632, 168);
            this.treeInstructions.TabIndex = 3;
            this.treeInstructions.DoubleClick += new System.EventHandler(this.treeInstructions_DoubleClick);
            //
            // treeColumnCreator
            //
            this.treeColumnCreator.Caption = "Отправитель";
            this.treeColumnCreator.FieldName = "Creator";
            this.treeColumnCreator.Name = "treeColumnCreator";
            this.treeColumnCreator.OptionsColumn.AllowFocus = false;
            this.treeColumnCreator.OptionsColumn.ReadOnly = true;
            this.treeColumnCreator.VisibleIndex = 0;
            //
            // treeColumnReceiver
            //
            this.treeColumnReceiver.Caption = "Получатель";
            this.treeColumnReceiver.FieldName = "Receiver";
            this.treeColumnReceiver.Name = "treeColumnReceiver";
            this.treeColumnReceiver.OptionsColumn.AllowFocus = false;
            this.treeColumnReceiver.OptionsColumn.ReadOnly = true;
            this.treeColumnReceiver.VisibleIndex = 1;
            //
            // treeColumnExecutor
            //
            this.treeColumnExecutor.Caption = "Исполнитель";
            this.treeColumnExecutor.FieldName = "Executor";
            this.treeColumnExecutor.Name = "treeColumnExecutor";
            this.treeColumnExecutor.OptionsColumn.AllowFocus = false;
            this.treeColumnExecutor.OptionsColumn.ReadOnly = true;
            this.treeColumnExecutor.VisibleIndex = 2;
            //
            // treeColumnCreationDate
            //
            this.treeColumnCreationDate.Caption = "Отправлено";
            this.treeColumnCreationDate.FieldName = "CreateDateTime";
            this.treeColumnCreationDate.Format.FormatString = "G";
            this.treeColumnCreationDate.Format.FormatType = FormatType.DateTime;
            this.treeColumnCreationDate.Name = "treeColumnCreationDate";
            this.treeColumnCreationDate.OptionsColumn.AllowFocus = false;
            this.treeColumnCreationDate.OptionsColumn.ReadOnly = true;
            this.treeColumnCreationDate.VisibleIndex = 3;
            //
            // treeColumnState
            //
            this.treeColumnState.Caption = "Состояние";
            this.treeColumnState.FieldName = "Result";
            this.treeColumnState.Name = "treeColumnState";
            this.treeColumnState.OptionsColumn.AllowFocus = false;
            this.treeColumnState.OptionsColumn.ReadOnly = true;
            this.treeColumnState.VisibleIndex = 4;
            //
            // treeColumnMesageType
            //
            this.treeColumnMesageType.Caption = "Тип сообщения";
            this.treeColumnMesageType.FieldName = "InstructionType";
            this.treeColumnMesageType.Name = "treeColumnMesageType";
            this.treeColumnMesageType.OptionsColumn.AllowFocus = false;
            this.treeColumnMesageType.OptionsColumn.ReadOnly = true;
            this.treeColumnMesageType.VisibleIndex = 5;
            //
            // treeColumnExecutionDate
            //
            this.treeColumnExecutionDate.Caption = "Исполнить до";
            this.treeColumnExecutionDate.FieldName = "ExecutionDate";
            this.treeColumnExecutionDate.Format.FormatString = "G";
            this.treeColumnExecutionDate.Format.FormatType = FormatType.DateTime;
            this.treeColumnExecutionDate.Name = "treeColumnExecutionDate";
            this.treeColumnExecutionDate.OptionsColumn.AllowFocus = false;
            this.treeColumnExecutionDate.OptionsColumn.ReadOnly = true;
            this.treeColumnExecutionDate.VisibleIndex = 6;
            //
            // splitterMiddle
            //
            this.splitterMiddle.Dock = DockStyle.Top;
            this.splitterMiddle.Location = new System.Drawing.Point(0, 168);
            this.splitterMiddle.MinExtra = 90;
            this.splitterMiddle.MinSize = 90;
            this.splitterMiddle.Name = "splitterMiddle";
            this.splitterMiddle.Size = new System.Drawing.Size(632, 3);
            this.splitterMiddle.TabIndex = 4;
            this.splitterMiddle.TabStop = false;
            //
            // pnlPreview
            //
            this.pnlPreview.BorderStyle = BorderStyle.Fixed3D;
            this.pnlPreview.Controls.Add(this.instructionPreview);
            this.pnlPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlPreview.Location = new System.Drawing.Point(0, 171);
            this.pnlPreview.Name = "pnlPreview";
            this.pnlPreview.Size = new System.Drawing.Size(632, 317);
            this.pnlPreview.TabIndex = 5;
            //
            // instructionPreview
            //
            this.instructionPreview.AutoScroll = true;
            this.instructionPreview.AutoScrollMinSize = new System.Drawing.Size(616, 192);
            this.instructionPreview.DisplayedObject = null;
            this.instructionPreview.Dock = System.Windows.Forms.DockStyle.Fill;
            this.instructionPreview.Location = new System.Drawing.Point(0, 0);
            this.instructionPreview.Name = "instructionPreview";
            this.instructionPreview.ShowAttributes = true;
            this.instructionPreview.ShowBorder = true;
            this.instructionPreview.Size = new System.Drawing.Size(628, 313);
            this.instructionPreview.TabIndex = 0;
            //
            // lblNoInstructions
            //
            this.lblNoInstructions.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNoInstructions.Location = new System.Drawing.Point(0, 0);
            this.lblNoInstructions.Name = "lblNoInstructions";
            this.lblNoInstructions.Size = new System.Drawing.Size(632, 488);
            this.lblNoInstructions.TabIndex = 7;
            this.lblNoInstructions.Text = "lblNoInstructions";
            this.lblNoInstructions.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // popupTreeMenu
            //
            popupTreeMenu.LinksPersistInfo.AddRange(new LinkPersistInfo[] { new LinkPersistInfo(BarLinkUserDefines.Caption, barButtonView, "barButtonView")});
            popupTreeMenu.Manager = barManager;
            popupTreeMenu.Name = "popupTreeMenu";
            popupTreeMenu.CloseUp += new System.EventHandler(this.popupTreeMenu_CloseUp);
            popupTreeMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(this.popupTreeMenu_BeforePopup);
            //
            // barButtonView
            //
            barButtonView.Caption = "barButtonView";
            barButtonView.Id = 0;
            barButtonView.Name = "barButtonView";
            barButtonView.ItemClick += new ItemClickEventHandler(this.barButtonView_ItemClick);
            //
            // barManager
            //
            barManager.DockControls.Add(barDockTop);
            barManager.DockControls.Add(barDockBottom);
            barManager.DockControls.Add(barDockLeft);
            barManager.DockControls.Add(barDockRight);
            barManager.Form = this;
            barManager.Items.AddRange(new BarItem[] { barButtonView });
            barManager.MaxItemId = 1;
            //
            // InstructionTreeView
            //
            this.Controls.Add(this.pnlPreview);
            this.Controls.Add(this.splitterMiddle);
            this.Controls.Add(this.treeInstructions);
            this.Controls.Add(this.lblDataWaiting);
            this.Controls.Add(this.lblNoInstructions);
            this.Controls.Add(barDockLeft);
            this.Controls.Add(barDockRight);
            this.Controls.Add(barDockBottom);
            this.Controls.Add(barDockTop);
            this.Name = "InstructionTreeView";
            this.Size = new System.Drawing.Size(632, 488);
            this.Resize += new System.EventHandler(this.InstructionTreeView_Resize);
            this.Controls.SetChildIndex(barDockTop, 0);
            this.Controls.SetChildIndex(barDockBottom, 0);
            this.Controls.SetChildIndex(barDockRight, 0);
            this.Controls.SetChildIndex(barDockLeft, 0);
            this.Controls.SetChildIndex(this.lblNoInstructions, 0);
            this.Controls.SetChildIndex(this.lblDataWaiting, 0);
            this.Controls.SetChildIndex(this.treeInstructions, 0);
            this.Controls.SetChildIndex(this.splitterMiddle, 0);
            this.Controls.SetChildIndex(this.pnlPreview, 0);

            ((System.ComponentModel.ISupportInitialize)(this.treeInstructions)).EndInit();
            this.pnlPreview.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(popupTreeMenu)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Методы

        private void treeInstructions_DoubleClick(object sender, EventArgs e)
        {
            // DoubleClick carries no location, so the current mouse position is converted to tree
            // client coordinates and hit-tested.
            var hit = treeInstructions.CalcHitInfo(treeInstructions.PointToClient(Control.MousePosition));

            // Only a cell of the node that is already focused counts; double-clicks on headers,
            // empty space or another node are ignored.
            if ((hit == null) || (hit.Node != treeInstructions.FocusedNode) ||
                (hit.HitInfoType != HitInfoType.Cell))
            {
                return;
            }
            var node = treeInstructions.FocusedNode;

            // Source is required because GetNodeInstruction may fall back to the document's
            // content table.
            if ((node != null) && (Source != null))
            {
                DisplayInstructionCard(node);
            }
        }

        private void InstructionTreeView_Resize(object sender, EventArgs e)
        {
            // Example: with MinExtra 90, if the preview shrinks to 60 while the tree is taller
            // than 90, SplitPosition drops by 30 and the preview is back to 90.
            if ((instructionPreview.Height < splitterMiddle.MinExtra) && (treeInstructions.Height > splitterMiddle.MinSize))
            {
                // Skipped while the hosting form is minimized, so collapsed client sizes do not
                // move the split.
                if (!(this.TopLevelControl is Form ) || ((this.TopLevelControl as Form).WindowState != FormWindowState.Minimized)) {
                    splitterMiddle.SplitPosition -= (splitterMiddle.MinExtra - instructionPreview.Height);
                }
            }
        }

        private void popupTreeMenu_BeforePopup(object sender, CancelEventArgs e)
        {
            var hit = treeInstructions.CalcHitInfo(treeInstructions.PointToClient(Control.MousePosition));

            // Outside a cell every link is hidden, but the menu is not cancelled.
            if ((hit == null) || (hit.HitInfoType != HitInfoType.Cell))
            {
                foreach (BarItemLink link in popupTreeMenu.ItemLinks)
                {
                    link.Visible = false;
                }

                return;
            }
            else
            {
                // Restores links that an earlier popup outside a cell hid.
                foreach (BarItemLink link in popupTreeMenu.ItemLinks)
                {
                    link.Visible = true;
                }
            }

            treeInstructions.Focus();

            // A right-clicked node that is not focused is put into Selection through multi-select,
            // so focus does not move; barButtonView_ItemClick reads Selection[0], and CloseUp
            // switches multi-select off again.
            if (hit.Node != treeInstructions.FocusedNode)
            {
                treeInstructions.OptionsSelection.MultiSelect = true;
                treeInstructions.Selection.Set(hit.Node);
            }
        }

        private void popupTreeMenu_CloseUp(object sender, EventArgs e)
        {
            treeInstructions.OptionsSelection.MultiSelect = false;
        }

        private void barButtonView_ItemClick(object sender, ItemClickEventArgs e)
        {
            // With an empty selection the click does nothing.
            if (treeInstructions.Selection.Count <= 0)
            {
                return;
            }
            var node = treeInstructions.Selection[0];

            if (node != null)
            {
                DisplayInstructionCard(node);
            }
        }

        private void treeInstructions_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
        }

        /// <summary>
        /// Resolves the instruction behind the node; a null node is ignored.
        /// </summary>
        private void DisplayInstructionCard(TreeListNode node)
        {
            if (node == null)
            {
                return;
            }
            var instruction = GetNodeInstruction(node);
        }

        /// <summary>
        /// Shows the focused node's instruction in the preview, or clears the preview when no node
        /// is focused.
        /// </summary>
        private void DisplayPreview()
        {
            var node = treeInstructions.FocusedNode;

            if (node == null)
            {
                instructionPreview.DisplayedObject = null;

                return;
            }
            instructionPreview.DisplayedObject = GetNodeInstruction(node);
        }

        private Instruction GetNodeInstruction(TreeListNode node)
        {
            if (node == null)
            {
                return null;
            }
            // The node's Tag is tried first; the content table is consulted only when the Tag
            // holds no Instruction.
            var instruction = node.Tag as Instruction;

            if (instruction == null)
            {
                // Relies on the node Id being the index of its row in the document's content
                // table.
                var row = Source._GetContent().Rows[node.Id];

                if (row != null)
                {
                    // The displayed object is treated as a runtime object list indexed by that
                    // row; anything other than an Instruction yields null.
                    instruction = CommonUtils.Cast<IRuntimeObjectList>(DisplayedObject)[row] as Instruction;
                }
            }

            return instruction;
        }

        /// <summary>
        /// Переопределение отображения данных
        /// </summary>
        protected override void DisplayData()
        {
            var _ = Source;
        }

        /// <summary>
        /// Режим загрузки
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                return "List";
            }
        }

        #endregion
    }
}
