/*
 * Edits a mail rule's conditions as rows of a DevExpress grid bound to a DataTable. The table has
 * text columns ColumnName, Operation and Value, plus an unshown ValueData column that holds each
 * condition's full value list. DisplayData rebuilds the table from DisplayedObject and clears the
 * change flag; row additions, deletions and cell edits set the flag again through Changed, which
 * also raises OnChanged and GridFocusChanged. GetMailRuleConditions turns the live rows back into
 * condition infos, and Validate and ApplyChanges both work from its result. A Value cell whose
 * attribute is tied to a vocabulary gets a lookup editor, one per vocabulary, built on first use
 * and then cached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.CommonTypes;
using log4net;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Грид условий правила почты: одна строка - одно условие (реквизит, операция, значение).
    /// </summary>
    public class MailRuleConditionGrid : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The text an unfilled cell of a new row holds.
        /// </summary>
        public const string EmptyValue = "";

        /// <summary>
        /// Operations the server applies to a mail rule condition.
        /// </summary>
        private static readonly RelativeOperation[] Operations =
        {
            RelativeOperation.Equal, RelativeOperation.NotEqual, RelativeOperation.Greater, RelativeOperation.Less,
            RelativeOperation.GreaterOrEqual, RelativeOperation.LessOrEqual, RelativeOperation.NotBlank, RelativeOperation.Blank,
            RelativeOperation.Contains, RelativeOperation.BeginsWith, RelativeOperation.EndsWith,
            RelativeOperation.NotContains, RelativeOperation.NotBeginsWith, RelativeOperation.NotEndsWith
        };

        private Panel panelGrid;
        private GridControl grid;
        private GridView gridView;
        private GridColumn ColumnName;
        private GridColumn Operation;
        private GridColumn Value;
        private RepositoryItemLookUpEdit cboColumnName;
        private RepositoryItemLookUpEdit cboOperation;
        /// <summary>
        /// Lookup editors keyed by vocabulary name, filled on first need by
        /// gridView_CustomRowCellEdit and then shared by every row of that vocabulary for the life
        /// of the control.
        /// </summary>
        private readonly Dictionary<string, RepositoryItemLookUpEdit> valueEditors = new Dictionary<string, RepositoryItemLookUpEdit>();
        /// <summary>
        /// Set by Changed, cleared by DisplayData and ApplyChanges, and read through HasChanges.
        /// </summary>
        private bool changeFlag;

        /// <summary>
        /// Правило, условия которого показаны.
        /// </summary>
        public MailRule DisplayedObject { get; set; }

        /// <summary>
        /// Called on every edit, added row and deleted row.
        /// </summary>
        public EventHandler OnChanged;

        /// <summary>
        /// Raised when the focused row or the rows' contents change.
        /// </summary>
        public event EventHandler GridFocusChanged;

        public GridView Grid
        {
            get { return gridView; }
        }

        public bool HasChanges
        {
            get { return changeFlag; }
        }

        public MailRuleConditionGrid()
        {
            InitializeComponent();

            // With grouping, sorting and filtering off, a row handle stays equal to the row's
            // position in the DataTable, which AddRow relies on when it focuses an inserted row by
            // index.
            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.OptionsCustomization.AllowSort = false;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsBehavior.Editable = true;

            cboColumnName = new RepositoryItemLookUpEdit { Name = "cboColumnName", NullText = EmptyValue };
            cboColumnName.DataSource = MailRule.MailRuleConditionTypes.ToList();
            cboColumnName.ValueMember = "Key";
            cboColumnName.DisplayMember = "Value";
            ColumnName.ColumnEdit = cboColumnName;

            cboOperation = new RepositoryItemLookUpEdit { Name = "cboOperation", NullText = EmptyValue };
            // The operation cell holds the enum's integer as a string, the same form that
            // DisplayData writes and GetMailRuleConditions parses back; the list shows the enum
            // member name.
            cboOperation.DataSource = Operations.Select(op => new KeyValuePair<string, string>(((int)op).ToString(), op.ToString())).ToList();
            cboOperation.ValueMember = "Key";
            cboOperation.DisplayMember = "Value";
            Operation.ColumnEdit = cboOperation;

            gridView.CellValueChanged += gridView_CellValueChanged;
            gridView.FocusedRowChanged += (s, e) => FireGridFocusChanged();
            gridView.CustomRowCellEdit += gridView_CustomRowCellEdit;
        }

        /// <summary>
        /// Показать условия правила; правило без условий начинается с одной пустой строки.
        /// </summary>
        public void DisplayData()
        {
            // A fresh table is built on every call, so rows added or deleted earlier are dropped
            // together with the change flag.
            var table = new DataTable();
            table.Columns.Add("ColumnName", typeof(string));
            table.Columns.Add("Operation", typeof(string));
            table.Columns.Add("Value", typeof(string));
            // The condition's whole value list; Value shows its first entry.
            table.Columns.Add("ValueData", typeof(object));

            if (DisplayedObject != null)
            {
                foreach (var condition in DisplayedObject.Conditions)
                {
                    var values = condition.ValueData ?? new object[0];
                    // A condition whose ValueData is {5, 7} shows "5" in Value and keeps the whole
                    // array in ValueData for GetMailRuleConditions.
                    table.Rows.Add(condition.ColumnName, ((int)condition.Operation).ToString(),
                                   values.Length > 0 ? Convert.ToString(values[0]) : EmptyValue, values);
                }
            }
            if (table.Rows.Count == 0)
            {
                // A rule without conditions still gets one blank row to type into;
                // GetMailRuleConditions skips that row while it stays blank.
                table.Rows.Add(EmptyValue, EmptyValue, EmptyValue, null);
            }
            // Marking the loaded rows Unchanged means a later Delete on them only flags them as
            // Deleted, which is why GetMailRuleConditions filters on that state.
            table.AcceptChanges();

            gridView.GridControl.DataSource = table;
            changeFlag = false;
            FireGridFocusChanged();
        }

        /// <summary>
        /// Добавить пустую строку; index &lt; 0 - в конец.
        /// </summary>
        public void AddRow(int index)
        {
            var table = gridView.GridControl.DataSource as DataTable;
            if (table == null)
            {
                return;
            }
            var row = table.NewRow();
            row["ColumnName"] = EmptyValue;
            row["Operation"] = EmptyValue;
            // ValueData stays unset, so GetMailRuleConditions builds this row's value list from
            // its Value cell alone.
            row["Value"] = EmptyValue;
            // An index past the end appends, so index 5 with three rows adds a fourth row at the
            // bottom.
            if (index < 0 || index >= table.Rows.Count)
            {
                table.Rows.Add(row);
            }
            else
            {
                table.Rows.InsertAt(row, index);
            }
            gridView.FocusedRowHandle = index < 0 ? gridView.DataRowCount - 1 : index;
            Changed();
        }

        /// <summary>
        /// Удалить условие в текущей строке; если строк не осталось, добавляется пустая.
        /// </summary>
        public void DeleteCurrentCondition()
        {
            var row = gridView.GetFocusedDataRow();
            if (row == null)
            {
                return;
            }
            row.Delete();
            // Deleted rows are not counted, so removing the last condition leaves the grid with
            // one new blank row.
            if (gridView.DataRowCount == 0)
            {
                AddRow(-1);
                // AddRow has already called Changed, so returning here keeps the change events
                // from being raised twice.
                return;
            }
            Changed();
        }

        /// <summary>
        /// Условия из строк грида; совсем пустые строки пропускаются. A row keeps its loaded value list
        /// while its Value cell still shows that list's first entry.
        /// </summary>
        public List<MailRuleConditionInfo> GetMailRuleConditions()
        {
            // Commits a value still held by an open cell editor, so the text typed last is read
            // too.
            gridView.PostEditor();
            var result = new List<MailRuleConditionInfo>();
            var table = gridView.GridControl.DataSource as DataTable;
            if (table == null)
            {
                return result;
            }
            // Deleted rows stay in the table until the changes are accepted, and reading their
            // fields throws, so they are filtered out by state.
            foreach (DataRow row in table.Rows.Cast<DataRow>().Where(r => r.RowState != DataRowState.Deleted))
            {
                var column = Convert.ToString(row["ColumnName"]);
                var operation = Convert.ToString(row["Operation"]);
                var value = Convert.ToString(row["Value"]);
                // Rows with nothing filled in, such as the placeholder row, yield no condition.
                if (IsEmpty(column) && IsEmpty(operation) && IsEmpty(value))
                {
                    continue;
                }
                var values = row["ValueData"] as object[];
                // The loaded list is kept only while Value still equals its first entry. For
                // example, {"A","B"} with Value "A" stays {"A","B"}; after Value is edited to "C"
                // it becomes {"C"}; after Value is cleared it becomes an empty list.
                if (values == null || values.Length == 0 || Convert.ToString(values[0]) != value)
                {
                    values = IsEmpty(value) ? new object[0] : new object[] { value };
                }
                // An operation cell that is blank or not an integer becomes the enum's default
                // value.
                int op;
                result.Add(new MailRuleConditionInfo
                               {
                                   ColumnName = column,
                                   Operation = int.TryParse(operation, out op) ? (RelativeOperation)op : default(RelativeOperation),
                                   ValueData = values
                               });
            }
            return result;
        }

        /// <summary>
        /// Проверка условий по правилам MailRule.ValidateMailRuleConditions.
        /// </summary>
        public new bool Validate()
        {
            var result = MailRule.ValidateMailRuleConditions(GetMailRuleConditions());
            if (result != MailRule.MailRuleConditionCheckResult.Valid)
            {
                log.WarnFormat("Условия правила не прошли проверку: {0}", result);
            }
            return result == MailRule.MailRuleConditionCheckResult.Valid;
        }

        /// <summary>
        /// Записать условия грида в правило.
        /// </summary>
        public void ApplyChanges()
        {
            if (DisplayedObject == null)
            {
                return;
            }
            DisplayedObject.Conditions = GetMailRuleConditions();
            changeFlag = false;
        }

        private static bool IsEmpty(string value)
        {
            // Cells that were never set read back as empty text through Convert.ToString, so they
            // count as empty here too.
            return string.IsNullOrEmpty(value) || value == EmptyValue;
        }

        private void Changed()
        {
            // The flag is set before either event is raised, so handlers of both events see
            // HasChanges as true.
            changeFlag = true;
            if (OnChanged != null)
            {
                OnChanged(this, EventArgs.Empty);
            }
            FireGridFocusChanged();
        }

        private void FireGridFocusChanged()
        {
            if (GridFocusChanged != null)
            {
                GridFocusChanged(this, EventArgs.Empty);
            }
        }

        private void gridView_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // A new attribute makes the old value meaningless.
            if (e.Column == ColumnName)
            {
                // ValueData is left as it is; GetMailRuleConditions drops it once the cleared
                // Value no longer equals its first entry.
                gridView.SetRowCellValue(e.RowHandle, "Value", EmptyValue);
            }
            Changed();
        }

        /// <summary>
        /// Values of vocabulary attributes are picked from their vocabulary (ID shown by name).
        /// </summary>
        private void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // Only the Value column gets a per-row editor; the other cells keep the lookups set in
            // the constructor.
            if (e.Column != Value)
            {
                return;
            }
            var vocabularyName = GetVocabularyName(Convert.ToString(gridView.GetRowCellValue(e.RowHandle, "ColumnName")));
            if (vocabularyName == null)
            {
                // Attributes with no vocabulary keep the column's default text editor, so their
                // value is typed freely.
                return;
            }
            RepositoryItemLookUpEdit editor;
            if (!valueEditors.TryGetValue(vocabularyName, out editor))
            {
                var vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance[vocabularyName];
                editor = new RepositoryItemLookUpEdit { NullText = EmptyValue, ValueMember = "Key", DisplayMember = "Value" };
                // Each item is keyed by its ID as text and shown by its Name, so the cell stores
                // the ID string while it shows the name.
                editor.DataSource = vocabulary.Where().Members("ID", "Name")
                    .Select(x => new KeyValuePair<string, string>(x.GetString("ID"), x.GetString("Name"))).ToList();
                valueEditors.Add(vocabularyName, editor);
            }
            e.RepositoryItem = editor;
        }

        /// <summary>
        /// The vocabulary MailRule.GetNameForVocabularyValue reads names from for this attribute.
        /// </summary>
        private static string GetVocabularyName(string column)
        {
            // Maps an attribute to its vocabulary: "ReceiverID" gives "USERS" and "CardID" gives
            // "DOCUMENTTYPES"; any other attribute gives null and keeps a free-text value.
            switch (column)
            {
                case "CreatorID":
                case "InitiatorID":
                case "ReceiverID":
                case "ATTACHEDDOCUMENTCreatorID":
                    return "USERS";
                case "InstructionTypeID":
                    return "INSTRUCTIONTYPES";
                case "CardID":
                    return "DOCUMENTTYPES";
                case "DocumentContainer":
                    return "JOURNALS";
                case "CreatorDepartmentID":
                    return "DEPARTMENTS";
                default:
                    return null;
            }
        }

        /// <summary>
        /// The FieldNames of the three columns match the DataTable's text columns; ValueData has no
        /// grid column, so it is bound but never shown.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelGrid = new Panel();
            this.grid = new GridControl();
            this.gridView = new GridView();
            this.ColumnName = new GridColumn();
            this.Operation = new GridColumn();
            this.Value = new GridColumn();
            this.panelGrid.SuspendLayout();
            ((ISupportInitialize)(this.grid)).BeginInit();
            ((ISupportInitialize)(this.gridView)).BeginInit();
            this.SuspendLayout();
            // 
            // panelGrid
            // 
            this.panelGrid.Controls.Add(this.grid);
            this.panelGrid.Dock = DockStyle.Fill;
            this.panelGrid.Location = new Point(0, 0);
            this.panelGrid.Name = "panelGrid";
            this.panelGrid.Size = new Size(513, 168);
            this.panelGrid.TabIndex = 1;
            // 
            // grid
            // 
            this.grid.Dock = DockStyle.Fill;
            this.grid.Location = new Point(0, 0);
            this.grid.MainView = this.gridView;
            this.grid.Name = "grid";
            this.grid.Size = new Size(513, 168);
            this.grid.TabIndex = 1;
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridView });
            // 
            // gridView
            // 
            this.gridView.Columns.AddRange(new GridColumn[] {
                this.ColumnName,
                this.Operation,
                this.Value});
            this.gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            this.gridView.GridControl = this.grid;
            this.gridView.Name = "gridView";
            this.gridView.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsView.ShowIndicator = false;
            // 
            // ColumnName
            // 
            this.ColumnName.Caption = "ColumnName";
            this.ColumnName.FieldName = "ColumnName";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.Visible = true;
            this.ColumnName.VisibleIndex = 0;
            // 
            // Operation
            // 
            this.Operation.Caption = "Operation";
            this.Operation.FieldName = "Operation";
            this.Operation.Name = "Operation";
            this.Operation.Visible = true;
            this.Operation.VisibleIndex = 1;
            // 
            // Value
            // 
            this.Value.Caption = "Value";
            this.Value.FieldName = "Value";
            this.Value.Name = "Value";
            this.Value.Visible = true;
            this.Value.VisibleIndex = 2;
            // 
            // MailRuleConditionGrid
            // 
            this.Controls.Add(this.panelGrid);
            this.Name = "MailRuleConditionGrid";
            this.Size = new Size(513, 168);
            this.panelGrid.ResumeLayout(false);
            ((ISupportInitialize)(this.grid)).EndInit();
            ((ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
