/*
 * Shows the instruction types reference as a single-select grid. Only rows whose ReportFlag is '-'
 * are shown, grouped by the Type column, with just the Type and Name columns kept. DisplayData
 * applies the filter and grouping after the base class has loaded data. ApplySchemaVisibleColumns
 * prunes the columns when the base applies a schema. Column widths are spread evenly only when no
 * saved grid settings exist.
 */
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;


namespace TalbeVia.SmartControls.InstructionSmartControls
{
    /// <summary>
    /// Представление справочника "Поручения"
    /// </summary>
    public class
        InstructionsForManageGrid :
            ObjectListGridView
    {
        /// <summary>
        /// Row filter expression: rows with any other ReportFlag value, such as '+', are hidden
        /// from the grid.
        /// </summary>
        private const string FilterReports = "ReportFlag = '-'";

        /// <summary>
        /// Конструктор.
        /// </summary>
        public InstructionsForManageGrid()
        {
            InitializeComponent();

            // Only one instruction type can be selected at a time.
            Grid.OptionsSelection.MultiSelect = false;
        }

        /// <summary>
        /// Показать данные. 
        /// </summary>
        protected override void DisplayData()
        {
            base.DisplayData();

            // Set after base.DisplayData so the filter applies to the loaded data, and RefreshData
            // reapplies it at once.
            RowFilter = FilterReports;
            RefreshData();

            GridColumn g = Grid.Columns.ColumnByFieldName("Type");
            if (g != null)
            {
                // Group index 0 makes Type the outermost grouping, and turning off AllowMove keeps
                // the user from dragging it out of position.
                Grid.Columns[g.FieldName].GroupIndex = 0;
                Grid.Columns[g.FieldName].OptionsColumn.AllowMove = false;
            }

            Grid.OptionsView.ShowGroupPanel = true;
            
            object settings = null;
            if (ConfigurationNode != null)
            {
                settings = GridSettingsManager.GetGridSettings(ConfigurationNode);
            }
            
            // With no saved layout, every column, hidden ones included, gets an equal share of the
            // control width. For a width of 600 and two visible columns each gets 300. With no
            // visible columns each gets the full width, which avoids dividing by zero.
            if (settings == null)
            {
                    int colWidth = Grid.VisibleColumns.Count > 0 ? Width/Grid.VisibleColumns.Count : Width;
                    foreach (GridColumn item in Grid.Columns)
                    {
                        item.Width = colWidth;
                    }
            }
        }

        /// <summary>
        /// Установить видимость колонок.
        /// </summary>
        /// <param name="schema"></param>
        protected override void ApplySchemaVisibleColumns(ISchemaProvider schema)
        {
            GridColumnCollection columns = Grid.Columns;

            // Walks backwards because RemoveAt shifts the indexes of later columns. Any field
            // other than Type and Name is removed, and the two kept columns are made read-only.
            for (int i = columns.Count - 1; i >= 0; i--)
            {
                switch (columns[i].FieldName)
                {
                    case "Type":
                        columns[i].Visible = true;
                        columns[i].OptionsColumn.AllowEdit = false;
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "Category");

                        break;
                    case "Name":
                        columns[i].Visible = true;
                        columns[i].OptionsColumn.AllowEdit = false;
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "InstructionType");

                        break;
                    default:
                        columns.RemoveAt(i);
                        break;
                }
            }

            // Positions are set after removal so they refer to the pruned collection.
            if (columns.ColumnByFieldName("Type") != null)
                columns.ColumnByFieldName("Type").VisibleIndex = 1;

            if (columns.ColumnByFieldName("Name") != null)
                columns.ColumnByFieldName("Name").VisibleIndex = 2;

            Grid.BestFitColumns();
        }


        /// <summary>
        /// Установить дополнительные настройки.
        /// </summary>
        /// <param name="schema"></param>
        protected override void ApplySchemaAdvanced(ISchemaProvider schema)
        {
        }


        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

        #endregion
    }
}
