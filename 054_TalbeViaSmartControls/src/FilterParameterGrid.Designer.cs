using System;
using System.Collections.Generic;
using System.Data;
using DevExpress.Data;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects;
using System.ComponentModel;
using System.Windows.Forms;
using log4net;
using System.Reflection;

namespace TalbeVia.SmartControls
{
    public class FilterParameterGrid : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private System.Windows.Forms.Panel panelGrid;
        private DevExpress.XtraGrid.GridControl grid;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView;
        private DevExpress.XtraGrid.Columns.GridColumn PhysicalName;
        private DevExpress.XtraGrid.Columns.GridColumn DisplayLabel;
        private DevExpress.XtraGrid.Columns.GridColumn DataTypeID;
        private DevExpress.XtraGrid.Columns.GridColumn ControlClass;
        private DevExpress.XtraGrid.Columns.GridColumn TableID;
        private DevExpress.XtraGrid.Columns.GridColumn ListStyle;
        private DevExpress.XtraGrid.Columns.GridColumn InfoField;
        private DevExpress.XtraGrid.Columns.GridColumn MultiSelect;
        private DevExpress.XtraGrid.Columns.GridColumn KeyPressMode;

        /// <summary>
        /// Обязательная переменная конструктора.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
                components.Dispose();
            base.Dispose( disposing );
        }

        #region Поля для настройки компонент колонки

        private RepositoryItemLookUpEdit cboType;
        private RepositoryItemLookUpEdit cboControlType;
        private RepositoryItemTextEdit txtTable;
        private RepositoryItemTextEdit txtInfoField;
        private RepositoryItemLookUpEdit cboListStyle;
        private RepositoryItemLookUpEdit cboMultiSelect;
        private RepositoryItemLookUpEdit cboKeyPressMode;
        private RepositoryItemTextEdit txtName;
        private RepositoryItemTextEdit txtDisplayName;

        #endregion

        public Guid FilterID { get; set; }
        public Filter DisplayedFilter { get; set; }
        private bool changeFlag;
        public int Counter { get; set; }     

        public GridView Grid
        {
            get { return gridView; }
        }

        public object SelectedTableID
        {
            private get;
            set;
        }

        public object ParameterName { private get; set; }

        public object ParameterType { private get; set; }

        public object ParameterID { get; set; }

        public string UsingParameterName { get; set; }
        public int CondRowNumberWithUsingParam { get; set; }

        public bool ChangingMustBeCanceled { get; set; }
        public EventHandler CheckParameterForUsing;
        private readonly List<CommonTypes.ControlClassType> _multiSelectAvailableControlTypes = new List<CommonTypes.ControlClassType>
                                                                   {
                                                                       CommonTypes.ControlClassType.TLDLblEditBtn,
                                                                       CommonTypes.ControlClassType.TLDLblEdit
                                                                   };

        public FilterParameterGrid()
        {
            this.Counter = 1;
            this.UsingParameterName = string.Empty;
            this.CondRowNumberWithUsingParam = -1;

            InitializeComponent();

            gridView.OptionsCustomization.AllowGroup = false;
            gridView.OptionsView.ShowGroupPanel = false;

            gridView.OptionsCustomization.AllowSort = false;
            gridView.OptionsCustomization.AllowFilter = false;
            
            gridView.OptionsBehavior.Editable = true;
            gridView.CellValueChanging += Grid_CellValueChanging;
            gridView.CustomRowCellEdit += Grid_CustomRowCellEdit;
            gridView.FocusedRowChanged += Grid_FocusedRowChanged;
            gridView.InitNewRow += FilterParameterGrid_InitNewGridRow;
        }

        public string CheckForBlankFields()
        {
            for ( int i = 0; i < Grid.DataRowCount; i++ )
            {
                DataRow dr = Grid.GetDataRow( i );
                
                if ( string.IsNullOrEmpty( dr[ "Name" ].ToString() ) )
                {
                    return GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colParameterName");
                }
                if ( string.IsNullOrEmpty( dr[ "DisplayLabel" ].ToString() ) )
                {
                    return GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colDisplayName");
                }
                if ( string.IsNullOrEmpty( dr[ "DataTypeID" ].ToString() ) )
                {
                    return GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colDataType");
                }
                if ( string.IsNullOrEmpty( dr[ "ControlClass" ].ToString() ) )
                {
                    return GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colControlClass");
                }

                TalbeVia.CommonTypes.ControlClassType controlClass = FilterHelper.GetControlClassType( dr[ "ControlClass" ].ToString() );

                if ( controlClass == CommonTypes.ControlClassType.TLDLblComboBox || controlClass == CommonTypes.ControlClassType.TLDLblEditBtn )
                {
                    if ( string.IsNullOrEmpty( dr[ "TableID" ].ToString() ) )
                    {
                        return GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSource");
                    }
                }

                if ( controlClass == CommonTypes.ControlClassType.TLDLblEditBtn && string.IsNullOrEmpty( dr[ "ListStyle" ].ToString() ) )
                {
                    return GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colView");
                }
                if ( controlClass == CommonTypes.ControlClassType.TLDLblEditBtn || controlClass == CommonTypes.ControlClassType.TLDLblEdit )
                {
                    if ( string.IsNullOrEmpty( dr[ "MultiSelect" ].ToString() ) )
                    {
                        return TalbeVia.GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup","colMultiSelect");
                    }
                }
            }

            return String.Empty;
        }

        public bool IsUsingParameter( Dictionary<int, int> usingParameterList )
        {
            if ( usingParameterList != null && usingParameterList.Count > 0 )
            {
                DataRow dr = Grid.GetDataRow( Grid.FocusedRowHandle );
                if ( !String.IsNullOrEmpty( dr[ "FilterNumber" ].ToString() ) )
                {
                    int number = 0;
                    try
                    {
                        number = int.Parse( dr[ "FilterNumber" ].ToString() );
                    }
                    catch ( Exception ex )
                    {
                        log.Error("Ошибка при приведении: ", ex);
                    }

                    if ( usingParameterList.ContainsKey( number ) )
                    {
                        UsingParameterName = dr[ "DisplayLabel" ].ToString();
                        CondRowNumberWithUsingParam = usingParameterList[ number ];
                        return true;
                    }
                }
            }

            return false;
        }

        public bool CheckForUniquePhysicalNames()
        {
            return CheckForUniqueNames( "Name" );
        }

        public bool CheckForUniqueDisplayedNames()
        {
            return CheckForUniqueNames( "DisplayLabel" );
        }

        private bool CheckForUniqueNames( string field )
        {
            if ( Grid.DataRowCount > 1 ) // должно быть минимум две строки для проверки
            {
                List<string> names = new List<string>();

                for ( int i = 0; i < Grid.DataRowCount; i++ )
                {
                    DataRow dr = Grid.GetDataRow( i );
                    if ( dr.Table.Columns.Contains(field) )
                    {
                        if ( dr[ field ] != null && !String.IsNullOrEmpty( dr[ field ].ToString() ) )
                        {
                            string name = dr[ field ].ToString();
                            // пропускаем первую строку
                            if ( i > 0 && names.Contains( name ) )
                            {
                                return false;
                            }
                            names.Add( name );
                        }
                    }
                }
            }

            return true;
        }

        public bool HasChanges()
        {
            return changeFlag;
        }

        public void Changed( bool fl )
        {
            changeFlag = fl;
        }

        public void RefreshData()
        {
            if ( DisplayedFilter != null )
            {
                DataTable dt = FilterHelper.TransformParameters( DisplayedFilter.Parameters );
                Grid.GridControl.DataSource = dt;
            }
        }

        public void ApplyChanges()
        {
            if ( DisplayedFilter == null )
            {
                return;
            }

            DisplayedFilter.Parameters.Clear();

            for ( int i = 0; i < Grid.DataRowCount; i++ )
            {
                DataRow dr = Grid.GetDataRow( i );
                if ( dr != null && dr.RowState != DataRowState.Deleted )
                {
                    dr[ "FILTER" ] = FilterID;
                    dr[ "FilterNumber" ] = ( i + 1 );

                    CommonTypes.FilterParameterInfo paramInfo = DisplayedFilter.CreateParameter(dr);
                    DisplayedFilter.Parameters.Add( paramInfo );
                }
            }

            changeFlag = false;
        }

        private void InitializeEditColumn()
        {
            txtName = new RepositoryItemTextEdit();
            txtName.Name = "txtName";
            txtName.MaxLength = 32;
            txtDisplayName = new RepositoryItemTextEdit();
            txtDisplayName.Name = "txDisplaytName";
            txtDisplayName.MaxLength = 128;


            cboType = new RepositoryItemLookUpEdit();
            cboType.Name = "cboType";
            ObjectListGridView.FillComboBox( FilterHelper.CreateDataTypes(), "DatabaseID", "Name", cboType );
            cboType.EditValueChanged += cboType_EditValueChanged;

            cboControlType = new RepositoryItemLookUpEdit();
            cboControlType.Name = "cboControlType";
            cboControlType.EditValueChanged += cboControlType_EditValueChanged;

            ObjectListGridView.FillComboBox( FilterHelper.CreateControlClassTypes(), "Name", "Caption",
                                          cboControlType );

            txtTable = new RepositoryItemTextEdit();
            txtTable.Name = "txtTable";
            txtTable.MaxLength = 128;

            txtInfoField = new RepositoryItemTextEdit();
            txtInfoField.Name = "txtInfoField";
            txtInfoField.MaxLength = 64;

            cboListStyle = new RepositoryItemLookUpEdit();
            cboListStyle.Name = "cboListStyle";
            ObjectListGridView.FillComboBox( FilterHelper.CreateListStyle(), "ID", "Name", cboListStyle );

            cboKeyPressMode = new RepositoryItemLookUpEdit();
            cboKeyPressMode.Name = "cboKeyPressMode";
            ObjectListGridView.FillComboBox( FilterHelper.CreateAutoSearchMode(), "ID", "Name", cboKeyPressMode );

            cboMultiSelect = new RepositoryItemLookUpEdit();
            cboMultiSelect.Name = "cboMultiSelect";
            ObjectListGridView.FillComboBox( FilterHelper.CreateMultiSelect(), "ID", "Name", cboMultiSelect );
        }

        private void Grid_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            UpdateCellEditAvailability( e.FocusedRowHandle, Grid.FocusedColumn );
        }

        private void Grid_CustomRowCellEdit( object sender, CustomRowCellEditEventArgs e )
        {
            switch ( e.Column.FieldName )
            {
                case "TableID":
                case "ListStyle":
                case "ShowFullPath":
                case "InfoField":
				case "MultiSelect":
                    UpdateCellEditAvailability( e.RowHandle, e.Column );
                    break;
            }
        }

        private void cboControlType_EditValueChanged( object sender, EventArgs e )
        {
            var cbo = sender as DevExpress.XtraEditors.LookUpEdit;
            if ( cbo == null )
                return;

            CommonTypes.ControlClassType controlClass = FilterHelper.GetControlClassType(Convert.ToString(cbo.EditValue));
            if (controlClass == CommonTypes.ControlClassType.TLDLblEditBtn) return;

            var dr = Grid.GetDataRow(Grid.FocusedRowHandle);
            dr["ListStyle"] = null;
            if(!_multiSelectAvailableControlTypes.Contains(controlClass))
            {
                if (dr["MultiSelect"] != DBNull.Value)
                {
                    gridView.SetRowCellValue(Grid.FocusedRowHandle, "MultiSelect", 0);
                }
            }

            if ( controlClass == CommonTypes.ControlClassType.TLDLblComboBox )
            {
                return;
            }

        	dr["TableID"] = null;
			dr["InfoField"] = null;
			dr["ShowFullPath"] = null;
			dr["KeyPressMode"] = null;
        }

        private void cboType_EditValueChanged( object sender, EventArgs e )
        {
            object a = Grid.GetRowCellValue( gridView.FocusedRowHandle, "DataTypeID" );
            
            if (CheckParameterForUsing != null)
            {
                CheckParameterForUsing(sender, e);
            }

            if ( ChangingMustBeCanceled )
            {
                Grid.SetRowCellValue( gridView.FocusedRowHandle, "DataTypeID", a );
            }
        }

        private void FilterParameterGrid_InitNewGridRow( object sender, InitNewRowEventArgs e )
        {
            DataRow row = Grid.GetDataRow( e.RowHandle );
            if ( row != null )
            {
                row[ "FilterNumber" ] = Counter;
                row[ "KeyPressMode" ] = -1;
            }

            changeFlag = true;
            Grid.RefreshData();
            Counter++;
        }

        public bool RefreshSelectedParameter( BusinessObjects.Interfaces.IObjectList container )
        {
            for ( int rowHandle = 0; rowHandle < Grid.DataRowCount; rowHandle++ )
            {
                DataRow currentRow = Grid.GetDataRow( rowHandle );

                if ( currentRow[ "Name" ].ToString().Equals( ParameterName.ToString() ) )
                {
                    Grid.SelectRow( rowHandle );
                    Grid.FocusedRowHandle = rowHandle;

                    return true;
                }
            }

            return false;
        }

        private void Grid_CellValueChanging( object sender, CellValueChangedEventArgs e )
        {
            changeFlag = true;
        }

        private void UpdateCellEditAvailability( int rowHandle, GridColumn column )
        {
            object controlClass = Grid.GetRowCellValue( rowHandle, "ControlClass" );
            // не менять условия полей, если еще в них нет данных
            if ( controlClass == null )
            {
                return;
            }

            RepositoryItem re = column.ColumnEdit;

            switch ( column.FieldName )
            {
                case "TableID":
                case "ListStyle":
                case "ShowFullPath":
                case "InfoField":
				case "MultiSelect":
                    #region Формирование доступности редактирования колонок

                    CommonTypes.ControlClassType f = FilterHelper.GetControlClassType(controlClass.ToString());

                    switch ( f )
                    {
                        case CommonTypes.ControlClassType.TLDLblComboBox:
                        case CommonTypes.ControlClassType.TLDLblEditBtn:
                            re.Enabled = true;
                            re.ReadOnly = false;
                            break;
						default:
						    re.Enabled = false;
						    re.ReadOnly = true;
						    break;
                    }

                    if ( column.FieldName == "ListStyle" && f == CommonTypes.ControlClassType.TLDLblComboBox )
                    {
                        re.Enabled = false;
                        re.ReadOnly = true;
                    }

					if (column.FieldName == "MultiSelect")
					{
					    if(!_multiSelectAvailableControlTypes.Contains(f) || string.IsNullOrEmpty(controlClass.ToString()))
					    {
                            re.Enabled = false;
                            re.ReadOnly = true;
					        return;
					    }
						re.Enabled = true;
						re.ReadOnly = false;
					}
                    
                    #endregion

                    break;
            }
        }

        public void DisplayData()
        {
            //переинициализация колонок
            InitializeEditColumn();

            //применение настроек колонок к гриду (установка редакторов, заголовков, ширины колонки, доступности редактирования
            ApplySchemaVisibleColumns();

            if ( DisplayedFilter != null && DisplayedFilter.State != BusinessObjects.Interfaces.ObjectState.Deleted )
            {
                DataTable dt = FilterHelper.TransformParameters( DisplayedFilter.Parameters );
                Grid.GridControl.DataSource = dt;
            }
        }

        public void AddRow()
        {
            if ( Grid.GridControl.DataSource == null && DisplayedFilter != null ) //грид пострен по параметрам фильтра
            {
                DataTable dt = FilterHelper.TransformParameters( DisplayedFilter.Parameters );
                Grid.GridControl.DataSource = dt;
            }

            int rowHandle = Grid.FocusedRowHandle;

            if ( rowHandle < 0 ) //находимся в группе
            {
                rowHandle = Grid.GetDataRowHandleByGroupRowHandle( rowHandle );
            }

            // новую строку нельзя добавить, пока в последней строке не заполнено имя
            if ((rowHandle >= 0 || Grid.RowCount > 0))
            {
                object o = Grid.GetRowCellValue(Grid.RowCount - 1, "Name");
                if (o == null || o == DBNull.Value)
                {
                    return;
                }
            }
           
            Grid.AddNewRow();
            changeFlag = true;
        }

        public void DeleteRow( int currentRow )
        {
            if ( currentRow == -1 )
            {
                currentRow = Grid.FocusedRowHandle;
            }

            if ( currentRow >= 0 )
            {
                Grid.DeleteRow( currentRow );
                changeFlag = true;
                Counter--;
            }
        }

        public void DeleteRows()
        {
            for ( int i = Grid.DataRowCount - 1; i >= 0; i-- )
            {
                DeleteRow( i );
            }
            changeFlag = true;
        }

        /// <summary>
        /// Метод, который возвращает таблицу, из которой берутся данные для грида.
        /// </summary>
        /// <returns>Таблица с параметрами фильтра.</returns>
        public DataTable GetData()
        {
            return gridView.GridControl.DataSource as DataTable;
        }

        protected void ApplySchemaVisibleColumns()
        {
            GridColumnCollection gridCol = Grid.Columns;

            for ( int i = gridCol.Count - 1; i >= 0; i-- )
            {
                switch ( gridCol[i].FieldName )
                {
                    case "Name":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colParameterName");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = txtName;
                        break;

                    case "DisplayLabel":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colDisplayName");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = txtDisplayName;
                        break;

                    case "DataTypeID":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colDataType");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = cboType;
                        break;

                    case "ControlClass":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colControlClass");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = cboControlType;
                        break;

                    case "TableID":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colSource");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = txtTable;
                        break;

                    case "InfoField":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colInfoField");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = txtInfoField;
                        break;

                    case "ShowFullPath":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colFullPath");
                        gridCol[ i ].Visible = false;
                        break;

                    case "KeyPressMode":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colAutoSelect");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = cboKeyPressMode;
                        break;

                    case "MultiSelect":
                        gridCol[i].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colMultiSelect");
                        gridCol[i].Visible = true;
                        gridCol[ i ].ColumnEdit = cboMultiSelect;
                        break;

                    case "ListStyle":
                        gridCol[ i ].Caption = GuiBase.TalbeViaResourceManager.Instance.GetString("FormsGroup", "colView");
                        gridCol[ i ].Visible = true;
                        gridCol[ i ].ColumnEdit = cboListStyle;
                        break;

                    default:
                        gridCol.RemoveAt( i );
                        break;
                }
            }

            // Установка порядка расположения столбцов
            if ( gridCol.ColumnByFieldName( "Name" ) != null )
                gridCol.ColumnByFieldName( "Name" ).VisibleIndex = 1;
            if ( gridCol.ColumnByFieldName( "DisplayLabel" ) != null )
                gridCol.ColumnByFieldName( "DisplayLabel" ).VisibleIndex = 2;
            if ( gridCol.ColumnByFieldName( "DataTypeID" ) != null )
                gridCol.ColumnByFieldName( "DataTypeID" ).VisibleIndex = 3;
            if ( gridCol.ColumnByFieldName( "ControlClass" ) != null )
                gridCol.ColumnByFieldName( "ControlClass" ).VisibleIndex = 4;
            if ( gridCol.ColumnByFieldName( "TableID" ) != null )
                gridCol.ColumnByFieldName( "TableID" ).VisibleIndex = 5;
            if ( gridCol.ColumnByFieldName( "InfoField" ) != null )
                gridCol.ColumnByFieldName( "InfoField" ).VisibleIndex = 6;
            if ( gridCol.ColumnByFieldName( "ListStyle" ) != null )
                gridCol.ColumnByFieldName( "ListStyle" ).VisibleIndex = 7;
            if (gridCol.ColumnByFieldName("MultiSelect") != null)
                gridCol.ColumnByFieldName("MultiSelect").VisibleIndex = 8;
            if ( gridCol.ColumnByFieldName( "KeyPressMode" ) != null )
                gridCol.ColumnByFieldName( "KeyPressMode" ).VisibleIndex = 9;


            Grid.BestFitColumns();
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.panelGrid = new System.Windows.Forms.Panel();
			this.grid = new DevExpress.XtraGrid.GridControl();
			this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			this.PhysicalName = new DevExpress.XtraGrid.Columns.GridColumn();
			this.DisplayLabel = new DevExpress.XtraGrid.Columns.GridColumn();
			this.ListStyle = new DevExpress.XtraGrid.Columns.GridColumn();
			this.DataTypeID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.ControlClass = new DevExpress.XtraGrid.Columns.GridColumn();
			this.TableID = new DevExpress.XtraGrid.Columns.GridColumn();
			this.InfoField = new DevExpress.XtraGrid.Columns.GridColumn();
			this.KeyPressMode = new DevExpress.XtraGrid.Columns.GridColumn();
			this.MultiSelect = new DevExpress.XtraGrid.Columns.GridColumn();
			this.panelGrid.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
			this.SuspendLayout();
			// 
			// panelGrid
			// 
			this.panelGrid.Controls.Add(this.grid);
			this.panelGrid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelGrid.Location = new System.Drawing.Point(0, 0);
			this.panelGrid.Name = "panelGrid";
			this.panelGrid.Size = new System.Drawing.Size(657, 421);
			this.panelGrid.TabIndex = 1;
			// 
			// grid
			// 
			this.grid.Dock = System.Windows.Forms.DockStyle.Fill;
			this.grid.Location = new System.Drawing.Point(0, 0);
			this.grid.MainView = this.gridView;
			this.grid.Name = "grid";
			this.grid.Size = new System.Drawing.Size(657, 421);
			this.grid.TabIndex = 1;
			this.grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
			this.gridView.Appearance.HorzLine.BackColor = System.Drawing.SystemColors.ControlLight;
			this.gridView.Appearance.HorzLine.Options.UseBackColor = true;
			this.gridView.Appearance.VertLine.BackColor = System.Drawing.SystemColors.ControlLight;
			this.gridView.Appearance.VertLine.Options.UseBackColor = true;
			this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.PhysicalName,
            this.DisplayLabel,
            this.ListStyle,
            this.DataTypeID,
            this.ControlClass,
            this.TableID,
            this.InfoField,
			this.MultiSelect,
            this.KeyPressMode});
			this.gridView.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
			this.gridView.GridControl = this.grid;
			this.gridView.GroupPanelText = "GroupPanelText";
			this.gridView.Name = "gridView";
			this.gridView.OptionsBehavior.AutoExpandAllGroups = true;
			this.gridView.OptionsBehavior.Editable = false;
			this.gridView.OptionsNavigation.AutoMoveRowFocus = false;
			this.gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.gridView.OptionsSelection.MultiSelect = true;
			this.gridView.OptionsView.ShowIndicator = false;
			this.gridView.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.Grid_CustomRowCellEdit);
			// 
			// PhysicalName
			// 
			this.PhysicalName.Caption = "PhysicalName";
			this.PhysicalName.FieldName = "Name";
			this.PhysicalName.Name = "PhysicalName";
			this.PhysicalName.Visible = true;
			this.PhysicalName.VisibleIndex = 0;
			this.PhysicalName.Width = 80;
			// 
			// DisplayLabel
			// 
			this.DisplayLabel.Caption = "DisplayLabel";
			this.DisplayLabel.FieldName = "DisplayLabel";
			this.DisplayLabel.Name = "DisplayLabel";
			this.DisplayLabel.Visible = true;
			this.DisplayLabel.VisibleIndex = 1;
			this.DisplayLabel.Width = 87;
			// 
			// ListStyle
			// 
			this.ListStyle.Caption = "ListStyle";
			this.ListStyle.FieldName = "ListStyle";
			this.ListStyle.Name = "ListStyle";
			this.ListStyle.Visible = true;
			this.ListStyle.VisibleIndex = 6;
			this.ListStyle.Width = 87;
			// 
			// DataTypeID
			// 
			this.DataTypeID.Caption = "DataTypeID";
			this.DataTypeID.FieldName = "DataTypeID";
			this.DataTypeID.Name = "DataTypeID";
			this.DataTypeID.Visible = true;
			this.DataTypeID.VisibleIndex = 2;
			this.DataTypeID.Width = 87;
			// 
			// ControlClass
			// 
			this.ControlClass.Caption = "ControlClass";
			this.ControlClass.FieldName = "ControlClass";
			this.ControlClass.Name = "ControlClass";
			this.ControlClass.Visible = true;
			this.ControlClass.VisibleIndex = 3;
			this.ControlClass.Width = 87;
			// 
			// TableID
			// 
			this.TableID.Caption = "TableID";
			this.TableID.FieldName = "TableID";
			this.TableID.Name = "TableID";
			this.TableID.Visible = true;
			this.TableID.VisibleIndex = 4;
			this.TableID.Width = 87;
			// 
			// InfoField
			// 
			this.InfoField.Caption = "InfoField";
			this.InfoField.FieldName = "InfoField";
			this.InfoField.Name = "InfoField";
			this.InfoField.Visible = true;
			this.InfoField.VisibleIndex = 5;
			this.InfoField.Width = 87;
			// 
			// MultiSelect
			// 
			this.MultiSelect.Caption = "MultiSelect";
			this.MultiSelect.FieldName = "MultiSelect";
			this.MultiSelect.Name = "MultiSelect";
			this.MultiSelect.Visible = true;
			this.MultiSelect.VisibleIndex = 7;
			this.MultiSelect.Width = 87;
			// 
			// KeyPressMode
			// 
			this.KeyPressMode.Caption = "KeyPressMode";
			this.KeyPressMode.FieldName = "KeyPressMode";
			this.KeyPressMode.Name = "KeyPressMode";
			this.KeyPressMode.Visible = true;
			this.KeyPressMode.VisibleIndex = 8;
			this.KeyPressMode.Width = 87;
			// 
			// FilterParameterGrid
			// 
			this.Controls.Add(this.panelGrid);
			this.Name = "FilterParameterGrid";
			this.Size = new System.Drawing.Size(657, 421);
			this.panelGrid.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion
    }
}
