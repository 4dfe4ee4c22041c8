/*
 * Shows rows of signer and signing data in a single-selection grid with filtering and grouping
 * switched off, keeping only a fixed set of columns. When the base grid applies a schema,
 * ApplySchemaVisibleColumns captions the known columns from FormsGroup resources, removes all
 * others and puts them in a set order. The ShowFile and ShowVersion flags decide whether the file
 * columns stay, and so shift the positions of the columns after them. LatestOnly filters rows to
 * ObjectTypeID '53' and, through the bold-validation handler, turns off the bolding that otherwise
 * marks those same rows.
 */
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    public class ExternalEDSGrid : ObjectListGridView
    {
        #region Fields

        /// <summary>
        /// Read by OnValidateBold; true disables bolding of every row.
        /// </summary>
        private bool latestOnly;
        private bool showFile;
        private bool showVersion;

        #endregion

        #region Properties

        public bool LatestOnly
        {
            get
            {
                return latestOnly;
            }
            set
            {
                // With no data bound yet, only the flag is stored and no filter is set; the filter
                // is built only here, at the moment the property changes.
                if (Grid.DataSource != null)
                {
                    // Produces the filter ObjectTypeID = '53'; false clears the filter with an
                    // empty string so all rows show again.
                    string filter = string.Format("{0} = '{1}'", "ObjectTypeID", "53");
                    this.RowFilter = (value ? filter : string.Empty);
                    Grid.RefreshData();
                }
                latestOnly = value;
            }
        }

        /// <summary>
        /// Read only when columns are applied: false removes the FileName column and frees its
        /// position, and this setter does not put a removed column back.
        /// </summary>
        public bool ShowFile
        {
            get
            {
                return showFile;
            }
            set
            {
                showFile = value;
            }
        }

        /// <summary>
        /// Same rule as ShowFile, for the FileVersion column.
        /// </summary>
        public bool ShowVersion
        {
            get
            {
                return showVersion;
            }
            set
            {
                showVersion = value;
            }
        }

        #endregion

        #region Constructor

        public ExternalEDSGrid()
        {
            // This call is required by the Windows.Forms Designer.
            this.InitializeComponent();

            this.showFile = true;
            this.showVersion = true;
            this.latestOnly = false;

            // One row at a time, matching FireItemActivate, which acts only on the focused row.
            this.Grid.OptionsSelection.MultiSelect = false;
            this.AllowFiltering = false;
            this.AllowGrouping = false;
            this.DisabledGroupBox = true;

            // Subscribed once here so every bold check passes through OnValidateBold.
            this.ValidateBold += this.OnValidateBold;
        }

        #endregion

        #region Overrides

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
        }

        protected override string LoadMode
        {
            get 
            {
                return "EDS";
            }
        }

        protected override void ApplySchemaVisibleColumns(ISchemaProvider schema)
        {
            GridColumnCollection columns = Grid.Columns;
            int i;
            // Walks backwards so RemoveAt only shifts columns already visited; a forward loop
            // would skip the column after each removal.
            for (i = columns.Count - 1; i >= 0; i--)
            {
                switch (columns[i].FieldName)
                {
                    case "CheckSign":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colResult");
                        columns[i].Visible = true;
                        break;

                    case "SignerName":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSignerName");
                        columns[i].Visible = true;
                        break;

                    case "SignDate":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSignDate"); 
                        columns[i].Visible = true;
                        break;

                    case "FileName":
                        if (ShowFile)
                        {
                            columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colFile");
                            columns[i].Visible = true;
                        }
                        else
                        {
                            columns.RemoveAt(i);
                        }
                        break;

                    case "FileVersion":
                        if (ShowVersion)
                        {
                            columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colVersion");
                            columns[i].Visible = true;
                        }
                        else
                        {
                            columns.RemoveAt(i);
                        }
                        break;

                    case "SignerOrganisation":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSignerOrganisation");
                        columns[i].Visible = true;
                        break;

                    case "SignerDepartment":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSignerDepartment");
                        columns[i].Visible = true;
                        break;

                    case "SignerPosition":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSignerPosition");
                        columns[i].Visible = true;
                        break;
                    // Every field not listed is removed from the grid outright, not just hidden.
                    default:
                        columns.RemoveAt(i);
                        break;
                }
            }

            // Each column is looked up again because it may never have been in the grid or may
            // have been removed above.
            if (columns.ColumnByFieldName("CheckSign") != null)
            {
                columns.ColumnByFieldName("CheckSign").VisibleIndex = 1;
            }
            if (columns.ColumnByFieldName("SignerName") != null)
            {
                columns.ColumnByFieldName("SignerName").VisibleIndex = 2;
            }
            if (columns.ColumnByFieldName("SignDate") != null)
            {
                columns.ColumnByFieldName("SignDate").VisibleIndex = 3;
            }

            if (ShowFile && columns.ColumnByFieldName("FileName") != null)
            {
                columns.ColumnByFieldName("FileName").VisibleIndex = 4;
            }
            if (ShowVersion && columns.ColumnByFieldName("FileVersion") != null)
            {
                columns.ColumnByFieldName("FileVersion").VisibleIndex = 5;
            }

            // Signer detail columns follow the optional file columns: with both shown index is 6,
            // so organisation, department and position get 6, 7 and 8; with ShowFile true and
            // ShowVersion false index is 5, giving 5, 6 and 7.
            int index = 4 + (ShowFile ? 1 : 0) + (ShowVersion ? 1 : 0);
            if (columns.ColumnByFieldName("SignerOrganisation") != null)
            {
                columns.ColumnByFieldName("SignerOrganisation").VisibleIndex = index;
            }
            if (columns.ColumnByFieldName("SignerDepartment") != null)
            {
                columns.ColumnByFieldName("SignerDepartment").VisibleIndex = index + 1;
            }
            if (columns.ColumnByFieldName("SignerPosition") != null)
            {
                columns.ColumnByFieldName("SignerPosition").VisibleIndex = index + 2;
            }

            // Sizes the columns to their content once the final set and order are known.
            Grid.BestFitColumns();
        }

        protected override void ApplySchemaAdvanced(ISchemaProvider schema)
        {
        }

        public override void FireItemActivate()
        {
            // Activation always acts on the focused row, taken as a DataRow.
            BaseView.WindowManager.OpenOperInfo((System.Data.DataRow)Grid.GetDataRow(Grid.FocusedRowHandle), false);
        }

        #endregion

        #region Event handlers

        private void OnValidateBold(object sender, ValidateBoldEventArgs e)
        {
            // While LatestOnly is on, rows stay plain even though the filter keeps only rows that
            // would otherwise be bold.
            if (LatestOnly)
            {
                e.isBold = false;
                return;
            }
            if (e.row == null)
            {
                return; //formating applies to footer too
            }
            // A null value leaves isBold unchanged; otherwise the value is compared as text with
            // "53".
            object objRow = e.row["ObjectTypeID"];
            if (objRow == null)
            {
                return;
            }
            string objType = objRow.ToString();
            e.isBold = objType == "53";
        }
        #endregion
    }
}
