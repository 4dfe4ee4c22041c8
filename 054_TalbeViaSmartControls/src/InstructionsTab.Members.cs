namespace TalbeVia.SmartControls
{
	using System;
	using System.ComponentModel;
	using System.Reflection;
	using System.Windows.Forms;
	using DevExpress.XtraEditors;
	using DevExpress.XtraTreeList;
	using GuiBase;
	using Interfaces;
	using log4net;

	/// <summary>
	/// Члены вкладки "Поручения", которые читают ее остальные части: журнал, обработчики событий таблицы и дерева,
	/// заглушка пустого дерева и размещение области предпросмотра
	/// </summary>
	public sealed partial class InstructionsTab
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Показывает заглушку "нет элементов" поверх дерева, когда оно отображается и пусто; таблица показывает свою заглушку сама
		/// </summary>
		private void UpdateNoElementsStub()
		{
			var show = _controller.CurrentViewType == ViewTypes.TreeList && treeList.Nodes.Count == 0;
			treeListNoElemStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
			treeListNoElemStub.Visible = show;
			if (show)
			{
				treeListNoElemStub.BringToFront();
			}
		}

		/// <summary>
		/// Изменились прочитавшие поручение: в дереве обновляется признак просмотра узлов, таблица перерисовывает выделение непрочитанных
		/// </summary>
		private void UpdateUnreadInstructionStates(object sender, EventArgs e)
		{
			if (_controller.CurrentViewType == ViewTypes.TreeList && _treeListViewModel != null)
			{
				UpdateIsUserAViewerInTreeListData();
			}
			else
			{
				grid.Grid.RefreshData();
			}
		}

		/// <summary>
		/// Двойной щелчок по строке таблицы или дерева открывает поручение
		/// </summary>
		private void OnInstructionActivate(object sender, EventArgs e)
		{
			OpenInstruction();
		}

		/// <summary>
		/// Смена строки в рамке таблицы: запоминает ее идентификатор и передает смену контроллеру (для предпросмотра)
		/// </summary>
		private void OnSelectedObjectChanged(object sender, EventArgs e)
		{
			if (SettingSelection)
			{
				return;
			}
			var focused = grid.SelectedObject;
			FocusedId = focused == null ? 0 : focused.ID;
			_controller.ProcessFocusChanging(FocusedId, false);
		}

		/// <summary>
		/// Контекстное меню дерева не открывается вне строк, если ничего не выбрано
		/// </summary>
		private void OnTreeListBeforePopup(object sender, CancelEventArgs e)
		{
			var hit = treeList.CalcHitInfo(treeList.PointToClient(Control.MousePosition));
			e.Cancel = hit.HitInfoType != HitInfoType.Row && SelectedObject == null;
		}

		/// <summary>
		/// Размещает область предпросмотра по <see cref="PreviewMode"/>: снизу или справа на запомненной позиции разделителя,
		/// Auto - справа у вкладки шире высоты, иначе снизу; Off - только список
		/// </summary>
		private void UpdatePreviewPlacement()
		{
			if (_previewMode == InstructionListPreviewMode.Off)
			{
				splitterControl.PanelVisibility = SplitPanelVisibility.Panel1;
				return;
			}
			splitterControl.Horizontal = _previewMode == InstructionListPreviewMode.Right
				|| (_previewMode == InstructionListPreviewMode.Auto && Width > Height);
			splitterControl.PanelVisibility = SplitPanelVisibility.Both;
			if (_previewMode == InstructionListPreviewMode.Bottom)
			{
				splitterControl.SplitterPosition = _splitterPos.Y;
			}
			else if (_previewMode == InstructionListPreviewMode.Right)
			{
				splitterControl.SplitterPosition = _splitterPos.X;
			}
		}
	}
}
