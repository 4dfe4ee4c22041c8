/*
 * Shows the child instructions of a displayed Instruction as a multi-select tree, with a preview
 * docked on the right and a history grid docked at the bottom for the focused instruction.
 * DisplayData builds a table from the instruction through CreateCoWorkerDataSource and binds it as
 * a DataView sorted by Order. It then trims and orders the columns in ApplySchemaVisibleColumns
 * and attaches icon editors in ProcessCoWorkerIcons. When the base class raises
 * SelectedObjectChanged, the handler pushes the focused instruction into the preview and its
 * PARENTSHEAFS list into the history grid. SelectedObject, SelectedObjects, PrevInstruction and
 * NextInstruction turn tree nodes back into Instruction objects from their bound rows, and
 * DeleteSelected and ChangeInstructionOrder act on those results.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.XtraBars.Docking;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using BusinessObject = TalbeVia.BusinessObjects.Base.BusinessObject;
using IObjectListExtender = TalbeVia.BusinessObjects.Interfaces.IObjectListExtender;
using RegularBusinessObject = TalbeVia.BusinessObjects.Base.RegularBusinessObject;
using TreeListMultiSelection = DevExpress.XtraTreeList.TreeListMultiSelection;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraEditors.Repository;
using TalbeVia.BusinessObjects.Interfaces;


namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Контрол для отображения поручений документа с возможностью множественного выбора
    /// </summary>
    public class CoWorkerTreeView : ObjectListTree
    {
        /// <summary>
        /// Режим загрузки данных, который использует контрол
        /// </summary>
        protected override string LoadMode
        {
            // The base class uses this name to choose how much of each object's data to load; here
            // every attribute is requested.
            get { return "AllAttributes"; }
        }

        public CoWorkerTreeView()
        {
            // Designer setup must run first because the lines below use Tree and dockHistory.
            InitializeComponent();

            Tree.SelectImageList = null;
			// Rows are nested by matching each row's ParentID to another row's DatabaseID, so both
			// columns must exist in the table DisplayData binds.
			Tree.KeyFieldName = "DatabaseID";
			Tree.ParentFieldName = "ParentID";

            // Multi-select is what makes Tree.Selection hold more than one node for
            // SelectedObjects and DeleteSelected.
            Tree.OptionsSelection.MultiSelect = true;

            SelectedObjectChanged += CoWorkerTreeView_SelectedObjectChanged;

            // The history panel starts hidden and is not shown again anywhere in this class.
            dockHistory.Visibility = DockVisibility.Hidden;
        }

        public void RefreshSource()
        {
            // Public entry point that rebuilds the tree from the current DisplayedObject.
            DisplayData();
        }

        protected override void DisplayData()
        {
            CreateCoWorkerDataSource coWorkerDataSource = new CreateCoWorkerDataSource();

            Instruction docInstruction = DisplayedObject as Instruction;

            // A missing, unsaved (empty UID) or deleted instruction leaves nothing to show, so
            // both the loading stub and the data are hidden and no data source is built.
            if (docInstruction == null ||
                docInstruction.UID == Guid.Empty ||
                docInstruction.State == ObjectState.Deleted)
            {
                HideLoadStub();
                HideData();

                return;
            }

            if (docInstruction != null)
            {
                var ds = coWorkerDataSource.CreateFromObjectList(docInstruction);

                Tree.BeginUpdate();

                // Sorting by Order ascending gives sibling order, which PrevInstruction and
                // NextInstruction rely on; CurrentRows leaves out rows already marked deleted.
                Tree.DataSource = new DataView(ds, string.Empty, "Order ASC", DataViewRowState.CurrentRows);
                // The column setup runs after the data source is assigned, inside the
                // BeginUpdate/EndUpdate pair, so all column changes are applied in one batch.
                ApplySchemaVisibleColumns(docInstruction["CHILDSHEAFS"].Schema);

                // Auto width is turned off so the BestFitColumns call in ApplySchemaVisibleColumns
                // sets each width to its content.
                Tree.OptionsView.AutoWidth = false;

                // The raw table is also kept on Tag, next to the DataView in DataSource.
                Tree.Tag = ds;

                Tree.EndUpdate();

                HideLoadStub();

                // With zero rows the tree is hidden instead of showing an empty grid.
                if (ds.Rows.Count != 0)
                {
                    ShowData();
                }
                else
                {
                    HideData();
                }

                // Icons are built from the bound DataView, which ProcessCoWorkerIcons unwraps to
                // its table.
                ProcessCoWorkerIcons(Tree.DataSource);
            }
        }

        /// <summary>
        /// Collects (cell text, icon name) pairs for three tree columns and gives each column an
        /// editor built from those pairs; any other data source type is ignored.
        /// </summary>
        private void ProcessCoWorkerIcons(object dataSource)
        {
            DataTable coworkers; 
            if(dataSource is DataTable)
                coworkers=dataSource as DataTable;
            else if (dataSource is DataView)
                coworkers= (dataSource as DataView).Table;
            else return;

            // The two arrays run in parallel: index j pairs a tree column, whose cell text becomes
            // the key, with a source column whose value gives the icon name. For example, j = 0
            // keys the ReceiverName text to the StateNameResName value.
            string[] columns=
                new[] 
                    {
                        Tree.Columns["ReceiverName"].FieldName,
                        Tree.Columns["SendType"].FieldName,
                        Tree.Columns["InTime"].FieldName
                    };

            string[] usercolumns=
                new[] 
                    {
                        "StateNameResName",
                        "SendType", 
                        "InTime"
                    };

            ArrayList AllImages = new ArrayList();
            for (int j = 0; j < columns.Length; j++)
            {
                // A source column missing from the table gives -1, and then that tree column gets
                // no editor.
                int coworkersNumerator = coworkers.Columns.IndexOf(usercolumns[j]);
                if (-1 != coworkersNumerator)
                {
                    for (int i = 0; i < coworkers.Rows.Count; i++)
                    {
                        // A value that is not a string, such as a DBNull or a date, becomes null
                        // here and adds no pair.
                        string IconName = coworkers.Rows[i].ItemArray[coworkersNumerator] as string;
                        // For SendType, only the four known send-type texts map to icon names; any
                        // other value becomes null and is skipped.
                        if (usercolumns[1] == usercolumns[j])
                        {
                            switch (IconName)
                            {
                                case "Цепочка без отв. исполнителя":
                                    IconName = "chainedExecution";
                                    break;
                                case "Веер с отв. исполнителем":
                                    IconName = "msgBroadcastResponsible";
                                    break;
                                case "Цепочка с отв. исполнителем":
                                    IconName = "msgSequenceResponsible";
                                    break;
                                case "Веер без отв. исполнителя":
                                    IconName = "simultaniousExecution";
                                    break;
                                default:
                                    IconName = null;
                                    break;
                            }
                        }
                        // For InTime, only the overdue text is renamed to an icon; any other
                        // string passes through unchanged and is used as the icon name.
                        if (usercolumns[2] == usercolumns[j])
                        {
                            switch (IconName)
                            {
                                case "Просрочено":                                    
                                    IconName = "timeIsOver";
                                    break;                                
                            }
                        }
                        if (IconName != null)
                        {
                            // The key is the cell text of the displayed tree column in the same
                            // row, not the source value that picked the icon.
                            ObjectListGridView.ResourceNames resName =
                                new ObjectListGridView.ResourceNames(coworkers.Rows[i][columns[j]].ToString(), IconName);
                            // Duplicates are found through ArrayList.Contains, which relies on
                            // ResourceNames equality, so repeated rows add one pair.
                            if (!AllImages.Contains(resName))
                                AllImages.Add(resName);
                        }
                    }
                    // AllImages is not cleared between columns, so the editor built for a later
                    // column also holds the pairs gathered for earlier ones.
                    Tree.Columns[columns[j]].ColumnEdit = CreateRepositoryItem(AllImages);
                }
            }
        }

        /// <summary>
        /// Keeps only a fixed set of columns, sets their captions from the FormsGroup resources,
        /// and then fixes their display order.
        /// </summary>
        protected override void ApplySchemaVisibleColumns(ISchemaProvider schema)
        {
            TreeListColumnCollection columns = Tree.Columns;

            // The loop runs backwards because RemoveAt shifts later columns down; a forward loop
            // would skip the column after each removed one.
            for (int columnCount = columns.Count - 1; columnCount >= 0; columnCount--)
            {
                switch (columns[columnCount].FieldName)
                {
                    case "ReceiverName":
                        columns[columnCount].Visible = true;
						// Pinning the executor column on the left keeps it visible during
						// horizontal scrolling, and it cannot be moved, sorted or edited.
						columns[columnCount].Fixed = DevExpress.XtraTreeList.Columns.FixedStyle.Left;
                        columns[columnCount].OptionsColumn.AllowMove = false; 
						columns[columnCount].OptionsColumn.AllowSort = false; 
						columns[columnCount].OptionsColumn.ReadOnly = true;                        
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colExecutor");
                        break;
                    case "SendType":
                        columns[columnCount].Visible = true;
						columns[columnCount].OptionsColumn.AllowSort = false;                        
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSendType");
                        break;
                    case "InTime":
                        columns[columnCount].Visible = true;
						columns[columnCount].OptionsColumn.AllowSort = false;                        
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colInTime");
                        break;
                    case "StateName":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colInstrStatus");
                        break;
                    case "InstructionTypeName":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colInstrType");
                        break;
                    case "DocumentID":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colDocument");
                        break;
                    case "Text":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colInstrText");
                        break;
                    case "ReportDocument":
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colRepDoc");
                        break;
                    case "ReportText":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colRepText");
                        break;
                    case "InstructionRepeatCount":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colRepeatCount");
                        break;
                    case "InitiatorName":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colInitiator");
                        break;
                    case "ReportReceiverName":
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colRecipient");
                        break;
                    case "ExecAuditorName":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colInspector");
                        break;
                    case "CreateDateTime":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSend");
                        break;
                    case "ReadDate":
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colReadDate");
                        break;
                    case "ReportExecutionDate":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colExecute");
                        break;
                    case "StartDate":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colPlanStart");
                        break;
                    case "ExecutionDate":
						columns[columnCount].OptionsColumn.AllowSort = false;
                        columns[columnCount].Visible = true;
                        columns[columnCount].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colPlanFinish");
                        break;
                    default:
                        // Any column whose field name is not listed above is dropped from the
                        // tree.
                        columns.RemoveAt(columnCount);
                        break;
                }
            }

            // Each column is checked first because it may have been removed above or never
            // produced by the data source.
            if (columns.ColumnByFieldName("ReceiverName") != null)
            {
                columns.ColumnByFieldName("ReceiverName").VisibleIndex = 1;
            }
            if (columns.ColumnByFieldName("SendType") != null)
            {
                columns.ColumnByFieldName("SendType").VisibleIndex = 2;
            }
            if (columns.ColumnByFieldName("InTime") != null)
            {
                columns.ColumnByFieldName("InTime").VisibleIndex = 3;
            }
            // Состояния 
            if (columns.ColumnByFieldName("StateName") != null)
            {
                columns.ColumnByFieldName("StateName").VisibleIndex = 4;
            }
            // Вид поручения 
            if (columns.ColumnByFieldName("InstructionTypeName") != null)
            {
                columns.ColumnByFieldName("InstructionTypeName").VisibleIndex = 5;
            }
            // Документ 
            if (columns.ColumnByFieldName("DocumentID") != null)
            {
                columns.ColumnByFieldName("DocumentID").VisibleIndex = 6;
            }
            // Текст поручения
            if (columns.ColumnByFieldName("Text") != null)
            {
                columns.ColumnByFieldName("Text").VisibleIndex = 7;
            }
            // Несущий документ
            if (columns.ColumnByFieldName("ReportDocument") != null)
            {
                columns.ColumnByFieldName("ReportDocument").VisibleIndex = 8;
            }
            // Текст отчёта 
            if (columns.ColumnByFieldName("ReportText") != null)
            {
                columns.ColumnByFieldName("ReportText").VisibleIndex = 9;
            }
            // Повторить             
            if (columns.ColumnByFieldName("InstructionRepeatCount") != null)
            {
                columns.ColumnByFieldName("InstructionRepeatCount").VisibleIndex = 10;
            }
            // Инициатор
            if (columns.ColumnByFieldName("InitiatorName") != null)
            {
                columns.ColumnByFieldName("InitiatorName").VisibleIndex = 11;
            }
            // Получатель
            if (columns.ColumnByFieldName("ReportReceiverName") != null)
            {
                columns.ColumnByFieldName("ReportReceiverName").VisibleIndex = 12;
            }
            // Инспектор
            if (columns.ColumnByFieldName("ExecAuditorName") != null)
            {
                columns.ColumnByFieldName("ExecAuditorName").VisibleIndex = 13;
            }
            // Отправлено 
            if (columns.ColumnByFieldName("CreateDateTime") != null)
            {
                columns.ColumnByFieldName("CreateDateTime").VisibleIndex = 14;
            }
            // Прочитано 
            if (columns.ColumnByFieldName("ReadDate") != null)
            {
                columns.ColumnByFieldName("ReadDate").VisibleIndex = 15;
            }
            // Выполнено 
            if (columns.ColumnByFieldName("ReportExecutionDate") != null)
            {
                columns.ColumnByFieldName("ReportExecutionDate").VisibleIndex = 16;
            }
            // Плановое начало
            if (columns.ColumnByFieldName("StartDate") != null)
            {
                columns.ColumnByFieldName("StartDate").VisibleIndex = 17;
            }
            // Плановое окончание
            if (columns.ColumnByFieldName("ExecutionDate") != null)
            {
                columns.ColumnByFieldName("ExecutionDate").VisibleIndex = 18;
            }


			// Widths are fitted after columns are removed and reordered, so only the remaining
			// columns are measured.
			Tree.BestFitColumns();
        }

        /// <summary>
        /// Left empty, so no advanced schema handling is applied to this tree.
        /// </summary>
        protected override void ApplySchemaAdvanced(ISchemaProvider schema)
        {
        }

        /// <summary>
        /// Выбранное в дереве поручение (для единичного выбора)
        /// </summary>
        public override IDocumentViewDocument SelectedObject
        {
            get
            {
                // Returns null when nothing is displayed or the tree has no nodes.
                if (DisplayedObject == null || Tree.Nodes.Count <= 0)
                    return null;

                DataRow row = null;

                // The focused node's record is a DataRowView when the tree is bound to a DataView,
                // as DisplayData does, and a DataRow when it is bound to a table directly.
                object tmp = Tree.GetDataRecordByNode(Tree.FocusedNode);

                if (tmp is DataRowView)
                {
                    DataRowView drv = Tree.GetDataRecordByNode(Tree.FocusedNode) as DataRowView;

                    if (drv != null)
                        row = drv.Row;
                }
                else if (tmp is DataRow)
                {
                    row = Tree.GetDataRecordByNode(Tree.FocusedNode) as DataRow;
                }

                if (row == null)
                    return null;

                // The row is handed to Instruction.GetInstruction to build the result.
                Instruction result = Instruction.GetInstruction(row);

                return result;
            }
        }

        /// <summary>
        /// Список выделенных опоручений
        /// </summary>
        public List<Instruction> SelectedObjects
        {
            get
            {
                // A new list is built on every read, so each access reflects the current
                // Tree.Selection.
                List<Instruction> result = new List<Instruction>();

                TreeListMultiSelection selected = Tree.Selection;

                foreach (DevExpress.XtraTreeList.Nodes.TreeListNode node in selected)
                {
                    DataRow row = null;

                    object tmp = Tree.GetDataRecordByNode(node);

                    if (tmp is DataRowView)
                    {
                        DataRowView drv = tmp as DataRowView;

                        if (drv != null)
                            row = drv.Row;
                    }
                    else if (tmp is DataRow)
                    {
                        row = tmp as DataRow;
                    }

                    // Nodes whose record is neither a DataRowView nor a DataRow are skipped, so
                    // the list can be shorter than the selection.
                    if (row != null)
                    {
                        Instruction newInstr = Instruction.GetInstruction(row);
                        result.Add(newInstr);
                    }
                        
                }

                return result;
            }
        }

        /// <summary>
        /// Удаление выделенных поручений
        /// </summary>
        public void DeleteSelected(bool needActivate)
        {
            //Удаление выделенных поручений
            if (needActivate)
            {
                // Read before any node is deleted, because NextInstruction follows the focused
                // node's next sibling.
                Instruction nextInstruction = NextInstruction;

                // Only a project instruction after the focused one is set back to the Wait state
                // and saved immediately.
                if ((nextInstruction != null) && nextInstruction.IsProjectInstruction)
                {
                    nextInstruction.SetAttributeValue(nextInstruction.UID, "State", (int) InstructionState.Wait);
                    nextInstruction.SaveObject();
                }
            }

            // Without a displayed instruction the CHILDSHEAFS/PARENTSHEAFS clean-up is skipped,
            // but the tree nodes are still deleted below.
            Instruction docInstruction = DisplayedObject as Instruction;

            if (docInstruction != null)
            {
                // Удаление их ветви данных старших поручений 
                // (если поручения только добавились в сессии и еще не с сохранены, их необходимо удалить из UI локально)
                for (int i = SelectedObjects.Count - 1; i >= 0; i--)
                {
                    // For each selected instruction, its row is looked up by UID in the
                    // CHILDSHEAFS content table and removed if found.
                    DataTable preSchemaTable = IObjectListExtender._GetContent((IObjectList)docInstruction["CHILDSHEAFS"]);

                    // Ищем в младшей грани 
                    var schemaRowForDelete = preSchemaTable.Rows.FindEx(SelectedObjects[i].UID);

                    if (schemaRowForDelete != null)
                    {
                        preSchemaTable.Rows.Remove(schemaRowForDelete);
                    }

                    // The same UID is then removed from the PARENTSHEAFS content table, so neither
                    // list on the displayed instruction still holds it.
                    DataTable postSchemaTable = IObjectListExtender._GetContent((IObjectList)docInstruction["PARENTSHEAFS"]);

                    // Ищем в старшей грани 
                    schemaRowForDelete = postSchemaTable.Rows.FindEx(SelectedObjects[i].UID);

                    if (schemaRowForDelete != null)
                    {
                        postSchemaTable.Rows.Remove(schemaRowForDelete);
                    }
                }
            }
            // Removes the selected nodes and their rows from the bound data.
            Tree.DeleteSelectedNodes();

            object curDataSource = Tree.DataSource;

            DataTable curDataTable = null;

            // The bound source is unwrapped to its table whether it was set as a table or as a
            // DataView.
            if (curDataSource is DataTable)
            {
                curDataTable = curDataSource as DataTable;
            }
            else if (curDataSource is DataView)
            {
                curDataTable = (curDataSource as DataView).Table;
            }

            // AcceptChanges commits the deletions, so the deleted rows are dropped from the table
            // instead of staying in the Deleted state.
            curDataTable.AcceptChanges();
        }

        /// <summary>
        /// Повысить/Понизить очередь выполнения выделенного поручения
        /// </summary>
        /// <param name="step">Величина шага</param>
        public void ChangeInstructionOrder(int step)
        {
            // Acts only on the focused instruction; the selection is not used here.
            Instruction selectedInstr = SelectedObject as Instruction;

            if (selectedInstr != null)
            {
                Instruction secondInstruction = null;

                // Only -1 picks the previous sibling; any other step, such as 1 or 5, picks the
                // next one, so the size of the step is not used.
                if (step == -1)
                {
                    secondInstruction = PrevInstruction;
                }
                else
                {
                    secondInstruction = NextInstruction;
                }

                // At the first or last position there is no neighbour, and then nothing is
                // swapped.
                if (secondInstruction != null)
                {
                    // The order change is left to Instruction.SwitchOrder with the neighbouring
                    // instruction.
                    selectedInstr.SwitchOrder(secondInstruction);
                }
            }
        }

        /// <summary>
        /// Previous sibling of the focused node in the Order-sorted tree, or null when its record
        /// is neither a DataRowView nor a DataRow.
        /// </summary>
        public Instruction PrevInstruction
        {
            get
            {
                Instruction prevInstruction = null;

                // Reads FocusedNode without a null check, so a node must be focused before this
                // property is read.
                object tmp = Tree.GetDataRecordByNode(Tree.FocusedNode.PrevNode);

                if (tmp is DataRowView)
                {
                    prevInstruction = Instruction.GetInstruction(((DataRowView)tmp).Row);
                }
                else if (tmp is DataRow)
                {
                    prevInstruction = Instruction.GetInstruction((DataRow)tmp);
                }

                return prevInstruction;

            }
        }

        /// <summary>
        /// Next sibling of the focused node, built the same way as PrevInstruction; DeleteSelected
        /// and ChangeInstructionOrder use it.
        /// </summary>
        public Instruction NextInstruction
        {
            get
            {
                Instruction nextInstruction = null;

                // Reads FocusedNode without a null check, so a node must be focused before this
                // property is read.
                object tmp = Tree.GetDataRecordByNode(Tree.FocusedNode.NextNode);

                if (tmp is DataRowView)
                {
                    nextInstruction = Instruction.GetInstruction(((DataRowView)tmp).Row);
                }
                else if (tmp is DataRow)
                {
                    nextInstruction = Instruction.GetInstruction((DataRow)tmp);
                }

                return nextInstruction;

            }
        }

        /// <summary>
        /// Обработчик события изменения выбранного (в дереве) объекта
        /// </summary>
        private void CoWorkerTreeView_SelectedObjectChanged(object sender, EventArgs e)
        {
            // Nothing is updated when no instruction is focused, so the panels keep their last
            // content.
            Instruction curInstruction = SelectedObject as Instruction;

            if (curInstruction != null)
            {
                preview.DisplayedObject = curInstruction;
				// The history grid shows the focused instruction's PARENTSHEAFS list.
				gridHistory.DisplayedObject = curInstruction["PARENTSHEAFS"];
				// The panel caption comes from a resource keyed by the panel's Name, formatted
				// with the instruction's ReceiverName attribute.
				dockHistory.Text = string.Format(TalbeViaResourceManager.Instance.GetString("FormsGroup", dockHistory.Name), curInstruction.Attributes["ReceiverName"]);
			}
        }

		#region IDisposable Members

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Only managed resources are released here, and only when called with disposing
				// set to true.
				if (components != null) components.Dispose();
				
				// Unsubscribing and clearing the preview happen before base.Dispose, while the
				// child controls still exist.
				ReleaseAll();
			}

			// The base class still runs its own disposal after the local clean-up.
			base.Dispose(disposing);
		}

		private void ReleaseAll()
		{
			// Removes the handler subscribed in the constructor, so the disposed control no longer
			// reacts to selection changes.
			SelectedObjectChanged -= CoWorkerTreeView_SelectedObjectChanged;

			// Clears the preview so it no longer refers to the last focused instruction.
			preview.DisplayedObject = null;
		}

		#endregion
		
        #region WindowsFormDesignerGeneratedCode

        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
	    private IContainer components;
	    private DockManager dockManagerCoWorkler;
	    private DockPanel dockPreview;
	    private ControlContainer dockPanel2_Container;
	    private InstructionPreview preview;
	    private DockPanel dockHistory;
	    private ControlContainer dockPanel1_Container;
        private ObjectListGridView gridHistory;

		/// <summary>
		/// Builds the two dock panels under one dock manager, the preview docked on the right and
		/// the history grid docked at the bottom, each inside its own ControlContainer.
		/// </summary>
		private void InitializeComponent()
        {
            components = new Container();
		    this.dockManagerCoWorkler = new DockManager(components);
		    this.dockPreview = new DockPanel();
		    this.dockPanel2_Container = new ControlContainer();
		    this.preview = new InstructionPreview();
		    this.dockHistory = new DockPanel();
		    this.dockPanel1_Container = new ControlContainer();
		    this.gridHistory = new ObjectListGridView();
		    ((System.ComponentModel.ISupportInitialize)(this.dockManagerCoWorkler)).BeginInit();
		    this.dockPreview.SuspendLayout();
		    this.dockPanel2_Container.SuspendLayout();
		    this.dockHistory.SuspendLayout();
		    this.dockPanel1_Container.SuspendLayout();
		    this.SuspendLayout();
		    // 
		    // dockManagerCoWorkler
		    // 
		    this.dockManagerCoWorkler.Form = this;
		    this.dockManagerCoWorkler.RootPanels.AddRange(new DockPanel[] {
            this.dockHistory,
            this.dockPreview});
		    this.dockManagerCoWorkler.TopZIndexControls.AddRange(new string[] {
            "DevExpress.XtraBars.BarDockControl",
            "DevExpress.XtraBars.StandaloneBarDockControl",
            "System.Windows.Forms.StatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonStatusBar",
            "DevExpress.XtraBars.Ribbon.RibbonControl"});
		    // 
		    // dockPreview
		    // 
		    this.dockPreview.Appearance.BackColor = System.Drawing.SystemColors.Control;
		    this.dockPreview.Appearance.Options.UseBackColor = true;
		    this.dockPreview.Controls.Add(this.dockPanel2_Container);
		    this.dockPreview.Dock = DockingStyle.Right;
		    this.dockPreview.ID = new System.Guid("e8cfee4b-646d-426a-9164-4de8807643c8");
		    this.dockPreview.Location = new System.Drawing.Point(224, 0);
		    this.dockPreview.Name = "dockPreview";
		    this.dockPreview.OriginalSize = new System.Drawing.Size(200, 200);
		    this.dockPreview.Size = new System.Drawing.Size(200, 219);
		    this.dockPreview.Text = "dockPreview";
		    // 
		    // dockPanel2_Container
		    // 
		    this.dockPanel2_Container.Controls.Add(this.preview);
		    this.dockPanel2_Container.Location = new System.Drawing.Point(3, 25);
		    this.dockPanel2_Container.Name = "dockPanel2_Container";
		    this.dockPanel2_Container.Size = new System.Drawing.Size(194, 191);
		    this.dockPanel2_Container.TabIndex = 0;
		    // 
		    // preview
		    // 
		    this.preview.AutoScroll = true;
		    this.preview.AutoScrollMinSize = new System.Drawing.Size(564, 426);
		    this.preview.BackColor = System.Drawing.SystemColors.Window;
		    this.preview.BlankView = null;
		    this.preview.DisplayedObject = null;
		    this.preview.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.preview.HasBlank = false;
		    this.preview.Location = new System.Drawing.Point(0, 0);
		    this.preview.Name = "preview";
		    this.preview.ShowAttributes = true;
		    this.preview.ShowBorder = true;
		    this.preview.Size = new System.Drawing.Size(194, 191);
		    this.preview.TabIndex = 0;
		    // 
		    // dockHistory
		    // 
		    this.dockHistory.Appearance.BackColor = System.Drawing.SystemColors.Control;
		    this.dockHistory.Appearance.Options.UseBackColor = true;
		    this.dockHistory.Controls.Add(this.dockPanel1_Container);
		    this.dockHistory.Dock = DockingStyle.Bottom;
		    this.dockHistory.ID = new System.Guid("4fd25ba7-d78a-442c-a378-75f89895c7b7");
		    this.dockHistory.Location = new System.Drawing.Point(0, 219);
		    this.dockHistory.Name = "dockHistory";
		    this.dockHistory.OriginalSize = new System.Drawing.Size(200, 138);
		    this.dockHistory.Size = new System.Drawing.Size(424, 138);
		    this.dockHistory.Text = "dockHistory";
		    // 
		    // dockPanel1_Container
		    // 
		    this.dockPanel1_Container.Controls.Add(this.gridHistory);
		    this.dockPanel1_Container.Location = new System.Drawing.Point(3, 25);
		    this.dockPanel1_Container.Name = "dockPanel1_Container";
		    this.dockPanel1_Container.Size = new System.Drawing.Size(418, 110);
		    this.dockPanel1_Container.TabIndex = 0;
		    // 
		    // gridHistory
		    // 
		    this.gridHistory.AllowFiltering = true;
		    this.gridHistory.AllowGrouping = false;
		    this.gridHistory.AllowMultipleSelection = true;
		    this.gridHistory.AllowSorting = true;
		    this.gridHistory.BlankView = null;
		    this.gridHistory.ConfigurationNode = null;
		    this.gridHistory.CurrentLoadModeName = "DefaultAttributesClient";
		    this.gridHistory.CurrentSchemaName = null;
		    this.gridHistory.DelaySelection = true;
		    this.gridHistory.DisabledGroupBox = false;
		    this.gridHistory.DisplayedObject = null;
		    this.gridHistory.Dock = System.Windows.Forms.DockStyle.Fill;
		    this.gridHistory.Editable = false;
		    this.gridHistory.ExtensionColumn = "Extension";
		    this.gridHistory.FileMode = false;
		    this.gridHistory.HasBlank = false;
		    this.gridHistory.Location = new System.Drawing.Point(0, 0);
		    this.gridHistory.Name = "gridHistory";
		    this.gridHistory.NameColumn = "Name";
		    this.gridHistory.ObjectType = null;
		    this.gridHistory.RowFilter = "";
		    this.gridHistory.Size = new System.Drawing.Size(418, 110);
		    this.gridHistory.TabIndex = 0;
		    this.gridHistory.UseFilterParameterPanel = false;
		    // 
		    // CoWorkerTreeView
		    // 
		    this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		    this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		    this.Controls.Add(this.dockPreview);
		    this.Controls.Add(this.dockHistory);
		    this.Name = "CoWorkerTreeView";
		    this.Size = new System.Drawing.Size(424, 357);
		    this.Controls.SetChildIndex(this.dockHistory, 0);
		    this.Controls.SetChildIndex(this.dockPreview, 0);
		    ((System.ComponentModel.ISupportInitialize)(this.dockManagerCoWorkler)).EndInit();
		    this.dockPreview.ResumeLayout(false);
		    this.dockPanel2_Container.ResumeLayout(false);
		    this.dockHistory.ResumeLayout(false);
		    this.dockPanel1_Container.ResumeLayout(false);
		    this.ResumeLayout(false);

        }
		#endregion
    }
}
