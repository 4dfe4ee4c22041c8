// Stand-in for the DevExpress library: the tree list's localizable strings.
namespace DevExpress.XtraTreeList.Localization
{
	public enum TreeListStringId { MenuColumnSortAscending, MenuColumnSortDescending, MenuColumnColumnCustomization, MenuColumnBestFit, MenuColumnBestFitAllColumns, MenuColumnFilterEditor }

	/// <summary>Gives the texts of the tree list; Active is the one in use.</summary>
	public class TreeListLocalizer
	{
		public static TreeListLocalizer Active { get; set; } = new TreeListLocalizer();

		public virtual string Language { get { return "English"; } }

		public virtual string GetLocalizedString(TreeListStringId id)
		{
			switch (id)
			{
				case TreeListStringId.MenuColumnSortAscending: return "Sort Ascending";
				case TreeListStringId.MenuColumnSortDescending: return "Sort Descending";
				case TreeListStringId.MenuColumnColumnCustomization: return "Column Chooser";
				case TreeListStringId.MenuColumnBestFit: return "Best Fit";
				case TreeListStringId.MenuColumnBestFitAllColumns: return "Best Fit (all columns)";
				case TreeListStringId.MenuColumnFilterEditor: return "Filter Editor...";
				default: return string.Empty;
			}
		}
	}
}
