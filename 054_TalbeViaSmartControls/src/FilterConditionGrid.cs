/*
 * Edits a filter's conditions as rows of a DevExpress grid, each row holding a linked table, a
 * column of it, a relational operator, a value type, a value and a logical operator joining it to
 * the next row. DisplayData must be called first: it loads the table links for LinkTableID, builds
 * the lookup editors, binds them to the columns and then fills the grid from DisplayedFilter or
 * starts it with one empty row. During editing, the CustomRowCellEdit handlers refill each lookup
 * from the cells to its left in the same row, and the EditValueChanged handlers clear the cells to
 * the right when an earlier choice changes. The fields links, linkTable and selectedTableID are
 * shared by all these handlers. ApplyChanges writes the rows back into DisplayedFilter as
 * conditions, turning relative dates, the current user and parameter references into concrete
 * values. Cell edits, new rows and deletions set a change flag that HasChanges reports.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;
using TalbeVia.GuiBase;
using TalbeVia.CommonTypes;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using Talbevia.Client.CommonTypes;
using log4net;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.SmartControls
{    
    /// <summary>
    /// Описывает грид условий
    /// </summary>
    public class FilterConditionGrid : UserControl
    {
        /// <summary>
        /// Logger used only by GetUsingParameterList, to record a Parameter row whose value is not
        /// an integer.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private Panel panelGrid;
        private GridControl grid;
        private GridView gridView;
        private GridColumn TableName;
        private GridColumn ColumnName;
        private GridColumn RelOperID;
        private GridColumn ValueType;
        private GridColumn ValueData;
        private GridColumn LogOperID;
        private Container components;

        /// <summary>
        /// Идентификатор обьекта связи
        /// </summary>
        public Guid LinkTableID { get; set; }

        public Object ParameterID { get; set; }

        /// <summary>
        /// Фильтр
        /// </summary>
        public Filter DisplayedFilter { get; set; }

        public Object ParameterValue { get; private set; }

        public Object SelectedTableID { get; private set; }

        /// <summary>
        /// Таблица с данными параметров
        /// </summary>
        public DataTable ParameterTable { get; set; }
        
        public Object ParameterType { get; private set; }

        public IDocumentViewDocument MainBObj { get; set; }

        // Редактор для столбца Table
        RepositoryItemLookUpEdit cboTable;
        // Редактор для столбца
        RepositoryItemLookUpEdit cboColumnName;
        // Редактор для столбца
        RepositoryItemLookUpEdit cboRelOper;
        // Редактор для столбца
        RepositoryItemLookUpEdit cboValueType;
        // Редактор для столбца
        RepositoryItemLookUpEdit cboValueData;

        /// <summary>
        /// Lookup editor for the LogOperID column; picking And or Or on the last row also appends a
        /// new row (see cboLogOper_EditValueChanged).
        /// </summary>
        RepositoryItemLookUpEdit cboLogOper;

        // Редактор для поля значения, для значения типа "Число"
        RepositoryItemSpinEdit editValueData;

        /// <summary>
        /// Public delegate field, invoked only when non-null, right before InitValueDataParameters
        /// reads ParameterTable for a ValueData cell of type Parameter; it receives the grid view
        /// as sender and the CustomRowCellEditEventArgs.
        /// </summary>
        public EventHandler GetParameters;

        // Список связей        
        AbstractTable links;
        /// <summary>
        /// Table links loaded for LinkTableID in InitializeEditColumn; fills the table lookup and
        /// is passed to links.SelectTableID to turn a row's TableName back into a table id.
        /// </summary>
        DataTable linkTable;
        /// <summary>
        /// Set by cell edits, new rows and deletions; read through HasChanges and cleared only
        /// through Changed.
        /// </summary>
        bool changeFlag;

        /// <summary>
        /// Table id of the row most recently resolved by the editor handlers, shared so that the
        /// ColumnName, RelOperID and ValueType lists are built for the same table. When a row has
        /// no table name it keeps the id left by the previous row.
        /// </summary>
        Guid selectedTableID;

        /// <summary>
        /// Exposes the inner view; the public methods here read and count rows through it as well.
        /// </summary>
        public DevExpress.XtraGrid.Views.Grid.GridView Grid
        {
            get { return gridView; }
        }

        public FilterConditionGrid()
        {
            InitializeComponent();

            // InitializeComponent leaves the view read-only, so editing is switched on here.
            // Grouping, sorting and filtering are off, so data row indices follow the visual order
            // that ApplyChanges turns into condition order.
            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsView.ShowGroupPanel = false;
            gridView.OptionsCustomization.AllowSort = false;
            gridView.OptionsCustomization.AllowFilter = false;
            gridView.OptionsBehavior.Editable = true;

            // CellValueChanging fires while the editor value is still changing, so the flag is set
            // before the value is committed.
            gridView.CellValueChanging += gridView_CellValueChanging;
            // CustomRowCellEdit picks editors for drawn cells and CustomRowCellEditForEditing for
            // the active editor; both rebuild the cascading lookups from the row's own cells.
            gridView.CustomRowCellEdit += new CustomRowCellEditEventHandler(gridView_CustomRowCellEdit);
            gridView.CustomRowCellEditForEditing += new CustomRowCellEditEventHandler(gridView_CustomRowCellEditForEditing);

            // Обработка события добавления строки в таблицу
            gridView.InitNewRow += new InitNewRowEventHandler(FilterConditionGrid_InitNewGridRow);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Получить список используемых параметров в фильтре.
        /// </summary>
        /// <returns>Словарь: ключ - номер параметра (id), значение - номер строки с параметром</returns>
        public Dictionary<int, int> GetUsingParameterList()
        {
            // Keyed by parameter number; the value is the first data row index that uses it,
            // because later duplicates are skipped.
            Dictionary<int, int> parameters = new Dictionary<int, int>();
            if (Grid.DataRowCount == 0)
                return parameters;

            for (int i = 0; i < Grid.DataRowCount; i++)
            {
                DataRow row = Grid.GetDataRow(i);
                // Rows with an empty ValueType are skipped; the type is compared as text against
                // the integer value of OperandType.Parameter.
                if (!string.IsNullOrEmpty(row["ValueType"].ToString()))
                {
                    if (row["ValueType"].ToString() == ((int)OperandType.Parameter).ToString())
                    {
                        int id = 0;
                        try
                        {
                            // A Parameter row whose value is not an integer is logged and skipped,
                            // so one bad row does not stop the scan.
                            id = int.Parse(row["ValueData"].ToString());
                        }
                        catch(Exception e)
                        {                            
                            log.Error(@"Таблица условий некорректно заполнена! В поле ""Значение"" - не параметр: ", e);
                            continue;                            
                        }
                        
                        // Ids of zero or below are ignored; e.g. rows 0 and 3 both naming
                        // parameter 2 yield the single entry 2 -> 0.
                        if (id > 0 && !parameters.ContainsKey(id))
                            parameters.Add(id, i);
                    }
                }
            }
            return parameters;
        }

        /// <summary>
        /// Отобразить условия на грид
        /// </summary>
        public void DisplayData()
        {
            // The editors must exist before ApplySchemaVisibleColumns attaches them to the
            // columns; this call also reloads linkTable, which every later table-id lookup uses.
            InitializeEditColumn();    
            ApplySchemaVisibleColumns();

            // A filter in state New is not bound here; the grid gets a first empty row instead,
            // and AddRow binds the transformed filter itself when no data source is set yet.
            if (DisplayedFilter != null && DisplayedFilter.State != ObjectState.New)
            {
                DataTable dt = FilterHelper.TransformConditions(DisplayedFilter);

                gridView.GridControl.DataSource = dt;
            }
            else
            {
                AddRow();
            }
        }

        /// <summary>
        /// Проверка незаполненных полей
        /// </summary>
        public string CheckForBlankFields()
        {                       
            // Returns the localized caption of the first empty field found, scanning rows top to
            // bottom and, within a row, table, column, operator, value type, value and logical
            // operator; an empty grid reports the table column.
            if (Grid.DataRowCount == 0)            
                return TalbeViaResourceManager.Instance.GetString("FormsGroup", "colTableName");            

            for (int i = 0; i < Grid.DataRowCount; i++)
            {
                DataRow row = Grid.GetDataRow(i);
                if (string.IsNullOrEmpty(row["TableName"].ToString()))
                {               
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "colTableName");
                }

                if (string.IsNullOrEmpty(row["ColumnName"].ToString()))
                {
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "colColumnName");
                }

                if (string.IsNullOrEmpty(row["RelOperID"].ToString()))
                {
                    return TalbeViaResourceManager.Instance.GetString("FormsGroup", "colRelOperID");
                }

                // ValueType and ValueData are required unless RelOperID reads "7" or "8"; the
                // operator is compared as text with those numbers' strings.
                if (row["RelOperID"].ToString().CompareTo(7.ToString()) != 0
                    && row["RelOperID"].ToString().CompareTo(8.ToString()) != 0)
                {
                    if (string.IsNullOrEmpty(row["ValueType"].ToString()))
                    {
                        return TalbeViaResourceManager.Instance.GetString("FormsGroup", "colValueType");
                    }
                    if (string.IsNullOrEmpty(row["ValueData"].ToString()))
                    {                        
                        return TalbeViaResourceManager.Instance.GetString("FormsGroup", "colValueData");
                    }                                    
                }

                // Every row except the last must carry a logical operator; e.g. with three rows,
                // rows 0 and 1 need LogOperID and row 2 does not.
                if (Grid.DataRowCount > (i + 1))
                {
                    if (string.IsNullOrEmpty(row["LogOperID"].ToString()))
                    {
                        return TalbeViaResourceManager.Instance.GetString("FormsGroup", "colLogOperID");
                    }
                }
            }
            //Ошибок нет, пустая строка
            return string.Empty;
        }

        public bool HasChanges()
        {
            return changeFlag;
        }

        /// <summary>
        /// Sets the change flag directly; this is the only place that can clear it.
        /// </summary>
        public void Changed(bool fl)
        {
            changeFlag = fl;
        }

        public void RefreshData()
        {
            // Rebinds the grid from DisplayedFilter without rebuilding editors or adding a row; a
            // filter with no conditions leaves the current data source in place.
            if (DisplayedFilter != null && DisplayedFilter.Conditions.Count > 0)
            {
                DataTable dt = FilterHelper.TransformConditions(DisplayedFilter);

                gridView.GridControl.DataSource = dt;
            }
        }

        /// <summary>
        /// Применить изменения для условий :
        /// - Очистить условия
        /// - Создать условия заново
        /// - Построить фильтр
        /// </summary>
        public void ApplyChanges(List<FilterParameterInfo> parameters)
        {
            // Either argument being null leaves the filter untouched; otherwise its conditions are
            // rebuilt from scratch, one per data row, in row order.
            if (DisplayedFilter == null || parameters == null)
                return;            

            DisplayedFilter.Conditions.Clear();

            for (int i = 0; i < Grid.DataRowCount; i++)
            {
                // A row with no value type is treated as a plain Value and passed to
                // CreateCondition without rewriting.
                OperandType valueType = OperandType.Value;
                DataRow row = Grid.GetDataRow(i);
                if (row["ValueType"] != DBNull.Value && !string.IsNullOrEmpty(row["ValueType"].ToString()))
                {
                    valueType = (OperandType)Convert.ToInt32(row["ValueType"]);
                }
                
                switch (valueType)
                {
                    case OperandType.Parameter:
                        // A parameter reference is kept only if a parameter with that number
                        // exists whose TypeDatabaseID equals the data type of the row's column;
                        // the column type is found by resolving the row's table name through
                        // linkTable and reading that table's columns. Otherwise ValueData is
                        // blanked.
                        if (parameters.Count > 0 && !string.IsNullOrEmpty(row["ValueData"].ToString()))
                        {
                            DataTable tableColumns = links.CreateColumns(links.SelectTableID(row["TableName"].ToString(), linkTable));
                            DataType typeColumn = FilterHelper.GetDataType(row["ColumnName"].ToString(), tableColumns);                            
                            FilterParameterInfo tmp = parameters.Find(prm => prm.Number.ToString() == row["ValueData"].ToString() && (prm.TypeDatabaseID == typeColumn ));
                            if (tmp != null)
                            {
                                row["ValueData"] = tmp.Number;
                            }
                            else
                            {
                                row["ValueData"] = string.Empty;
                            }
                        }
                        else
                        {
                            row["ValueData"] = string.Empty;
                        }

                        break;

                    case OperandType.CurrentDate:
                        if (row["ValueData"] != DBNull.Value && !string.IsNullOrEmpty(row["ValueData"].ToString()))
                        {
                            // The row itself is rewritten: a day offset becomes an absolute date,
                            // e.g. -7 gives the date a week before today, and the type becomes
                            // ValueDateTime in numeric form ("d" format). After this the grid
                            // shows the fixed date, and a later call treats it as one. An empty
                            // offset stays empty.
                            row["ValueData"] = DateTime.Today.AddDays(Convert.ToDouble(row["ValueData"]));
                        }
                        row["ValueType"] = OperandType.ValueDateTime.ToString("d");
                        break;

                    case OperandType.CurrentMonth:
                        if (row["ValueData"] != DBNull.Value && !string.IsNullOrEmpty(row["ValueData"].ToString()))
                        {
                            // Same rewrite with a month offset; e.g. 1 gives today's date next
                            // month.
                            row["ValueData"] = DateTime.Today.AddMonths(Convert.ToInt32(row["ValueData"]));
                        }
                        row["ValueType"] = OperandType.ValueDateTime.ToString("d");
                        break;

                    case OperandType.CurrentYear:
                        if (row["ValueData"] != DBNull.Value && !string.IsNullOrEmpty(row["ValueData"].ToString()))
                        {
                            // Same rewrite with a year offset; e.g. -1 gives today's date last
                            // year.
                            row["ValueData"] = DateTime.Today.AddYears(Convert.ToInt32(row["ValueData"]));
                        }
                        row["ValueType"] = OperandType.ValueDateTime.ToString("d");
                        break;

                    case OperandType.CurrentUser:
                        // The name of the user running ApplyChanges is stored as a plain Value, so
                        // the saved condition holds that fixed name.
                        row["ValueData"] = ObjectManager.Instance.CurrentUser.Name;
                        row["ValueType"] = OperandType.Value.ToString("d");
                        break;
                }

                // CreateCondition receives the row after these rewrites, with the row index as the
                // condition's position.
                FilterConditionInfo condition = DisplayedFilter.CreateCondition(i, row);
                DisplayedFilter.Conditions.Add(condition);
            }
        }

        /// <summary>
        /// Проинициализировать колонку редактирования
        /// </summary>
        void InitializeEditColumn()
        {
            // The link source is created only on the first call and reused afterwards, while its
            // link table is reloaded on every call.
            long linkId = CommonUtils.ConvertToLong(LinkTableID);
            if(links == null)
                links = new AbstractTable(linkId);

            linkTable = links.LoadTableLinks(linkId);

            // Each call creates new repository items with fresh handlers;
            // ApplySchemaVisibleColumns must run afterwards to attach them, or the columns keep
            // the previous items.
            cboTable = new RepositoryItemLookUpEdit() { Name = "cboTable" };
            // The table lookup is filled from linkTable's FromTableName and FromTableDisplayLabel
            // columns.
            ObjectListGridView.FillComboBox(linkTable, "FromTableName", "FromTableDisplayLabel", cboTable);
            cboTable.EditValueChanged += cboTable_EditValueChanged;

            cboColumnName = new RepositoryItemLookUpEdit() { Name = "cboColumnName", NullText = string.Empty };
            cboColumnName.EditValueChanged += cboColumnName_EditValueChanged;
            
            cboRelOper = new RepositoryItemLookUpEdit() { Name = "cboRelOper", NullText = string.Empty };
            cboRelOper.EditValueChanged += cboRelOper_EditValueChanged;

            cboValueType = new RepositoryItemLookUpEdit() { Name = "cboValueType", NullText = string.Empty };
            cboValueType.EditValueChanged += cboValueType_EditValueChanged;
            
            // cboValueData serves both the Value and Parameter types; editValueData is an
            // integer-only spin editor for the day, month or year offsets.
            cboValueData = new RepositoryItemLookUpEdit() { Name = "cboValueData", NullText = string.Empty };
            editValueData = new RepositoryItemSpinEdit() { IsFloatValue = false };

            cboLogOper = new RepositoryItemLookUpEdit() { Name = "cboLogOper" };
            // Logical operators come from the fixed list built by FilterHelper, using its
            // DatabaseID and DisplayLabel columns.
            ObjectListGridView.FillComboBox(FilterHelper.CreateLogOper(), "DatabaseID", "DisplayLabel", cboLogOper);
            cboLogOper.EditValueChanged += cboLogOper_EditValueChanged;
        }

        /// <summary>
        /// Проинициализировать колонку редактирования
        /// </summary>
        void InitColumnName(Guid tableID)
        {
            // The lookup's column set is cleared before refilling it from the chosen table's
            // columns.
            cboColumnName.Columns.Clear();
            // Получаем список полей по выбранной таблице
            DataTable columnData = links.CreateColumns(tableID);

            if (tableID == GuidHelper.GetGuid(Talbevia.Client.CommonTypes.Constants.Table.HISTORY_TREE))
            {
                // Убираем из списка видов
                // Тип, Уровень, ОК.
                List<long> exceptColumns = new List<long>
                {
                    9475,
                    3511,
                    9508
                };

                // Clone copies only the schema; the matching rows are imported so the reduced list
                // keeps the same columns.
                DataTable histFilter = columnData.Clone();

                // Aggregate joins the ids with commas, the first one without a leading comma,
                // giving an expression of the form "NumericID not in (a,b,c)".
                var filterExpr = string.Format("NumericID not in ({0})",
                    exceptColumns.Aggregate("",
                        (x, y) => x.Length == 0 ? y.ToString(CultureInfo.InvariantCulture) : String.Concat(x, ",", y)));

                var filteredRows = columnData.Select(filterExpr);

                foreach (var dataRow in filteredRows)
                {
                    histFilter.ImportRow(dataRow);
                }

                columnData = histFilter;
            }

            // InitValueDataColumn and the Parameter branches later read this lookup's data source,
            // so it must be filled for the row's table first.
            ObjectListGridView.FillComboBox(columnData, "Name", "DisplayLabel", cboColumnName);
        }

        /// <summary>
        /// Builds the operator list from the column's type; for the RTF file table the list is cut
        /// down to the Contains operator alone.
        /// </summary>
        void InitRelOper(string columnName, Guid tableID)
        {
            cboRelOper.Columns.Clear();
            DataTable colRelOper = links.SelectColumnTypes(columnName, tableID);
            if (tableID == GuidHelper.GetGuid(Constants.Table.RTF_FILE))
            {
                DataTable tempTable = colRelOper.Clone();

                // The enum is written as its integer into the Select expression, so only rows
                // whose NumericID equals Contains remain.
                var filterExpr = string.Format("NumericID = {0}", (int)RelativeOperation.Contains);
                var filteredRows = colRelOper.Select(filterExpr);

                foreach (var dataRow in filteredRows)
                {
                    tempTable.ImportRow(dataRow);
                }

                colRelOper = tempTable;
            }
            ObjectListGridView.FillComboBox(colRelOper, "NumericID", "Caption", cboRelOper);
        }

        /// <summary>
        /// clear is always false here. A null list from CreateValueTypes makes the editor
        /// read-only; since the item is shared, that state holds for every row until the next call.
        /// </summary>
        void InitValueType(int relID, string colName, Guid tableID)
        {
            cboValueType.Columns.Clear();
            bool clear = false;
            DataTable valueTypes = FilterHelper.CreateValueTypes(tableID, relID, links.SelectColumnType(colName, tableID), clear);
            cboValueType.ReadOnly = valueTypes == null;
            ObjectListGridView.FillComboBox(valueTypes, "ID", "Name", cboValueType);
        }

        /// <summary>
        /// The value list is derived from cboColumnName's current data source, so InitColumnName
        /// must already have run for the same table.
        /// </summary>
        void InitValueDataColumn(string colName)
        {          
            cboValueData.Columns.Clear();
            DataTable tempTable = cboColumnName.DataSource as DataTable;
            DataTable propValues = FilterHelper.CreatePropValues(tempTable, colName);
            ObjectListGridView.FillComboBox(propValues, "NumericID", "DisplayLabel", cboValueData);
            cboValueData.ReadOnly = false;       
        }

        /// <summary>
        /// Offers only parameters whose DataTypeID equals the column's data type, keyed by
        /// FilterNumber. With no parameters at all the editor is read-only; with parameters but no
        /// match it is an empty, editable list.
        /// </summary>
        void InitValueDataParameters(DataType colType)
        {            
            cboValueData.Columns.Clear();
            if(ParameterTable != null && ParameterTable.Rows.Count > 0)
            {
                DataTable dt = ParameterTable.Clone();

                // The enum is inserted as a number into the Select expression, e.g. "DataTypeID =
                // 3".
                DataRow[] rows = ParameterTable.Select("DataTypeID = " + (int)colType);
                for(int i = 0;i < rows.Length;i++)
                {
                    dt.ImportRow(rows[i]);
                }
                                
                ObjectListGridView.FillComboBox(dt, "FilterNumber", "DisplayLabel", cboValueData);
                cboValueData.ReadOnly = false;
            }
            else
                cboValueData.ReadOnly = true;
        }

        /// <summary>
        /// Определить редактор для ячейки
        /// </summary>
        void gridView_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // Runs for each drawn cell; every branch reads the cells to the left in the same row
            // and refills the lookup its column uses. The items are shared between rows, so a
            // list's content follows whichever row was handled last.
            switch (e.Column.FieldName)
            {
                // The table list comes from linkTable and does not depend on the row, so it is not
                // rebuilt.
                case "TableName":
                    {
                        break;
                    }
                case "ColumnName":
                    {
                        object tableName = gridView.GetRowCellValue(e.RowHandle, "TableName");
                        // Both a missing and an empty table name skip the rebuild; the first
                        // breaks out, the second returns.
                        if (tableName == null || tableName == DBNull.Value)
                            break;

                        if (string.IsNullOrEmpty(tableName.ToString()))
                        {
                            return;
                        }

                        // Получаем Идентификатор выбранной таблицы, save to context
                        selectedTableID = links.SelectTableID(tableName.ToString(), linkTable);

                        InitColumnName(selectedTableID);

                        break;
                    }
                case "RelOperID":
                    {
                        object columnName = gridView.GetRowCellValue(e.RowHandle, "ColumnName");
                        if (columnName == null || columnName == DBNull.Value)
                            break;

                        if (string.IsNullOrEmpty(columnName.ToString()))
                        {
                            return;
                        }

                        // Получаем Идентификатор выбранной таблицы
                        object tableName = gridView.GetRowCellValue(e.RowHandle, "TableName");
                        // selectedTableID is refreshed only when this row has a table name;
                        // otherwise the id left by the last handled row is used.
                        if (tableName != null && tableName != DBNull.Value && !string.IsNullOrEmpty(tableName.ToString())) 
                            selectedTableID = links.SelectTableID(tableName.ToString(), linkTable);

                        InitRelOper(columnName.ToString(), selectedTableID);
                        break;
                    }
                case "ValueType":
                    {
                        object columnName = gridView.GetRowCellValue(e.RowHandle, "ColumnName");
                        if (columnName == null || columnName == DBNull.Value)
                            break;

                        if (string.IsNullOrEmpty(columnName.ToString()))
                        {
                            return;
                        }

                        object tableName = gridView.GetRowCellValue(e.RowHandle, "TableName");
                        if (tableName != null && tableName != DBNull.Value && !string.IsNullOrEmpty(tableName.ToString()))
                            selectedTableID = links.SelectTableID(tableName.ToString(), linkTable);

                        object rel_id = gridView.GetRowCellValue(e.RowHandle, "RelOperID");
                        // The value type list needs a chosen operator; a value that cannot be
                        // converted leaves RelID at -1 and skips the rebuild.
                        if (string.IsNullOrEmpty(rel_id.ToString()) == true)
                            break;
                        
                        int RelID = -1;

                        try
                        {
                            RelID = Convert.ToInt32(rel_id);
                        }
                        catch { }

                        if (RelID <= -1)
                            break;

                        InitValueType(RelID, columnName.ToString(), selectedTableID);
                        break;
                    }
                case "ValueData":
                    {
                        object valueType = gridView.GetRowCellValue(e.RowHandle, "ValueType");
                        // The value editor needs both a value type and a column; either one empty
                        // leaves the default editor.
                        if (string.IsNullOrEmpty(valueType.ToString()))
                            break;

                        object colName = gridView.GetRowCellValue(e.RowHandle, "ColumnName");
                        if (string.IsNullOrEmpty(colName.ToString()))
                            break;

                        int valType = -1;
                        try
                        {
                            valType = Convert.ToInt32(valueType);
                        }
                        catch { }

                        if (valType == -1)
                            break;
                        
                        // Value and Parameter get the lookup list, the relative date types the
                        // integer spinner for an offset, ValueDateTime unlocks the column's own
                        // editor, and any other type locks it.
                        switch ((OperandType)valType)
                        {
                            case OperandType.Value:
                                {
                                    InitValueDataColumn(colName.ToString());
                                    e.RepositoryItem = cboValueData;
                                    break;
                                }

                            case OperandType.Parameter:
                                {
                                    if (GetParameters != null)
                                        GetParameters(sender, e);

                                    DataType dataType = FilterHelper.GetDataType(colName.ToString(), cboColumnName.DataSource as DataTable);

                                    InitValueDataParameters(dataType);
                                    e.RepositoryItem = cboValueData;
                                    // When the filtered parameter list is empty, the stored value
                                    // is cleared so the cell does not keep a parameter number the
                                    // list cannot offer.
                                    if (cboValueData.DataSource == null || (cboValueData.DataSource is DataTable && (cboValueData.DataSource as DataTable).Rows.Count == 0))
                                        gridView.SetRowCellValue(e.RowHandle, "ValueData", string.Empty);

                                    break;
                                }

                            case OperandType.ValueDateTime:
                                {
                                    e.RepositoryItem.ReadOnly = false;
                                    break;
                                }
                            case OperandType.CurrentDate:
                            case OperandType.CurrentMonth:
                            case OperandType.CurrentYear:
                                {
                                    e.RepositoryItem = editValueData;
                                    e.RepositoryItem.ReadOnly = false;
                                    break;
                                }
                            default:
                                // Any other type, CurrentUser included, gets a locked editor;
                                // ApplyChanges fills CurrentUser's value itself.
                                e.RepositoryItem.ReadOnly = true;
                                break;
                        }

                        break;
                    }
            }
        }

        /// <summary>
        /// Runs when an editor is activated and repeats the refilling for that row, so the list
        /// being edited matches the row being edited even after other rows were drawn.
        /// </summary>
        void gridView_CustomRowCellEditForEditing(object sender, CustomRowCellEditEventArgs e)
        {
            object tableName = gridView.GetRowCellValue(e.RowHandle, "TableName");
            if (tableName != null && tableName != DBNull.Value && !string.IsNullOrEmpty(tableName.ToString()))
                selectedTableID = links.SelectTableID(tableName.ToString(), linkTable);

            // Nothing can be built until some table id has been resolved.
            if (selectedTableID == Guid.Empty)
            {
                return;
            }

            // The column list depends only on the table, so it is rebuilt before the column name
            // is read.
            if (e.Column.FieldName == "ColumnName")
            {
                InitColumnName(selectedTableID);
                return;
            }

            object columnName = gridView.GetRowCellValue(e.RowHandle, "ColumnName");
            if (columnName == null || columnName == DBNull.Value)
                return;

            // The remaining lists also need the row's column, checked just above.
            if (e.Column.FieldName == "RelOperID")
            {
                InitRelOper(columnName.ToString(), selectedTableID);
                return;
            }
            
            if (e.Column.FieldName == "ValueType")
            {                
                // An operator that is empty or cannot be converted leaves RelID at -1 and the
                // value type list as it was.
                object rel_id = gridView.GetRowCellValue(e.RowHandle, "RelOperID");
                if (!string.IsNullOrEmpty(rel_id.ToString()))
                {
                    int RelID = -1;
                    try
                    {
                        RelID = Convert.ToInt32(rel_id);
                    }
                    catch { }

                    if (RelID > -1)
                    {
                        InitValueType(RelID, columnName.ToString(), selectedTableID);
                    }
                }
                return;
            }

            if (e.Column.FieldName == "ValueData")
            {
                object valueType = gridView.GetRowCellValue(e.RowHandle, "ValueType");
                if (valueType == null || valueType == DBNull.Value)
                    return;
                
                int valType = -1;
                try
                {
                    valType = Convert.ToInt32(valueType);
                }
                catch { }

                // Only Parameter swaps the editor here; for other types the editor is left as the
                // event supplied it.
                if (valType == (int)OperandType.Parameter)
                {
                    if (GetParameters != null)
                        GetParameters(sender, e);

                    DataType dataType = FilterHelper.GetDataType(columnName.ToString(), cboColumnName.DataSource as DataTable);

                    InitValueDataParameters(dataType);                    
                    e.RepositoryItem = cboValueData;
                }
            }
        }

        void gridView_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // The flag is never reset by edits, so changing a cell and changing it back still
            // counts as a change.
            changeFlag = true;
        }

        void FilterConditionGrid_InitNewGridRow(object sender, InitNewRowEventArgs e)
        {
            // A new row counts as a change; the view is refreshed after it is initialized.
            changeFlag = true;
            Grid.RefreshData();
        }

        /// <summary>
        /// Picking a table resets the focused row's dependent cells: column, value type and value
        /// to empty strings and the operator to null.
        /// </summary>
        void cboTable_EditValueChanged(object sender, EventArgs e)
        {
            // Сброс данных
            object colName = string.Empty;
            object relOperID = null;
            object valType = string.Empty;
            object valData = string.Empty;

            // Получаем Идентификатор выбранной таблицы
            long tableID = 0;
            LookUpEdit cboTableName = sender as LookUpEdit;
            if (cboTableName != null)
            {
                // With no selected row, the table id stays 0.
                DataRowView rowView = cboTableName.GetSelectedDataRow() as DataRowView;
                if (rowView != null)
                {
                    DataRow row = rowView.Row;
                    // The selected lookup row's FromTableID is converted to a long; this id, not
                    // the cell text, decides the preset below.
                    tableID = CommonUtils.ConvertTo<long>(row["FromTableID"]);
                }
            }

            bool set = false;

            // A table id of -1 presets the column to "Text" and the operator to Contains, and
            // builds both lists for the Guid that GuidHelper derives from -1.
            if (tableID == -1)
            {
                colName = "Text";
                relOperID = (int)RelativeOperation.Contains;                

                InitColumnName(GuidHelper.GetGuid(tableID));
                InitRelOper("Text", GuidHelper.GetGuid(tableID));

                set = true;
            }

            gridView.SetRowCellValue(gridView.FocusedRowHandle, "ColumnName", colName);
            gridView.SetRowCellValue(gridView.FocusedRowHandle, "RelOperID", relOperID);
            gridView.SetRowCellValue(gridView.FocusedRowHandle, "ValueType", valType);
            gridView.SetRowCellValue(gridView.FocusedRowHandle, "ValueData", valData);            

            if (set)
            {
                // Inside one update, focus passes over RelOperID onto ValueData, so with the
                // column and operator preset the user lands on the value cell.
                gridView.BeginUpdate();
                gridView.FocusedColumn = RelOperID;
                gridView.FocusedColumn = ValueData;
                gridView.EndUpdate();
            }
        }
        
        void cboColumnName_EditValueChanged(object sender, EventArgs e)
        {
            
            // A new column invalidates operator, value type and value; the operator gets null, as
            // in cboTable_EditValueChanged, while the others get empty strings.
            gridView.SetRowCellValue(gridView.FocusedRowHandle, "RelOperID", null);
            gridView.SetRowCellValue(gridView.FocusedRowHandle, "ValueType", string.Empty);
            gridView.SetRowCellValue(gridView.FocusedRowHandle, "ValueData", string.Empty);
        }

        void cboRelOper_EditValueChanged(object sender, EventArgs e)
        {
            LookUpEdit cboRel = sender as LookUpEdit;
            if (cboRel == null)
                return;

            try
            {
                // A value that cannot be converted throws and is swallowed below, leaving the row
                // unchanged.
                RelativeOperation relOper = (RelativeOperation)Convert.ToInt32(cboRel.EditValue);

                var noUseValue = new List<RelativeOperation>
                {
                    RelativeOperation.EqualToFirst,
                    RelativeOperation.NotBlank
                };

                // EqualToFirst and NotBlank take no value, so value type and value are cleared.
                if (noUseValue.Contains(relOper))
                {
                    gridView.SetRowCellValue(gridView.FocusedRowHandle, "ValueType", string.Empty);
                    gridView.SetRowCellValue(gridView.FocusedRowHandle, "ValueData", string.Empty);
                }
            }
            catch
            {
            }
        }

        void cboValueType_EditValueChanged(object sender, EventArgs e)
        {
            // A new value type clears the value, because the value editor and its list depend on
            // the type.
            gridView.SetRowCellValue(gridView.FocusedRowHandle, "ValueData", string.Empty);
        }

        void cboLogOper_EditValueChanged(object sender, EventArgs e)
        {
            LookUpEdit cboLogOper = sender as LookUpEdit;
            if (cboLogOper == null)
                return;

            try
            {
                // Only on the last row, or when no data row is focused, does choosing And or Or
                // store the operator at once and append a row; on other rows the choice goes
                // through the normal cell edit.
                if (gridView.FocusedRowHandle < 0 || gridView.FocusedRowHandle == gridView.RowCount - 1)
                {
                    LogicalOperation logOper = (LogicalOperation)Convert.ToInt32(cboLogOper.EditValue);
                    if (logOper == LogicalOperation.Or || logOper == LogicalOperation.And)
                    {
                        gridView.SetRowCellValue(gridView.FocusedRowHandle, "LogOperID", cboLogOper.EditValue);
                        AddRow();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Добавление пустой строки в грид
        /// </summary>
        public void AddRow()
        {
            // An unbound grid is first bound to the filter's conditions, so the new row goes into
            // that table.
            if (gridView.GridControl.DataSource == null && DisplayedFilter != null)
            {
                DataTable dt = FilterHelper.TransformConditions(DisplayedFilter);
                gridView.GridControl.DataSource = dt;
            }

            // An empty grid always gets a row; otherwise a row is added only when the last data
            // row has a column chosen, so repeated calls never stack blank rows.
            if (gridView.RowCount == 0)
            {
                Grid.AddNewRow();
            }
            else
            {
                int currentRow = gridView.DataRowCount - 1;
                // Проверка на пустую строку - выход из функции
                object val = gridView.GetRowCellValue(currentRow, "ColumnName");
                if (val == null || val == DBNull.Value || string.IsNullOrEmpty(val.ToString())==true)
                    return;


                if (gridView.DataRowCount > 0)
                {
                    // Проверка колонки операции
                    val = gridView.GetRowCellValue(currentRow, "LogOperID");
                    if (string.IsNullOrEmpty(val.ToString()))
                    {
                        // согласно ТЗ добавить операцию И на случай, когда в предыдушей Строке было совпадение, а в данной строке условие не заполнено
                        gridView.SetRowCellValue(currentRow, "LogOperID", "1");                        
                    }
                }

                Grid.AddNewRow();
            }
        }

        /// <summary>
        /// Удаление строки из грида
        /// </summary>        
        public void DeleteRow(int currentRow)
        {
            // -1 means the focused row. Deleting the last of several rows clears the operator of
            // the row above, which then links to nothing; a row whose ColumnName reads back as
            // null is not deleted.
            if (currentRow == -1)
                currentRow = Grid.FocusedRowHandle;

            if (gridView.GetRowCellValue(currentRow, "ColumnName") != null)
            {
                if (currentRow > 0 && currentRow == gridView.RowCount - 1) // Минус последняя строка
                {
                    // Очищаем логическую операцию для последним строки
                    gridView.SetRowCellValue(currentRow - 1, "LogOperID", string.Empty);
                }
                Grid.DeleteRow(currentRow);                
                changeFlag = true;
            }
        }

        public void DeleteRows()
        {
            // Rows are deleted from the bottom so the indices still to visit stay valid; the flag
            // is set even when the grid was already empty.
            for (int i = Grid.DataRowCount - 1; i >= 0; --i)
            {
                DeleteRow(i);
            }
            changeFlag = true;
        }

        /// <summary>
        /// Убрать значение строки
        /// </summary>
        /// <param name="rowNum"></param>
        public void RemoveValueFromRow(int rowNum)
        {
            // Indices outside the data rows are ignored.
            if (rowNum >= 0 && rowNum < gridView.DataRowCount)
            {
                gridView.SetRowCellValue(rowNum, "ValueData", string.Empty);
            }
        }

        protected void ApplySchemaVisibleColumns()
        {
            var cols = gridView.Columns;

            // Применить флаги видимости
            for (var i = cols.Count - 1; i >= 0; i--)
            {
                switch (cols[i].FieldName)
                {
                    case "TableName":
                        cols[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colTableName");
                        cols[i].ColumnEdit = cboTable;
                        cols[i].Visible = true;
                        break;
                    case "ColumnName":
                        cols[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colColumnName");
                        cols[i].ColumnEdit = cboColumnName;
                        cols[i].Visible = true;
                        break;
                    case "LogOperID":
                        cols[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colLogOperID");
                        cols[i].ColumnEdit = cboLogOper;
                        cols[i].Visible = true;
                        break;
                    case "RelOperID":
                        cols[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colRelOperID");
                        cols[i].ColumnEdit = cboRelOper;
                        cols[i].Visible = true;
                        break;
                    case "ValueType":
                        cols[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colValueType");
                        cols[i].ColumnEdit = cboValueType;
                        cols[i].Visible = true;
                        break;
                    case "ValueData":
                        cols[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colValueData");
                        cols[i].Visible = true;
                        break;
                    default:
                        cols.RemoveAt(i);
                        break;
                }
            }

            // Widths are fitted after captions change, since localized captions can differ in
            // length.
            gridView.BestFitColumns();
        }

        /// <summary>
        /// Builds a docked panel holding the grid and its six columns; the view starts non-editable
        /// and the constructor switches editing on.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelGrid = new Panel();
            this.grid = new GridControl();
            this.gridView = new GridView();
            this.TableName = new GridColumn();
            this.ColumnName = new GridColumn();
            this.LogOperID = new GridColumn();
            this.RelOperID = new GridColumn();
            this.ValueType = new GridColumn();
            this.ValueData = new GridColumn();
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
            this.panelGrid.Size = new Size(657, 421);
            this.panelGrid.TabIndex = 1;
            // 
            // grid
            // 
            this.grid.Dock = DockStyle.Fill;
            this.grid.Location = new Point(0, 0);
            this.grid.MainView = this.gridView;
            this.grid.Name = "grid";
            this.grid.Size = new Size(657, 421);
            this.grid.TabIndex = 1;
            this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { this.gridView });
            // 
            // gridView
            // 
            this.gridView.Appearance.HorzLine.BackColor = SystemColors.ControlLight;
            this.gridView.Appearance.HorzLine.Options.UseBackColor = true;
            this.gridView.Appearance.VertLine.BackColor = SystemColors.ControlLight;
            this.gridView.Appearance.VertLine.Options.UseBackColor = true;
            this.gridView.Columns.AddRange(new GridColumn[] {
                this.TableName,
                this.ColumnName,
                this.LogOperID,
                this.RelOperID,
                this.ValueType,
                this.ValueData});
            this.gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
            this.gridView.GridControl = this.grid;
            this.gridView.GroupPanelText = "GroupPanelText";
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.AutoExpandAllGroups = true;
            this.gridView.OptionsBehavior.Editable = false;
            this.gridView.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsView.ShowIndicator = false;
            // 
            // TableName
            // 
            this.TableName.Caption = "TableName";
            this.TableName.FieldName = "TableName";
            this.TableName.Name = "TableName";
            this.TableName.Visible = true;
            this.TableName.VisibleIndex = 0;
            // 
            // ColumnName
            // 
            this.ColumnName.Caption = "ColumnName";
            this.ColumnName.FieldName = "ColumnName";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.Visible = true;
            this.ColumnName.VisibleIndex = 1;
            // 
            // LogOperID
            // 
            this.LogOperID.Caption = "LogOperID";
            this.LogOperID.FieldName = "LogOperID";
            this.LogOperID.Name = "LogOperID";
            this.LogOperID.Visible = true;
            this.LogOperID.VisibleIndex = 5;
            // 
            // RelOperID
            // 
            this.RelOperID.Caption = "RelOperID";
            this.RelOperID.FieldName = "RelOperID";
            this.RelOperID.Name = "RelOperID";
            this.RelOperID.Visible = true;
            this.RelOperID.VisibleIndex = 2;
            // 
            // ValueType
            // 
            this.ValueType.Caption = "ValueType";
            this.ValueType.FieldName = "ValueType";
            this.ValueType.Name = "ValueType";
            this.ValueType.Visible = true;
            this.ValueType.VisibleIndex = 3;
            // 
            // ValueData
            // 
            this.ValueData.Caption = "ValueData";
            this.ValueData.FieldName = "ValueData";
            this.ValueData.Name = "ValueData";
            this.ValueData.Visible = true;
            this.ValueData.VisibleIndex = 4;
            // 
            // FilterConditionGrid
            // 
            this.Controls.Add(this.panelGrid);
            this.Name = "FilterConditionGrid";
            this.Size = new Size(657, 421);
            this.panelGrid.ResumeLayout(false);
            ((ISupportInitialize)(this.grid)).EndInit();
            ((ISupportInitialize)(this.gridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
