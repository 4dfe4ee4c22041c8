/*
 * Object list grid that loads in "CHILDSHEAFS" mode and replaces schema-driven column handling
 * with six fixed visible columns in a fixed order. The advanced schema step is overridden to do
 * nothing.
 */
using System.ComponentModel;
using System.Drawing.Printing;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraPrinting;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Plugins;
using TalbeVia.Common.Interfaces;
using TalbeVia.Security.Client.Base;
using TalbeVia.VisualControls;
using GridView=DevExpress.XtraGrid.Views.Grid.GridView;

namespace TalbeVia.SmartControls
{
    public class InstructionSheafGrid : ObjectListGridView 
    {
        private System.ComponentModel.Container components;

        public InstructionSheafGrid()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Only the component container is created; no child controls are built here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }


        protected override string LoadMode
        {
            get
            {
                return "CHILDSHEAFS";
            }
        }

        protected override void ApplySchemaVisibleColumns(ISchemaProvider schema)
        {
            //Удаляем не найденные поля
            GridColumnCollection columns = Grid.Columns;
            // The loop walks backwards so that RemoveAt(i) only shifts columns that have already
            // been visited.
            for (int i = columns.Count - 1; i >= 0; i--)
            {
                switch (columns[i].FieldName)
                {
                    // The six listed fields are always made visible, even when the schema lacks
                    // them; continue skips the schema check for them.
                    case "StateName":
                        columns[i].Visible = true;
                        continue;
                    case "ReceiverName":
                        columns[i].Visible = true;
                        continue;
                    case "Subject":
                        columns[i].Visible = true;
                        continue;
                    case "ExecutionDate":
                        columns[i].Visible = true;
                        continue;
                    case "Priority":
                        columns[i].Visible = true;
                        continue;
                    case "Order":
                        columns[i].Visible = true;
                        continue;
                }

                // Any other column is removed when the schema lacks its field, and kept but hidden
                // when the schema has it.
                if (!schema.Contains(columns[i].FieldName))
                {
                    columns.RemoveAt(i);
                    continue;
                }
                columns[i].Visible = false;
            }
            //Порядок колонок
            columns.ColumnByFieldName("StateName").VisibleIndex = 1;
            // Visible indexes 1 to 6 set the left-to-right order of the six fixed columns.
            columns.ColumnByFieldName("ReceiverName").VisibleIndex = 2;
            columns.ColumnByFieldName("Subject").VisibleIndex = 3;
            columns.ColumnByFieldName("ExecutionDate").VisibleIndex = 4;
            columns.ColumnByFieldName("Priority").VisibleIndex = 5;
            columns.ColumnByFieldName("Order").VisibleIndex = 6;
            // Column widths are fitted to their content after the order is set.
            Grid.BestFitColumns();
        }

        /// <summary>
        /// The method is left empty and does not call the base, so no advanced schema handling is
        /// applied to this grid.
        /// </summary>
        protected override void ApplySchemaAdvanced(ISchemaProvider schema)
        {
        }
    }
}
