/*
 * Shows and edits a table-valued attribute (a linked attribute, a many-to-many child or a
 * one-to-many child) in a DevExpress grid bound to a DataTable. SetValue fills that table:
 * many-to-many and linked values are looked up in the dictionary filled by SetAvailableValues, and
 * one-to-many values are imported from a DataTable that is also kept for change detection. The
 * user works on the rows through AddRow, DeleteSelectedRow, the move methods and the cell editors,
 * which set the shared _hasChanges flag. ValidateData strips blank rows and checks required cells,
 * and ApplyChanges turns the rows into a DataTable with row states for saving. The Columns setter
 * reads Attribute to decide on a primary key, and Initialize relies on the column editors that
 * setter creates, so Attribute, then Columns, then Initialize is the expected order.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.DisplayedData;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.AttributeControlTypes;
using TalbeVia.VisualControls.TypeEditors;
using TalbeVia.VisualControls.Utils;
using log4net;
using CommonUtils = TalbeVia.CommonTypes.Utils.CommonUtils;
using DataRow = System.Data.DataRow;
using DataTable = System.Data.DataTable;

namespace TalbeVia.VisualControls
{
	/// <summary>
	/// Виджет для отображения и редактирования атрибута Таблица.
	/// </summary>
	[TalbeViaCategory("Редактирование атрибутов")]
	[TalbeViaDescription("Элемент для выбора значения реквизита из таблицы")]
	[TypeConverter(typeof(ControlConverter))]
	[PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
	[TalbeViaVisualControl("TableView")]
    [TalbeViaDisplayName("Таблица")]
    public class TalbeviaTableView : TalbeViaBaseAttributeChoice, IAttributeSpecial, IAttributeChoiceView, IAttributeView, IControlledView, ITableView
	{ 
		#region Свойства

		/// <summary>
		/// Свойство, содержащее список колонок.
		/// </summary>
        private readonly AttributeColumnCollection _attributeColumns = new AttributeColumnCollection();

		/// <summary>
		/// Свойство, содержащее список атрибутов.
		/// </summary>
		private readonly AttributeRowCollection _attributeRows = new AttributeRowCollection();

		/// <summary>
		/// Идентификаторы добавленных записей
		/// </summary>
		private readonly List<Guid> _listIDs = new List<Guid>();

		/// <summary>
		/// Колонка, задающая порядок строк
		/// </summary>
		private GridColumn _orderColumn;

		/// <summary>
		/// Исходная таблица значений
		/// </summary>
		private DataTable _sourceTable;

		/// <summary>
		/// Disposed in Dispose when not null.
		/// </summary>
		private IContainer components;

        /// <summary>
        /// Hidden from the property grid but still serialized by the designer; FilterProperty only
        /// reports whether it has been set.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public string Filter { get; set; }

		/// <summary>
		/// Контрол для отображения таблицы значений
		/// </summary>
		private DevExpress.XtraGrid.GridControl _gridControl;

		/// <summary>
		/// Контрол для отображения таблицы значений
		/// </summary>
		private DevExpress.XtraGrid.Views.Grid.GridView _gridView;
        
		/// <summary>
		/// Таблица данных
		/// </summary>
		private DataTable _table
		{
			// Resolves the backing table whether the grid is bound directly to a DataTable or to a
			// DataView over one; any other source gives null, and the constructor binds a
			// DataTable so the members below have a table from the start.
			get
			{
				if (_gridControl.DataSource is DataTable)
				{
					return _gridControl.DataSource as DataTable;
				}
				if (_gridControl.DataSource is DataView)
				{
					return (_gridControl.DataSource as DataView).Table;
				}
				return null;
			}
		}

		/// <summary>
		/// Limits the designer's attribute choices to linked, reference, many-to-many child and
		/// one-to-many child members.
		/// </summary>
		[AttributeEditorParameters(new[] { typeof(LinkedAttribute), typeof(ReferenceAttribute), typeof(Many2ManyChild), typeof(One2ManyChild) })]
		public override IDataMember Attribute
		{
			get { return base.Attribute; }
			set { base.Attribute = value; }
		}
        
        private IChild _source;
        [Editor(typeof (CustomFilterPropertyEditor), typeof (System.Drawing.Design.UITypeEditor))]
        [Category("Основные свойства")]
        [Description("Фильтр списка реквизита")]
        [ReadOnly(true)]
        [DisplayName("Фильтр")]
        public string FilterProperty
        {
            // Returns a fixed marker text when Filter is set and null otherwise, so the read-only
            // grid entry only shows whether a filter exists; the attached editor does the actual
            // editing.
            get
            {
                if (this.Filter == null)
                    return null;
                return "Фильтр установлен";
            }
        }

        /// <summary>
        /// Read by SelectRows and ShowSelectedRowInfo to find the entity and vocabulary that rows
        /// are picked from.
        /// </summary>
        [DisplayName("Список объектов")]
        [Category("Основные свойства")]                          
        [Editor(typeof(ChildEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public override IChild SourceChild
        {
            get { return _source; }
            set {_source = value; }
        }

        /// <summary>
		/// Значение атрибута
		/// </summary>
		public override AttributeValue Value
		{
			// A value with a null physical part is replaced by an empty pair, so readers such as
			// SelectedObject and ApplyChangesMany2ManyChild can call ToString on PhysicalValue.
			get
			{
				if (_value.PhysicalValue == null)
				{
					_value = new AttributeValue(string.Empty, string.Empty);
				}
				return _value;
			}
			// A single value goes through SetValue with ignoreAvailableList false, so many-to-many
			// and linked rows are built from the available-values dictionary.
			set { SetValue(new List<AttributeValue>{value}, false); }
		}

		/// <summary>
		/// For many-to-many attributes this holds the serialized id list built in SetValue, not the
		/// first incoming value.
		/// </summary>
		private AttributeValue _value;

		/// <summary>
		/// Устанавливает значение для данного атрибута
		/// </summary>
		/// <param name="value"></param>
		/// <param name="ignoreAvailableList"></param>
		protected override void SetValue(IList<AttributeValue> value, bool ignoreAvailableList)
		{
			// An empty list leaves the stored value and the current rows untouched.
			if (value.Count == 0)
			{
				return;
			}

			var firstValue = value.First();
			_value = firstValue;
            
			// Rows are cleared before the null check, so a value with a null physical part empties
			// the grid and stops there.
			_table.Rows.Clear();
            if (firstValue.PhysicalValue == null)
            {
                return;
            }

			// Batches grid repaints while rows are added; EndUpdate below closes the batch on
			// every path that reaches it.
			_gridView.BeginUpdate();

			if (Attribute is IMany2ManyChild)
			{
				// The ids are serialized into one string that becomes the stored value;
				// SelectedObject and ApplyChangesMany2ManyChild parse it back with
				// GetManyGuidChildList.
				var ids = value.Select(x => x.PhysicalValue.ConvertTo<long>());
				var valueString = XmlLoader.GetManyChildString(ids);
				_value = new AttributeValue(valueString, valueString);

				foreach (var attributeValue in value)
				{
					var id = attributeValue.PhysicalValue.ConvertTo<long>();
					var valueGuid = GuidHelper.GetGuid(id);
					// Ids are recorded in input order so SelectedObject can map a row handle to an
					// id.
					_listIDs.Add(GuidHelper.GetGuid(id));
					// When true, the incoming value's own display data fills the row; otherwise
					// the row comes from _dctVariants, and an id missing there adds no row while
					// its id is still recorded.
					if (ignoreAvailableList)
					{
						AddDataRow(attributeValue);
					}
					else
					{
						AddDataRow(valueGuid);
					}
				}
			}
			else if (Attribute is IOne2ManyChild)
			{
				// The physical value is expected to be a DataTable; anything else becomes null
				// through the cast and adds no rows.
				AddDataRowsFromTable(firstValue.PhysicalValue as DataTable);
			}
			else // LinkedAttribute
			{
				// A linked attribute holds one key, converted from its string form and looked up
				// among the available values.
				var valueGuid = GuidHelper.GetGuid(firstValue.PhysicalValue.ToString());
				AddDataRow(valueGuid);
			}

			_gridView.EndUpdate();
			// Resets the flag so freshly loaded rows are not reported as user changes.
			_hasChanges = false;
        }
		#endregion

		#region Overrides of TalbeViaBaseAttribute


		/// <summary>
		/// Имя колонок списка, имеющего множество колонок. Значение представляет собой массив строк, в формате (атрибут_значения_для_кода вместе с атрибут_значения_для_представления);
		/// </summary>
		[Browsable(false)]
		public string[] Columns
		{
			// Each column is written in the text form that AttributeColumn.Parse reads back in the
			// setter.
			get
			{
				var list = new List<string>(_attributeColumns.Count);
				foreach (AttributeColumn column in _attributeColumns)
				{
					list.Add(column.ToString());
				}

				return list.ToArray();
			}
			set
			{
				// Appends to the existing columns without clearing them, creating both a data
				// column and a grid column for each.
				foreach (var serializedItem in value)
				{
					var column = AttributeColumn.Parse(serializedItem);
					_attributeColumns.Add(column);
					AddColumnIfNotExists(column);
				}
				// The ID column is added after the attribute columns; DataColumnCollection.Add
				// throws if a column named ID already exists, so this setter is expected to run
				// once per table.
				DataColumn idColumn = _table.Columns.Add("ID");
				if (Attribute is IMany2ManyChild)
				{
					// Only many-to-many tables get a primary key, and DeleteRow returns at once
					// for any table without one.
					_table.PrimaryKey = new[] {idColumn};
				}
				if (_attributeColumns.Count > 0)
				{
					// Rows assigned before the columns existed are added to the table now;
					// IsAttributeRowExist keeps rows already present from being added twice.
					foreach (var row in _attributeRows)
					{
						if (IsAttributeRowExist(row)) continue;
						{
							_table.Rows.Add(row.Value);
						}
					}
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[MergableProperty(false)]
		[Category("Основные свойства")]
		[DisplayName("Список элементов")]
		[Editor(typeof (AttributeRowsEditor), typeof (System.Drawing.Design.UITypeEditor))]
		public AttributeRowCollection RowsColl
		{
			// Each read also copies any designer rows not yet in the table into it, so reading
			// this property changes the table.
			get
			{
				foreach (var row in _attributeRows)
				{
					if (IsAttributeRowExist(row)) continue;
					_table.Rows.Add(row.Value);
				}

				return _attributeRows;
			}
		}

		/// <summary>
		/// Строки списка, имеющего множество колонок. Значение представляет собой массив строк, в формате (значение для кода, значение для представления);
		/// </summary>
		[Browsable(false)]
		public string[] Rows
		{
			get
			{
				// Cells of a row are joined with ';' and the setter splits on the same character,
				// so the row {"1","Red"} round-trips as "1;Red".
				var list = new List<string>(_attributeRows.Count);
				foreach (var attributeRow in _attributeRows)
				{
					list.Add(string.Join(";", attributeRow.Value));
				}
				return list.ToArray();
			}
			set
			{
				// Replaces all rows; each row's key is its position as text ("0", "1", ...), and
				// rows reach the table only once attribute columns exist.
				_attributeRows.Clear();
				AttributeRow attributeRow;
				foreach (var serializedItem in value)
				{
					attributeRow = new AttributeRow(_attributeRows.Count.ToString(), serializedItem.Split(';'));
					_attributeRows.Add(attributeRow);
					if (_attributeColumns.Count > 0)
					{
						if (!IsAttributeRowExist(attributeRow))
						{
							_table.Rows.Add(attributeRow.Value);
						}
					}
				}
			}
		}

		/// <summary>
		/// Контрол для отображения таблицы значений
		/// </summary>
		[Browsable(false)]
		public DevExpress.XtraGrid.Views.Grid.GridView DataGridView => _gridView;

	    [Browsable(false)]
	    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    public bool HasChanges
		{
			get
			{
			    // A read-only control never reports changes. With a one-to-many source table the
			    // answer comes from comparing tables, which also deletes blank rows; otherwise a
			    // changed business object with rows counts as changed, and the flag is the last
			    // fallback.
			    if (ReadOnly) return false;
                if (_sourceTable != null)
				{
					return IsSourceAndCurrentTableDifferent();
				}
			    if (BusinessObject.State == ObjectState.Changed && _table.Rows.Count > 0)
			        return true;
				return _hasChanges;
			}

			set { _hasChanges = value; }
		}

		private bool _hasChanges;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override IAttributeControllerFactory ControllerType
		{
			// Always returns the current factory's choice-view controller; assigned values are
			// ignored.
			get { return ControllerFactory.Current.AttributeChoiceViewController; }
			set { }
		}

		#endregion

		#region Свойства ITableView

		/// <summary>
		/// Индекс текущей выбранной строки в таблице.
		/// -1, если таблица пуста или если ни один элемент не выбран
		/// </summary>
		[DisplayName("Индекс выбранного элемента")]
		[Category("Основные свойства")]
		public int SelectedIndex
		{
			get
			{
				// Returns the handle of the first selected row rather than the focused one, and -1
				// when nothing is selected; the setter only moves focus and does not select.
				var selectedRowsHandles = _gridView.GetSelectedRows();
				if (selectedRowsHandles.Length == 0)
				{
					return -1;
				}

				var firstSelectedRowHandle = selectedRowsHandles[0];
				return firstSelectedRowHandle;
			}
			set { _gridView.FocusedRowHandle = value; }
		}

		/// <summary>
		/// Текущий выбранный элемент в таблице. Тип возвращаемого значения зависит от того, какой реквизит интересует пользователя
		/// </summary>
		[Browsable(false)]
		public object SelectedObject
		{
			get
			{
				// For child attributes the id is taken from the focused row's ID column when there
				// is one, then from the ids recorded by SetValue at the focused handle, and last
				// from the ids parsed out of the stored value.
				if (Attribute is IChild)
				{
					var dataRow = _gridView.GetFocusedDataRow();
					if (dataRow != null && dataRow.Table.Columns.Contains("ID"))
					{
						return dataRow["ID"];
					}
					object a = null;
					var handler = _gridView.FocusedRowHandle;
                    
                    // int.MinValue is the grid's invalid row handle, meaning no row has focus.
                    if (handler == int.MinValue)
                    {
                        return null;
                    }

					if (_listIDs.Count > handler)
					{
						a = GuidHelper.GetGuid(_listIDs[handler]);
						return a;
					}
					var childGuids = XmlLoader.GetManyGuidChildList(Value.PhysicalValue.ToString());
                    if (childGuids == null)
                    {
                        return null;
                    }

					if (childGuids.Count > handler)
					{
						a = GuidHelper.GetGuid(childGuids[handler]);
					}
					return a;
				}
				else
				{
					// Non-child attributes return the stored physical value itself.
					return Value.PhysicalValue;
				}
			}
		}

		/// <summary>
		/// Получает и устанавливает режим доступа к свойству.
		/// </summary>
		/// <value></value>
		[Category("Основные свойства")]
		[DisplayName("Только чтение")]
		public override bool ReadOnly
		{
			// The setter writes both grid options and raises SelectionChanged so listeners
			// recompute command availability; TextEditable writes the same two options, so
			// whichever setter runs last decides the grid's editability.
			get { return _readOnly; }
			set
			{
				_readOnly = value;
				_gridView.OptionsBehavior.Editable = !value;
				_gridView.OptionsBehavior.ReadOnly = value;
				FireSelectionChanged();
			}
		}

		private bool _readOnly;
		
		/// <summary>
		/// Должны ли посылаться сообщения если контрол ReadOnly
		/// </summary>
		[Browsable(false)]
		public override bool SendIfReadOnly
		{
			get { return base.SendIfReadOnly; }
			set { base.SendIfReadOnly = value; }
		}

		
		[Category("Основные свойства")]
		[DisplayName("Ввод с клавиатуры")]
		[Description("Разрешать ли ввод текста вручную или только выбирать из списка")]
		public bool TextEditable
		{
			get { return _textEditable; }
			set
			{
				_textEditable = value;
				_gridView.OptionsBehavior.Editable = value;
				_gridView.OptionsBehavior.ReadOnly = !value;
			}
		}

		/// <summary>
		/// Defaults to true; the grid itself starts non-editable until a setter or ChangeEditMode
		/// changes that.
		/// </summary>
		private bool _textEditable = true;
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
        [Category("Основные свойства")]
        [DisplayName("Список колонок")]
        [MergableProperty(false)]
		[Editor(typeof(AttributeColumnEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public override IAttributeColumnsCollection AttributeColumns
		{
			// Each read makes sure every attribute column has a data column and a grid column, so
			// the validation and initialization loops that iterate this property also trigger that
			// sync.
			get
			{
				foreach (AttributeColumn attributeColumn in _attributeColumns)
				{
					AddColumnIfNotExists(attributeColumn);
				}
				return _attributeColumns;
			}
			set {}
		}

		[DisplayName("Текст при отсутствии данных")]
		[Category("Основные свойства")]
		public string EmptyText { get; set; }

		[Browsable(false)]
		public bool colum { get; set; }

		/// <summary>
		/// Kept in step on both the inner grid and the control itself.
		/// </summary>
		[DefaultValue(true)]
		public new bool TabStop
		{
			get { return _gridControl.TabStop; }
			set
			{
				_gridControl.TabStop = value;
				base.TabStop = value;
			}
		}

		#endregion

		#region Конструкторы

		/// <summary>
		/// Конструктор класса
		/// </summary>
		public TalbeviaTableView()
		{
			// Binding an empty DataTable here is what gives _table a value before any column or
			// row is set.
			InitializeComponent();

			_gridControl.DataSource = new DataTable();

			_gridView.SelectionChanged += OnGridViewSelectionChanged;
			_gridView.CustomDrawEmptyForeground += OnGridViewCustomDrawEmptyForeground;
			_gridControl.KeyDown += OnGridControlKeyDown;
			_gridControl.KeyUp += OnGridControlKeyUp;

			_gridView.ShownEditor += _gridView_ShownEditor;
			_gridView.HiddenEditor += _gridView_HiddenEditor;

			DataValidated = true;
		}

		/// <summary>
		/// Detaches the text handler that _gridView_ShownEditor attached, so each editing session
		/// adds it once and removes it once.
		/// </summary>
		private void _gridView_HiddenEditor(object sender, EventArgs e)
		{
			var currentEditor = _gridView.ActiveEditor;
			if (currentEditor != null)
			{
				currentEditor.TextChanged -= editor_TextChanged;
			}
		}

		private void _gridView_ShownEditor(object sender, EventArgs e)
		{
			var currentEditor = _gridView.ActiveEditor;
			if (currentEditor != null)
			{
				currentEditor.TextChanged += editor_TextChanged;
			}
		}

		/// <summary>
		/// Every keystroke marks the table changed and raises SelectionChanged, because CanAdd
		/// checks the active editor's text through ValidateTable.
		/// </summary>
		private void editor_TextChanged(object sender, EventArgs e)
		{
			FireSelectionChanged();
			_hasChanges = true;
		}

		#endregion

		#region Overrides of PopulatableControl

		/// <summary>
		/// Инициализирует необходимые для работы поля.
		/// </summary>
		/// <param name="editMode">Показатель режима редактирования контрола.</param>
        public override void Initialize(bool editMode)
        {
            // Only columns that already have an editor are set up; those editors come from
            // CreateCustomColumn during the Columns setter, and this is where the order column is
            // found and drop-downs are filled.
            foreach (GridColumn column in _gridView.Columns)
			{
				if (column.ColumnEdit != null)
				{
					InitializeColumn(column);
				}
			}

			InitializeKeys();
			if (Attribute != null)
			{
				// The table name follows the attribute's caption.
				_table.TableName = Attribute.Caption;
			}

			ChangeEditMode(editMode);
        }

		#endregion

		#region Overrides of TalbeViaBaseAttributeChoice

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool DataValidated { get; protected set; }

		/// <summary>
		/// Валидирует данные, введённые пользователем в контрол.
		/// </summary>
		/// <returns></returns>
		public override bool ValidateData()
		{
			// Blank rows are dropped first, so only partly filled rows can fail; the message
			// receives the column caption and a 1-based row number, so a gap in table row 2 is
			// reported as row 3.
			RemoveEmptyStrings();
			//
			var tuple = GetFirstPartialEmptyCell();
			if (tuple != null)
			{
				ResourceMessageBox.ShowErrorFormat(ParentForm, "errFieldDoesntFill", tuple.Item1, tuple.Item2 + 1);
			}
			DataValidated = tuple == null;
			return DataValidated;
		}

		#endregion

		#region Методы ITableView

		/// <summary>
		/// Возвращает таблицу изменений для сохранения
		/// </summary>
		public DataTable ApplyChanges()
		{
			// BeforeSave is raised with a null sender and null arguments; linked attributes
			// produce no change table and return null.
			if (BeforeSave != null)
			{
				BeforeSave(null, null);
			}

			if (Attribute is IMany2ManyChild)
			{
				return ApplyChangesMany2ManyChild();
			}
			if (Attribute is IOne2ManyChild)
			{
				return ApplyChangesOne2ManyChild();
			}
			return null;
		}

		/// <summary>
		/// Добавляет новую пустую строку
		/// </summary>
		public void AddNewRow(Guid key)
		{
			// When an order column exists the new row gets the next number, so rows numbered 1, 2,
			// 3 give the new row 4; focus then moves to the last data row.
			var newRow = _table.NewRow();
			if (_orderColumn != null)
			{
				newRow[_orderColumn.FieldName] = GetMaxNumber(_orderColumn.FieldName);
			}
			_table.Rows.Add(newRow);
			_hasChanges = true;
			_gridView.FocusedRowHandle = _gridView.DataRowCount - 1;
		}

		/// <summary>
		/// Удаляет строку по ключу
		/// </summary>
		public void DeleteRow(Guid key)
		{
			// Lookup needs a primary key, which only the many-to-many setup creates; the Guid key
			// is converted to the key column's type before Rows.Find.
			if (_table.PrimaryKey.Length == 0)
			{
				return;
			}

			var keyValue = CommonUtils.ConvertTo(key, _table.PrimaryKey[0].DataType);
			var row = _table.Rows.Find(keyValue);
			if (row != null)
			{
				_table.Rows.Remove(row);
			}
		}

		/// <summary>
		/// Добавляет строку
		/// </summary>
		public void AddRow()
		{
			// Many-to-many opens the selection dialog, one-to-many appends a blank row, and other
			// kinds only reselect the focused row.
			if (Attribute is IMany2ManyChild)
			{
				SelectRows();
			}
			else if (Attribute is IOne2ManyChild)
			{
				AddNewRow(Guid.NewGuid());
			}
			SelectFocusedRow();
		}

		/// <summary>
		/// Удаляет выделенные строки
		/// </summary>
		public void DeleteSelectedRow()
		{
			if (SelectedIndex == -1)
			{
				return;
			}

			// Handles are processed from highest to lowest so removing a row does not shift the
			// handles still waiting to be removed.
			var handles = _gridView.GetSelectedRows().OrderByDescending(i => i).ToArray();
			foreach (var handle in handles)
			{
				var row = _gridView.GetDataRow(handle);
				if (row != null)
				{
					_table.Rows.Remove(row);
				}
				else
				{
					log.DebugFormat("DeleteSelectedRow() Не удалось получить строку по индексу.");
				}
			}
			// Outside one-to-many, every remaining row is reset to Unchanged; one-to-many rows
			// keep their Added and Modified states for ApplyChanges.
			if (!(Attribute is IOne2ManyChild))
			{
				_table.AcceptChanges();
			}
			_hasChanges = true;
			SetOrder();
			SelectFocusedRow();
			FireSelectionChanged();
		}

		/// <summary>
		/// Открывает карточку выбранной записи
		/// </summary>
		internal void ShowSelectedRowInfo()
		{
			// The focused row's ID is looked up in the vocabulary named after SourceChild; the
			// card opens only for a viewable, securable object whose VIEW right is granted, and a
			// denied right shows a warning.
			if (SelectedIndex < 0)
			{
				return;
			}

			var dataRow = _gridView.GetFocusedDataRow();
			var id = CommonUtils.ConvertToLong(dataRow["ID"]);
			var application = ParentFlexibleCard.CardContainer.FormContainer.Application;
			var vocabulary = application.Vocabularies[SourceChild.Name];
			var viewableObject = vocabulary[new CompoundKey(new long[] { id })] as IViewableObject;
			if (viewableObject != null && viewableObject is ISecurableObject)
			{
				var canView = ((ISecurableObject) viewableObject).HasActionRightClient("VIEW");
				if (canView)
				{
					application.WindowManager.Show(viewableObject, true);
				}
				else
				{
					ResourceMessageBox.ShowWarningFormat(ParentForm, MessageBoxButtons.OK, "errNoRightsVocView",
						viewableObject.Entity.Caption);
				}
			}
			SelectFocusedRow();
		}

		/// <summary>
		/// Moves the focused row one place toward the top through ChangeRowPosition.
		/// </summary>
		public void MoveSelectedRowUp()
		{
			ChangeRowPosition(-1);
		}

		/// <summary>
		/// Moves the focused row one place toward the bottom through ChangeRowPosition.
		/// </summary>
		public void MoveSelectedRowDown()
		{
			ChangeRowPosition(1);
		}

		/// <summary>
		/// A lone blank row cannot be deleted; otherwise deletion needs a selected row.
		/// </summary>
		public bool CanDelete()
		{
			if (ReadOnly)
			{
				return false;
			}
			if (_gridView.RowCount == 1 && IsRowEmpty(_gridView.GetFocusedDataRow()))
			{
				return false;
			}
			return SelectedIndex > -1;
		}

		/// <summary>
		/// Moving up needs at least two rows and a first selected row below the top.
		/// </summary>
		public bool CanMoveUp()
		{
			if (ReadOnly)
			{
				return false;
			}
			return _gridView.RowCount > 1 && SelectedIndex > 0;
		}

		/// <summary>
		/// Moving down needs at least two rows and a first selected row above the bottom.
		/// </summary>
		public bool CanMoveDown()
		{
			if (ReadOnly)
			{
				return false;
			}
			return _gridView.RowCount > 1 && SelectedIndex < _gridView.RowCount - 1;
		}

		/// <summary>
		/// Viewing a card needs an editable control and a selected row.
		/// </summary>
		public bool CanViewInfo()
		{
			if (ReadOnly)
			{
				return false;
			}
			return SelectedIndex > -1;
		}

		/// <summary>
		/// Adding is blocked while any required cell is blank, so the current row must be filled
		/// before another is added.
		/// </summary>
		public bool CanAdd()
		{
			if (ReadOnly)
			{
				return false;
			}
			return ValidateTable();
		}

		#endregion

		#region События

		/// <summary>
		/// Событие, вызываемое до сохранения данных редактируемого атрибута
		/// </summary>
		public event EventHandler BeforeSave;

		/// <summary>
		/// Событие RowClick источника данных
		/// </summary>
		[Browsable(true)]
		public event DevExpress.XtraGrid.Views.Grid.RowClickEventHandler RowClick
		{
			// Handlers are attached straight to the grid's main view, so they receive the view as
			// sender.
			add 
			{
				(_gridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).RowClick += value;
			}
			remove
			{
				(_gridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).RowClick -= value;
			}
		}

		/// <summary>
		/// Событие RowCellClick источника данных
		/// </summary>
		[Browsable(true)]
		public event DevExpress.XtraGrid.Views.Grid.RowCellClickEventHandler RowCellClick
		{
			add
			{
				(_gridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).RowCellClick += value;
			}
			remove
			{
				(_gridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).RowCellClick -= value;
			}
		}

		/// <summary>
		/// Событие FocusedRowChanged источника данных
		/// </summary>
		[Browsable(true)]
		public event DevExpress.XtraGrid.Views.Base.FocusedRowChangedEventHandler FocusedRowChanged
		{
			add
			{
				(_gridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).FocusedRowChanged += value;
			}
			remove
			{
				(_gridControl.MainView as DevExpress.XtraGrid.Views.Grid.GridView).FocusedRowChanged -= value;
			}
		}

		/// <summary>
		/// Raised by FireSelectionChanged on grid selection changes, editor typing, ReadOnly
		/// changes and row deletion.
		/// </summary>
		[Browsable(false)]
		public event EventHandler SelectionChanged;

		/// <summary>
		/// Используется для указания, что контрол нажат
		/// </summary>
		[Browsable(true)]
		public event KeyEventHandler KeyDown;

		[Browsable(true)]
		public event KeyEventHandler KeyUp;

		#endregion

		#region Приватные методы

		/// <summary>
		/// Заполняет таблицу данными
		/// </summary>
		private void AddDataRowsFromTable(DataTable table)
		{
			// A null table leaves the previous source table in place; ImportRow copies each row
			// with its values and row state and matches columns by name.
			if (table == null)
			{
				return;
			}

			_sourceTable = table;

			foreach (DataRow row in table.Rows)
			{
				_table.ImportRow(row);
			}
		}

		/// <summary>
		/// Ids with no entry among the available values add nothing.
		/// </summary>
		private void AddDataRow(Guid key)
		{
			if (_dctVariants.TryGetValue(key, out var value))
			{
				AddDataRow(value);
			}
		}

		/// <summary>
		/// The display value is expected to be a TableViewValue holding an entry for every
		/// attribute column name; the physical value goes into ID.
		/// </summary>
		private void AddDataRow(AttributeValue attributeValue)
		{
			if (attributeValue.PhysicalValue == null)
			{
				return;
			}

			if (_table.Columns.Count > 0)
			{
				var value = attributeValue.DisplayableValue.Cast<TableViewValue>();

				var newRow = _table.NewRow();
				for (var i = 0; i < _attributeColumns.Count; i++)
				{
					newRow.Set(_attributeColumns[i].Name, value.ColumnValues[_attributeColumns[i].Name]);
				}

				newRow.Set("ID", attributeValue.PhysicalValue);
				_table.Rows.Add(newRow);
			}
		}

		/// <summary>
		/// Returns one more than the largest number in the column, so an empty table gives 1.
		/// </summary>
		private int GetMaxNumber(string columnName)
		{
			var max = 0;
			foreach (DataRow row in _table.Rows)
			{
				var number = Convert.ToInt32(row[columnName]);
				max = Math.Max(max, number);
			}
			return max + 1;
		}

		/// <summary>
		/// Открывает окно выбора объектов и синхронизирует таблицу с выбором
		/// </summary>
		private void SelectRows()
		{
			// The dialog is limited to the entity's available values and preselects the ids
			// already in the table.
			var constraints = new Dictionary<string, IConstraint>
			{
				{SourceChild.Entity.Name, WhereTemplates.GetConstraint(SourceChild.Entity, WhereTemplates.Templates.AvaliableValues)}
			};

			using (var selectForm = ParentFlexibleCard.CardContainer.Cast<IViewContainerInternal>().GetSelectObjectsForm(constraints, true))
			{
				var selectedIDs = new List<long>();
				foreach (DataRow data in _table.Rows)
				{
					selectedIDs.Add(data["ID"].ConvertTo<long>());
				}

				selectForm.SetSelectedItems(selectedIDs.ToArray());

				var newSelectedIDs = new List<long>();
				// Cancelling leaves the table as it was. On OK only the difference is applied:
				// current {1,2} and chosen {2,3} add 3 and remove 1, and ids are matched by their
				// Guid form.
				if (((Form) selectForm).ShowDialog(this) == DialogResult.OK)
				{
					foreach (DataRow record in selectForm.SelectedReceivers.Keys)
					{
						newSelectedIDs.Add(record["ID"].ConvertTo<long>());
					}

					var added = newSelectedIDs.Except(selectedIDs).ToList();
					var removed = selectedIDs.Except(newSelectedIDs).ToList();

					if (added.Any())
					{
						foreach (var addedID in added)
						{
							AddDataRow(GuidHelper.GetGuid(addedID));
						}
						_hasChanges = true;
					}
					if (removed.Any())
					{
						foreach (var removedID in removed)
						{
							DeleteRow(GuidHelper.GetGuid(removedID));
						}
						_hasChanges = true;
					}
				}
			}
		}

		/// <summary>
		/// The focused row's table index is bounds-checked, its values copied into a fresh row, the
		/// original removed and the copy inserted at the new index. For rows A, B, C with B
		/// focused, -1 places B at index 0. The handle and the table index move by the same delta,
		/// which matches while the grid shows rows in table order.
		/// </summary>
		private void ChangeRowPosition(int delta)
		{
			var rowHandle = _gridView.FocusedRowHandle;
			var focusedRow = _gridView.GetDataRow(rowHandle);
			var rowIndex = _table.Rows.IndexOf(focusedRow);
			if (rowIndex + delta < 0 || rowIndex + delta >= _table.Rows.Count)
			{
				return;
			}

			var newRow = _table.NewRow();
			newRow.ItemArray = focusedRow.ItemArray;

			_table.Rows.Remove(focusedRow);
			_table.Rows.InsertAt(newRow, rowIndex + delta);

			_gridView.FocusedRowHandle = rowHandle + delta;

			_hasChanges = true;

			SetOrder();
			SelectFocusedRow();
		}

		private void OnGridViewSelectionChanged(object sender, DevExpress.Data.SelectionChangedEventArgs e)
		{
			FireSelectionChanged();
		}

		/// <summary>
		/// Вызывает событие, обозначающее, что значение атрибута изменилось
		/// </summary>
		private void FireSelectionChanged()
		{
			// Raised with the control as sender and fresh EventArgs.
			SelectionChanged?.Invoke(this, new EventArgs());
		}

		/// <summary>
		/// Перенумеровывает строки по колонке порядка
		/// </summary>
		private void SetOrder()
		{
			// Renumbers the order column 1..n in table order, so after the middle of three rows is
			// deleted the numbers 1, 3 become 1, 2; focus is saved and reapplied around the
			// writes.
			if (_orderColumn == null)
			{
				return;
			}

			var focused = _gridView.FocusedRowHandle;
			var orderFieldName = _orderColumn.FieldName;

			for (int i = 0; i < _table.Rows.Count; i++)
			{
				_table.Rows[i][orderFieldName] = i + 1;
			}

			_gridView.FocusedRowHandle = focused;

			SelectFocusedRow();
		}

		/// <summary>
		/// Выделяет текущую строку
		/// </summary>
		private void SelectFocusedRow()
		{
			// Leaves exactly the focused row selected, which keeps SelectedIndex in step with
			// focus.
			_gridView.ClearSelection();
			_gridView.SelectRow(_gridView.FocusedRowHandle);
		}

		/// <summary>
		/// Forwards the grid's key events through this control's own KeyUp event, passing the grid
		/// as sender.
		/// </summary>
		private void OnGridControlKeyUp(object sender, KeyEventArgs keyEventArgs)
		{
			if (KeyUp != null)
			{
				KeyUp(sender, keyEventArgs);
			}
		}

		/// <summary>
		/// Forwards the grid's key events through this control's own KeyDown event, passing the
		/// grid as sender.
		/// </summary>
		private void OnGridControlKeyDown(object sender, KeyEventArgs keyEventArgs)
		{
			if (KeyDown != null)
			{
				KeyDown(sender, keyEventArgs);
			}
		}

		/// <summary>
		/// Проверяет корректность введеных данных.
		/// </summary>
		/// <returns></returns>
		private bool ValidateTable()
		{
			// Valid means no required cell in any live row is blank.
			return GetFirstPartialEmptyCell() == null;
		}

		/// <summary>
		/// Получает первую незаполненную обязательную ячейку.
		/// </summary>
		/// <returns>Item1 - заголовок колонки, Item2 - индекс строки</returns>
		private Tuple<string, int> GetFirstPartialEmptyCell()
		{
			// Detached and deleted rows are skipped; the result pairs the column caption with the
			// zero-based table index.
			foreach (DataRow row in _table.Rows)
			{
				if (row.RowState == DataRowState.Detached ||
					row.RowState == DataRowState.Deleted) continue;
				foreach (AttributeColumn column in AttributeColumns)
				{
					if (!column.Required) continue;
					if (!IsCellEmpty(row, column, row[column.Name])) continue;
					return new Tuple<string, int>(column.Value, _table.Rows.IndexOf(row));
				}
			}
			return null;
		}

		/// <summary>
		/// Null, detached and deleted rows count as empty. Many-to-many rows are empty only when ID
		/// maps to an empty Guid; other rows are empty when every non-order attribute column is
		/// blank, since the order number is filled automatically.
		/// </summary>
		private bool IsRowEmpty(DataRow row)
		{
			if (row != null && row.RowState != DataRowState.Detached && row.RowState != DataRowState.Deleted)
			{
				if (Attribute is IMany2ManyChild)
				{
					if (row.Table.Columns.Contains("ID") && GuidHelper.GetGuid(row["ID"]) == Guid.Empty)
					{
						return true;
					}
					return false;
				}
				foreach (AttributeColumn column in AttributeColumns)
				{
					if (column.EditorType == ColumnEditorType.Order) continue;
					var value = row[column.Name];
					if (IsCellEmpty(row, column, value)) continue;
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// A cell being edited is judged by the editor's text, because typed text is not yet in the
		/// row; other cells count as empty when DBNull or whitespace.
		/// </summary>
		private bool IsCellEmpty(DataRow row, AttributeColumn attributeColumn, object value)
		{
			if (IsCellEdit(row, attributeColumn.Name))
			{
				if (IsCurrentEditorEmpty())
				{
					return true;
				}
			}
			else
			{
				if (value is DBNull || string.IsNullOrWhiteSpace(value.ToString()))
				{
					return true;
				}
			}

			return false;
		}

		private void RemoveEmptyStrings()
		{
			// Walks backwards so removing a row does not shift rows not yet visited.
			for (var i = _table.Rows.Count - 1; i >= 0; i--)
			{
				var row = _table.Rows[i];
				if (IsRowEmpty(row))
				{
					_table.Rows.Remove(row);
				}
			}
			SetOrder(); //Номера строк могли измениться
		}

		private bool IsCellEdit(DataRow row, string columnName)
		{
			// True only for the focused row and focused column while an editor is open.
			return row == _gridView.GetFocusedDataRow() &&
				_gridView.FocusedColumn.FieldName == columnName && _gridView.ActiveEditor != null;
		}

		private bool IsCurrentEditorEmpty()
		{
			if (_gridView.ActiveEditor == null)
			{
				return true;
			}

			return string.IsNullOrWhiteSpace(_gridView.ActiveEditor.Text);
		}

		/// <summary>
		/// When the column is a linked attribute of the child entity, its source reference column
		/// is added first with no grid column; SetValue(BaseEdit, object) writes the chosen id
		/// there.
		/// </summary>
		private void AddColumnIfNotExists(AttributeColumn column)
		{
			if (!_table.Columns.Contains(column.Name))
			{
				var dataColumn = new DataColumn();
				dataColumn.ColumnName = column.Name;
				dataColumn.Caption = column.Value;
				var child = Attribute as Child;
				if (child != null)
				{
					var entity = child.Entity;
					if (entity != null)
					{
						var linkedAttribute = entity.GetAttribute(column.Name) as ILinkedAttribute;
						if (linkedAttribute != null && linkedAttribute.SourceReference != null &&
							!_table.Columns.Contains(linkedAttribute.SourceReference.Name))
						{
							var sourceColumn = new DataColumn(linkedAttribute.SourceReference.Name);
							_table.Columns.Add(sourceColumn);
						}
					}
				}

				_table.Columns.Add(dataColumn);
			}
			AddColumnInGridIfNotExists(column);
		}

		/// <summary>
		/// New grid columns get their editor from CreateCustomColumn; caption and visibility are
		/// refreshed on every call.
		/// </summary>
		private void AddColumnInGridIfNotExists(AttributeColumn column)
		{
			var gridColumn = _gridView.Columns.ColumnByFieldName(column.Name);
			if (gridColumn == null)
			{
				gridColumn = _gridView.Columns.Add();
				gridColumn.FieldName = column.Name;
				CreateCustomColumn(gridColumn, column);
			}
			gridColumn.Caption = column.Value;
			gridColumn.Visible = column.Visible;
		}

		/// <summary>
		/// Создает редактор колонки в зависимости от типа ее отображения.
		/// </summary>
		/// <param name="gridColumn">Колонка.</param>
		/// <param name="attributeColumn">Атрибут колонки.</param>
		/// <exception cref="ArgumentOutOfRangeException"></exception>
		private void CreateCustomColumn(GridColumn gridColumn, AttributeColumn attributeColumn)
		{
			// Each editor's Tag carries the column's source reference, read later by
			// InitializeColumn, OnSelectWindowButtonClick and SetValue; the order column gets a
			// combo box but no editing, and an unknown editor type throws.
			switch (attributeColumn.EditorType)
			{
				case ColumnEditorType.Text:
				{
					var editor = new RepositoryItemTextEdit();
					editor.Tag = GetSourceReference(attributeColumn);
					// A length of zero or less leaves the editor's limit unset.
					if (attributeColumn.MaxInputLength > 0)
					{
						editor.MaxLength = attributeColumn.MaxInputLength;
					}
					gridColumn.ColumnEdit = editor;
					gridColumn.OptionsColumn.AllowEdit = true;
					break;
				}
				case ColumnEditorType.DropDown:
				{
					var editor = new RepositoryItemComboBox();
					editor.Tag = GetSourceReference(attributeColumn);
					gridColumn.ColumnEdit = editor;
					gridColumn.OptionsColumn.AllowEdit = true;
					break;
				}
				case ColumnEditorType.SelectWindow:
				{
					var editor = new RepositoryItemButtonEdit();
					editor.Tag = GetSourceReference(attributeColumn);
					editor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.Standard;
					editor.ButtonClick += OnSelectWindowButtonClick;
					gridColumn.ColumnEdit = editor;
					gridColumn.OptionsColumn.AllowEdit = true;
					break;
				}
				case ColumnEditorType.Order:
				{
					gridColumn.ColumnEdit = new RepositoryItemComboBox();
					gridColumn.OptionsColumn.AllowEdit = false;
					break;
				}
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Opens a single-selection dialog for the referenced entity; on OK with a selection the
		/// editor shows the chosen Name and the ID goes into the reference column of the focused
		/// row.
		/// </summary>
		private void OnSelectWindowButtonClick(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			var buttonEdit = sender as ButtonEdit;
			if (buttonEdit == null)
			{
				return;
			}

			var reference = buttonEdit.Properties.Tag as IReferenceAttribute;
			if (reference == null)
			{
				return;
			}

			var constraints = new Dictionary<string, IConstraint>
			{
				{reference.Entity.Name, WhereTemplates.GetConstraint(reference.Entity, WhereTemplates.Templates.AvaliableValues)}
			};
			ISelectObjectsForm selectForm = null;
			try
			{
				selectForm = ParentFlexibleCard.CardContainer.Cast<IViewContainerInternal>().GetSelectObjectsForm(constraints, false);
				var form = selectForm as Form;
				if (form != null && form.ShowDialog(this) == DialogResult.OK && selectForm.SelectedReceivers.Count > 0)
				{
					buttonEdit.EditValue = selectForm.SelectedReceivers.First().Key["Name"];
					SetValue(buttonEdit, selectForm.SelectedReceivers.First().Key["ID"]);
				}
			}
			catch (Exception ex)
			{
				// Errors from opening the dialog or reading its result are logged and shown, and
				// the finally block disposes the form on every path.
				log.Error(string.Format("Возникла ошибка при попытке вызова окна выбора объектов или получении из него данных для атрибута {0}.",
					reference.Name), ex);
				ResourceMessageBox.ShowError(this, "errGetObjectsFromSelectWindow");
			}
			finally
			{
				if (selectForm != null)
				{
					selectForm.Dispose();
				}
			}
		}

		/// <summary>
		/// Grid rows bound to a DataTable come back as DataRowView, so both that and a plain
		/// DataRow are accepted.
		/// </summary>
		private void SetValue(BaseEdit baseEdit, object value)
		{
			var reference = baseEdit.Properties.Tag as IReferenceAttribute;
			if (reference != null)
			{
				var rowObject = _gridView.GetRow(_gridView.FocusedRowHandle);
				var row = rowObject is DataRowView ? (rowObject as DataRowView).Row : rowObject as DataRow;
				if (row != null)
				{
					row[reference.Name] = value;
					_hasChanges = true;
				}
			}
		}

		/// <summary>
		/// Добавляет в таблицу колонки ключей, которых в ней еще нет.
		/// </summary>
		private void InitializeKeys()
		{
			// For each model key of the child entity, a column named after the key is reused, then
			// a column of another attribute mapped to the same database column, and only then a
			// new column is added.
			var child = Attribute as IChild;
			if (child == null)
			{
				return;
			}
			var keys = new List<DataColumn>();
			foreach (IAttribute key in child.Entity.ModelKeys)
			{
				var keyColumn = key.Column;

				var keyAttributes = child.Entity.AllAttributes.Where(a => a.Column == keyColumn);

				if (_table.Columns.Contains(key.Name))
				{
					keys.Add(_table.Columns[key.Name]);
					continue;
				}
				var nameExistsColumnAttribute = keyAttributes.FirstOrDefault(a => _table.Columns.Contains(a.Name));
				if (nameExistsColumnAttribute != null)
				{
					keys.Add(_table.Columns[nameExistsColumnAttribute.Name]);
					continue;
				}
				if (_table.Rows.Count != 0)
				{
					// Adding a key column to a table that already has rows leaves those rows
					// without a key value, hence the warning.
					log.WarnFormat("InitializeKeys: Добавляется ключ в непустую таблицу; child {0}, rows {1}", child, _table.Rows.Count);
				}

				keys.Add(_table.Columns.Add(key.Name));
			}
		}

		/// <summary>
		/// Matches the grid column to its attribute column by field name; unmatched columns are
		/// left alone.
		/// </summary>
		private void InitializeColumn(GridColumn column)
		{
			AttributeColumn attributeColumn = null;
			foreach (AttributeColumn value in AttributeColumns)
			{
				if (value.Name == column.FieldName)
				{
					attributeColumn = value;
					break;
				}
			}

			if (attributeColumn == null)
			{
				return;
			}

			switch (attributeColumn.EditorType)
			{
				case ColumnEditorType.DropDown:
				{
					var editor = column.ColumnEdit as RepositoryItemComboBox;
					if (editor == null) return;

					var reference = editor.Tag as IReferenceAttribute;
					if (reference != null)
					{
						// Items come from the vocabulary of the referenced entity as Name/ID
						// pairs; the text box is hidden so values can only be picked, and a pick
						// writes the ID into the reference column.
						var vocabularies = Controller.VocabulariesList as IVocabularyListEx;
						if (vocabularies != null)
						{
							var vocabulary = vocabularies.GetVocabularyByEntity(reference.Entity);
							var vocabularyAttributes = Controller.VocabulariesList[vocabulary.Name];
							vocabularyAttributes.EnsureMode(GroupAttributes.ServerTypeBase | GroupAttributes.Name);
							var data = vocabularyAttributes.SelectMembers(new[] {"Name", "ID"});
							foreach (var dataRowItem in data)
							{
								var itemBox = new ComboBoxItemCustom(dataRowItem.GetString("Name"),
									dataRowItem.GetLong("ID"), attributeColumn.SortMode);
								editor.Items.Add(itemBox);
							}

							editor.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
							editor.SelectedValueChanged += OnDrowDownEditorSelectedValueChanged;
						}
					}
					// Sorting is on for any sort mode other than None.
					editor.Sorted = attributeColumn.SortMode != DropDownSortMode.None;
					break;
				}
				case ColumnEditorType.Order:
				{
					// If several columns use the Order editor, the last one initialized becomes
					// the order column.
					_orderColumn = column;
					break;
				}
				case ColumnEditorType.Text:
				case ColumnEditorType.SelectWindow:
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Nothing is drawn for a blank EmptyText, so the grid's default empty view stays.
		/// </summary>
		private void OnGridViewCustomDrawEmptyForeground(object sender, CustomDrawEventArgs e)
		{
			if (string.IsNullOrWhiteSpace(EmptyText))
			{
				return;
			}

			// An auto-sized Label supplies the font and size used to centre the text: with bounds
			// 334 wide and a label 100 wide, x is (334 - 100) / 2 = 117.
			var label = new System.Windows.Forms.Label();
			label.AutoSize = true;
			label.Text = EmptyText;

			var font = label.Font;
			e.Graphics.DrawString(EmptyText, font, new SolidBrush(Color.Black), (e.Bounds.Width - label.Width) / 2, (e.Bounds.Height - label.Height) / 2);
			e.Handled = true;
		}

		/// <summary>
		/// A picked item writes its ID into the reference column of the focused row.
		/// </summary>
		private void OnDrowDownEditorSelectedValueChanged(object sender, EventArgs e)
		{
			var cboxEditor = sender as ComboBoxEdit;
			if (cboxEditor != null)
			{
				var selectedItem = cboxEditor.SelectedItem as ComboBoxItemCustom;
				if (selectedItem != null)
				{
					SetValue(cboxEditor, selectedItem.ID);
				}
			}
		}

		/// <summary>
		/// Получает реквизит, с помощью которого получаем доступ к возможным значениям колонки.
		/// Если такого реквизита нет, возвращает null.
		/// </summary>
		/// <param name="attributeColumn">Колонка.</param>
		private IReferenceAttribute GetSourceReference(AttributeColumn attributeColumn)
		{
			// Only child attributes whose entity has a linked attribute of that name have a source
			// reference.
			var child = Attribute as Child;
			if (child != null)
			{
				var attribute = child.Entity.GetAttribute(attributeColumn.Name);
				var linkedAttribute = attribute as ILinkedAttribute;
				if (linkedAttribute != null)
				{
					return linkedAttribute.SourceReference;
				}
			}
			return null;
		}

		#region Вспомогательные методы и классы


		/// <summary>
		/// Создает таблицу значений для изменения many-2-many атрибута
		/// </summary>
		/// <returns>Таблица значений</returns>
		private DataTable ApplyChangesMany2ManyChild()
		{
			// The result has one ID key column of GuidHelper's id type. Rows are accepted first
			// because SetAdded and SetModified need Unchanged rows. Against the old ids {1,2}, a
			// table with {2,3} marks 2 Modified and 3 Added, and 1 does not appear.
			var result = new DataTable();
			var column = result.Columns.Add("ID", GuidHelper.GetIDType());
			result.PrimaryKey = new[] { column };

			int i;
			for (i = 0; i < _table.Rows.Count; i++)
			{
				result.Rows.Add(new object[]
				{
					_table.Rows[i]["ID"]
				});
			}
			result.AcceptChanges();

			var oldChildIds = XmlLoader.GetManyGuidChildList(Value.PhysicalValue.ToString());
			for (int j = 0; j < result.Rows.Count; j++)
			{
				if (oldChildIds != null)
				{
					if (oldChildIds.Contains(result.Rows[j]["ID"].ConvertTo<long>()))
					{
						result.Rows[j].SetModified();
					}
					else
					{
						result.Rows[j].SetAdded();
					}
				}
				else
				{
					result.Rows[j].SetAdded();
				}
			}
			_hasChanges = false;
			return result;
		}

		/// <summary>
		/// Trims the grid's own table in place, copies its schema, drops columns that map to linked
		/// attributes of the entity, then imports the rows, which keeps their row states and
		/// matches columns by name.
		/// </summary>
		private DataTable ApplyChangesOne2ManyChild()
		{
			TrimTable(_table);//Избавляемся от пробелов
			var table = _table.Clone();
			var columnsToRemove = new List<DataColumn>();
			foreach (DataColumn column in table.Columns)
			{
				var attribute = ((IOne2ManyChild)Attribute).Entity.GetAttribute(column.ColumnName);
				if (attribute is ILinkedAttribute)
				{
					columnsToRemove.Add(column);
				}
			}

			foreach (var columnToRemove in columnsToRemove)
			{
				table.Columns.Remove(columnToRemove);
			}

			for (var i = 0; i < _table.Rows.Count; i++)
			{
				table.ImportRow(_table.Rows[i]);
			}

			return table;
		}

		/// <summary>
		/// Every non-null cell is replaced by its trimmed text form.
		/// </summary>
		private void TrimTable(DataTable table)
		{
			foreach (DataRow row in table.Rows)
			{
				foreach (DataColumn column in table.Columns)
				{
					if (!(row[column] is DBNull))
					{
						row[column] = row[column].ToString().Trim();
					}
				}
			}
		}

		/// <summary>
		/// Blank rows are removed from the grid first. Tables differ when their row counts differ
		/// or when any column present in both holds a different value at the same row position, and
		/// an empty string equals null, so "" against DBNull counts as equal.
		/// </summary>
		private bool IsSourceAndCurrentTableDifferent()
		{
			RemoveEmptyStrings(); //Если graphicTable не пустая и все строки в sourceTable null - вернется graphicTable != null
			if (_sourceTable.Rows.Count == _table.Rows.Count)
			{
				for (int i = 0; i < _sourceTable.Rows.Count; i++)
				{
					var sourceRow = _sourceTable.Rows[i];
					var graphicRow = _table.Rows[i];

					foreach (DataColumn column in _sourceTable.Columns)
					{
						if (!_table.Columns.Contains(column.ColumnName)) continue;
						if (!CommonUtils.CompareByValue(sourceRow[column], graphicRow[column.ColumnName], ValueCompareOptions.EmptyStringIsNull))
						{
							return true;
						}
					}
				}
				return false;
			}

			return true;
		}

		#endregion

		/// <summary>
		/// Keyed by the Guid form of each available value's physical value.
		/// </summary>
		private readonly Dictionary<Guid, AttributeValue> _dctVariants = new Dictionary<Guid, AttributeValue>();

		/// <summary>
		/// Replaces all available values; null physical values are skipped, and for duplicate keys
		/// the first value is kept.
		/// </summary>
		public override void SetAvailableValues(IEnumerable<AttributeValue> values)
		{
			_dctVariants.Clear();
			if (values != null)
			{
				foreach (var value in values)
				{
					if (value.PhysicalValue != null
						&& !_dctVariants.ContainsKey(GuidHelper.GetGuid(value.PhysicalValue)))
					{
						_dctVariants.Add(GuidHelper.GetGuid(value.PhysicalValue), value);
					}
				}
			}
		}
		
		/// <summary>
		/// Изменить состояние контрола в зависимости от состояния формы
		/// </summary>
		protected override void ChangeEditMode(bool edit)
		{
			// Only one-to-many grids change here: they are editable when the form is in edit mode
			// and the control is not read-only, so edit true with _readOnly false gives Editable
			// true and ReadOnly false.
			if (Attribute is IOne2ManyChild)
			{
				bool readOnly = _readOnly ? false : edit;
				_gridView.OptionsBehavior.ReadOnly = !readOnly;
				_gridView.OptionsBehavior.Editable = readOnly;
			}
		}

		/// <summary>
		/// Unsupported attribute kinds show an error box as well as returning false.
		/// </summary>
		protected override bool CanDisplayAttribute(IDataMember attr)
		{
			if (attr == null)
			{
				return false;
			}

			var canDisplayAttribute = attr is ILinkedAttribute || attr is IReferenceAttribute || attr is IChild;
			if (!canDisplayAttribute)
			{
				ResourceMessageBox.ShowError(this, "Неверно задано значение свойства Attribute" + Environment.NewLine +
												   "Элемент управления 'Список' предназначен для работы со Ссылочными и Связанными реквизитами");
			}
			return canDisplayAttribute;
		}

		/// <summary>
		/// Also accepts plain attributes of GUID type, which CanDisplayAttribute does not.
		/// </summary>
		protected override bool CanEditAttribute(IDataMember attr)
		{
			if (attr == null)
			{
				return false;
			}
			var canEditAttribute = attr is ILinkedAttribute || attr is IReferenceAttribute || attr is IChild ||
				(attr is IAttribute && (attr as IAttribute).Type == DataTypes.GUID);
			return canEditAttribute;
		}

		/// <summary>
		/// Compares the first N table columns by position with the row's values, N being the
		/// attribute column count; a row matches only when all N are equal, so {"1","Red"} matches
		/// a table row starting with 1, Red.
		/// </summary>
		private bool IsAttributeRowExist(AttributeRow row)
		{
			bool result = false;
			foreach (DataRow dataRow in _table.Rows)
			{
				bool rowsEquals = true;
				for (int i = 0; i < _attributeColumns.Count; i++)
				{
					if (CommonUtils.CompareByValue(dataRow[i], row.Value[i])) continue;
					rowsEquals = false;
					break;
				}
				result = rowsEquals;
				if (result)
				{
					break;
				}
			}
			return result;
		}

		#endregion

		#region Настройки таблицы

		/// <summary>
		/// Устанавливает настройки представления таблицы
		/// </summary>
		public void ApplyTableSettings(object gridSettings)
		{
			// A null settings object leaves the view as it is.
			if (gridSettings != null)
			{
				GridSettingsManager.ApplyGridSettings(_gridView, gridSettings);
			}
		}

		/// <summary>
		/// Получает настройки представления таблицы
		/// </summary>
		public void ExportTableSettings(string configurationNode)
        {
			// Writes the current view layout to the given configuration node.
			GridSettingsManager.SetGridSettings(configurationNode, _gridView, null);
        }

        #endregion

		#region Component Designer generated code

		/// <summary>
		/// Disposes the component container only on an explicit dispose, then the base control.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The grid starts non-editable with multi-select, and neither adds nor deletes rows
		/// itself. Layout restore neither adds nor removes columns, so applied settings keep the
		/// columns built in code.
		/// </summary>
		private void InitializeComponent()
		{
			_gridControl = new DevExpress.XtraGrid.GridControl();
			_gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
			((ISupportInitialize)_gridControl).BeginInit();
			((ISupportInitialize)_gridView).BeginInit();
			SuspendLayout();
			// 
			// _gridControl
			// 
			_gridControl.Dock = DockStyle.Fill;
			_gridControl.Location = new Point(0, 0);
			_gridControl.MainView = _gridView;
			_gridControl.Name = "_gridControl";
			_gridControl.Size = new Size(334, 232);
			_gridControl.TabIndex = 0;
			_gridControl.ViewCollection.AddRange(new BaseView[] { _gridView });
			// 
			// _gridView
			// 
			_gridView.GridControl = _gridControl;
			_gridView.GroupFooterShowMode = DevExpress.XtraGrid.Views.Grid.GroupFooterShowMode.Hidden;
			_gridView.Name = "gridView";
			_gridView.OptionsBehavior.AllowAddRows = DefaultBoolean.False;
			_gridView.OptionsBehavior.AllowDeleteRows = DefaultBoolean.False;
			_gridView.OptionsBehavior.AllowFixedGroups = DefaultBoolean.False;
			_gridView.OptionsBehavior.Editable = false;
			_gridView.OptionsNavigation.AutoMoveRowFocus = false;
			_gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
			_gridView.OptionsSelection.EnableAppearanceHideSelection = false;
			_gridView.OptionsSelection.MultiSelect = true;
			_gridView.OptionsLayout.Columns.AddNewColumns = false;
			_gridView.OptionsLayout.Columns.RemoveOldColumns = false;
			_gridView.OptionsView.ShowGroupPanel = false;
			// 
			// TalbeviaTableView
			// 
			Appearance.BackColor = Color.Transparent;
			Appearance.Options.UseBackColor = true;
			AutoScaleDimensions = new SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(_gridControl);
			Name = "TalbeviaTableView";
			Size = new Size(334, 232);
			((ISupportInitialize)_gridControl).EndInit();
			((ISupportInitialize)_gridView).EndInit();
			ResumeLayout(false);
		}

		#endregion

		/// <summary>
		/// Shared logger for this class.
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
    }
}
