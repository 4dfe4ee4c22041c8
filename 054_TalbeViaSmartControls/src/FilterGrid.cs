/*
 * Shows a list of filters in an editable, single-select grid built on ObjectListGridView.
 * ApplySchemaVisibleColumns keeps only the OwnerType, Name, Comments and TableCaption columns,
 * makes them read-only and fixes their order, and adds a per-group row count. DisplayData then
 * groups rows by OwnerType and shows TableCaption only when IsSearch is set. When the
 * configuration node has no saved grid settings, it also splits the width evenly across the
 * columns. ApplySchemaAdvanced leaves the grid unchanged.
 */
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using DevExpress.XtraGrid;

namespace TalbeVia.SmartControls
{
    public class FilterGrid : ObjectListGridView
    {
        private System.ComponentModel.Container components;

        /// <summary>
        /// Read only inside DisplayData, so changing IsSearch shows or hides TableCaption the next
        /// time DisplayData runs.
        /// </summary>
        bool isSearch;
        public bool IsSearch
        {
            get { return isSearch; }
            set { isSearch = value; }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public FilterGrid()
        {
            InitializeComponent();
            
            Editable = true;
            Grid.OptionsSelection.MultiSelect = false;
        }

        /// <summary>
        /// Возвращает или задает текст, который отображается в пустом списке.
        /// </summary>
        protected override string NoElementsText
        {
            get
            {
                // Returns the fixed resource key "lblNoFilters" whatever was assigned; the setter
                // only reaches the base property. DisplayData resolves the key in the "FormsGroup"
                // resource set.
                return "lblNoFilters";
            }
            set
            {
                base.NoElementsText = value;
            }
        }

        /// <summary>
        /// Cleans up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Метод для отображения данных.
        /// </summary>
        protected override void DisplayData()
        {            
            HasBlank = true;
            // The stub text is set before base.DisplayData, so the localized text is already in
            // place when the base class shows the data.
            this.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
            base.DisplayData();
            
            GridColumn col = Grid.Columns.ColumnByFieldName("OwnerType");
            if (col != null)
            {
                // GroupIndex 0 makes OwnerType the first grouping level, and ascending order sorts
                // the groups by owner type.
                this.Grid.Columns[col.FieldName].GroupIndex = 0;
                this.Grid.Columns[col.FieldName].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
            }

            col = Grid.Columns.ColumnByFieldName("TableCaption");
            if (col != null)
            {
                // Overrides the Visible = true that ApplySchemaVisibleColumns set, so TableCaption
                // appears only in search mode.
                this.Grid.Columns[col.FieldName].Visible = isSearch;
            }
            
            Grid.OptionsView.ShowGroupPanel = false;
            object gridSettings = null;
            if (this.ConfigurationNode != null)
            {
                gridSettings = GridSettingsManager.GetGridSettings(this.ConfigurationNode);
            }
            // Widths are split evenly only when no saved settings were found. For example, Width
            // 430 with 4 visible columns gives (430 - 30) / 4 = 100 per column. The loop assigns
            // the width to every column in Columns, not only the visible ones.
            if (gridSettings == null) // устанавливаем ширину колонок
            {
                int colWidth = (this.Width - 30) / this.Grid.VisibleColumns.Count;
                foreach (GridColumn column in this.Grid.Columns)
                {
                    column.Width = colWidth;
                }
            }

        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        /// <summary>
        /// Метод для применения настроек из схемы (colmnset`а).
        /// </summary>
        /// <param name="schema">Схема данных.</param>
        protected override void ApplySchemaVisibleColumns(ISchemaProvider schema)
        {
            GridColumnCollection columns = Grid.Columns;
            // Walks backwards so that RemoveAt(i) in the default branch does not shift the indices
            // still to be visited.
            for (int i = columns.Count - 1; i >= 0; i--)
            {
                switch (columns[i].FieldName)
                {
                    case "OwnerType":
                        columns[i].Visible = true;
                        columns[i].OptionsColumn.AllowEdit = false;
                        break;

                    case "Name":
                        columns[i].Visible = true;
                        columns[i].OptionsColumn.AllowEdit = false;
                        columns[i].SortOrder = DevExpress.Data.ColumnSortOrder.Ascending;
                        break;

                    case "Comments":
                        columns[i].Visible = true;
                        columns[i].OptionsColumn.AllowEdit = false;
                        break;

                    case "TableCaption":
                        columns[i].Visible = true;
                        columns[i].OptionsColumn.AllowEdit = false;
                        break;

                    default:
                        // Any field other than the four listed is removed from the grid, not just
                        // hidden.
                        columns.RemoveAt(i);
                        break;
                }
            }

            // Puts the kept columns in a fixed left-to-right order. Each column is checked for
            // null because the data source may not supply that field.
            if (columns.ColumnByFieldName("OwnerType") != null)
                columns.ColumnByFieldName("OwnerType").VisibleIndex = 1;
            if (columns.ColumnByFieldName("Name") != null)
                columns.ColumnByFieldName("Name").VisibleIndex = 2;
            if (columns.ColumnByFieldName("Comments") != null)
                columns.ColumnByFieldName("Comments").VisibleIndex = 3;
            if (columns.ColumnByFieldName("TableCaption") != null)
                columns.ColumnByFieldName("TableCaption").VisibleIndex = 4;

            // Clears the summaries first so that repeated schema applications do not stack
            // duplicates. The footer is hidden, so the count shows in each group row as "(n)".
            Grid.GroupSummary.Clear();
            Grid.GroupFooterShowMode = GroupFooterShowMode.Hidden;
            DevExpress.XtraGrid.GridGroupSummaryItem group = new DevExpress.XtraGrid.GridGroupSummaryItem();
            group.FieldName = "OwnerType";
            group.SummaryType = DevExpress.Data.SummaryItemType.Count;
            group.DisplayFormat = "({0})";
            Grid.GroupSummary.Add(group);

            // Sizes the columns to their content. DisplayData later replaces these widths when no
            // saved settings exist.
            Grid.BestFitColumns();
        }

        /// <summary>
        /// Метод для применения настроек в режиме "расширенные".
        /// </summary>
        /// <param name="schema">Схема.</param>
        protected override void ApplySchemaAdvanced(ISchemaProvider schema)
        {
        }
    }
}
