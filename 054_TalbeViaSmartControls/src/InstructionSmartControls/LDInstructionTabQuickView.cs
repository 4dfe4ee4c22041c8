/*
 * Shows a read-only grid with one row per receiver of an instruction. Each row holds the
 * receiver's personal instruction data or, when there is none, the common data stored under
 * Guid.Empty. prepareDataSource fills the cached quickView table, and prepareGridView then binds a
 * subset of its columns and sets captions, visibility and editors. Focusing a row records its
 * receiver ID and reports it to InstructionDataProvider unless refreshMode is set.
 * setItemByRecieverID moves that focus by ID, and RefreshQuickView sets refreshMode so the focus
 * change caused by rebinding is not reported.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;

using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;

using TalbeVia.BusinessObjects;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LdInstructionTabQuickView : LDInstructionSimpleBase
    {
        #region Members

        /// <summary>
        /// Cached table whose schema is copied once from the common instruction's raw data. Later
        /// loads only clear and refill its rows.
        /// </summary>
        private System.Data.DataTable quickView;

        /// <summary>
        /// Set by RefreshQuickView and cleared by the next FocusedRowChanged call that finds a data
        /// row, so that one focus change does not reach the data provider.
        /// </summary>
        protected bool refreshMode;
        /// <summary>
        /// Receiver ID of the focused row. It is Guid.Empty until a row has been focused.
        /// </summary>
        protected Guid selectedRecieverID;
        #endregion

        #region Constructors

        /// <summary>
        /// Nothing is loaded here, and displayedInstructionObject must be assigned before LoadData
        /// is called.
        /// </summary>
        public LdInstructionTabQuickView() : base()
        {
            InitializeComponent();
        }

        public LdInstructionTabQuickView(Instruction instruction) : base(instruction)
        {
            this.InitializeComponent();
            // Assigned before LoadData because prepareDataSource reads the instruction's personal
            // instructions and receiver list.
            displayedInstructionObject = instruction;

            this.LoadData();
        }

        #endregion

        #region Properties

        public Guid SelectedRecieverID
        {
            get { return this.selectedRecieverID; }
        }

        #endregion

        #region Pulic Methods

        public override void LoadData()
        {
            this.LoadQuickView();
        }

        public void LoadQuickView()
        {
            this.prepareDataSource();
            this.prepareGridView();
        }

        /// <summary>
        /// Runs the same steps as LoadQuickView, but the flag stops the focus change caused by
        /// rebinding from being sent to the data provider.
        /// </summary>
        public void RefreshQuickView()
        {
            this.refreshMode = true;
            this.prepareDataSource();
            this.prepareGridView();
        }

        #endregion

        #region Private Methods

        private void prepareDataSource()
        {
            try
            {
                Instruction personalInstruction;

                // On the first load only, the column schema comes from the common instruction
                // under Guid.Empty. Without one the table stays null and the grid is not bound.
                if (this.quickView == null)
                {
                    this.displayedInstructionObject.PersonalInstructions.TryGetValue(Guid.Empty, out personalInstruction);
                    if (personalInstruction != null)
                    {
                        this.quickView = new DataTable();
                        foreach (DataColumn dataColumn in personalInstruction.MainInstructionRawData.Columns)
                        {
                            // Only column names and types are copied and no primary key is set, so
                            // each later LoadDataRow appends a new row.
                            this.quickView.Columns.Add(new DataColumn(dataColumn.ColumnName, dataColumn.DataType));
                        }
                    }
                }
                else
                {
                    this.quickView.Clear();
                }


                if (this.quickView != null)
                {
                    // For example, receiver A with its own personal instruction and receiver B
                    // without one give two rows. A gets its own data labelled "Персональные", and
                    // B gets the common data labelled "Общие".
                    foreach (SubjectInfo subject in this.displayedInstructionObject.ReceiverList)
                    {
                        string reciverName = "Персональные";
                        this.displayedInstructionObject.PersonalInstructions.TryGetValue(subject.ID, out personalInstruction);

                        if (personalInstruction == null)
                        {
                            this.displayedInstructionObject.PersonalInstructions.TryGetValue(Guid.Empty, out personalInstruction);
                            reciverName = "Общие";
                        }

                        // With acceptChanges true, LoadDataRow adds the raw item values as a new
                        // row, which is always the last row. The raw data schema must include the
                        // receiver columns written below.
                        this.quickView.LoadDataRow(personalInstruction.MainInstructionRawData.RawItems, true);

                        DataRow row = quickView.Rows[quickView.Rows.Count - 1];
                        row["ReceiverName2"] = reciverName;
                        row["ReceiverID"] = subject.ID;
                        row["ReceiverName"] = subject.Name;

                        // Commits the overwritten receiver values so the row stays in the
                        // Unchanged state.
                        row.AcceptChanges();
                    }
                }
            }
            catch(Exception ex)
            {
                // Any failure while building rows is shown in a message box instead of being
                // rethrown, and rows added before the failure stay in the table.
                ResourceMessageBox.Show(this, "Ошибка подготовки данных для режима быстрого просмотра: \n\n" + ex.ToString());
            }
        }

        private void prepareGridView()
        {
            // There is nothing to bind when prepareDataSource found no common instruction.
            if (this.quickView == null)
            {
                return;
            }

            // Columns are cleared so the grid rebuilds them from the new data source, and the
            // lookups by field name below rely on that.
            this.gridQuickViewView.Columns.Clear();

            // ToTable creates a new table holding only these fields in this order. ReceiverID and
            // ReceiverName2 come first so the two RemoveAt(0) calls at the end drop them from the
            // grid.
            this.gridQuickView.DataSource = quickView.DefaultView.ToTable(false, new String[] 
            {
                "ReceiverID",
                "ReceiverName2",
                "ReceiverName",
                "ExecInterval",
                "StartDate",
                "ExecutionDate",
                "Subject",
                "Text",
                "InitiatorName",
                "ReportReceiverName",
                "Control",
                "ExecAuditorName",
                "Priority",
                "BaseDocumentNumber",
                "Copies"
            });

            this.gridQuickViewView.Columns["ReceiverName2"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colType", "");

            this.gridQuickViewView.Columns["ReceiverName"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridReceiver", "");
            this.gridQuickViewView.Columns["ReceiverName"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridReceiver", "");
            this.gridQuickViewView.Columns["ExecInterval"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lbGridlExecutionTime", "");
            this.gridQuickViewView.Columns["StartDate"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridStartDate", "");
            this.gridQuickViewView.Columns["ExecutionDate"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridExecDate", "");
            this.gridQuickViewView.Columns["Subject"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lbGridlSubject", "");
            this.gridQuickViewView.Columns["Text"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridInstructionText", "");
            this.gridQuickViewView.Columns["InitiatorName"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridInitiator", "");
            this.gridQuickViewView.Columns["ReportReceiverName"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lbGridlReportReceiver", "");
            this.gridQuickViewView.Columns["Control"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridControl", "");
            this.gridQuickViewView.Columns["ExecAuditorName"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridExecAuditor", "");
            this.gridQuickViewView.Columns["Priority"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridControlType", "");
            this.gridQuickViewView.Columns["BaseDocumentNumber"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridDocument", "");
            this.gridQuickViewView.Columns["Copies"].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblGridCopies", "");


            // Only receiver, interval, dates, subject and text stay visible; the other columns
            // remain bound but hidden.
            this.gridQuickViewView.Columns["ReceiverName2"].Visible = false;
            this.gridQuickViewView.Columns["InitiatorName"].Visible = false;
            this.gridQuickViewView.Columns["ReportReceiverName"].Visible = false;
            this.gridQuickViewView.Columns["Control"].Visible = false;
            this.gridQuickViewView.Columns["ExecAuditorName"].Visible = false;
            this.gridQuickViewView.Columns["Priority"].Visible = false;
            this.gridQuickViewView.Columns["BaseDocumentNumber"].Visible = false;
            this.gridQuickViewView.Columns["Copies"].Visible = false;

            // RealColumnEdit is the editor the grid actually uses for the column, so these lines
            // make the default editors read-only.
            this.gridQuickViewView.Columns["ReceiverName2"].RealColumnEdit.ReadOnly = true;
            this.gridQuickViewView.Columns["ExecInterval"].RealColumnEdit.ReadOnly = true;
            this.gridQuickViewView.Columns["StartDate"].RealColumnEdit.ReadOnly = true;
            this.gridQuickViewView.Columns["ExecutionDate"].RealColumnEdit.ReadOnly = true;
            this.gridQuickViewView.Columns["Control"].RealColumnEdit.ReadOnly = true;
            this.gridQuickViewView.Columns["Priority"].RealColumnEdit.ReadOnly = true;
            this.gridQuickViewView.Columns["BaseDocumentNumber"].RealColumnEdit.ReadOnly = true;

            // Read-only memo editors show up to four lines, and with AutoHeight and the view's
            // RowAutoHeight the rows grow to fit the text.
            RepositoryItemMemoEdit receiverName = new RepositoryItemMemoEdit();
            receiverName.LinesCount = 4;
            receiverName.AutoHeight = true;
            receiverName.ReadOnly = true;
            this.gridQuickViewView.Columns["ReceiverName"].ColumnEdit = receiverName;

            RepositoryItemMemoEdit initiatorName = new RepositoryItemMemoEdit();
            initiatorName.LinesCount = 4;
            initiatorName.AutoHeight = true;
            initiatorName.ReadOnly = true;
            this.gridQuickViewView.Columns["InitiatorName"].ColumnEdit = initiatorName;

            RepositoryItemMemoEdit reportReceiverName = new RepositoryItemMemoEdit();
            reportReceiverName.LinesCount = 4;
            reportReceiverName.AutoHeight = true;
            reportReceiverName.ReadOnly = true;
            this.gridQuickViewView.Columns["ReportReceiverName"].ColumnEdit = reportReceiverName;

            RepositoryItemMemoEdit controlName = new RepositoryItemMemoEdit();
            controlName.LinesCount = 4;
            controlName.AutoHeight = true;
            controlName.ReadOnly = true;
            this.gridQuickViewView.Columns["ExecAuditorName"].ColumnEdit = controlName;

            RepositoryItemMemoEdit baseDocumentNumber = new RepositoryItemMemoEdit();
            baseDocumentNumber.LinesCount = 4;
            baseDocumentNumber.AutoHeight = true;
            baseDocumentNumber.ReadOnly = true;
            this.gridQuickViewView.Columns["BaseDocumentNumber"].ColumnEdit = baseDocumentNumber;

            RepositoryItemMemoEdit subject = new RepositoryItemMemoEdit();
            subject.LinesCount = 4;
            subject.AutoHeight = true;
            subject.ReadOnly = true;
            this.gridQuickViewView.Columns["Subject"].ColumnEdit = subject;

            RepositoryItemMemoEdit text = new RepositoryItemMemoEdit();
            text.LinesCount = 4;
            text.ReadOnly = true;
            this.gridQuickViewView.Columns["Text"].ColumnEdit = text;

            RepositoryItemMemoEdit copies = new RepositoryItemMemoEdit();
            copies.LinesCount = 4;
            copies.ReadOnly = true;
            this.gridQuickViewView.Columns["Copies"].ColumnEdit = copies;


            // Drops the grid columns ReceiverID and ReceiverName2 after their setup. The values
            // stay in the bound rows, where FocusedRowChanged and setItemByRecieverID read
            // ReceiverID.
            this.gridQuickViewView.Columns.RemoveAt(0);
            this.gridQuickViewView.Columns.RemoveAt(0);
        }

        /// <summary>
        /// Scans row handles from 0 to RowCount - 1 and focuses the first row whose ReceiverID
        /// matches; with no match the focus is left as it was. Moving the focus raises
        /// FocusedRowChanged, which reports the receiver to the provider unless refreshMode is set.
        /// </summary>
        public void setItemByRecieverID(Guid recieverID)
        {
            for (int i = 0; i < this.gridQuickViewView.RowCount; i++)
            {
                DataRowView dataRow = gridQuickViewView.GetRow(i) as DataRowView;
                if ((dataRow != null) && ((Guid)(dataRow.Row["ReceiverID"]) == recieverID))
                {
                    this.gridQuickViewView.FocusedRowHandle = i;
                    break;
                }
            }
        }

        #endregion

        #region Event Handlers

        private void gridQuickViewView_FocusedRowChanged(object sender, DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventArgs e)
        {
            // GetDataRow returns null when no data row is focused, such as on an empty grid. The
            // early return then leaves refreshMode set.
            DataRow dataRow = this.gridQuickViewView.GetDataRow(this.gridQuickViewView.FocusedRowHandle);
            if (dataRow == null)
            {
                return;
            }

            // The ID is stored for SelectedRecieverID even during a refresh; only the provider
            // call is skipped.
            this.selectedRecieverID = (Guid)dataRow["ReceiverID"];

            if ((this.InstructionDataProvider != null) && (!this.refreshMode))
            {
                this.InstructionDataProvider.SetLastRecieverShortcutMenuOfReceivers(this.selectedRecieverID);
            }

            this.refreshMode = false;
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the grid to fill the control, turns off filtering, grouping and their menus,
        /// enables row auto height and wires FocusedRowChanged.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            this.gridQuickView = new DevExpress.XtraGrid.GridControl();
            this.gridQuickViewView = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridQuickView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridQuickViewView)).BeginInit();
            this.SuspendLayout();
            // 
            // gridQuickView
            // 
            this.gridQuickView.Dock = System.Windows.Forms.DockStyle.Fill;
            gridLevelNode1.RelationName = "Level1";
            this.gridQuickView.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gridQuickView.Location = new System.Drawing.Point(0, 0);
            this.gridQuickView.MainView = this.gridQuickViewView;
            this.gridQuickView.Name = "gridQuickView";
            this.gridQuickView.Size = new System.Drawing.Size(518, 428);
            this.gridQuickView.TabIndex = 0;
            this.gridQuickView.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridQuickViewView});
            // 
            // gridQuickViewView
            // 
            this.gridQuickViewView.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.gridQuickViewView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridQuickViewView.GridControl = this.gridQuickView;
            this.gridQuickViewView.Name = "gridQuickViewView";
            this.gridQuickViewView.OptionsCustomization.AllowFilter = false;
            this.gridQuickViewView.OptionsCustomization.AllowGroup = false;
            this.gridQuickViewView.OptionsFilter.AllowFilterEditor = false;
            this.gridQuickViewView.OptionsMenu.EnableFooterMenu = false;
            this.gridQuickViewView.OptionsMenu.EnableGroupPanelMenu = false;
            this.gridQuickViewView.OptionsMenu.ShowDateTimeGroupIntervalItems = false;
            this.gridQuickViewView.OptionsMenu.ShowGroupSortSummaryItems = false;
            this.gridQuickViewView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridQuickViewView.OptionsView.RowAutoHeight = true;
            this.gridQuickViewView.OptionsView.ShowFilterPanelMode = DevExpress.XtraGrid.Views.Base.ShowFilterPanelMode.Never;
            this.gridQuickViewView.OptionsView.ShowGroupExpandCollapseButtons = false;
            this.gridQuickViewView.OptionsView.ShowGroupPanel = false;
            this.gridQuickViewView.FocusedRowChanged += new DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler(this.gridQuickViewView_FocusedRowChanged);
            // 
            // LdInstructionTabQuickView
            // 
            this.Controls.Add(this.gridQuickView);
            this.Name = "LdInstructionTabQuickView";
            ((System.ComponentModel.ISupportInitialize)(this.gridQuickView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridQuickViewView)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraGrid.GridControl gridQuickView;
        public DevExpress.XtraGrid.Views.Grid.GridView gridQuickViewView;
        private IContainer components;
    }
}
