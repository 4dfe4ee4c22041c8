/*
 * Replaces the caption of each column in each grid view with the form-resource string found under
 * the column's name, keeping the current caption as the fallback. It stops the walk, so no child
 * controls are visited.
 */
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Заголовки непустых колонок всех представлений грида берутся из ресурсов форм по имени колонки.
	/// </summary>
	public sealed class GridLocalizer : LocalizerBase<GridControl>
	{
		protected override LocalizationProcessingFlags Process(GridControl grid)
		{
			foreach (BaseView view in grid.Views)
			{
				// Views in grid.Views that are not GridView are passed over.
				GridView gridView = view as GridView;
				if (gridView == null)
					continue;
				foreach (GridColumn column in gridView.Columns)
				{
					// Columns with an empty caption are left empty rather than looked up.
					if (!string.IsNullOrEmpty(column.Caption))
					{
						column.Caption = ResourceLoader.GetFormString(column.Name, column.Caption);
					}
				}
			}
			return LocalizationProcessingFlags.Stop;
		}
	}
}
