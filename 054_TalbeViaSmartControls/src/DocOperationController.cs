using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Views.Grid;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Грид операций документа: плоский список участников (DocOperationObjectListItem) или
	/// операции, сгруппированные по типу (DocOperationsObjectListGrouped), с участниками на уровне деталей.
	/// </summary>
	public class DocOperationController : ObjectListView
	{
		/// <summary>
		/// Грид операций
		/// </summary>
		public GridControl gcDocOperation;

		/// <summary>
		/// Представление плоского списка участников
		/// </summary>
		public GridView gvDocOperation;

		/// <summary>
		/// Представление групп (типов операций)
		/// </summary>
		public GridView gvDocOperationGroups;

		/// <summary>
		/// Представление участников группы (уровень деталей)
		/// </summary>
		public GridView gvDocOperationDetails;

		private List<DocOperationObjectListItem> _listData;
		private DocOperationsObjectListGrouped _groupedData;

		/// <summary>
		/// Сменилась строка в фокусе
		/// </summary>
		public event EventHandler FocusedRowChanged;

		/// <summary>
		/// Сменился выбор строк
		/// </summary>
		public event EventHandler SelectionChanged;

		public DocOperationController()
		{
			gcDocOperation = new GridControl();
			gvDocOperation = new GridView { Name = "gvDocOperation" };
			gvDocOperationGroups = new GridView { Name = "gvDocOperationGroups" };
			gvDocOperationDetails = new GridView { Name = "gvDocOperationDetails" };
			foreach (GridView view in new[] { gvDocOperation, gvDocOperationGroups, gvDocOperationDetails })
			{
				view.OptionsBehavior.Editable = false;
				view.OptionsSelection.MultiSelect = true;
				view.FocusedRowChanged += (s, e) => FocusedRowChanged?.Invoke(this, EventArgs.Empty);
				view.SelectionChanged += (s, e) => SelectionChanged?.Invoke(this, EventArgs.Empty);
			}
			gcDocOperation.LevelTree.Nodes.Add(new GridLevelNode { RelationName = "Detail" });
			gcDocOperation.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gvDocOperationGroups, gvDocOperationDetails });
			gcDocOperation.MainView = gvDocOperation;
			gcDocOperation.Dock = DockStyle.Fill;
			gcDocOperation.Name = "gcDocOperation";
			Controls.Add(gcDocOperation);
		}

		/// <summary>
		/// Вид отображения: список или группы
		/// </summary>
		public DocOperationViewModel.DisplayOperType DisplayOperTypeView { get; set; } = DocOperationViewModel.DisplayOperType.Grouped;

		/// <summary>
		/// Узел настроек пользователя для гридов
		/// </summary>
		public string ConfigurationNode { get; set; }

		/// <summary>
		/// Отображаемый список операций документа
		/// </summary>
		public IObjectList DataSourceObject
		{
			get { return DisplayedObject as IObjectList; }
		}

		protected override Control ListDataControl
		{
			get { return gcDocOperation; }
		}

		/// <summary>
		/// Представление в фокусе
		/// </summary>
		public GridView SelectedGrid
		{
			get { return (GridView)gcDocOperation.FocusedView; }
		}

		/// <summary>
		/// Фокус на строках операций (групп), а не участников
		/// </summary>
		public bool IsOperGridFocused
		{
			get { return DisplayOperTypeView == DocOperationViewModel.DisplayOperType.Grouped && gcDocOperation.FocusedView == gvDocOperationGroups; }
		}

		/// <summary>
		/// Показывает данные в выбранном виде
		/// </summary>
		public void SetViewVisible()
		{
			gcDocOperation.BeginUpdate();
			if (DisplayOperTypeView == DocOperationViewModel.DisplayOperType.List)
			{
				_listData = DocOperationObjectListItem.GetDocOperationList(DataSourceObject);
				_groupedData = null;
				gcDocOperation.MainView = gvDocOperation;
				gcDocOperation.DataSource = _listData;
			}
			else
			{
				_groupedData = new DocOperationsObjectListGrouped(DataSourceObject);
				_listData = null;
				gcDocOperation.MainView = gvDocOperationGroups;
				gcDocOperation.DataSource = _groupedData;
			}
			gcDocOperation.EndUpdate();
		}

		/// <summary>
		/// Применяет сохранённые настройки гридов
		/// </summary>
		public void LoadDisplayData()
		{
			object settings = GridSettingsManager.GetGridSettings(ConfigurationNode);
			GridSettingsManager.ApplyGridSettings(gvDocOperation, settings);
			GridSettingsManager.ApplyGridSettings(gvDocOperationDetails, settings);
		}

		private IEnumerable<UserForOperations> RowsOf(GridView view, IEnumerable<int> handles)
		{
			return handles.Select(view.GetRow).OfType<UserForOperations>();
		}

		/// <summary>
		/// Выбранные участники (в режиме групп - участники выбранных операций)
		/// </summary>
		public List<UserForOperations> GetSelectedDocOperUsersData()
		{
			GridView view = SelectedGrid;
			if (view == null)
			{
				return new List<UserForOperations>();
			}
			if (view == gvDocOperationGroups)
			{
				var types = view.GetSelectedRows().Select(view.GetRow).OfType<DocOperationsObject>().Select(o => o.Id).ToList();
				return GetAllDocOperUsersData().Where(u => types.Contains(u.OperTypeId)).ToList();
			}
			return RowsOf(view, view.GetSelectedRows()).ToList();
		}

		/// <summary>
		/// Все участники
		/// </summary>
		public List<UserForOperations> GetAllDocOperUsersData()
		{
			if (_listData != null)
			{
				return _listData.Cast<UserForOperations>().ToList();
			}
			return _groupedData != null ? _groupedData.UsersForOperationsList.ToList() : new List<UserForOperations>();
		}

		private List<DocOperationItem> ToItems(IEnumerable<Guid> ids)
		{
			var items = new List<DocOperationItem>();
			if (DataSourceObject == null)
			{
				return items;
			}
			foreach (Guid id in ids)
			{
				DocOperationItem item = DataSourceObject.OfType<DocOperationItem>().FirstOrDefault(i => i.ID == id);
				if (item != null)
				{
					items.Add(item);
				}
			}
			return items;
		}

		public List<DocOperationItem> GetSelectedDocOperUsers()
		{
			return ToItems(GetSelectedDocOperUsersData().Select(u => u.Id));
		}

		public List<DocOperationItem> GetAllDocOperUsers()
		{
			return ToItems(GetAllDocOperUsersData().Select(u => u.Id));
		}

		/// <summary>
		/// Выбранные операции (группы): по первому участнику каждой
		/// </summary>
		public List<DocOperationItem> GetSelectedDocOper()
		{
			if (!IsOperGridFocused)
			{
				return new List<DocOperationItem>();
			}
			return ToItems(gvDocOperationGroups.GetSelectedRows().Select(gvDocOperationGroups.GetRow).OfType<DocOperationsObject>().Select(o => o.IdObject));
		}

		/// <summary>
		/// Выбирает строки заданных операций: в режиме групп - группы их типов, в списке - их строки
		/// </summary>
		public void TrySetSelectedObjects(List<DocOperationItem> items, bool clearSelection)
		{
			GridView view = (GridView)gcDocOperation.MainView;
			if (clearSelection)
			{
				view.ClearSelection();
			}
			bool focused = false;
			for (int handle = 0; handle < view.RowCount; handle++)
			{
				object row = view.GetRow(handle);
				bool match = row is DocOperationsObject
					? items.Any(i => i.OperTypeID == ((DocOperationsObject)row).Id)
					: row is UserForOperations && items.Any(i => i.ID == ((UserForOperations)row).Id);
				if (match)
				{
					if (!focused)
					{
						view.FocusedRowHandle = handle;
						focused = true;
					}
					view.SelectRow(handle);
				}
			}
		}

		public new DocOperationItem SelectedObject
		{
			get
			{
				UserForOperations data = SelectedObjectData;
				return data == null ? null : ToItems(new[] { data.Id }).FirstOrDefault();
			}
		}

		/// <summary>
		/// Участник в фокусе (в строке группы - первый участник операции)
		/// </summary>
		public UserForOperations SelectedObjectData
		{
			get
			{
				GridView view = SelectedGrid;
				object row = view == null ? null : view.GetRow(view.FocusedRowHandle);
				var oper = row as DocOperationsObject;
				if (oper != null)
				{
					return GetAllDocOperUsersData().FirstOrDefault(u => u.Id == oper.IdObject);
				}
				return row as UserForOperations;
			}
		}

		public override int SelectedCount
		{
			get { return SelectedGrid == null ? 0 : SelectedGrid.GetSelectedRows().Length; }
		}

		/// <summary>
		/// Свёрнутые строки групп
		/// </summary>
		public IEnumerable<int> GetCollapsedRows()
		{
			var rows = new List<int>();
			for (int handle = 0; handle < gvDocOperationGroups.RowCount; handle++)
			{
				if (!gvDocOperationGroups.GetMasterRowExpanded(handle))
				{
					rows.Add(handle);
				}
			}
			return rows;
		}

		/// <summary>
		/// Сворачивает строки групп
		/// </summary>
		public void CollapsRows(IEnumerable<int> rows)
		{
			foreach (int handle in rows)
			{
				gvDocOperationGroups.CollapseMasterRow(handle);
			}
		}

		public bool IsLastInGroup(DocOperationItem item)
		{
			return item != null && IsLastInGroup(GetAllDocOperUsersData().FirstOrDefault(u => u.Id == item.ID));
		}

		public bool IsLastInGroup(UserForOperations item)
		{
			return item != null && !GetAllDocOperUsersData().Any(u => u.OperTypeId == item.OperTypeId && u.OrdNum > item.OrdNum);
		}

		/// <summary>
		/// Есть ли у пользователя операция данного типа
		/// </summary>
		public bool HasDocOperation(Guid userId, string operTypeName)
		{
			return DataSourceObject != null
				&& DataSourceObject.OfType<DocOperationItem>().Any(i => i.VisorId == userId && i.OperTypeName == operTypeName);
		}

		/// <summary>
		/// Убирает из грида строку участника
		/// </summary>
		public void DeleteSelectedRow(Guid operTypeId, Guid visorId)
		{
			if (_listData != null)
			{
				_listData.RemoveAll(u => u.OperTypeId == operTypeId && u.UserId == visorId);
			}
			else if (_groupedData != null)
			{
				_groupedData.UsersForOperationsList.RemoveAll(u => u.OperTypeId == operTypeId && u.UserId == visorId);
			}
			gcDocOperation.MainView.RefreshData();
		}

		/// <summary>
		/// Меняет порядковый номер участника в строках грида
		/// </summary>
		public void SetOrderNum(Guid id, int ordNum)
		{
			if (_listData != null)
			{
				DocOperationObjectListItem.SetOrdNum(id, ordNum, _listData);
			}
			else if (_groupedData != null)
			{
				_groupedData.SetOrdNum(id, ordNum);
			}
			gcDocOperation.MainView.RefreshData();
		}

		/// <summary>
		/// Снимает выбор участников в деталях
		/// </summary>
		public void ClearAllDetailSelections()
		{
			gvDocOperationDetails.ClearSelection();
		}
	}
}
