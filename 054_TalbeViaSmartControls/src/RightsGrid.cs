/*
 * Shows a list of rights as a grid with mutually exclusive Access and Deny checkboxes for one
 * member on one object, and writes each edit back into a shared rights DataTable as a DenyRight
 * marker. ApplyObjectRights must run first: it stores the table, the member's rows and the rights
 * state, and fills the checkboxes under the _isLoading guard. Later cell edits flow through
 * Grid_CellValueChanged, which either updates a matching row or appends a new one. A pseudo row
 * with ID 0 at the top summarises and bulk-sets every column. Rows with IDs 1423 and 843 are
 * greyed, locked and left out of that summary when the rights state carries either of its two
 * flags.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using log4net;

namespace TalbeVia.SmartControls
{
    public class RightsGrid : ObjectListGridView
    {
        /// <summary>
        /// One logger shared by all instances of this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Designer container, disposed in Dispose when it has been created.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Checkbox editors for the Deny and Access columns, built in InitRepositoryItem and
        /// attached to their columns in ApplySchemaVisibleColumns.
        /// </summary>
        private RepositoryItemCheckEdit cbDeny;
        private RepositoryItemCheckEdit cbAccess;

        private bool _hasChanges; // If changes occurs in grid ...
        private bool _isLoading = false; // No changes at load
        
        // object row info ...
        private bool _isAllRightsUpdating = false;
        /// <summary>
        /// Rows of _listRights whose Member equals the current member; the array grows in
        /// Grid_CellValueChanged as new rows are added to the table.
        /// </summary>
        private DataRow[] _objectRights;
        private DataTable _listRights; // original data for objectRights
        /// <summary>
        /// Identity of the member and object being edited, copied onto each new rights row created
        /// from a grid edit.
        /// </summary>
        private Guid _member = Guid.Empty;
        private string _memberName = String.Empty;
        private long _memberTypeID= 0;
        private Guid _obj = Guid.Empty;
        /// <summary>
        /// Assigned only in ApplyObjectRights, and read by the styling, editor and
        /// change-permission code, so those handlers depend on that call having run.
        /// </summary>
        private TalbeVia.SmartControls.Rights.CurrentRightsState _rights;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AllowFiltering = false;
            this.AllowGrouping = false;
            this.AllowMultipleSelection = false;
            this.AllowSorting = false;

            gridView.OptionsCustomization.AllowColumnMoving = false;
            gridView.OptionsCustomization.AllowQuickHideColumns = false;
            gridView.OptionsMenu.EnableColumnMenu = false;
            gridView.OptionsMenu.EnableFooterMenu = false;
            gridView.OptionsMenu.EnableGroupPanelMenu = false;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.StatusBarVisible = false;
            this.Name = "RightsGrid";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Returns "ListItem" to the base list view in place of its default load mode.
        /// </summary>
        protected override string LoadMode
        {
            get
            {
                return "ListItem"; // override GridItem
            }
        }

        /// <summary>
        /// Configures a single-selection grid with no filtering, grouping or sorting, then hooks
        /// the cell events that keep Access and Deny exclusive and push edits into the rights
        /// table.
        /// </summary>
        public RightsGrid()
        {
            this.InitializeComponent();
            this.Grid.OptionsSelection.MultiSelect = false;
            this.AllowFiltering = false;
            this.AllowGrouping = false;
            this.AllowSorting = false;

            this.DisabledGroupBox = true;
            this.HasBlank = true; // "all type" pseudo row ...

            // Editors must exist before the schema step assigns them to the Access and Deny
            // columns.
            this.InitRepositoryItem();

            this.Grid.CellValueChanged += new CellValueChangedEventHandler(Grid_CellValueChanged);
            this.Grid.CellValueChanging += new CellValueChangedEventHandler(Grid_CellValueChanging);
            this.Grid.RowCellStyle += new RowCellStyleEventHandler(Grid_RowCellStyle);
            this.Grid.ShowingEditor += new CancelEventHandler(Grid_ShowingEditor);
        }


        /// <summary>
        /// Loads the checkbox state for one member: every grid row is reset to 0/0 and then set
        /// from the member's row with the same Right. For example, a row with DenyRight "-" shows
        /// Access=1, Deny=0; "+" shows Access=0, Deny=1; DBNull leaves 0/0. Loading runs between
        /// BeginUpdate and EndUpdate with _isLoading set, so these writes are not recorded as
        /// edits.
        /// </summary>
        public void ApplyObjectRights(DataTable listRights, Guid memberID, long memberTypeID, 
            string mName, Guid objectID, Rights.CurrentRightsState rights)
        {
            _listRights = listRights;
            // Keeps only this member's rows; these DataRow references stay part of _listRights, so
            // later edits to them change the table itself.
            _objectRights = _listRights.SelectEqual("Member", memberID);
            
            _member = memberID;
            _memberTypeID = memberTypeID;
            _memberName = mName;
            _obj = objectID;
            _rights = rights;

            this.Grid.BeginUpdate();
            _isLoading = true;
            for (int index = 0; index < this.Grid.DataRowCount; index++)
            {
                DataRow row = this.Grid.GetDataRow(index);
                object rightID = row["ID"];
                this.Grid.SetRowCellValue(index, "Access", 0);
                this.Grid.SetRowCellValue(index, "Deny", 0);
                foreach (DataRow r in _objectRights)
                {
                    if (rightID.Equals(r["Right"]))
                    {
                        // A "-" in DenyRight marks access; a cleared (DBNull) value leaves both boxes
                        // unchecked; any other value sets the Deny box.
                        if (string.Compare(r["DenyRight"].ToString(), "-") == 0)
                        {
                            this.Grid.SetRowCellValue(index, "Access", 1);
                            this.Grid.SetRowCellValue(index, "Deny", 0);
                        }
                        else if (!Convert.IsDBNull(r["DenyRight"]))
                        {
                            this.Grid.SetRowCellValue(index, "Access", 0);
                            this.Grid.SetRowCellValue(index, "Deny", 1);
                        }
                    }
                }
            }

            // Adds the all-rights row if needed and computes its Access and Deny values from the
            // freshly loaded rows.
            this.AddAllRightsRow();
            _isLoading = false;
            this.Grid.EndUpdate();
            this.Grid.BestFitColumns();
            
            // With no member selected the whole grid becomes read-only.
            this.Grid.OptionsBehavior.ReadOnly = (memberID == Guid.Empty);
        }

        /// <summary>
        /// Reports whether any cell edit happened since the last ChangesSaved call; loading does
        /// not set the flag in Grid_CellValueChanged.
        /// </summary>
        public override bool HasChanges()
        {
           return _hasChanges;
        }

        /// <summary>
        /// Meant to be called by the owner after it persists _listRights, so HasChanges turns false
        /// again.
        /// </summary>
        public void ChangesSaved()
        {
            _hasChanges = false;
        }

        /// <summary>
        /// Fires while a cell is being edited and enforces exclusivity: checking Deny writes 0 into
        /// Access of the same row, and checking Access writes 0 into Deny. Unchecking a box leaves
        /// the other column alone, so both boxes can end up cleared.
        /// </summary>
        private void Grid_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            _hasChanges = true;

            GridColumn denyColumn = this.Grid.Columns.ColumnByFieldName("Deny");
            GridColumn accessColumn = this.Grid.Columns.ColumnByFieldName("Access");

            // when setting deny/access - uncheck another column in the same row!
            if (e.Column == denyColumn)
            {
                // The editor value may arrive as the stored 1 or as a bool, so both forms count as
                // checked.
                if (string.Compare(e.Value.ToString(), "1") == 0 ||
                    e.Value.Equals(true))
                {
                    this.Grid.SetRowCellValue(e.RowHandle, accessColumn, 0);
                }
            }
            else if (e.Column == accessColumn)
            {
                if (string.Compare(e.Value.ToString(), "1") == 0 ||
                    e.Value.Equals(true))
                {
                    this.Grid.SetRowCellValue(e.RowHandle, denyColumn, 0);
                }
            }
        }

        /// <summary>
        /// Turns a committed cell change into a change of the rights table. The all-rights row (ID
        /// 0) is handed to SetAllRights instead. For a normal row, every matching member row gets
        /// '+' for a checked Deny, '-' for a checked Access, or DBNull when the box is cleared.
        /// After that the summary row is recalculated.
        /// </summary>
        private void Grid_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Programmatic writes during loading and summary updates set _isLoading, so they never
            // reach the table.
            if (_isLoading)
                return;

            _hasChanges = true;

            GridColumn denyColumn = this.Grid.Columns.ColumnByFieldName("Deny");
            GridColumn accessColumn = this.Grid.Columns.ColumnByFieldName("Access");            
            GridColumn fieldColumn = e.Column;                       
            // Becomes true once a member row for this right exists, so no duplicate row is added
            // later.
            bool val = false; // no exists object right?
            DataRow row = this.Grid.GetDataRow(e.RowHandle);
            long right = TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.AsLong(row, "ID");
            string rightName = TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.AsString(row, "Name");

            // 0 - All rights ...
            if (right == 0)
            {
                this.SetAllRights(fieldColumn);
                return;
            }

            if (_objectRights != null)
            {
                foreach (DataRow r in _objectRights)
                {
                    if (right == (long)TalbeVia.Common.Interfaces.CommonTypes.Utils.DataSetTools.AsLong(r, "Right"))
                    {
                        if (string.Compare(e.Value.ToString(), "1") == 0 ||
                            e.Value.Equals(true))
                        {
                            if (fieldColumn == denyColumn)
                            {
                                r["DenyRight"] = '+';
                            }
                            else if (fieldColumn == accessColumn)
                            {
                                r["DenyRight"] = '-';
                            }
                        }
                        else
                        {
                            r["DenyRight"] = DBNull.Value;
                        }
                        val = true;
                    }
                }
            }

            this.UpdateAllRightsValue(fieldColumn);

            // A new row is created only for a right with no existing member row whose box was just
            // checked; clearing a box with no row behind it changes nothing.
            if (val || // exists object right
                string.Compare(e.Value.ToString(), "0") == 0 ||
                e.Value.Equals(false)) // ignore if no deny right selected             
            {
                return;
            }

            // The new row copies the current object, member and right into both the ID-style
            // columns and the Object/Member/Right columns, and carries the display names along.
            DataRow new_row = _listRights.NewRow();

            DataSetTools.Set(new_row, "ID", _obj);
            DataSetTools.Set(new_row, "MemberID", _member);
            DataSetTools.Set(new_row, "RightID", right);

            DataSetTools.Set(new_row, "Object", _obj);
            DataSetTools.Set(new_row, "Member", _member);
            DataSetTools.Set(new_row, "Right", right);
            new_row["RightName"] = rightName;
            new_row["Name"] = _memberName;
            // ObjectType is only written for a positive member type; 0 leaves the column at its
            // default.
            if (_memberTypeID > 0)
            {
                DataSetTools.Set(new_row, "ObjectType", _memberTypeID);
            }

            if (fieldColumn == denyColumn)
            {
                new_row["DenyRight"] = '+';
            }
            else if (fieldColumn == accessColumn)
            {
                new_row["DenyRight"] = '-';
            }
                        
            // Appended to the shared table, so the owner sees the new row when it saves.
            _listRights.Rows.Add(new_row);

            // refresh "_objectRights" ...
            Array.Resize(ref _objectRights, _objectRights.Length + 1);
            _objectRights[_objectRights.Length - 1] = new_row;
        }

        /// <summary>
        /// When either rights flag is set, rows with IDs 1423 or 843 are painted light grey to mark
        /// them as locked; otherwise no styling is applied.
        /// </summary>
        private void Grid_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            if (!_rights.IsOnlyMemberWithRightToSetDocFolderRights && !_rights.IsFileCreator)
            {
                return;
            }

            object irid = this.Grid.GetRowCellValue(e.RowHandle, "ID");
            long rid = TalbeVia.Common.Interfaces.CommonTypes.Utils.CommonTools.ConvertToLong(irid); 
           
            if (rid == 1423 || rid == 843)
            {
                e.Appearance.BackColor = System.Drawing.Color.LightGray;
            }            
        }

        /// <summary>
        /// Cancels opening the Access or Deny editor on rows 1423 and 843 when either rights flag
        /// is set; the Name column is not affected here.
        /// </summary>
        private void Grid_ShowingEditor(object sender, CancelEventArgs e)
        {
            if (!_rights.IsOnlyMemberWithRightToSetDocFolderRights && !_rights.IsFileCreator)
            {
                return;
            }
            DataRow row = this.Grid.GetDataRow(this.Grid.FocusedRowHandle);
            // The ID is converted through the Guid helper to an int before comparing with the two
            // locked IDs.
            int right = TalbeVia.CommonTypes.Utils.GuidHelper.ConvertToInt(TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(row["ID"]));
            
            if (this.Grid.FocusedColumn.FieldName == "Deny" ||
                this.Grid.FocusedColumn.FieldName == "Access")
            {
                if (right == 1423 || right == 843)
                {
                    e.Cancel = true;
                }
            }            
        }
        
        /// <summary>
        /// Both editors store 1 for checked and 0 for unchecked, and share the same handlers. The
        /// actual check state comes from cbQueryCheckStateByValue, so other values such as -1 show
        /// as indeterminate even though the user cannot choose that state.
        /// </summary>
        private void InitRepositoryItem()
        {
            this.cbAccess = new RepositoryItemCheckEdit();
            this.cbAccess.BeginInit();
            this.cbAccess.Name = "cbAccess";
            this.cbAccess.ReadOnly = false;
            this.cbAccess.ValueChecked = 1;
            this.cbAccess.ValueUnchecked = 0;
            this.cbAccess.ValueGrayed = -1;
            this.cbAccess.AllowGrayed = false;
            this.cbAccess.QueryCheckStateByValue += new DevExpress.XtraEditors.Controls.QueryCheckStateByValueEventHandler(cbQueryCheckStateByValue);
            this.cbAccess.Click += new EventHandler(cb_Click);            
            this.cbAccess.EditValueChanged += new EventHandler(cb_EditValueChanged);
            this.cbAccess.EndInit();
                        
            this.cbDeny = new RepositoryItemCheckEdit();
            this.cbDeny.BeginInit();
            this.cbDeny.Name = "cbDeny";
            this.cbDeny.ReadOnly = false;
            this.cbDeny.ValueChecked = 1;
            this.cbDeny.ValueUnchecked = 0;
            this.cbDeny.ValueGrayed = -1;
            this.cbDeny.AllowGrayed = false;
            this.cbDeny.QueryCheckStateByValue += new DevExpress.XtraEditors.Controls.QueryCheckStateByValueEventHandler(cbQueryCheckStateByValue);
            this.cbDeny.Click += new EventHandler(cb_Click);            
            this.cbDeny.EditValueChanged += new EventHandler(cb_EditValueChanged);
            this.cbDeny.EndInit();
        }

        /// <summary>
        /// Posts the editor value to the grid right away, so CellValueChanged runs on each click
        /// instead of when the cell loses focus.
        /// </summary>
        private void cb_EditValueChanged(object sender, EventArgs e)
        {
            this.Grid.PostEditor();
        }

        /// <summary>
        /// Disables the clicked checkbox on a locked row: the file creator cannot change right 843,
        /// and otherwise a member with the doc-folder flag cannot change right 1423. The
        /// file-creator check wins when both flags are set.
        /// </summary>
        private void cb_Click(object sender, EventArgs e)
        {
            CheckEdit editor = sender as CheckEdit;
            if (editor == null)
            {
                return;
            }
            DataRow row = this.Grid.GetDataRow(this.Grid.FocusedRowHandle);
            long right = DataSetTools.AsLong(row, "ID");
            if (_rights.IsFileCreator)
            {
                editor.Enabled = !(right == 843);
            }
            else
            {
                if (_rights.IsOnlyMemberWithRightToSetDocFolderRights)
                {
                    editor.Enabled = !(right == 1423);
                }
            }
        }

        // DISABLE ALL FIELDS FROM EDITING in conditions
        public void EnableDisableGridElements(bool allowEdit)
        {
            // Name is skipped; it stays non-editable because ApplySchemaVisibleColumns sets that.
            foreach (GridColumn col in this.Grid.Columns)
            {
                if (col.FieldName != "Name")
                {
                    col.OptionsColumn.AllowEdit = allowEdit;
                    col.OptionsColumn.ReadOnly = !allowEdit;
                }
           }
        }

        #region Editors
        // checkEdit value event ...
        private void cbQueryCheckStateByValue(object sender, DevExpress.XtraEditors.Controls.QueryCheckStateByValueEventArgs e)
        {
            // Accepts either the stored int form or a bool. Any other value, such as the -1
            // written to the all-rights row for mixed states, maps to Indeterminate.
            if (string.Compare(e.Value.ToString(), "1") == 0 ||
                e.Value.Equals(true))
            {
                e.CheckState = CheckState.Checked;
            }
            else if (string.Compare(e.Value.ToString(), "0") == 0 ||
                e.Value.Equals(false))
            {
                e.CheckState = CheckState.Unchecked;
            }
            else
            {
                e.CheckState = CheckState.Indeterminate;
            }

            // Marks the event handled so the editor keeps the state chosen here.
            e.Handled = true;
        }
        #endregion  

        /// <summary>
        /// Shows only the Name, Access and Deny columns with localized captions and the checkbox
        /// editors, hides every other column, and then fixes the order to Name, Access, Deny. The
        /// loop runs backwards over the collection.
        /// </summary>
        protected override void ApplySchemaVisibleColumns(ISchemaProvider schema)
        {
            GridColumnCollection columns = this.Grid.Columns;
            for (int i = columns.Count - 1; i >= 0; i--)
            {
                switch (columns[i].FieldName)
                {
                    case "Name":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colRights");
                        columns[i].Visible = true;
                        columns[i].OptionsColumn.AllowEdit = false; // name can be edited only in LIST page !
                        continue;

                    case "Access":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colAccess");
                        columns[i].Visible = true;
                        columns[i].ColumnEdit = this.cbAccess;
                        columns[i].ColumnEditName = this.cbAccess.Name;
                        this.Grid.GridControl.RepositoryItems.Add(this.cbAccess);
                        continue;

                    case "Deny":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colDeny");
                        columns[i].Visible = true;
                        columns[i].ColumnEdit = this.cbDeny;
                        this.Grid.GridControl.RepositoryItems.Add(this.cbDeny);
                       continue;
                }
                columns[i].Visible = false;
            }

            // Each column may be absent from the schema, so each one is checked before it is
            // placed.
            if (columns.ColumnByFieldName("Name") != null)
                columns.ColumnByFieldName("Name").VisibleIndex = 1;
            if (columns.ColumnByFieldName("Access") != null)
                columns.ColumnByFieldName("Access").VisibleIndex = 2;
            if (columns.ColumnByFieldName("Deny") != null)
                columns.ColumnByFieldName("Deny").VisibleIndex = 3;

            this.Grid.BestFitColumns();
        }

        /// <summary>
        /// Left empty so no advanced schema settings are applied to this grid.
        /// </summary>
        protected override void ApplySchemaAdvanced(ISchemaProvider schema)
        {
        }

        /// <summary>
        /// Inserts a localized "all rights" row with ID 0 at position 0 of the displayed list when
        /// the check finds none, then sets its Access and Deny from the other rows. Nothing happens
        /// when no object is displayed.
        /// </summary>
        private void AddAllRightsRow()
        {
            if (this.DisplayedObject != null)
            {
                DataTable listContent = this.DisplayedList._GetContent();
                if (!listContent.Rows.ContainsEx(Guid.Empty))
                {
                    DataRow row = listContent.NewRow();
                    row.Set("ID", 0);
                    row["Name"] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "AllRights");
                    listContent.Rows.InsertAt(row, 0);
                }

                this.UpdateAllRightsValue(this.Grid.Columns.ColumnByFieldName("Deny"));
                this.UpdateAllRightsValue(this.Grid.Columns.ColumnByFieldName("Access"));
            }
        }

        /// <summary>
        /// Sets the all-rights row from the rows below it: it starts with the value at handle 1 and
        /// compares each later allowed row with it. If any differs, the value becomes -1, shown as
        /// indeterminate. Example: Access values 1, 1, 0 give -1; 1, 1, 1 give 1. The write runs
        /// under _isLoading so it is not treated as a user edit. The method does nothing while
        /// SetAllRights is spreading values.
        /// </summary>
        private void UpdateAllRightsValue(GridColumn rightColumn)
        {
            if (!_isAllRightsUpdating)
            {
                object value = this.Grid.GetRowCellValue(this.Grid.GetRowHandle(1), rightColumn);

                for (int index = 2; index < this.gridView.DataRowCount; index++)
                {
                    object _value = this.Grid.GetRowCellValue(this.Grid.GetRowHandle(index), rightColumn);
                    if (IsChangesAllowed(index) && !value.Equals(_value))
                    {
                        value = -1;
                        break;
                    }
                }

                _isLoading = true;
                this.Grid.SetRowCellValue(this.Grid.GetRowHandle(0), rightColumn, value);
                _isLoading = false;
            }
        }

        /// <summary>
        /// Copies the all-rights row's value in this column to every allowed row below it. Each
        /// write fires Grid_CellValueChanged and updates the table. The indeterminate -1 is never
        /// copied. The _isAllRightsUpdating flag stops UpdateAllRightsValue from recalculating the
        /// summary once per row during the loop.
        /// </summary>
        private void SetAllRights(GridColumn rightColumn)
        {
            if(!_isAllRightsUpdating)
            {
                object value = this.Grid.GetRowCellValue(this.Grid.GetRowHandle(0), rightColumn);

                if (string.Compare(value.ToString(), "1") == 0 || value.Equals(true) ||
                   string.Compare(value.ToString(), "0") == 0 || value.Equals(false)) // all empty
                {
                    _isAllRightsUpdating = true;
                    for (int index = 1; index < this.gridView.DataRowCount; index++)
                    {
                        if (IsChangesAllowed(index))
                        {
                            this.Grid.SetRowCellValue(this.Grid.GetRowHandle(index), rightColumn, value);
                        }
                    }
                    _isAllRightsUpdating = false;
                }
            }
        }

        /// <summary>
        /// With neither rights flag set every row counts as changeable; otherwise rows with IDs 843
        /// and 1423 are excluded from summary and bulk updates. The argument is passed straight to
        /// GetDataRow as a row handle.
        /// </summary>
        private bool IsChangesAllowed(int rowHandler)
        {
            if (!_rights.IsOnlyMemberWithRightToSetDocFolderRights && !_rights.IsFileCreator)
            {
                return true;
            }

            DataRow row = this.Grid.GetDataRow(rowHandler);
            long rightID = DataSetTools.AsLong(row, "ID");
            return !(rightID == 843 ||
                    rightID == 1423);
        }

    }
}
