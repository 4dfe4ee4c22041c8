/*
 * Shows a document's instructions either as a flat DevExpress grid or as a hierarchical tree list,
 * and restores selection, focus, expanded nodes and column layout each time the controller hands
 * over data. DisplayData passes the current list, selection and focused id to the controller,
 * which calls DisplayInstructionsAsGrid or DisplayInstructionsAsTreeList. Both of those end in
 * CheckFocusedNode, which goes through TryFocusObject to match FocusedId with what the active view
 * holds and then updates the preview pane. SettingSelection and SettingExpandState are set to true
 * around programmatic selection and expansion changes and reset afterwards. View type, read
 * filter, preview mode, splitter position and deleted-item display are read from and written to
 * the user configuration.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Documents;
using TalbeVia.BusinessObjects.Instructions;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Subscribers;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Subscribers;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.SmartControls.Tree;
using TalbeVia.SmartControls.Utils;
using TalbeVia.BusinessObjects.Events;
using log4net;

namespace TalbeVia.SmartControls
{
	public sealed partial class InstructionsTab : DocumentView, IInstructionsListView, INewArchitecture, IExportableListOwner, ISmartFormElement, TalbeVia.SmartControls.Interfaces.IView
	{
		#region IInstructionsListView Members

		/// <summary>
		/// Вызывает отображение списка поручений в режиме плоского списка
		/// </summary>
		/// <param name="objectList">Список для отображения</param>
		/// <param name="setSelectionAndFocus">Требуется ли выделить в списке записи, соотв. <paramref name="selectedObjectIds"/> и установить рамку на <paramref name="focusedObjectId"/></param>
		/// <param name="selectedObjectIds">Идентификаторы выбранных записей в списке</param>
		/// <param name="focusedObjectId">Идентификатор записи в рамке</param>
		public void DisplayInstructionsAsGrid(IObjectList objectList, bool setSelectionAndFocus, long[] selectedObjectIds, long focusedObjectId)
		{
			// Only one of the two views is visible at a time; the tree is hidden before the grid
			// comes to the front.
			treeList.Hide();
			grid.BringToFront();

			// IObjectList is an interface, so this is a reference comparison. A new list instance
			// is rebound to the grid, while the same instance only has its source refreshed.
			if (_currentObjectList != objectList)
			{
				grid.DisplayedObject = objectList;
			}
			else
			{
				grid.RefreshSource();
			}
			// Kept for the reference comparison on the next call.
			_currentObjectList = objectList;

			// When the caller does not ask for a restore, the grid keeps whatever selection the
			// rebind or refresh left.
			if (setSelectionAndFocus)
			{
				SetGridSelectedNodes(selectedObjectIds, focusedObjectId);
			}

			// Rows are refreshed after the selection is applied and before the grid is shown.
			grid.Grid.RefreshData();
			grid.Show();

			// Matches FocusedId with the grid's focused row and updates the preview, then shows or
			// hides the empty-list stub.
			CheckFocusedNode();
			UpdateNoElementsStub();
		}

		/// <summary>
		/// Вызывает отображение списка поручений в режиме иерархического списка
		/// </summary>
		/// <param name="viewModel">Модель предсталениия поручений в виде иерархического списка</param>
		public void DisplayInstructionsAsTreeList(InstructionsTreeListViewModel viewModel)
		{
			_treeListViewModel = viewModel;
			// The tree builds its hierarchy from the flat data source by linking each row's
			// parent-id field to another row's id field.
			treeList.KeyFieldName = _treeListViewModel.IdFieldName;
			treeList.ParentFieldName = _treeListViewModel.ParentIdFieldName;

			grid.Hide();
			// The vertical scrollbar is turned off for the whole rebuild and set back to Auto only
			// after EndUpdate.
			treeList.VertScrollVisibility = DevExpress.XtraTreeList.ScrollVisibility.Never;
			treeList.BringToFront();
			treeList.Show();

			// Batches binding, column, selection and expansion changes into one repaint; it is
			// paired with EndUpdate further down.
			treeList.BeginUpdate();

			// The flag is raised only while the data source is assigned.
			SettingSelection = true;
			treeList.DataSource = _treeListViewModel.DataSource;
			SettingSelection = false;

			HideTreeListColumns(_treeListViewModel.HiddenFields);
			SetupTreeImages();

			// Selected ids arrive as objects and are converted to long. A null list stays null, so
			// SetTreeListSelectedNodes only clears the selection and leaves FocusedId unchanged.
			SetTreeListSelectedNodes(_treeListViewModel.SelectedNodesIDs != null ? _treeListViewModel.SelectedNodesIDs.Select(x => x.ConvertTo<long>()).ToArray() : null, _treeListViewModel.FocusedNodeID);
			SetTreeListExpandedNodes();

			// The display schema and the stored or default column settings are applied only on the
			// first tree display of this instance. Later displays call SetTreeListSettings, the
			// same call SaveDisplaySettings uses to store the current tree layout, instead of
			// re-applying the schema.
			if (_treeListSettingsLoaded)
			{
				TreeListSettingsManager.SetTreeListSettings(DocumentInstructionTabConfigNode, treeList);
			}
			else
			{
				var schemaProcessor = new DisplaySchemaProcessor();
				schemaProcessor.ApplySchemaToTreeList(_treeListViewModel.SchemaProvider, treeList);
				var currentTreeListSettings = TreeListSettingsManager.GetTreeListSettings(DocumentInstructionTabConfigNode);

				var useDefaultSettings = false;
				if (currentTreeListSettings == null) // При первом открытии - настройки могут быть пустыми => устанавливаем настройки по умолчанию
				{
					currentTreeListSettings = CreateDefaultGridSettings();
					useDefaultSettings = true;
				}
				// определили настройки

				TreeListSettingsManager.ApplyTreeListSettings(treeList, currentTreeListSettings);
				// Default widths are capped at half the tree width. For example, with a tree 800
				// pixels wide, halfWidth is 400, so a 520-pixel column shrinks to 400 and a
				// 300-pixel column is left alone.
				if (useDefaultSettings)
				{
					var halfWidth = treeList.Width / 2;
					for (var i = 0; i < treeList.Columns.Count; i++)
					{
						var column = treeList.Columns[i];
						if (column.Width > halfWidth)
						{
							column.Width = halfWidth;
						}
					}
				}
				// Prevents the schema and default settings from being applied again on later
				// calls.
				_treeListSettingsLoaded = true;
			}

			// Прикрепляем колонку с темой к левой границе и запрещаем ее перемещение налево
			treeList.Columns[_treeListViewModel.HeadFieldName].Fixed = FixedStyle.Left;
			treeList.Columns[_treeListViewModel.HeadFieldName].Visible = true;
			treeList.Columns[_treeListViewModel.HeadFieldName].OptionsColumn.AllowMove = false;
			treeList.Columns[_treeListViewModel.HeadFieldName].OptionsColumn.AllowMoveToCustomizationForm = false;

			// Сортировка
			for (var i = 0; i < treeList.Columns.Count; i++)
			{
				// Every column has its sort cleared and disabled, whatever the loaded settings
				// hold, so node order follows the data source.
				treeList.Columns[i].SortOrder = SortOrder.None;
				treeList.Columns[i].OptionsColumn.AllowSort = false;
			}

			// A double click does not expand or collapse a node.
			treeList.OptionsBehavior.AllowExpandOnDblClick = false;
			// Rows that stay selected while the tree is not focused are painted in the focused-row
			// color.
			treeList.ViewInfo.PaintAppearance.HideSelectionRow.BackColor = treeList.ViewInfo.PaintAppearance.FocusedRow.BackColor;
			treeList.EndUpdate();

			treeList.VertScrollVisibility = DevExpress.XtraTreeList.ScrollVisibility.Auto;

			// смотрим, что-бы подписка была всего одна
			if (_stateChangedForTree == null)
			{
				// иначе они "налипают" друг на друга
				_stateChangedForTree = new StateChangedSubscription(DisplayedList, StateChangedForTree);
				// The subscription is released together with the control through ToDispose.
				ToDispose.Add(_stateChangedForTree);
			}

			// Uses the tree branch of TryFocusObject to place the focused node, because
			// SetTreeListSelectedNodes sets FocusedId without moving the tree's focus in most
			// branches.
			CheckFocusedNode();
			UpdateNoElementsStub();
		}
		/// <summary>
		/// Ставит рамку на поручение; false, если его нет в отображаемом списке
		/// </summary>
		public bool SelectInstruction(long mailId)
		{
			// TryFocusObject returns either the requested id or a fallback. For example, if id 42
			// is missing in the tree while node 17 has focus, it returns 17, and the method
			// returns false. The grid returns 0 when the id is not found.
			return TryFocusObject(mailId) == mailId;
		}

		/// <summary>
		/// Экспорт текущего вида: дерева или таблицы
		/// </summary>
		IExportableListAdapter IExportableListOwner.ExportableListAdapter
		{
			// Export follows the view that is currently shown.
			get { return _controller.CurrentViewType == ViewTypes.TreeList ? _treeListExportableAdapter : grid.GetExportableAdapter(); }
		}

		private void StateChangedForTree(object sender, StateChangedEventArgs e)
		{
			log.Debug("StateChangedForTreeList");
			// State changes are ignored while the grid is the active view.
			if (_controller.CurrentViewType != ViewTypes.TreeList)
			{
				return;
			}
			var list = DisplayedList;
			if (list == null) 
			{
				log.Error("DisplayedList == null");
				return; // иначе ничего сделать не можем
			}
			switch (list.State)
			{
				// Only a return to Unchanged reloads the tree; every other state falls through
				// with no effect.
				case ObjectState.Unchanged:
					Reload();
					break;
			}
		}

		/// <summary>
		/// Создает настройки по умолчанию для дерева поручений
		/// </summary>
		/// <returns></returns>
		private TreeListSettingsManager.TreeListSettings CreateDefaultGridSettings()
		{
			// The head column plus six named fields are visible by default. No widths are
			// supplied, and every visible field is paired with SortOrder.None.
			var visibleFields = new[] { _treeListViewModel.HeadFieldName, "StateName", "CreateDateTime", "Priority", "StartDate", "ReceiverName", "ExecutionEndDate" };
			var columnWidths = new Tuple<string, int>[] { };
			var sortedColumns = visibleFields.Select(x => new Tuple<string, SortOrder>(x, SortOrder.None)).ToArray();
			return new TreeListSettingsManager.TreeListSettings(visibleFields, columnWidths, sortedColumns);
		}

		private void SetGridSelectedNodes(long[] selectedIds, long focusedId)
		{
			// Reset in the finally block, which also runs after the early return for a null id
			// list.
			SettingSelection = true;
			var isSetSelectedNode = false;

			var isSetFocusedNode = false;

			try
			{
				// The client row filter is applied before the row scan, so DataRowCount and
				// GetDataRow cover the rows after filtering.
				grid.ApplyClientRowFilterConstraint();
				grid.Grid.ClearSelection();

				// Even with null ids, the finally block selects row 0, and when focusedId is
				// positive it moves focus to the first row.
				if (selectedIds == null) 
				{
					return;
				}

				// Each requested id triggers a linear scan over all rows, which stops at the first
				// match. Negative ids are skipped here, and an id of 0 passes this test but is
				// rejected by the idx != 0 check below, so it never matches.
				foreach (var idx in selectedIds)
				{
					if (idx >= 0)
					{
						for (var i = 0; i < grid.Grid.DataRowCount; i++)
						{
							var dataRow = grid.Grid.GetDataRow(i);

							var instr = DisplayedList[dataRow] as Instruction;
							if (instr != null && idx != 0)
							{
								// The focused id is only detected on rows that the scan reaches
								// before a break.
								if ((focusedId > 0) && (instr.ID == focusedId))
								{
									isSetFocusedNode = true;
								}

								// ReSharper disable once PossibleNullReferenceException
								if (instr.ID == idx)
								{
									isSetSelectedNode = true;
									grid.Grid.SelectRow(i);
									break;
								}
							}
						}
					}
				}

				// The preview is updated here only when the focused id was seen during the scan;
				// the fallback below handles the other case.
				if (focusedId > 0)
				{
					if (isSetFocusedNode)
					{
						FocusedId = focusedId;
						var inst = _controller.GetInstructionByID(focusedId);
						DisplayObjectPreview(inst);
					}
				}
			}
			finally
			{
				SettingSelection = false;

				// When no requested id matched, row 0 is selected instead.
				if (!isSetSelectedNode)
				{
					grid.gridView.SelectRow(0);
				}
				
				// Focus falls back to the first row. For example, if focusedId is 15 and that row
				// is absent while the first row holds id 3, FocusedId becomes 3, the preview shows
				// it, and only row 0 stays selected and focused.
				if (!isSetFocusedNode && (focusedId > 0))
				{
					var firstDataRow = grid.Grid.GetDataRow(0);
					if (firstDataRow != null)
					{
						var firstInstr = DisplayedList[firstDataRow] as IInstruction;
						// ReSharper disable once PossibleNullReferenceException
						FocusedId = firstInstr.ID;
						DisplayObjectPreview(firstInstr);

						grid.Grid.ClearSelection(); // выделит только первый элемент...
						grid.gridView.SelectRow(0);
						grid.Grid.FocusedRowHandle = 0;

					}
					else
					{
						// An empty grid leaves nothing to preview.
						preview.DisplayedObject = null;
					}
				}
				else
				{
					// if we have selected object (s) and focus remains untouched(so no any other focus positioning was done above)
					// we should correct focus position in grid (so the focus will be visible
					var selectedRows = grid.Grid.GetSelectedRows();

					if (selectedRows.Count() > 0 && !selectedRows.Contains(grid.Grid.FocusedRowHandle))
					{
						grid.Grid.FocusedRowHandle = selectedRows.First();
					}
				}
			}
		}


		/// <summary>
		/// Выделяет выбранные в <paramref name="selectedIds"/> и фокусирует в <paramref name="focusedId"/>. Выделяем первую запись, если selectedIds не null, <paramref name="focusedId"/> == 0 и selectedIds.Count() == 0;
		/// </summary>
		/// <param name="selectedIds">Те, что требуется выделить</param>
		/// <param name="focusedId">Ее требуется сфокусировать</param>
		private void SetTreeListSelectedNodes(long[] selectedIds, long focusedId)
		{
			SettingSelection = true;

			try
			{
				// The old selection is always cleared, even when the new id list is null.
				treeList.Selection.Clear();

				if (selectedIds == null)
				{
					return;
				}

				// When no focus and no selection are requested, the first root node is selected
				// and focused.
				if ((focusedId == 0) && (!selectedIds.Any()))
				{
					if (treeList.Nodes.Count > 0)
					{
						var firstNode = treeList.Nodes.FirstNode;
						treeList.Selection.Add(firstNode);
						treeList.FocusedNode = firstNode;
						FocusedId = firstNode["ID"].ConvertTo<long>();
					}
				}
				else
				{
					// Collects the ids that actually matched. An id missing from the tree is
					// looked up in _changedIdSubstitutions, and its replacement id is tried and
					// recorded instead.
					var substitutedSelectedIds = new List<long>();
					foreach (var id in selectedIds)
					{
						var realId = id;
						var node = FindTreeListNodeById(realId);
						if (node == null)
						{
							if (_changedIdSubstitutions.ContainsKey(realId))
							{
								realId = _changedIdSubstitutions[realId];
								node = FindTreeListNodeById(realId);
							}
						}
						if (node != null)
						{
							treeList.Selection.Add(node);
							substitutedSelectedIds.Add(realId);
						}
						// Every id in selectedIds is processed, so each node found is added to
						// the selection and to substitutedSelectedIds.
					}

					// Focus is chosen in this order: the node for focusedId (direct or
					// substituted), then the smallest positive matched id, then the smallest
					// matched id, then the first root node. For example, with matched ids {-5, 12,
					// 7} and focusedId 99 missing, FocusedId becomes 7.
					if (focusedId > 0)
					{
						var realId = focusedId;
						var focusedNode = FindTreeListNodeById(realId);
						if (focusedNode == null)
						{
							if (_changedIdSubstitutions.ContainsKey(realId))
							{
								realId = _changedIdSubstitutions[realId];
								focusedNode = FindTreeListNodeById(realId);
							}
						}

						IViewableObject instr = null;
						if (focusedNode != null)
						{
							FocusedId = realId;
							// A substituted id that is zero or negative gives no instruction, so
							// the preview is cleared.
							instr = FocusedId > 0 ? _controller.GetInstructionByID(FocusedId) : null;
						}
						else if (substitutedSelectedIds.Any(x => x > 0))
						{
							FocusedId = substitutedSelectedIds.Where(x => x > 0).Min();
							instr = _controller.GetInstructionByID(FocusedId);
						}
						else if (substitutedSelectedIds.Any())
						{
							FocusedId = substitutedSelectedIds.Min();
							instr = _controller.GetInstructionByID(FocusedId);
						}
						else
						{
							if (treeList.Nodes.Count > 0)
							{
								var firstNode = treeList.Nodes.FirstNode;
								treeList.Selection.Add(firstNode);
								treeList.FocusedNode = firstNode;
								FocusedId = firstNode["ID"].ConvertTo<long>();
							}
							else
							{
								FocusedId = 0;
							}
							// In this fallback the preview is cleared even when the first node was
							// focused.
							instr = null;
						}
						DisplayObjectPreview(instr);
					}
				}
			}
			finally
			{
				SettingSelection = false;
			}

		}

		private void SetTreeListExpandedNodes()
		{
			// Everything is collapsed first, so only ids held in _expandedNodeIds end up expanded.
			treeList.CollapseAll();
			// A null set means no expansion state has been recorded yet for this instance.
			var rememberExpandedNodes = (_expandedNodeIds == null);
			if (rememberExpandedNodes)
			{
				_expandedNodeIds = new HashSet<long>();
			}

			var selectedIds = FullSelectionIds;
			// 1) отмеченные пользователем (если таковые есть)
			if (rememberExpandedNodes && !selectedIds.Any(x => x > 0))
			{ // иначе раскрываем корневые элементы
				foreach (TreeListNode rootNode in treeList.Nodes)
				{
					_expandedNodeIds.Add(rootNode["ID"].ConvertTo<long>());
				}
			}
			else
			{
				foreach (var selectedId in selectedIds)
				{
					var selectedNode = FindTreeListNodeById(selectedId);
					if (selectedNode != null)
					{
						// нашли - теперь раскрываем все родительские ноды
						var parentNodes = TraceParentNodeIds(selectedNode);
						_expandedNodeIds.AddAll(parentNodes);
					}
				}
			}

			// 3) раскрываем ноды
			SettingExpandState = true;
			// Every node whose id is in the set is expanded, while SettingExpandState is raised.
			treeList.NodesIterator.DoOperation(
				node =>
				{
					if (_expandedNodeIds.Contains(node["ID"].ConvertTo<long>()))
					{
						node.Expanded = true;
					}
				});
			SettingExpandState = false;
		}

		private void RememberExpandedNodes()
		{
			// Takes a fresh snapshot: the set is replaced by the ids of the nodes that are
			// expanded right now.
			if (_expandedNodeIds == null)
			{
				_expandedNodeIds = new HashSet<long>();
			}
			else
			{
				_expandedNodeIds.Clear();
			}
			treeList.NodesIterator.DoOperation(node =>
				{
					if (node.Expanded)
					{
						_expandedNodeIds.Add(node["ID"].ConvertTo<long>());
					}
				});
		}

		/// <summary>
		/// Walks up recursively and collects ancestor ids from the nearest parent to the root. For
		/// example, node C under B under A gives [B, A]. A root node gives an empty list, and a
		/// null node on the first call gives null.
		/// </summary>
		private List<long> TraceParentNodeIds(TreeListNode node, List<long> result = null)
		{
			if (node == null)
			{
				return result;
			}

			if (result == null)
			{
				result = new List<long>();
			}

			if (node.ParentNode != null)
			{
				result.Add(node.ParentNode["ID"].ConvertTo<long>());
				TraceParentNodeIds(node.ParentNode, result);
			}

			return result;
		}

		/// <summary>
		/// Проверяет сфокусированную запись и обновляет область предпросмотра
		/// </summary>
		private void CheckFocusedNode()
		{
			// The flag covers the focus change that TryFocusObject may make.
			SettingSelection = true;
			var focusedId = TryFocusObject(FocusedId);
			SettingSelection = false;

			// When the view reports a different id, FocusedId follows it, and a nonzero id is
			// shown in the preview. A change to 0 leaves the preview as it was.
			if (FocusedId != focusedId)
			{
				FocusedId = focusedId;
				if (focusedId != 0)
				{
					var instr = _controller.GetInstructionByID(focusedId);
					DisplayObjectPreview(instr);
					return;
				}
			}

			// A negative id that stays unchanged clears the preview.
			if (focusedId < 0)
			{
				DisplayObjectPreview(null);
			}
		}

		/// <summary>
		/// Сфокусирует запись с заданным идентификатором
		/// </summary>
		internal long TryFocusObject(long key)
		{
			// The grid branch returns the id of the object the grid focused, or 0. The tree and
			// any other view type both use the tree search.
			switch (_controller.CurrentViewType)
			{
				case ViewTypes.Grid:
					var idv = grid.TryFocusObject(key);
					if (idv != null)
					{
						return idv.ID;
					}
					return 0;
				case ViewTypes.TreeList:
					return TryFocusObjectInTree(key);
				default:
					return TryFocusObjectInTree(key);
			}
		}

		private long TryFocusObjectInTree(long key)
		{
			// The result is 0 when neither the key nor the currently focused node yields an id.
			var index = 0L;
			var found = false;
			var treeData = treeList.DataSource as DataTable;
			// A key of 0 skips the search and goes straight to the focused-node fallback.
			if (key != 0)
			{
				for (var i = 0; i < treeData.Rows.Count; i++)
				{
					var dataRow = treeData.Rows[i];
					// Without an ID column the scan ends at once, with nothing found.
					if (!treeData.Columns.Contains("ID"))
					{
						break;
					}

					if (dataRow.AsLong("ID") == key)
					{
						found = true;
						// A positive id only counts as found when an instruction can be built from
						// its row; otherwise the scan goes on to the next row. Negative ids are
						// accepted without that check.
						if (key > 0)
						{ // проверям что в документе есть поручение
							var inst = Instruction.GetInstruction(dataRow);
							// ReSharper disable once ConvertIfStatementToNullCoalescingExpression
							if (inst == null)
							{
								found = false;
								continue; // ищем дальше...
							}
						}
						index = key;
						break;
					}
				}
			}

			// Falls back to the row of the tree's focused node. DataRowCollection.Find needs a
			// primary key on the table, and only a positive id from that row is used.
			if (index == 0)
			{
				DataRow dataRow = null;
				if (treeList.FocusedNode != null)
				{
					// ReSharper disable once AssignNullToNotNullAttribute
					dataRow = treeData.Rows.Find(treeList.FocusedNode["ID"].ConvertTo<long>());
				}

				// ReSharper disable once ConvertIfStatementToSwitchStatement
				if ((dataRow != null) && (dataRow.AsLong("ID") > 0))
				{
					index = dataRow.AsLong("ID");
				}
			}

			// Tree focus is moved only for a found key that is not already focused.
			if (found)
			{
				if ((treeList.FocusedNode == null) || (treeList.FocusedNode["ID"].ConvertTo<long>() != key))
				{
					treeList.FocusedNode = FindTreeListNodeById(key);
				}
			}

			return index;
		}

		/// <summary>
		/// Вызывает отображение данных
		/// </summary>
		protected override void DisplayData()
		{
			log.Debug("Метод DisplayData, вход");
			// The selected-row count before the controller redisplays the list, used for
			// comparison afterwards.
			var sel = grid.Grid.SelectedRowsCount;
			// Hands the current list, selection and focused id to the controller, which calls one
			// of the two Display methods above.
			_controller.DisplayObjectList(DisplayedList, FullSelectionIds, FocusedId, true);
			grid.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
			grid.ApplyClientRowFilterConstraint();
			base.DisplayData();

			if (DataDisplayed)
			{
				grid.Focus();
			}

			// When the redisplay added selected rows and some rows were already selected, row 0 is
			// unselected. For example, 2 selected rows before and 3 after unselects row 0, while 0
			// before keeps it.
			if (grid.Grid.SelectedRowsCount > sel)
			{
				if (sel != 0)
				{
					grid.Grid.UnselectRow(0);
				}
			}

			// Only in grid mode is the preview cleared for an empty grid.
			if ((grid.gridView.RowCount == 0) && (_controller.CurrentViewType == ViewTypes.Grid))
			{
				preview.DisplayedObject = null;
				preview.Refresh();
			}
			UpdateNoElementsStub();
		}

		/// <summary>
		/// Maps each SheafToShowType value, as an int, to an image resource name; None and
		/// Notification share the same image.
		/// </summary>
		private readonly Dictionary<int, string> _sheafTypeToImageResource = new Dictionary<int, string>
			                                                 {
			                                                     {
			                                                         (int)SheafToShowType.None, "SheafType_Notice"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Brunch, "SheafType_Fan"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Sequence, "SheafType_Chain"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Single, "SheafType_Single"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Main, "SheafType_Main"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Assistant, "SheafType_CoExec"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Project, "SheafType_Project"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Report, "SheafType_Report"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Notification, "SheafType_Notice"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.MainRedirected, "SheafType_MainRedirected"
			                                                         },
		                                                             {
			                                                             (int)SheafToShowType.AssistantRedirected, "SheafType_CoExecRedirected"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.ReportRedirected, "SheafType_ReportRedirected"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.NotificationRedirected, "SheafType_NoticeRedirected"
			                                                         },
			                                                     };


		/// <summary>
		/// Parallel map to tooltip resource keys; None is paired with string.Empty instead of a
		/// key.
		/// </summary>
		private readonly Dictionary<int, string> _sheafTypeToToolTipResource = new Dictionary<int, string>
			                                                 {
			                                                     {
			                                                         (int)SheafToShowType.None, string.Empty
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Brunch, "toolTipSheafFan"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Sequence, "toolTipSheafChain"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Single, "toolTipSheafSingle"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Main, "toolTipSheafMainMsg"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Assistant, "toolTipSheafCoExecMsg"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Project, "toolTipSheafProject"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Report, "toolTipSheafReport"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.Notification, "toolTipSheafNotice"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.MainRedirected, "toolTipSheafMainMsgRedirected"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.AssistantRedirected, "toolTipSheafCoExecMsgRedirected"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.ReportRedirected, "toolTipSheafReportRedirected"
			                                                         },
			                                                         {
			                                                             (int)SheafToShowType.NotificationRedirected, "toolTipSheafNoticeRedirected"
			                                                         },
			                                                     };

		/// <summary>
		/// Loaded once per instance, at 16 pixels, when the control is created.
		/// </summary>
		private readonly Image VersionCountImage = TalbeViaResourceManager.Instance.GetImage("FormsGroup", "VersionCount", 16);

		private bool? _userHasDisplayAllInstructionsRight = null;

		private bool? _userHasDisplayProjectInstructionsRight = null;

		/// <summary>
		/// Every cached entry holds subscriptions that Dispose releases before clearing the map.
		/// </summary>
		private Dictionary<long, InstructionCacheEntry> _cachedInstructionData = new Dictionary<long, InstructionCacheEntry>();

		/// <summary>
		/// Maps an id that can no longer be found to the id that replaced it.
		/// SetTreeListSelectedNodes consults it when a selected or focused id is missing from the
		/// tree.
		/// </summary>
		private Dictionary<long, long> _changedIdSubstitutions = new Dictionary<long, long>();

		#endregion

		/// <summary>
		/// Конструктор класса InstructionTab
		/// </summary>
		public InstructionsTab()
		{
			log.Debug("Конструктор InstructionsTab");
			InitializeComponent();

			// In the designer only InitializeComponent runs; no controller, stub, subscriptions or
			// adapters are created.
			if (System.ComponentModel.LicenseManager.UsageMode == LicenseUsageMode.Designtime)
			{
				return;
			}

			// The controller is created before anything that reads _controller, such as view type
			// or filter handling.
			_controller = new InstructionsListController(this);

			treeList.StateImageList = ImageManager.Instance.SmallImages;

			// The tree gets its own empty-list stub, placed inside it and colored like the base
			// stub.
			treeListNoElemStub = CreateNoElementsStub();
			treeListNoElemStub.BackColor = NoElementsStub.BackColor;
			treeList.Controls.Add(treeListNoElemStub);
			NoElementsText = "lblNoDocInstruction";

			grid.FocusRowChanged += OnSelectedObjectChanged;
			// Read filter and deleted-item display are restored before any data is shown.
			LoadFilterSettings();
			
			grid.HasBlank = true;

			grid.CurrentSchemaName = "INSTRUCTION";
			HasBlank = false;
			BlankView = grid; // Вью для отображения пустой карточки

			grid.Grid.OptionsView.ShowGroupPanel = false;

			// Each subscription is added to ToDispose, so it lives as long as the control.
			ToDispose.Add(new InstructionViewersChangedSubscription(EventsPublisher.Instance, UpdateUnreadInstructionStates));
			ToDispose.Add(new SplitterMovedSubscription(splitterControl, SplitterControlOnSplitterMoved));
			ToDispose.Add(new ObjectGuidChangedSubscription(EventsPublisher.Instance, ObjectGuidChanged));

			_treeListExportableAdapter = new ExportableTreeAdapter(treeList);

			_printer = new TreeListPrintingHelper(treeList);

			_smartFormExportListsAdapter = new SmartFormExportListAdapter(FindForm(), this);

		}

		/// <summary>
		/// Чистит ресурсы
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The field is copied to a local before the null-conditional dispose.
				var p = _printer;
				p?.Dispose();

				// Replaces the send button with a NullBarItem.
				_buttonSendButton = new NullBarItem();

				if (_cachedInstructionData != null)
				{
					// Each cache entry's subscriptions are disposed before the map is emptied.
					foreach (var data in _cachedInstructionData)
					{
						data.Value.Subscriptions.Dispose();
					}
					_cachedInstructionData.Clear();
				}
				var adapter = _smartFormExportListsAdapter;
				adapter?.Dispose();
			}
			base.Dispose(disposing);
		}

		#region UI Helpers
		/// <summary>
		/// Загружает настройки фильтра поручений
		/// </summary>
		private void LoadFilterSettings()
		{
			// Falls back to the all-instructions filter when nothing is stored. A stored value
			// that matches none of the cases leaves the grid's current mode unchanged.
			var instrFilter = ConfigurationHelper.UserConfig.GetConfigurationString(DocumentInstructionTabConfigNode, InstructionFilterAttribute, AllInstructionFilter);

			switch (instrFilter)
			{
				case AllInstructionFilter:
					grid.InstructionReadFilterMode = InstructionGrid.ReadFilterMode.All;
					break;
				case UnreadInstructionFilter:
					grid.InstructionReadFilterMode = InstructionGrid.ReadFilterMode.Unread;
					break;
				case ReadInstructionFilter:
					grid.InstructionReadFilterMode = InstructionGrid.ReadFilterMode.Read;
					break;
			}

			var showDeleted = ConfigurationHelper.UserConfig.GetConfigurationBool(DocumentInstructionTabConfigNode, ShowDeletedInstrAttr, false);
			grid.ShowDeleted = showDeleted;
		}

		/// <summary>
		/// Сохраняет выбранный вид отображения документа
		/// </summary>
		private void SetViewTypeSettings()
		{
			// Stores the enum name, which LoadDisplaySettings parses back with EnumHelper.
			ConfigurationHelper.UserConfig.SetConfigurationString(DocumentInstructionTabConfigNode, InstructionsViewTypeAttributeName, Enum.GetName(typeof(ViewTypes), _controller.CurrentViewType));
		}

		/// <summary>
		/// Загружает сохраненный выбранный вид отображения документа
		/// </summary>
		public void LoadDisplaySettings()
		{
			LoadDisplaySettings(ConfigurationHelper.UserConfig, DocumentInstructionTabConfigNode);
		}

		public void LoadDisplaySettings(TalbeVia.Common.Client.Interfaces.IConfigurationHelper config, string configSectionName)
		{
			// Grid is the default when no view type is stored.
			var viewType = config.GetConfigurationString(configSectionName, InstructionsViewTypeAttributeName, Enum.GetName(typeof(ViewTypes), ViewTypes.Grid));

			var type = EnumHelper.Parse<ViewTypes>(viewType);
			_controller.CurrentViewType = type;

			_displayFullRedirectionFilterState = config.GetConfigurationBool(configSectionName, FullRedirectionTreeFilterConfigNode, false);
			_controller.FullRedirectionTreeFilter = _displayFullRedirectionFilterState;

			InstructionListPreviewMode previewMode;
			// A stored 0 means Bottom; any other number is cast directly to
			// InstructionListPreviewMode.
			var mode = config.GetConfigurationInt(configSectionName, PreviewModeConfigNode, 0);
			if (mode == 0)
			{
				previewMode = InstructionListPreviewMode.Bottom;
			}
			else
			{
				try
				{
					previewMode = (InstructionListPreviewMode)mode;
				}
				catch (Exception ex)
				{
					log.Warn($"Не удалось распарсить тип области чтения: Idx={mode}", ex);
					previewMode = InstructionListPreviewMode.Bottom;
				}
			}

			// The position is stored as "x;y" and defaults to 200,200. For example, "350;0" is
			// accepted because x > 0. "0;0" or "-5;-1" is logged and the default kept, and a value
			// without a ';' or with a part that will not convert is caught, logged and the default
			// kept.
			var splitterPos = config.GetConfigurationString(configSectionName, PreviewSplitterPositionConfigNode, string.Empty);
			_splitterPos = new Point(200, 200);
			if (!string.IsNullOrEmpty(splitterPos))
			{
				try
				{
					var topCoords = splitterPos.Split(';');
					var x = topCoords[0].ConvertTo<int>();
					var y = topCoords[1].ConvertTo<int>();
					if ((x > 0) || (y > 0))
					{
						_splitterPos.X = x;
						_splitterPos.Y = y;
					}
					else
					{
						log.WarnFormat("Отрицательные значения позиции сплиттера: Pos={0}", splitterPos);
					}
				}
				catch (Exception ex)
				{
					log.Warn($"Не удалось распарсить позицию сплиттера: Pos={splitterPos}", ex);
				}
			}
			// Set last, after _splitterPos holds its final value.
			PreviewMode = previewMode;
		}

		public void SaveDisplaySettings(TalbeVia.Common.Client.Interfaces.IConfigurationHelper config, string configSectionName)
		{
			config.SetConfigurationString(configSectionName, InstructionsViewTypeAttributeName, Enum.GetName(typeof(ViewTypes), _controller.CurrentViewType));

			// Tree layout is saved only when the tree has columns. That layout, the read filter
			// and ShowDeleted always go to DocumentInstructionTabConfigNode, whatever
			// configSectionName is passed.
			if (treeList.Columns.Count > 0)
			{
				TreeListSettingsManager.SetTreeListSettings(DocumentInstructionTabConfigNode, treeList);
			}

			config.SetConfigurationBool(configSectionName, FullRedirectionTreeFilterConfigNode, _displayFullRedirectionFilterState);

			switch (grid.InstructionReadFilterMode)
			{
				case InstructionGrid.ReadFilterMode.All:
					config.SetConfigurationString(DocumentInstructionTabConfigNode, InstructionFilterAttribute, AllInstructionFilter);
					break;
				case InstructionGrid.ReadFilterMode.Read:
					config.SetConfigurationString(DocumentInstructionTabConfigNode, InstructionFilterAttribute, ReadInstructionFilter);
					break;
				case InstructionGrid.ReadFilterMode.Unread:
					config.SetConfigurationString(DocumentInstructionTabConfigNode, InstructionFilterAttribute, UnreadInstructionFilter);
					break;
			}

			config.SetConfigurationInt(configSectionName, PreviewModeConfigNode, (int)PreviewMode);

			// Written in the same "x;y" form that LoadDisplaySettings parses.
			var splitterPos = $"{_splitterPos.X};{_splitterPos.Y}";
			config.SetConfigurationString(configSectionName, PreviewSplitterPositionConfigNode, splitterPos);

			config.SetConfigurationBool(DocumentInstructionTabConfigNode, ShowDeletedInstrAttr, grid.ShowDeleted);
		}

		#endregion

		/// <summary>
		/// Отображает объект в области предпросмотра
		/// </summary>
		/// <param name="objectToDisplay"></param>
		public void DisplayObjectPreview(IDocumentViewDocument objectToDisplay)
		{
			// Assigns only a different object; an explicit Refresh is forced only when the preview
			// is being cleared.
			if (preview.DisplayedObject != objectToDisplay)
			{
				preview.DisplayedObject = objectToDisplay;
				if (objectToDisplay == null)
				{
					preview.Refresh();
				}
			}


		}
	}
}
