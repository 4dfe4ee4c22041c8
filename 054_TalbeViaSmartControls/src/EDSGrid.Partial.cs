/*
 * A grid control that lists rows with a fixed set of localized columns, using single-row selection
 * with filtering and grouping turned off. When the schema is applied, ApplySchemaVisibleColumns
 * keeps only known fields, sets their captions and order, and drops file and version columns
 * unless ShowFile or ShowVersion was set first. Activating a row hands the focused DataRow to the
 * window manager. The LatestOnly flag is shared by the ValidateBold handler and the RowFilter
 * setter: when it is off, rows whose ObjectTypeID is 53 are drawn bold; when it is on, only those
 * rows are shown.
 */
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using TalbeVia.CommonTypes;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using TalbeVia.BusinessObjects.Interfaces;
using DevExpress.XtraGrid.Views.BandedGrid;
using log4net;
using DevExpress.XtraBars;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Элемент управления для просмотра списка результатов проверки ЭП.
    /// </summary>
    public partial class EDSGrid : ObjectListGridView
    {
        #region Конст

        /// <summary>
        /// Resource key that NoElementsText hands out for an empty grid.
        /// </summary>
        private const string LblNoSigns = "lblNoSigns";
        #endregion // Конст

        #region Реализация ObjectListGridView

        /// <summary>
        /// Конструктор по умолчанию.
        /// </summary>
        public EDSGrid()
        {
            InitializeComponent();
            // These flags start false, so file and version columns are removed unless the
            // properties are set before the schema is applied.
            _showFile = false;
            _showVersion = false;
            _latestOnly = false;
            Grid.OptionsSelection.MultiSelect = false;
            AllowFiltering = false;
            AllowGrouping = false;
            DisabledGroupBox = true;

            // Routes the base class's per-row bold check to OnValidateBold.
            this.ValidateBold += new ValidateBoldHandler(OnValidateBold);
        }
        
        /// <summary>
        /// Освобождение неуправляемых ресурсов
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        

        /// <summary>
        /// Вывод заголовка, когда ничего нет в таблице 
        /// </summary>
        protected override String NoElementsText
        {
            get
            {
                // The getter always returns the constant, so a value passed to the setter is
                // stored in the base but never read back here.
                return LblNoSigns;
            }
            set
            {
                base.NoElementsText = value;
            }
        }

        #region InitializeComponent

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Name = "EDSGrid";
            this.ResumeLayout(false);
        }
        #endregion

        
        /// <summary>
        /// Имя конфигурации для чтения метаданных.
        /// </summary>
        protected override string LoadMode
        {
            // Configuration name used when reading column metadata.
            get { return "EDS"; }
        }


        /// <summary>
        /// Применение метаинформации о колонках для конкретного грида.
        /// </summary>
        /// <param name="schema"></param>
        protected override void ApplySchemaVisibleColumns(ISchemaProvider schema)
        {
            GridColumnCollection columns = Grid.Columns;
            // The loop walks backwards because RemoveAt shifts later columns down. Going forwards
            // over [A, B, C] and removing A at index 0 would move B to index 0, and B would be
            // skipped.
            for (int i = columns.Count - 1; i >= 0; i--)
            {
                switch (columns[i].FieldName)
                {
                    case "CheckSign":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colResult");
                        columns[i].Visible = true;
                        break;
                    case "OperationName":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colOperation");
                        columns[i].Visible = true;
                        break;
                    case "PhysicalUser":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSigned");
                        columns[i].Visible = true;
                        break;
                    case "LogicalUser":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colExecutor");
                        columns[i].Visible = true;
                        break;
                    case "SignDate":
                        columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSignDateTime");
                        columns[i].Visible = true;
                        break;
                    case "FileName":
                        if (_showFile)
                        {
                            columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colFile");
                            columns[i].Visible = true;
                        }
                        else
                        {
                            // The column is removed, not hidden, so the lookups below return null
                            // for it.
                            columns.RemoveAt(i);
                        }
                        break;
                    case "FileVersion":
                        if (_showVersion)
                        {
                            columns[i].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colVersion");
                            columns[i].Visible = true;
                        }
                        else columns.RemoveAt(i);
                        break;
                    default:
                        // Any field not named above is dropped from the grid.
                        columns.RemoveAt(i);
                        break;
                }
            }

            // Each index is set only when the column survived the loop. The result is CheckSign,
            // OperationName, PhysicalUser, LogicalUser and SignDate at positions 1 to 5, with
            // optional File at 6 and Version at 7.
            if (columns.ColumnByFieldName("CheckSign") != null)
                columns.ColumnByFieldName("CheckSign").VisibleIndex = 1;
            if (columns.ColumnByFieldName("OperationName") != null)
                columns.ColumnByFieldName("OperationName").VisibleIndex = 2;
            if (columns.ColumnByFieldName("PhysicalUser") != null)
                columns.ColumnByFieldName("PhysicalUser").VisibleIndex = 3;
            if (columns.ColumnByFieldName("LogicalUser") != null)
                columns.ColumnByFieldName("LogicalUser").VisibleIndex = 4;
            if (columns.ColumnByFieldName("SignDate") != null)
                columns.ColumnByFieldName("SignDate").VisibleIndex = 5;
            if (_showFile)
                if (columns.ColumnByFieldName("FileName") != null)
                    columns.ColumnByFieldName("FileName").VisibleIndex = 6;
            if (_showVersion)
                if (columns.ColumnByFieldName("FileVersion") != null)
                    columns.ColumnByFieldName("FileVersion").VisibleIndex = 7;

            // Widths are fitted only after the column set and order are final.
            Grid.BestFitColumns();
        }

        /// <summary>
        /// Применение метаинформации для конкретного грида.
        /// </summary>
        /// <param name="schema"></param>
        protected override void ApplySchemaAdvanced(ISchemaProvider schema)
        {
            // This override applies no further schema settings.
            return;
        }

        /// <summary>
        /// Открытие карточки операции
        /// </summary>
        public override void FireItemActivate()
        {
            // The focused row is passed as is to the operation card, together with true.
            DataRow current = Grid.GetDataRow(Grid.FocusedRowHandle);
            BaseView.WindowManager.OpenOperInfo(current, true);
        }

        ///<summary> 
        /// Отображение результата проверки жирным шрифтом
        ///</summary>
        private void OnValidateBold(object sender, ValidateBoldEventArgs e)
        {
            if (LatestOnly == true)
            {
                // With LatestOnly set, the row filter already limits the grid to these rows, so
                // nothing is made bold.
                e.isBold = false;
            }
            else
            {
                if (e.row == null)
                    return;

                // Reading a missing column from a DataRow throws. An empty cell comes back as
                // DBNull, which turns into an empty string and so gives a non-bold row.
                object value = e.row["ObjectTypeID"];
                if (value == null)
                    return;

                string currentValue = value.ToString();
                // The value is compared as a string, so both the number 53 and the text "53" make
                // the row bold.
                e.isBold = currentValue == "53";
            }
        }
        #endregion
        #region Поля
        /// <summary>
        /// Backing fields, read by the schema and bold logic above.
        /// </summary>
        private bool _latestOnly;
        private bool _showFile;
        private bool _showVersion;
        #endregion // Поля

        #region Свойства

        /// <summary>
        /// Отображает только последние версии документов
        /// </summary>
        public bool LatestOnly
        {
            get
            {
                return _latestOnly;
            }
            set
            {
                // Without a bound data source only the flag is stored and no filter is applied
                // here.
                if (Grid.DataSource != null)
                {
                    // This yields ObjectTypeID = '53'. Turning the flag off sets RowFilter to an
                    // empty string, which replaces any filter set before.
                    string rowFilter = string.Format("{0} = '{1}'", "ObjectTypeID", "53");
                    RowFilter = (bool)value == true ? rowFilter : string.Empty;
                }
                _latestOnly = value;
            }
        }

        /// <summary>
        /// Отображает колонку FileName
        /// </summary>
        public bool ShowFile
        {
            get
            {
                return _showFile;
            }
            set
            {
                // The change only takes effect the next time ApplySchemaVisibleColumns runs.
                _showFile = value;
            }
        }

        /// <summary>
        /// Отображает колонку FileVersion
        /// </summary>
        public bool ShowVersion
        {
            get
            {
                return _showVersion;
            }
            set
            {
                // Like ShowFile, this only stores the flag until the columns are rebuilt.
                _showVersion = value;
            }
        }
        #endregion // Свойства
    }
}
